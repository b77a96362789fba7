/*
 * Counts frames drawn and shows the rate as an fps label. Draw increments the counter, and Update,
 * driven by elapsed game time, copies it into frameRate and resets it once a second has passed.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace LinkPop
{
    #region FPS

    // quick class to display fps in game

    public class FrameRateCounter : Microsoft.Xna.Framework.DrawableGameComponent
    {
        ContentManager content;
        SpriteBatch spriteBatch;
        SpriteFont spriteFont;

        int frameRate = 0;
        int frameCounter = 0;
        TimeSpan elapsedTime = TimeSpan.Zero;

        public FrameRateCounter(Microsoft.Xna.Framework.Game game)
            : base(game)
        {
            // A separate ContentManager, so UnloadContent frees only what this component loaded.
            content = new ContentManager(game.Services);
        }

        protected override void LoadContent()
        {
            {
                spriteBatch = new SpriteBatch(GraphicsDevice);
                spriteFont = content.Load<SpriteFont>("Content/punkSmall");
            }
        }

        protected override void UnloadContent()
        {
            {
                content.Unload();
            }
        }

        public override void Update(GameTime gameTime)
        {
            elapsedTime += gameTime.ElapsedGameTime;

            if (elapsedTime > TimeSpan.FromSeconds(1))
            {
                // Subtracting one second instead of zeroing keeps the leftover time, so at 1.02 s
                // the next window starts at 0.02 s.
                elapsedTime -= TimeSpan.FromSeconds(1);
                frameRate = frameCounter;
                frameCounter = 0;
            }
        }

        public override void Draw(GameTime gameTime)
        {
            frameCounter++;

            string fps = string.Format("fps: {0}", frameRate);

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            // Drawing black first, one pixel down and right, then white on top gives the label a
            // drop shadow.
            spriteBatch.DrawString(spriteFont, fps, new Vector2(33, 33), Color.Black);
            spriteBatch.DrawString(spriteFont, fps, new Vector2(32, 32), Color.White);

            spriteBatch.End();


        }
    }
    #endregion
}
