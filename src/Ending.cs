/*
 * Shows the ending screen and decides when to leave it. The first Update after showing is false
 * resets the timer and the input latch. Each later Update advances the timer that Draw uses to
 * pulse the stamp, and returns Credits only for a fresh A or Z press.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace LinkPop
{
    /// <summary>
    /// Congratulations once Stage Attack's last level is complete; A or Z goes on to the credits.
    /// </summary>
    public class Ending
    {
        /// <summary>
        /// Latch holding the last key and button acted on; a press of that same input counts again
        /// only after both are released.
        /// </summary>
        Keys lastKeyPressed = Keys.Z;
        Buttons lastButtonPressed = Buttons.A;
        /// <summary>
        /// False until the first Update, and set false again on leaving, so a later visit starts
        /// over with a fresh timer and latch.
        /// </summary>
        bool showing;
        float timer;

        SpriteFont Font1;
        Texture2D background, oldpaper, logolong, stageComplete, pressA;
        string message = "Congratulations!";

        public Ending(GraphicsDevice graphicsDevice, ContentManager content, Game1 game)
        {
            background = content.Load<Texture2D>("intro");
            oldpaper = content.Load<Texture2D>("oldpaper1");
            logolong = content.Load<Texture2D>("logolong");
            stageComplete = content.Load<Texture2D>("stageComplete");
            pressA = content.Load<Texture2D>("pressAtoContinue");
            Font1 = content.Load<SpriteFont>("h1");
        }

        /// <summary>
        /// Returns Ending while showing and Credits once A or Z is pressed.
        /// </summary>
        internal Game1.Mode Update(float elapsed, GameTime gameTime)
        {
            if (!showing)
            {
                showing = true;
                timer = 0;
                // the game's fire button may still be held
                lastKeyPressed = Keys.Z;
                lastButtonPressed = Buttons.A;
            }
            timer += elapsed;

            KeyboardState keyboard = Keyboard.GetState();
            GamePadState aState = GamePad.GetState(general.controllerInUse);
            // Both must be up, so a held key or a held button keeps the latch in place.
            if (keyboard.IsKeyUp(lastKeyPressed) && aState.IsButtonUp(lastButtonPressed))
            {
                lastKeyPressed = Keys.None;
                lastButtonPressed = Buttons.BigButton;
            }

            if ((keyboard.IsKeyDown(Keys.Z) || aState.IsButtonDown(Buttons.A)) &&
                lastKeyPressed != Keys.Z && lastButtonPressed != Buttons.A)
            {
                showing = false;
                return Game1.Mode.Credits;
            }
            return Game1.Mode.Ending;
        }

        internal void Draw(SpriteBatch spriteBatch, float elapsed, GameTime gameTime)
        {
            spriteBatch.Draw(background, new Rectangle(0, 0, background.Width, background.Height), Color.White);
            spriteBatch.Draw(logolong, new Rectangle(640 - logolong.Width / 2, 20, logolong.Width, logolong.Height), Color.White);

            // the stage complete stamp pulses gently, once every two seconds
            float scale = 1 + (float)Math.Sin(Math.PI * timer) * .05f;
            // Example: at timer 0.5 s the scale is 1.05 and at 1.5 s it is 0.95. The origin at the
            // texture's centre keeps the stamp centred on (640, 360) as it scales.
            spriteBatch.Draw(stageComplete, new Vector2(640, 360), null, Color.White, 0,
                new Vector2(stageComplete.Width / 2, stageComplete.Height / 2), scale, SpriteEffects.None, .5f);

            Vector2 origin = Font1.MeasureString(message) / 2;
            // Black copy 3 pixels down and right, drawn first so it sits behind the white text as
            // a shadow.
            spriteBatch.DrawString(Font1, message, new Vector2(643, 523), Color.Black, 0, origin, 1.0f, SpriteEffects.None, .5f);
            spriteBatch.DrawString(Font1, message, new Vector2(640, 520), Color.White, 0, origin, 1.0f, SpriteEffects.None, .5f);

            // Centred across the screen, with its bottom edge at y = 680.
            spriteBatch.Draw(pressA, new Rectangle(640 - pressA.Width / 2, 680 - pressA.Height, pressA.Width, pressA.Height), Color.White);
            // Drawn last at alpha 60, so it lies over everything else on the screen.
            spriteBatch.Draw(oldpaper, new Vector2(0, 0), new Color(Color.White, 60));
        }
    }
}
