using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace LinkPop
{
    /// <summary>
    /// A PuzzleBlock occupies a square on the grid.
    /// This class manages drawing and animating the correct graphics for each type of block and
    /// colour, and representing the block as a colour in that class for the sake of the game logic.
    /// Blocks can also be bombs (with a countdown), dice (with a number) or concrete.
    /// </summary>
    public class PuzzleBlock
    {
        // enum to know what state the block is in
        public enum blockState
        {
            /// <summary>
            /// A block goes normal, then removing (RemoveBlock or VanishBlock), then removed when
            /// its Update animation ends.
            /// </summary>
            normal,
            removing,
            removed
        }

        private Texture2D blocktex;
        private Texture2D dice;
        private Texture2D concrete;

        private SpriteFont font;
        
        private bool connector;
        private Color col;
        private Color originalCol;

        private float scale = 1f;
        private float scaleEx = 1f;
        /// <summary>
        /// scaleEx and extra only time the flash and pause phases of removal; scale is the one
        /// applied when drawing.
        /// </summary>
        private float extra = 1f;

        private blockState currentState;

        private bool bBomb = false;
        private bool isNumBlock = false;
        private bool bConcrete = false;

        private int num = 0;
        private int iTimeTillExplosion = 9;

        // if the block has neighbours, this is for overlaying to make it look jelled (Concrete only)
        private Color? colAtLeft = null;
        private Color? colAtRight = null;
        private Color? colAtBottom = null;

        public Color colour { get { return col; } }
        public Color? colourAtLeft { get { return colAtLeft; } set { colAtLeft = value; } }
        public Color? colourAtRight { get { return colAtRight; } set { colAtRight = value; } }
        public Color? colourAtBottom { get { return colAtBottom; } set { colAtBottom = value; } }
        public bool isConnector { get { return connector; } }
        public bool bomb { get { return bBomb; } set { bBomb = value; } }
        public bool isConcrete { get { return bConcrete; } set { bConcrete = value; } }
        public bool numberBlock { get { return isNumBlock; } set { isNumBlock = value; } }
        public float setScale { set { scale = value; } }
        /// <summary>
        /// number picks the dice frame at row (number-1)*45, so 1 is the top frame and 0 would
        /// point above the sheet.
        /// </summary>
        public int number { get { return num; } set { num = value; } }
        public int timeTillExplosion { get { return iTimeTillExplosion; } set { iTimeTillExplosion = value; } }

        /// <summary>
        /// PuzzleBlock constructor for setting a block with dice and concrete graphics
        /// </summary>
        /// <param name="tex">texture used for block</param>
        /// <param name="isConnector">bool if its a 'pipe' that connects 2 blocks together</param>
        /// <param name="pegCol">block colour</param>
        /// <param name="sFont">spritefont for any messages on the block</param>
        /// <param name="diceTex">texture used for dice on block</param>
        /// <param name="concreteTex">texture used for concrete block</param>
        public PuzzleBlock(Texture2D tex, bool isConnector, Color pegCol, SpriteFont sFont, Texture2D diceTex, Texture2D concreteTex)
        {
            blocktex = tex;
            connector = isConnector;
            col = pegCol;
            font = sFont;
            dice = diceTex;
            concrete = concreteTex;

            // col is the colour the game logic reads; originalCol is what gets drawn and is
            // flashed white during removal.
            originalCol = pegCol;
        }

        #region basic functions

        /// <summary>
        /// Start collapsing and removal of the block
        /// </summary>
        public void RemoveBlock()
        {
            currentState = blockState.removing;
            timeTillExplosion = 10000;
        }

        public void VanishBlock()
        {
            currentState = blockState.removing;
            timeTillExplosion = 10000;
            // Clamping skips the white flashes and the final pause: scaleEx hits zero in about 2
            // updates and extra ends 1 update after the shrink, against about 20 each for
            // RemoveBlock.
            if (scaleEx > 0.1f) scaleEx = 0.1f;
            if (extra > 0.01f) extra = 0.01f;
        }

        /// <summary>
        /// Update the block - if its in the collapsing state, reduce the scale of the ball within the block
        /// </summary>
        /// <param name="gameTime"></param>
        public void Update(GameTime gameTime)
        {
            if (currentState == blockState.removing)
            {
                // Removal runs in order at 0.05 per update: scaleEx 1 to 0 (flash phase), then
                // scale 1 to 0 (visible shrink), then extra 1 to 0 (pause), roughly 20 updates
                // each before the state becomes removed.
                if (scaleEx > 0)
                    scaleEx -= 0.05f;
                else if (scale > 0)
                    scale -= 0.05f;

                if (scale <= 0)
                    extra -= 0.05f;

                if (extra <= 0)
                {
                    currentState = blockState.removed;
                    // Only extra is reset; scale and scaleEx stay where the shrink left them.
                    extra = 1f;
                }

                originalCol = col;
                // Two bands of scaleEx, 0.6 to 0.8 and 0.2 to 0.4, each give a white flash of a
                // few updates; outside them the drawn colour follows col.
                if (scaleEx > 0.6 && scaleEx < 0.8)
                {
                    originalCol = Color.White;
                }

                if (scaleEx > 0.2 && scaleEx < 0.4)
                {
                     originalCol = Color.White;
                }
            }
            else if (currentState == blockState.normal)
            {
                // A normal block grows back to full size at 0.05 per update, clamped at 1, so
                // setting setScale to 0 pops it in over 20 updates.
                if (scale < 1f)
                    scale += 0.05f;

                if (scale > 1f)
                    scale = 1f;
            }
        }


        /// <summary>
        /// Draw the block
        /// </summary>
        /// <param name="sBatch"></param>
        /// <param name="position">position of the centre of the block</param>
        /// <param name="connectorDirection">
        /// which frame of the connector graphic to use, based on whether
        /// this block is connected up to other blocks.
        /// </param>
        public void Draw(SpriteBatch sBatch, Rectangle position, int connectorDirection)
        {
            // Both origin axes use Width, treating each frame as a square with sides of Width.
            Vector2 origin = new Vector2(blocktex.Width / 2, blocktex.Width / 2);
                Rectangle? source = null;

            // Connector frames are stacked 45 px apart, e.g. direction 2 reads from y 90; the
            // sheet must be 45 px wide for frames to line up.
            if (connector)
                source = new Rectangle(0, 45 * connectorDirection, blocktex.Width, blocktex.Width);

            // choose which block to use
            Texture2D useThisTex = blocktex;

            // choose the colour of the block
            Color drawThisCol = originalCol;

            // Concrete replaces both texture and colour; Gray has no remap in getDisplayColour, so
            // it draws as plain gray.
            if (bConcrete == true)
            {
                useThisTex = concrete;
                drawThisCol = Color.Gray;
            }

            // display in a nicer colour if possible
            drawThisCol = getDisplayColour(drawThisCol);

            // draw the block
            sBatch.Draw(useThisTex, new Vector2(position.X, position.Y), source, drawThisCol, 0, origin, scale, SpriteEffects.None, 0);
            
                // if its a bomb, draw the count down to explosion        
            if (bBomb == true && currentState != blockState.removing && currentState != blockState.removed)
            {
                // The countdown is hidden once removal starts and drawn slightly up and left of
                // the centre.
                sBatch.DrawString(font, timeTillExplosion.ToString(), new Vector2(position.X - 5, position.Y - 10), Color.Black);
            }

            // if its a number block draw the dice
            if(isNumBlock == true && currentState != blockState.removed)
                sBatch.Draw(dice, new Vector2(position.X, position.Y), new Rectangle(0, (num-1) * 45, dice.Width, dice.Width), Color.White, 0, origin, scale, SpriteEffects.None, 1);
           
        }

        /// <summary>
        /// choose a display colour for the block
        /// </summary>
        /// <param name="drawThisCol">colour the game uses</param>
        /// <returns>which colour to display the block as</returns>
        private Color getDisplayColour(Color drawThisCol)
        {
            Color colToReturn = drawThisCol;

            // Exact equality: only the stock Blue, Red, Green and Purple values are remapped;
            // other colours, Yellow included, pass through.
            if (drawThisCol == Color.Blue)
                colToReturn = new Color(90, 90, 255);

           
            if (drawThisCol == Color.Red)
                colToReturn = new Color(255, 50, 50);
            

            if (drawThisCol == Color.Green)
                colToReturn = new Color(50, 255, 50);
         

            if (drawThisCol == Color.Purple)
                colToReturn = new Color(162, 69, 154);
            
            return colToReturn;
        }

        public blockState state { get { return currentState; } }

        public Texture2D texture { get { return blocktex; } }
        #endregion
    }
}
