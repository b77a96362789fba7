/*
 * Spawns a group of RandomObject sprites from one seeded generator, then updates and draws them
 * together until all have left the screen. Each object gets its own seed drawn from that
 * generator, so the same seed argument reproduces the same group. A mode of 2 picks the star
 * setup, and any other value picks the plain one. Update removes objects that are no longer on
 * screen, and isActive reports whether any remain.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;


namespace LinkPop
{
    public class RandomCollection
    {
        List<RandomObject> objList = new List<RandomObject>();
        Random generator;

        Vector2 screenSize;


        public RandomCollection(GraphicsDevice theDevice, ContentManager theLoader, string textureName, Color col, int noOfObjects, Vector2 startPos, int seed, int mode)
        {
            generator = new Random(seed);

            for (int i = 0; i < noOfObjects; i++)
            {
                RandomObject randomObject = new RandomObject(theDevice, theLoader, textureName, col);

                if (mode == 2)
                    randomObject.setStarValues(generator.Next());
                else
                    randomObject.setRandomValues(generator.Next());

                randomObject.startPoint = startPos;
                objList.Add(randomObject);
            }

            // Fixed 1280 by 720 bounds passed to each object's on-screen test.
            screenSize.X = 1280;
            screenSize.Y = 720;
        }

        public void Update(float elapsed)
        {
            for (int i = 0; i < objList.Count; i++)
            {
                if (objList[i] != null)
                {
                    objList[i].Update(elapsed);

                    // After RemoveAt, i steps back so the element shifted into this slot is
                    // updated this frame too.
                    if (!objList[i].isActive(screenSize))
                        objList.RemoveAt(i--);
                }
            }
        }

        public void Draw(SpriteBatch sBatch, float elapsed)
        {
            foreach (RandomObject randomObject in objList)
            {
                if (randomObject != null)
                    randomObject.Draw(sBatch, elapsed);
            }
        }

        /// <summary>
        /// Returns false once Update has removed every object, and from the start when noOfObjects
        /// was 0 or less.
        /// </summary>
        public bool isActive()
        {
            if (objList.Count > 0)
                return true;
            else
                return false;
        }
    }
}
