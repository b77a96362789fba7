using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LinkPop
{
    // a chip won or lost in dice attack: won chips fall from above the screen, lost chips rise
    // from below it, spinning as they go
    public class PokerChip
    {
        Texture2D texture;
        // pixels moved down per 1/60 s frame; negative rises
        float speed;
        // radians turned per 1/60 s frame
        float rotationSpeed;
        float rotation = 0;
        Vector2 position;
        float scale;

        public PokerChip(Texture2D texture, float speed, float rotationSpeed, Vector2 position, float scale)
        {
            this.texture = texture;
            this.speed = speed;
            this.rotationSpeed = rotationSpeed;
            this.position = position;
            this.scale = scale;
        }

        public void Update(float elapsed)
        {
            position.Y += speed * elapsed * 60;
            rotation += rotationSpeed * elapsed * 60;
        }

        public void Draw(SpriteBatch sBatch)
        {
            Vector2 origin = new Vector2(texture.Width / 2, texture.Height / 2);
            sBatch.Draw(texture, position, null, Color.White, rotation, origin, scale, SpriteEffects.None, 0);
        }

        // true once the chip has left the far side of the 720 high screen
        public bool isFinished
        {
            get
            {
                float halfHeight = texture.Height * scale / 2;
                if (speed < 0)
                {
                    return position.Y + halfHeight < 0;
                }
                return position.Y - halfHeight > 720;
            }
        }
    }
}
