/*
 * Endless mode built on PuzzleLink. It reuses the base game loop, works out stage and level from
 * linesServed on each update, adds colours at line thresholds, and ends the game once blocks are
 * pushed off the stage.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace LinkPop
{
    #region Endless
    public class Endless : PuzzleLink
    {
        public Endless(Game game): base(game) { }

        public override void Initialize()
        {
            base.Initialize();
        }

        public override Game1.Mode Update(GameTime gameTime)
        {
            Game1.Mode mode = base.Update(gameTime);

            // The base reports Stage_Attack, and this swaps it for Endless so the caller stays in
            // this mode.
            if (mode == Game1.Mode.Stage_Attack)
            {
                return Game1.Mode.Endless;
            }

            return mode;
        }
        internal override void modeSpecificUpdate()
        {
            int origStage = stage;
            int origLevel = level;

            if (linesServed >= 30)
                addColour(Color.Green);

            if (linesServed >= 90)
                addColour(Color.Yellow);

            if (linesServed >= 120)
                addColour(Color.Purple);

            // Stage runs from 1 to 6 within each block of 120 lines. At 250 lines, stage is 1,
            // level is 3 and blockAddAt is 8.7.
            stage = ((linesServed % 120) / 20) + 1;
            level = (linesServed / 120) + 1;

            blockAddAt = (float)(10 - level + (2.0 - stage * 0.3));

            // Reload media only when the stage or level has changed.
            if (origStage != stage || origLevel != level)
                loadStageMedia();

        }

        // no music for this mode
        internal override void addnewLine()
        {
            addnewLine(-1);
        }

        public override void pushedBlocksOffStage(List<RandomCollection> randoms, PuzzleBlock[,] theGrid, int xxPos, int yyPos)
        {
            isGameOver = true;
            gameOverTime = System.DateTime.Now;
            sound.muteCue(5);

            // Start the game-over cue only if it is absent or has finished, so repeated calls do
            // not restart it.
            if (sound.getCue(6) == null || !sound.getCue(6).IsPlaying)
                sound.newCue(6, "gameover");
        }
        #endregion
    }
}
