using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace LinkPop
{
    /// <summary>
    /// Tells a trial player that the full game is needed and offers the marketplace or a way back.
    /// It never unlocks anything itself: it only leaves for startMode once the trial is over, or
    /// when the player backs out.
    /// </summary>
    public class PurchaseScreen
    {
        ChoiceMenu choices = new ChoiceMenu("Unlock Full Game", "Back");
        /// <summary>
        /// The button that closed the screen; Game1 hands it to the menu's latch.
        /// </summary>
        public Buttons lastButtonPressed
        {
            get { return choices.lastButtonPressed; }
            set { choices.lastButtonPressed = value; }
        }
        /// <summary>
        /// Where the screen leaves to; set by Game1 before showing it.
        /// </summary>
        public Game1.Mode startMode = Game1.Mode.Main_Menu;
        // showing is false until the first update of each visit; leaving waits for the closing
        // key and button to be released, so the next screen does not read them again.
        bool showing;
        bool leaving;

        Sound menuMusic;
        SpriteFont Font1;
        Vector2 FontPos;
        Texture2D pointer, background, oldpaper, logolong, purchaseButton;
        string message = "You need the full game for this.";

        public PurchaseScreen(Game game, Sound soundPlayer)
        {
            ContentManager content = new ContentManager(game.Services);
            content.RootDirectory = "Content";
            pointer = content.Load<Texture2D>("point");
            background = content.Load<Texture2D>("intro");
            oldpaper = content.Load<Texture2D>("oldpaper1");
            logolong = content.Load<Texture2D>("logolong");
            purchaseButton = content.Load<Texture2D>("purchaseButton");
            Font1 = content.Load<SpriteFont>("h1");
            FontPos = new Vector2(640, 420);
            menuMusic = soundPlayer;
        }

        /// <summary>
        /// Returns Purchase while showing, and startMode when leaving. A trial player who backs out
        /// of anything but Quit is sent to the main menu, since the mode asked for stays locked.
        /// </summary>
        internal Game1.Mode Update(float elapsed)
        {
            if (!showing)
            {
                showing = true;
                leaving = false;
                choices.Open();
            }

            menuMusic.Update(elapsed);
            if (menuMusic.getCue(0) == null)
                menuMusic.newCue(0, "LinkPopMenu");
            else if (!menuMusic.getCue(0).IsPlaying)
                menuMusic.newCue(0, menuMusic.getCue(0).Name);

            // bought (possibly while the marketplace was still open): go on to what was asked for
            if (!Guide.IsTrialMode)
                leaving = true;

            if (leaving)
            {
                if (Keyboard.GetState().IsKeyUp(choices.lastKeyPressed) && GamePad.GetState(general.controllerInUse).IsButtonUp(choices.lastButtonPressed))
                {
                    showing = false;
                    if (Guide.IsTrialMode && startMode != Game1.Mode.Quit)
                        startMode = Game1.Mode.Main_Menu;
                    // a bought game mode brings its own music
                    if (startMode == Game1.Mode.Stage_Attack || startMode == Game1.Mode.Endless || startMode == Game1.Mode.Line_Attack ||
                        startMode == Game1.Mode.Bomb_Attack || startMode == Game1.Mode.Dice_Attack)
                        menuMusic.stopCue(0);
                    return startMode;
                }
                return Game1.Mode.Purchase;
            }

            if (!Guide.IsVisible)
            {
                ChoiceMenu.Choice choice = choices.Update(elapsed);
                // The marketplace decides; the trial check above sees the result.
                if (choice == ChoiceMenu.Choice.Accept && choices.selectedItem == 0)
                    Guide.ShowMarketplace(general.controllerInUse);
                else if (choice != ChoiceMenu.Choice.None)
                    leaving = true;
            }
            return Game1.Mode.Purchase;
        }

        internal void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(background, new Rectangle(0, 0, background.Width, background.Height), Color.White);
            spriteBatch.Draw(logolong, new Rectangle(640 - logolong.Width / 2, 20, logolong.Width, logolong.Height), Color.White);
            spriteBatch.Draw(purchaseButton, new Rectangle(640 - purchaseButton.Width / 2, 300 - purchaseButton.Height / 2, purchaseButton.Width, purchaseButton.Height), Color.White);

            Vector2 origin = Font1.MeasureString(message) / 2;
            spriteBatch.DrawString(Font1, message, FontPos + new Vector2(3, 3), Color.Black, 0, origin, .8f, SpriteEffects.None, .5f);
            spriteBatch.DrawString(Font1, message, FontPos, Color.White, 0, origin, .8f, SpriteEffects.None, .5f);
            choices.Draw(spriteBatch, Font1, pointer, FontPos + new Vector2(0, 100));
            spriteBatch.Draw(oldpaper, new Vector2(0, 0), new Color(Color.White, 60));
        }
    }
}
