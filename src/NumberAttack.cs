using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace LinkPop
{
    /// <summary>
    /// Dice attack: lines carry dice, and linking dice wins or loses chips by their total
    /// (getDiceChipsWorth). The level is complete when diceChips reaches chipsTarget. A row pushed
    /// off the top costs chips instead of ending the game; going below zero chips ends it.
    /// </summary>
    public class NumberAttack : PuzzleLink
    {
        /// <summary>
        /// Chips lost for every row pushed off the top.
        /// </summary>
        const int rowOffCost = 10;

        SpriteFont punkSmall;

        public NumberAttack(Game game)
            : base(game)
        {
            ContentManager theLoader = new ContentManager(game.Services);
            theLoader.RootDirectory = "Content";
            punkSmall = theLoader.Load<SpriteFont>("punkSmall");
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Chips needed to complete the stage: 50 at level 1 stage 1, 225 at level 6 stage 3.
        /// </summary>
        int chipsTarget
        {
            get { return 25 * (level + stage); }
        }

        public override Game1.Mode Update(GameTime gameTime)
        {
            // Chip sprites fly across the screen and are dropped once they have left it.
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
            for (int i = chips.Count - 1; i >= 0; i--)
            {
                chips[i].Update(elapsed);
                if (chips[i].isFinished)
                {
                    chips.RemoveAt(i);
                }
            }

            // The base class reports Stage_Attack, which is mapped back to Dice_Attack so the game
            // stays in this mode.
            Game1.Mode baseMode = base.Update(gameTime);

            if (baseMode == Game1.Mode.Stage_Attack)
            {
                return Game1.Mode.Dice_Attack;
            }

            return baseMode;
        }

        internal override void modeSpecificUpdate()
        {
            if (diceChips < 0)
            {
                //bankrupt
                isGameOver = true;
                causedGameOver = 1;
                gameOverTime = DateTime.Now;
                GameOverText = "Bankrupt";
                sound.muteCue(5);
                if (sound.getCue(6) == null || !sound.getCue(6).IsPlaying)
                {
                    sound.newCue(6, "gameover");
                }
            }
            else if (diceChips >= chipsTarget)
            {
                isLevelComplete = true;
            }

            base.modeSpecificUpdate();
        }

        internal override void NextLevel(bool saveProgress)
        {
            base.NextLevel(false);

            // Reaching a new highest level unlocks it and flags the settings for saving. Level 7
            // is the ending.
            if (saveProgress && level < 7 && level > general.unlockedNumberLevels)
            {
                general.unlockedNumberLevels = level;
                shouldSaveSettings = true;
            }
        }

        // dice every other line
        internal override void addnewLine()
        {
            addnewLine(3);
        }

        /// <summary>
        /// A row going off the top costs chips rather than the game.
        /// </summary>
        public override void pushedBlocksOffStage(List<RandomCollection> randoms, PuzzleBlock[,] theGrid, int xxPos, int yyPos)
        {
            addPokerChips(-rowOffCost);
        }

        internal override void Draw(SpriteBatch sBatch, GameTime gameTime, float aspectRatio)
        {
            base.Draw(sBatch, gameTime, aspectRatio);

            string chipsText = "Chips: " + diceChips + " / " + chipsTarget;
            string diceText = "";
            string wonText = "";
            // dice holds the numbers of the last dice matched.
            if (dice.Count > 0)
            {
                int sum = 0;
                foreach (int d in dice)
                {
                    if (diceText != "")
                    {
                        diceText += " + ";
                    }
                    diceText += d;
                    sum += d;
                }
                diceText = "Dice: " + diceText + " = " + sum;
                wonText = "Chips won: " + getDiceChipsWorth(sum);
            }

            // Each label is drawn first in black, shifted by 3 pixels, and then in white, giving a
            // drop shadow.
            const int offset = 3;

            sBatch.DrawString(punkSmall, chipsText, new Vector2(xPos + 430 + offset, yPos + 300 + offset), Color.Black);
            sBatch.DrawString(punkSmall, diceText, new Vector2(xPos + 430 + offset, yPos + 350 + offset), Color.Black);
            sBatch.DrawString(punkSmall, wonText, new Vector2(xPos + 430 + offset, yPos + 400 + offset), Color.Black);

            sBatch.DrawString(punkSmall, chipsText, new Vector2(xPos + 430, yPos + 300), Color.White);
            sBatch.DrawString(punkSmall, diceText, new Vector2(xPos + 430, yPos + 350), Color.White);
            sBatch.DrawString(punkSmall, wonText, new Vector2(xPos + 430, yPos + 400), Color.White);

            foreach (PokerChip chip in chips)
            {
                chip.Draw(sBatch);
            }
        }
    }
}
