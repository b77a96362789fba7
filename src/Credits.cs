using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace LinkPop
{
    /// <summary>
    /// Rolls the logo and the game's modes up the screen. Leaves for startMode when the roll ends
    /// or the player presses A/Z or B/X (once that press is released).
    /// </summary>
    public class Credits
    {
        /// <summary>
        /// Where the credits leave to: Main_Menu from the menu, High_Score after the ending.
        /// </summary>
        public Game1.Mode startMode = Game1.Mode.Main_Menu;

        Keys lastKeyPressed = Keys.Z;
        Buttons lastButtonPressed = Buttons.A;
        bool showing;
        bool leaving;
        // top of the roll; it starts below the screen and moves up rollSpeed pixels a second
        float rollPosition;
        float rollSpeed = 60;

        Sound menuMusic;
        SpriteFont Font1;
        Texture2D background, oldpaper, logolong;
        string[] lines = { "Stage Attack", "Line Attack", "Bomb Attack", "Dice Attack", "Endless Attack",
                           "2 Player", "Vs CPU", "", "Thanks for playing!" };

        public Credits(Game game, Sound soundPlayer)
        {
            ContentManager content = new ContentManager(game.Services);
            content.RootDirectory = "Content";
            background = content.Load<Texture2D>("intro");
            oldpaper = content.Load<Texture2D>("oldpaper1");
            logolong = content.Load<Texture2D>("logolong");
            Font1 = content.Load<SpriteFont>("h1");
            menuMusic = soundPlayer;
        }

        internal Game1.Mode Update(float elapsed)
        {
            if (!showing)
            {
                showing = true;
                leaving = false;
                rollPosition = 720;
                // the accept press that opened the credits is still held
                lastKeyPressed = Keys.Z;
                lastButtonPressed = Buttons.A;
            }
            rollPosition -= rollSpeed * elapsed;

            menuMusic.Update(elapsed);
            if (menuMusic.getCue(0) == null)
                menuMusic.newCue(0, "LinkPopMenu");
            else if (!menuMusic.getCue(0).IsPlaying)
                menuMusic.newCue(0, menuMusic.getCue(0).Name);

            KeyboardState keyboard = Keyboard.GetState();
            GamePadState aState = GamePad.GetState(general.controllerInUse);
            bool released = keyboard.IsKeyUp(lastKeyPressed) && aState.IsButtonUp(lastButtonPressed);

            // The leaving press is let go before returning, so the next screen does not read it.
            if ((leaving && released) || rollPosition + rollHeight() < 0)
            {
                showing = false;
                return startMode;
            }
            if (released)
            {
                lastKeyPressed = Keys.None;
                lastButtonPressed = Buttons.BigButton;
            }

            if (!leaving && (keyboard.IsKeyDown(Keys.Z) || aState.IsButtonDown(Buttons.A)) &&
                lastKeyPressed != Keys.Z && lastButtonPressed != Buttons.A)
            {
                lastKeyPressed = Keys.Z;
                lastButtonPressed = Buttons.A;
                leaving = true;
            }
            if (!leaving && (keyboard.IsKeyDown(Keys.X) || aState.IsButtonDown(Buttons.B)))
            {
                lastKeyPressed = Keys.X;
                lastButtonPressed = Buttons.B;
                leaving = true;
            }
            return Game1.Mode.Credits;
        }

        // logo, a gap, then one line each
        private float rollHeight()
        {
            return logolong.Height + 100 + lines.Length * Font1.LineSpacing;
        }

        internal void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(background, new Rectangle(0, 0, background.Width, background.Height), Color.White);
            spriteBatch.Draw(logolong, new Rectangle(640 - logolong.Width / 2, (int)rollPosition, logolong.Width, logolong.Height), Color.White);

            for (int i = 0; i < lines.Length; i++)
            {
                Vector2 pos = new Vector2(640, rollPosition + logolong.Height + 100 + i * Font1.LineSpacing);
                Vector2 origin = new Vector2(Font1.MeasureString(lines[i]).X / 2, 0);
                spriteBatch.DrawString(Font1, lines[i], pos + new Vector2(3, 3), Color.Black, 0, origin, 1.0f, SpriteEffects.None, .5f);
                spriteBatch.DrawString(Font1, lines[i], pos, Color.White, 0, origin, 1.0f, SpriteEffects.None, .5f);
            }
            spriteBatch.Draw(oldpaper, new Vector2(0, 0), new Color(Color.White, 60));
        }
    }
}
