/*
 * Moves one rotating sprite along a simple per-frame arc. Each Update adds a fixed amount of
 * downward speed, wears horizontal speed toward zero, and moves the position by the whole
 * velocity, whatever the elapsed time. setRandomValues or setStarValues must run before the sprite
 * leaves the screen, because the generator it creates picks the next launch values. Once the
 * sprite passes the right or bottom edge it stops and is parked left of the screen, where isActive
 * counts it as gone.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace LinkPop
{
    public class RandomObject
    {
        Vector2 position;
        Vector2 velocity;
        Vector2 maxVel;
        Vector2 acceleration;
        Texture2D texture;
        Random generator;
        float rotationSpeed = 0.010f; //default spin

        Vector2 screenSize;
        float angle = 0f;
        Color objCol = Color.White;

        float scale = 1f;
        float friction;

        protected bool iStarted=true;
        public bool started
        {
            get { return iStarted; }

            set { iStarted = value; }
        }

        public Vector2 startPoint
        {

            set { position = value; }

        }

        public RandomObject(GraphicsDevice theDevice, ContentManager theLoader)
        {
            newRandomObject(theDevice, theLoader,null,Color.White);
        }

        public RandomObject(GraphicsDevice theDevice, ContentManager theLoader, string textureName)
        {
            newRandomObject(theDevice, theLoader,textureName,Color.White);
        }

        public RandomObject(GraphicsDevice theDevice, ContentManager theLoader, string textureName, Color col)
        {
            newRandomObject(theDevice, theLoader, textureName,col);
        }

        public void newRandomObject(GraphicsDevice theDevice, ContentManager theLoader, string textureName,Color col)
        {
            if (textureName == null)
                texture = theLoader.Load<Texture2D>("earth");                
            else
                texture = theLoader.Load<Texture2D>(textureName);

            screenSize = new Vector2(1280, 720);
            position = new Vector2(100, 100);

            maxVel = new Vector2(50, 100);

            // Update applies these with flipped signs. The Y value of -0.25 adds 0.25 downward
            // speed per call. The X value of -0.12 pulls horizontal speed 0.12 toward zero from
            // either side.
            acceleration = new Vector2(-0.12f, -0.25f);
            friction = 0.1f;

            objCol = col;
        }

        public void Update(float elapsed)
        {
            if (started)
            {
                //gravity
                velocity.Y -= acceleration.Y;

                if (velocity.Y > maxVel.Y)
                    velocity.Y = maxVel.Y;

                if (velocity.X > 0)
                    velocity.X += acceleration.X;
                else if (velocity.X < 0)
                    velocity.X -= acceleration.X;

                // Horizontal speed is capped at 100, the same limit as the vertical speed.
                if (velocity.X > maxVel.Y)
                    velocity.X = maxVel.Y;

                angle += rotationSpeed;

                position += velocity;

                // Passing the right or bottom edge stops movement and draws new launch speeds of 1
                // to 19 right and 1 to 19 up. It also moves the sprite to x = -100 at half screen
                // height, where it stays while started is false.
                if (position.X > screenSize.X || position.Y > screenSize.Y)
                {
                    started = false;

                    //New random values for new bounce
                    velocity = new Vector2(generator.Next(1, 20), -generator.Next(1, 20));                   

                    //from left
                    position.X = -100;
                    position.Y = screenSize.Y/2;

                    rotationSpeed = (float)generator.NextDouble()/10;
                }
            }
        }
        
        internal void Draw(SpriteBatch sBatch, float elapsed)
        {
            // Rotation and scaling happen around the texture centre; integer division rounds the
            // centre down for odd sizes.
            Vector2 origin = new Vector2(texture.Width / 2, texture.Height / 2);

            sBatch.Draw(texture, position, null, getCol(objCol), angle, origin, scale, SpriteEffects.None, 0f);
        }

        internal Color getCol(Color col)
        {
            // The four named colours are swapped for adjusted tints; any other colour is drawn
            // unchanged.
            if (col == Color.Blue)
                return new Color(90,90,255);                
            else if (col == Color.Red) 
                return new Color(255,50,50);
            else if (col == Color.Green)
                return new Color(50,255,50);
            else if (col == Color.Purple)
                return new Color(162, 69, 154);
            else return col;
        }

        internal bool isActive(Vector2 viewPoint)
        {
            // A sprite counts as on screen from x = 0 up to, but not including, the right and
            // bottom edges. There is no top check, so a sprite thrown above the screen stays
            // active.
            if (position.Y < viewPoint.Y && position.X < viewPoint.X && position.X >= 0)            
                return true;            
            else
                return false;
        }

        public void setRandomValues()
        {
            setRandomValues(-1);
        }

        public void setRandomValues(int seed)
        {
            // A seed of -1 gives a time-based generator; any other value makes the sequence
            // repeatable.
            if (seed != -1)
            {
                generator = new Random(seed);
            }
            else
                generator = new Random();

            // Next excludes its upper bound, so x is -10 to 9 and y is -14 to 0: the launch is
            // sideways or upward, with a spin from 0 up to 0.2.
            velocity = new Vector2(generator.Next(-10, 10), generator.Next(-14, 1));
            rotationSpeed = (float)generator.NextDouble() / 5; //default spin
            friction = 0f;

            scale = 1f;
        }

        internal void setStarValues(int seed)
        {
            if (seed != -1)
            {
                generator = new Random(seed);
            }
            else
                generator = new Random();

            velocity = new Vector2(generator.Next(-20, 20), generator.Next(-18, 1));
            rotationSpeed = (float)generator.NextDouble() / 5; //default spin
            friction = 0f;

            // Draws again until the scale is at least 0.2, so stars range from 0.2 up to just
            // under full size.
            do
            {
                scale = (float)generator.NextDouble();

            } while (scale < 0.2);
        }
    }
}
