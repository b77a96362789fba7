/*
 * Shows the logo screen with a one-second fade-in, a hold and a one-second fade-out, then switches
 * to the start mode once five seconds have passed.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace LinkPop
{
    public class IntroScreen
    {
        Texture2D introTex;
        float timer = 0f;
        float fade = 0f;

        int logoPosition = 0;

        public IntroScreen(Game game)
        {
            ContentManager theLoader = new ContentManager(game.Services);

            theLoader.RootDirectory = "Content";

            introTex = theLoader.Load<Texture2D>("logoscreen");
        }

        public void Initialize()
        {

        }

        public void Draw(SpriteBatch sBatch)
        {
            sBatch.Draw(introTex, new Rectangle(0, 0, introTex.Width, introTex.Height), new Color(255, 255, 255, fade));
        }

        /// <summary>
        /// Alpha is set from the timer before it advances. It follows the timer up to 1 and keeps
        /// its last fade-in value from 1 to 4 seconds. After that it falls as 1 − (timer − 4), so
        /// it is 0.5 at 4.5 seconds.
        /// </summary>
        internal Game1.Mode Update(float elapsed)
        {
            //Fade in
            if (timer < 1)
                fade = timer;

            //Fade out
            if (timer > 4)
                fade = 1 - (timer-4);

            // While the system guide overlay is open the timer is held at 0, so the sequence
            // starts over once the overlay closes.
            if (Guide.IsVisible)
                timer = 0;

            //Set to finished and chill
            if (timer > 5)
            {
                return Game1.Mode.Start;
            }

            timer += elapsed;

            return Game1.Mode.Intro_Screen;
        }

    }
}
