using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;

namespace LinkPop
{
    // values shared by every screen: the controllers in use, the storage device and the player's
    // settings while the game runs
    public static class general
    {
        // the pad that pressed start, and the two pads of a two player game
        public static PlayerIndex controllerInUse = PlayerIndex.One;
        public static PlayerIndex player1 = PlayerIndex.One;
        public static PlayerIndex player2 = PlayerIndex.Two;

        // chosen through the guide once a profile is signed in
        public static StorageDevice generalDevice = null;

        // -1 until the saved setting has been copied in (Game1.Update)
        public static int unlockedLevels = -1;
        public static int unlockedBombLevels = -1;
        public static int unlockedLineLevels = -1;
        public static int unlockedNumberLevels = -1;

        // the pause menu's music and background items; a new setting has both on
        public static bool audioEnabled = true;
        public static bool displayBackground = true;
        public static bool playedTutorial = false;

        // draws the background character in a game; nothing turns it on
        public static bool isCommunist = false;
    }
}
