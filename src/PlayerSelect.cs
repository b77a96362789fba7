using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace LinkPop
{
    /// <summary>
    /// Picks the opponent for a two player game: another pad ("2 Player") or the computer ("Vs CPU").
    /// Game1 makes a new one each time the screen is entered.
    /// </summary>
    public class PlayerSelect
    {
        ChoiceMenu choices = new ChoiceMenu("2 Player", "Vs CPU");
        // back is returned only once released, since the menu reads B as back to Start
        bool leaving;

        Sound menuMusic;
        SpriteFont Font1;
        Vector2 FontPos;
        Texture2D pointer, background, oldpaper, logolong, vsButton;

        public PlayerSelect(Game game, Sound soundPlayer)
        {
            ContentManager content = new ContentManager(game.Services);
            content.RootDirectory = "Content";
            pointer = content.Load<Texture2D>("point");
            background = content.Load<Texture2D>("intro");
            oldpaper = content.Load<Texture2D>("oldpaper1");
            logolong = content.Load<Texture2D>("logolong");
            vsButton = content.Load<Texture2D>("2playerButton");
            Font1 = content.Load<SpriteFont>("h1");
            FontPos = new Vector2(640, 460);
            menuMusic = soundPlayer;
        }

        /// <summary>
        /// Returns Player_Select while choosing, Two_Player or Vs_CPU once chosen (with
        /// general.player1/player2 set), or Main_Menu on back.
        /// </summary>
        internal Game1.Mode Update(GameTime gameTime)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

            menuMusic.Update(elapsed);
            if (menuMusic.getCue(0) == null)
                menuMusic.newCue(0, "LinkPopMenu");
            else if (!menuMusic.getCue(0).IsPlaying)
                menuMusic.newCue(0, menuMusic.getCue(0).Name);

            if (leaving)
            {
                if (Keyboard.GetState().IsKeyUp(Keys.X) && GamePad.GetState(general.controllerInUse).IsButtonUp(Buttons.B))
                    return Game1.Mode.Main_Menu;
                return Game1.Mode.Player_Select;
            }

            ChoiceMenu.Choice choice = choices.Update(elapsed);
            if (choice == ChoiceMenu.Choice.Accept)
            {
                general.player1 = general.controllerInUse;
                if (choices.selectedItem == 1)
                    return Game1.Mode.Vs_CPU;

                // player two is the first other pad that is connected; with none there is no one to play
                for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++)
                {
                    if (i != general.controllerInUse && GamePad.GetState(i).IsConnected)
                    {
                        general.player2 = i;
                        return Game1.Mode.Two_Player;
                    }
                }
            }
            else if (choice == ChoiceMenu.Choice.Back)
            {
                leaving = true;
            }
            return Game1.Mode.Player_Select;
        }

        internal void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(background, new Rectangle(0, 0, background.Width, background.Height), Color.White);
            spriteBatch.Draw(logolong, new Rectangle(640 - logolong.Width / 2, 20, logolong.Width, logolong.Height), Color.White);
            spriteBatch.Draw(vsButton, new Rectangle(640 - vsButton.Width / 2, 320 - vsButton.Height / 2, vsButton.Width, vsButton.Height), Color.White);
            choices.Draw(spriteBatch, Font1, pointer, FontPos);
            spriteBatch.Draw(oldpaper, new Vector2(0, 0), new Color(Color.White, 60));
        }
    }
}
