using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace LinkPop
{
    /// <summary>
    /// Line attack: lines come without the stage-clear blocks. Once clearLineAt lines have been
    /// served the Clear Line rises one row for every further line, and the level is complete when
    /// no block stands above it. Blocks pushed off the top still end the game.
    /// </summary>
    public class LineAttack : PuzzleLink
    {
        Texture2D clearLine;

        public LineAttack(Game game)
            : base(game)
        {
            ContentManager theLoader = new ContentManager(game.Services);
            theLoader.RootDirectory = "Content";
            clearLine = theLoader.Load<Texture2D>("clearline");
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Lines served before the Clear Line comes on screen. It grows with level and stage, so
        /// the line starts further down the more you play: 10 at level 1 stage 1, 45 at level 6
        /// stage 3.
        /// </summary>
        int clearLineAt
        {
            get { return 5 * (level + stage); }
        }

        public override Game1.Mode Update(GameTime gameTime)
        {
            // The base class reports Stage_Attack, which is mapped back to Line_Attack so the game
            // stays in this mode.
            Game1.Mode baseMode = base.Update(gameTime);

            if (baseMode == Game1.Mode.Stage_Attack)
            {
                return Game1.Mode.Line_Attack;
            }

            return baseMode;
        }

        internal override void modeSpecificUpdate()
        {
            // The tutorial's test: the lines served past the Clear Line outnumber the rows still
            // holding blocks, so none stands above the line.
            if (!isLevelComplete && linesServed - clearLineAt > currentLines())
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
            if (saveProgress && level < 7 && level > general.unlockedLineLevels)
            {
                general.unlockedLineLevels = level;
                shouldSaveSettings = true;
            }
        }

        // no clear blocks in this mode
        internal override void addnewLine()
        {
            addnewLine(0);
        }

        internal override void Draw(SpriteBatch sBatch, GameTime gameTime, float aspectRatio)
        {
            base.Draw(sBatch, gameTime, aspectRatio);

            // Drawn as the tutorial draws it: off screen until linesServed passes clearLineAt,
            // then 45 pixels higher for every line served past it, counted from 14 rows down.
            if (linesServed >= clearLineAt + 1)
            {
                sBatch.Draw(clearLine, new Rectangle(xPos - 75, yPos - 78 + (45 * (14 - (linesServed - clearLineAt))),
                    clearLine.Width, clearLine.Height), Color.White);
            }
        }
    }
}
