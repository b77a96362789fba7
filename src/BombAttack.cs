/*
 * Runs the bomb-defusing mode on top of PuzzleLink: each stage needs 2 + 2×stage disarmed bombs,
 * and each frame in which a bomb's countdown runs out costs one life. Update checks the bomb count
 * and lives before handing off to the base update. It reports the base's Stage_Attack mode as
 * Bomb_Attack. NextLevel advances stage and level, grants a life, and rebuilds the board through
 * loadStageMedia and NewGame. NewGame also restarts the level's music on sound cue 5.
 */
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
    public class BombAttack : PuzzleLink
    {
        /// <summary>
        /// Lives carry over between stages; NextLevel adds one for each stage cleared.
        /// </summary>
        int lives = 2;
        int bombsDisarmed = 0;

        SpriteFont fontForBombTimer;
        SpriteFont punkSmall;

        public BombAttack(Game game)
            : base(game)
        {
            lives = 2;
            // After the fourth stage, NextLevel wraps stage back to 1 and moves on to the next
            // level.
            stagesInALevel = 4;

            ContentManager theLoader = new ContentManager(game.Services);

            theLoader.RootDirectory = "Content";
            fontForBombTimer = theLoader.Load<SpriteFont>("myFont");
            punkSmall = theLoader.Load<SpriteFont>("punkSmall");

        }
        
        public override void Initialize()
        {
 	        base.Initialize();
        }
        
        public override Game1.Mode Update(GameTime gameTime)
        {

            // The target grows with the stage: stage 1 needs 4 disarmed bombs and stage 4 needs
            // 10. Draw subtracts bombsDisarmed from the same expression to show how many remain.
            if (bombsDisarmed >= 2 + stage*2)
                isLevelComplete = true;

            if (isLevelComplete)
                LevelComplete();

            // Game over mutes the level music on cue 5. It starts the game-over sound on cue 6
            // only when that cue is missing or has stopped, so later frames do not restart it.
            if (lives <= 0)
            {
                //Warning sound
                sound.muteCue(5);
                if (sound.getCue(6) == null || !sound.getCue(6).IsPlaying)
                    sound.newCue(6, "gameover");

                // The restart wait counts from the frame the game ended.
                if (!isGameOver)
                    gameOverTime = System.DateTime.Now;
                isGameOver = true;
            }


            Game1.Mode baseMode = base.Update(gameTime);

            // Keeps the returned mode on this bomb mode instead of the base class's stage mode.
            if (baseMode == Game1.Mode.Stage_Attack)
                return Game1.Mode.Bomb_Attack;

            return baseMode;
        }

        internal override void NextLevel(bool saveProgress)
        {
            if (general.audioEnabled)
                sound.unMuteCue(5);

            sound.stopCue(1);
            sound.stopCue(6);

            isLevelComplete = false;
            isLevelFullyComplete = false;

            lives++;
            stage++;
            bombsDisarmed = 0;

            if (stage > stagesInALevel)
            {
                stage = 1;
                level++;
            }

            // From level 7 on, the method returns before unlocking, loading media or starting a
            // new board, with the flags and counters already reset.
            if (level >= 7)
            {
                return;
            }

            // Only a level above the stored unlock raises it and marks the settings for saving.
            if (level > general.unlockedBombLevels)
            {
                shouldSaveSettings = true;
                general.unlockedBombLevels = level;
            }

            //Setup board for new colour
            loadStageMedia();            
            NewGame();
        }

        internal override void Draw(SpriteBatch sBatch, GameTime gameTime, float aspectRatio)
        {
            base.Draw(sBatch, gameTime,aspectRatio);

            // Each label is drawn twice: first a black copy shifted 3 pixels right and down, then
            // the white copy on top, giving a drop shadow.
            const int offset = 3;

            //Lives
            sBatch.DrawString(punkSmall, "Lives: " + lives,
            new Vector2(xPos + 430+offset, yPos + 300+offset), Color.Black);
            sBatch.DrawString(punkSmall, "Bombs: " + (2 + stage * 2 - bombsDisarmed),
            new Vector2(xPos + 430+offset, yPos + 350+offset), Color.Black);

            sBatch.DrawString(punkSmall, "Lives: " + lives,
            new Vector2(xPos + 430, yPos + 300), Color.White);
            sBatch.DrawString(punkSmall, "Bombs: " + (2 + stage * 2 - bombsDisarmed),
            new Vector2(xPos + 430, yPos + 350), Color.White);
        }

        internal override void addnewLine()
        {
            addnewLine(2);
        }

        internal override void modeSpecificUpdate()
        {
            //check for bomb explosions
            bool bombExploded = false;

            for (int i = 0; i < 9; i++)
            {
                for (int j = 0; j < 10; j++)
                {
                    // Scans a 9 by 10 range of the grid; a bomb whose countdown has gone below
                    // zero is removed and exploded in place.
                    if (grid[i, j] != null && grid[i, j].bomb && grid[i, j].timeTillExplosion < 0)
                    {
                        grid[i, j].RemoveBlock();
                        bombExploded = true;
                        explodeAt(i, j);
                    }
                }
            }

            // Lives drop by one for a frame with any explosion, however many bombs went off in it.
            if (bombExploded)
                lives--;
        }

        internal override void disarmedBomb(int i, int j)
        {
            bombsDisarmed++;
            base.disarmedBomb(i, j); //Update PuzzleLink Stuff
        }

        public override void pushedBlocksOffStage(List<RandomCollection> randoms, PuzzleBlock[,] theGrid, int xxPos, int yyPos)
        {

        }

        internal override void ResetLives()
        {
            lives = 3;
        }

        internal override void NewGame()
        {
            sound.stopCue(5);
            // The track is named after the current level, so level 3 plays LinkPop3; the old cue
            // is stopped before the base resets the board.
            sound.newCue(5, "LinkPop" + level);
            base.NewGame();
        }


    }
}
