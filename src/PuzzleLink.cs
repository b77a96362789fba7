/*
 * Runs one player's board of a block-linking puzzle as an XNA GameComponent: a 9 by 11 grid that
 * new lines push up from row 0, with a cursor that drops connectors onto the column tops. Each
 * frame Update animates blocks, empties removed cells, lets blocks fall through DropDownBlocks and
 * the recursive COMBO, adds lines on a timer and reads input. Draw paints the board and HUD, then
 * Draw2 paints the overlays and the avatar. fireConnector flood-fills same-colour groups and
 * removes them when a connector joins two separate ones. Combos raise multiplier, which becomes a
 * read-once punishment once the board settles.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace LinkPop
{
    /// <summary>
    /// Derived modes change behaviour through the virtual hooks (SetUpPositions, NewGame,
    /// addnewLines, modeSpecificUpdate, ResetLives, pushedBlocksOffStage and others). Overloads
    /// that take an explicit grid and colour apply the same rules to another grid, with score and
    /// multiplier routed by comparing that grid against grid.
    /// </summary>
    public class PuzzleLink : GameComponent
    {
        /// <summary>
        /// Static, so every PuzzleLink instance shares this one board origin, and SetUpPositions in
        /// any instance moves all of them. A cell (i, j) is drawn at (xPos + 45i, yPos + 45(11 -
        /// j)), so column 0 row 0 lands at (470, 615) with these defaults.
        /// </summary>
        static public int xPos = 470, yPos = 120;

        /// <summary>
        /// Queue of garbage units, each 3, 2 or 1, filled by Update from its punishment argument
        /// and consumed front first by dealPunishment.
        /// </summary>
        public List<int> punishments = new List<int>();
        /// <summary>
        /// Value of linesServed at which addnewLine(1) puts White level-clear blocks into the new
        /// line; NextLevel sets it to 10 + 10 * stage.
        /// </summary>
        int clearBlocksAt = 10;
        

        //BG
        public PauseMenu pause, gameOver;
        public Texture2D background;
        /// <summary>
        /// Alpha of the oldPaper overlay in Draw2, stepped by 2 per call between about 60 and 200,
        /// or up to 255 on the last stage's completion; it also sizes the completion banner through
        /// titleFontGrow.
        /// </summary>
        int bgOpacity = 255;

        //xbox
        GamePadRumble rumble;

        //sound
        public Sound sound;

        //game units
        Random generator = new Random();
        /// <summary>
        /// Seconds between automatic new lines; NextLevel sets it to 10 - level, so level 3 adds a
        /// line every 7 seconds.
        /// </summary>
        public float blockAddAt = 6;

        //levelstart
        protected bool isLevelStart = true;
        /// <summary>
        /// Time spent in the two-second READY/GO intro; Draw2 switches the text to GO after 1.4
        /// seconds.
        /// </summary>
        float levelStartTimer = 0;
        /// <summary>
        /// While set, Draw2 shows the level's title and quote, automatic lines wait, and an A or Z
        /// press only clears this flag; NextLevel sets it on each stage 1.
        /// </summary>
        public bool isLevelStartQuote = false;

        //tools to help reuse class
        public int causedGameOver;

        //graphics
        Texture2D triangle, moon, star, happy, normal, lightning, circle, puzzleBlockPlayer, bomb, diceTex;
        public Texture2D concreteTex;
        Texture2D guide, oldPaper, pokerChip;
        public Texture2D playArea, bgChar;
        Texture2D brickWall, connector, levelComplete, stageComplete;
        /// <summary>
        /// Same ContentManager as theLoader, so loadStageMedia and derived modes load through the
        /// one content root.
        /// </summary>
        public ContentManager globalLoader;
        SpriteFont tempFont, fontForBombTimer, fontStampSmall, fontStampLarge, punkSmall;

        //buttonpress 
        float xDeadZone = 0.5f, yDeadZone = 0.5f;
        /// <summary>
        /// Seconds since input was last acted on; updateKeyboard reads buttons only once this
        /// passes 0.25, and sets it to 10 on release so the next press acts at once.
        /// </summary>
        public float mButtonElapsed = 0;
        /// <summary>
        /// How long the latched key or button has been held; past 0.2 seconds the latch clears so a
        /// held direction repeats.
        /// </summary>
        float mButtonHeldElapsed = 0;
        /// <summary>
        /// Last accepted key, used as a latch so a held key acts once until released or held past
        /// the repeat time; Keys.None means nothing is latched.
        /// </summary>
        Keys lastKeyPressed;
        /// <summary>
        /// Button counterpart of lastKeyPressed; Buttons.BigButton serves as the nothing-latched
        /// value.
        /// </summary>
        Buttons lastButtonPressed;

        //the game
        public PuzzleBlock[,] grid;
        /// <summary>
        /// Colours that new blocks are drawn from, rebuilt by NewGame for the level; addnewLine's
        /// run limit needs at least two entries to reroll.
        /// </summary>
        public List<Color> colours;
        /// <summary>
        /// Cursor column, kept in 0 to 8 by updateKeyboard; fireConnector drops into this column.
        /// </summary>
        protected int playerPosition = 0;
        /// <summary>
        /// Colour of the connector chain being built; null means the next connector takes the
        /// colour of the block it lands on. It returns to null whenever connectors are cleared or
        /// blocks drop.
        /// </summary>
        Color? currentConnectorColour = null;
        /// <summary>
        /// Lines added since NewGame; compared with clearBlocksAt and used for the bomb and dice
        /// cadence in addnewLine.
        /// </summary>
        public int linesServed = 0;

        //level mode
        public bool isLevelComplete = false, isLevelFullyComplete = false;
        /// <summary>
        /// True while any block is in its removing state or during the level intro; it blocks
        /// firing, clearing, manual and automatic lines, and the line timer.
        /// </summary>
        bool waitingToDrop = false;
        /// <summary>
        /// Set when settings or unlocked levels change, and exposed through saveSettings for the
        /// owner to act on and reset.
        /// </summary>
        protected bool shouldSaveSettings = false;
        /// <summary>
        /// Lets the combo cue start at most once per COMBO chain within one Update; Update clears
        /// it each frame.
        /// </summary>
        bool playingComboSound = false;
        /// <summary>
        /// When false, fireConnector still places connectors but never removes a group.
        /// </summary>
        public bool chainLinksAsNormal = true;

        /// <summary>
        /// startedLevel is the level a Restart returns to; noDrops counts consecutive Updates in
        /// which removed blocks were cleared and the board dropped.
        /// </summary>
        int startedLevel, noDrops = 0;
        /// <summary>
        /// Multiplier captured when the board settles, handed out once through getPunishment.
        /// </summary>
        int punishToTheForceOf = 0;

        /// <summary>
        /// Seconds since the last line was added; addnewLine zeroes it and Update advances it only
        /// while nothing is removing.
        /// </summary>
        float blocksTimer = 0;
        /// <summary>
        /// Row at which LevelComplete starts the celebrate animation, picked at random once per
        /// clear-out; -1 means not yet picked.
        /// </summary>
        int levelCelebrateAt = -1;
        public bool isGameOver = false;
        bool levelCelebrate = false;
        /// <summary>
        /// Position within the rumble pulse cycle, advanced in Draw while any column reaches row 8.
        /// </summary>
        float rumbleTimer = 0;

        /// <summary>
        /// Headline of the game-over overlay; Draw2 replaces it with a winner line in two-player
        /// mode.
        /// </summary>
        public string GameOverText = "Game Over";
        /// <summary>
        /// Time the game ended; Restart is ignored until two seconds after it.
        /// </summary>
        public DateTime gameOverTime = DateTime.Now;

        /// <summary>
        /// Committed score; points from a chain collect in scoreToAdd and move here only when the
        /// board settles.
        /// </summary>
        int scoreTotal = 0;
        public int scoreTotalPlayerTwo = 0;
        /// <summary>
        /// Pending points for grid, added by addToScore and committed by Update once no block is
        /// removing.
        /// </summary>
        int scoreToAdd = 0;
        /// <summary>
        /// Pending points for any other grid passed to addToScore.
        /// </summary>
        public int scoreToPlayerTwo = 0;
        /// <summary>
        /// Best score known; set by setHighScore and raised in Draw2 when a game ends at or above
        /// it.
        /// </summary>
        int currentHighScore = 0;

        //diceRoll
        int multiplier = 1;
        /// <summary>
        /// Combo multiplier for grids other than grid, raised by COMBO and reset to 1 in NewGame.
        /// </summary>
        public int multiplierPlayerTwo;
        /// <summary>
        /// Numbers of the dice blocks removed by the latest link; emptied while summing and
        /// refilled as each one is removed.
        /// </summary>
        public List<int> dice = new List<int>();
        /// <summary>
        /// Chip sprites added by addPokerChips, one per chip gained or lost.
        /// </summary>
        public List<PokerChip> chips = new List<PokerChip>();
        /// <summary>
        /// Running chip balance; addPokerChips adds its argument, which can be negative.
        /// </summary>
        public int diceChips = 0;

        //particle effects //two player
        ExplosionParticleSystem explosion;
        /// <summary>
        /// Smoke marks concrete being stripped and bombs being disarmed; explosion is fed by
        /// explodeAt.
        /// </summary>
        ExplosionSmokeParticleSystem smoke;

        //animation blending
        bool avatarIdle = true;

        /// <summary>
        /// Drives the avatar's pose; Update picks a random stand animation whenever one finishes,
        /// and game events call Play with reactions.
        /// </summary>
        AvatarAnimationBlendingSample.AvatarBlendedAnimation blendedAnimation;
        AvatarRenderer avRenderer;
        /// <summary>
        /// The signed-in player's avatar on controllerInUse, or a random one; Draw chooses male or
        /// female reactions from its body type.
        /// </summary>
        AvatarDescription avDesc;
        AvatarAnimation avAnimation; //plays single animation, can show all of them

        //Loader
        ContentManager theLoader;
        GraphicsDevice theDevice;

        //simple particle engine
        ParticleSystem partSys;

        //levels/stages
        public int level = 1, stage = 1;
        /// <summary>
        /// Stages per level; NextLevel rolls over to the next level past this, and Draw2 uses the
        /// last stage to choose the level banner.
        /// </summary>
        protected int stagesInALevel = 3;

        /// <summary>
        /// Title and quote per level, indexed directly by level in Draw2; entries 1 to 6 match the
        /// playable levels, since Update ends play at level 7.
        /// </summary>
        string[] title = new string[8];
        string[] quotes = new string[8];

        /// <summary>
        /// Effect collections for cleared or topped-out blocks, updated in Update and drawn in
        /// Draw; stars is handled the same way.
        /// </summary>
        List<RandomCollection> blocks = new List<RandomCollection>();
        List<RandomCollection> stars = new List<RandomCollection>();

        /// <summary>
        /// Loads every texture and font up front, builds the pause and game-over menus and picks
        /// the avatar, then calls NewGame so grid exists before the first Update. setUpPauseMenu,
        /// NewGame and SetUpPositions are virtual, and a virtual call from a C# constructor runs
        /// the derived override before the derived constructor body, so overrides must not rely on
        /// fields that body sets.
        /// </summary>
        public PuzzleLink(Game game) : base(game)
        {
            // A ContentManager of its own, rooted at Content.
            theLoader = new ContentManager(game.Services);
            theDevice = game.GraphicsDevice;
            theLoader.RootDirectory = "Content";
            globalLoader = theLoader;


            pause = new PauseMenu(theDevice, theLoader);
            setUpPauseMenu();

            // The three-argument PauseMenu form builds the game-over menu, which offers Restart
            // and Quit.
            gameOver = new PauseMenu(theDevice, theLoader, null);
            gameOver.addToMenu(PauseMenu.action.Restart, theLoader.Load<Texture2D>("restart"));
            gameOver.addToMenu(PauseMenu.action.Quit_To_Menu, theLoader.Load<Texture2D>("quit"));

            triangle = theLoader.Load<Texture2D>("puzzleBlockTriangle");
            moon = theLoader.Load<Texture2D>("puzzleBlockMoon");
            star = theLoader.Load<Texture2D>("puzzleBlockStar");
            happy = theLoader.Load<Texture2D>("puzzleBlockHappy");
            lightning = theLoader.Load<Texture2D>("puzzleBlockLightening");
            bomb = theLoader.Load<Texture2D>("puzzleBlockBomb");
            normal = theLoader.Load<Texture2D>("puzzleBlock");
            circle = theLoader.Load<Texture2D>("puzzleBlockCircle");
            concreteTex = theLoader.Load<Texture2D>("puzzleBlockConcrete");

            puzzleBlockPlayer = theLoader.Load<Texture2D>("puzzleBlockPlayer");
            connector = theLoader.Load<Texture2D>("connector");
            pokerChip = theLoader.Load<Texture2D>("pokerChip");
            playArea = theLoader.Load<Texture2D>("playArea");
            brickWall = theLoader.Load<Texture2D>("brickWall");
            levelComplete = theLoader.Load<Texture2D>("puzzleLinkLevelComplete");
            stageComplete = theLoader.Load<Texture2D>("stageComplete");

            fontForBombTimer = theLoader.Load<SpriteFont>("myFont");
            fontStampSmall = theLoader.Load<SpriteFont>("fontStampSmall");
            fontStampLarge = theLoader.Load<SpriteFont>("fontStampLarge");
            punkSmall = theLoader.Load<SpriteFont>("punkSmall");

            guide = theLoader.Load<Texture2D>("guide");
            diceTex = theLoader.Load<Texture2D>("dice");
            oldPaper = theLoader.Load<Texture2D>("oldpaper1");

            explosion = new ExplosionParticleSystem(game, 2);
            smoke = new ExplosionSmokeParticleSystem(game, 2);

            sound = new Sound(7);

            // Rumble targets controllerInUse; Draw swaps it to player1 in two-player mode.
            rumble = new GamePadRumble(general.controllerInUse);

            // avDesc starts null in a new instance, so this branch runs during construction.
            if (avDesc == null)
            {
                // Uses the avatar of the gamer signed in on controllerInUse when any gamer is
                // signed in, else a random avatar.
                if (Microsoft.Xna.Framework.GamerServices.Gamer.SignedInGamers.Count > 0 && Gamer.SignedInGamers[general.controllerInUse] != null)
                {
                    avDesc = Gamer.SignedInGamers[general.controllerInUse].Avatar;
                }
                else
                {
                    avDesc = AvatarDescription.CreateRandom();

                }
                avRenderer =
                    new AvatarRenderer(avDesc);
                blendedAnimation =
                    new AvatarAnimationBlendingSample.AvatarBlendedAnimation(new AvatarAnimation(AvatarAnimationPreset.Stand0));
                changeAvatarLighting();
            }

            title[0] = "The ";
            title[1] = "The Homeless";
            title[2] = "The Poor";
            title[3] = "The Desolate";
            title[4] = "The Authority";
            title[5] = "The Rich";
            title[6] = "The Leader";
            title[7] = "";

            quotes[0] = "to err is to be human";
            quotes[1] = @"""We think sometimes that poverty is only being hungry, naked and homeless.
The poverty of being unwanted, unloved and uncared for is the greatest poverty.""
 - Mother Teresa of Calcutta";
            quotes[2] = @"""The rich would have to eat money if the poor did not provide food.""
 - Russian Proverb";
            quotes[3] = @"""No soul is desolate as long as there is a human being
for whom it can feel trust and reverence.""
 - T.S. Eliot";
            quotes[4] = @"""Authority founded on injustice is never of long duration.""
 - Seneca";
            quotes[5] = @"""No man is rich enough to buy back his past.""
 - Oscar Wilde";
            quotes[6] = @"""The ear of the leader must ring with the voices of the people.""
 - Woodrow T. Wilson";
            quotes[7] = "";

            GameOverText = "Game Over";
            // NewGame runs last, so the first board uses the default level 1 palette.
            NewGame();
        }



        /// <summary>
        /// Adds Return, Quit and Music entries; virtual so derived modes can offer another set, and
        /// Update also handles a Background action.
        /// </summary>
        public virtual void setUpPauseMenu()
        {
            pause.addToMenu(PauseMenu.action.Return_To_Game, theLoader.Load<Texture2D>("returnToGame"));
            pause.addToMenu(PauseMenu.action.Quit_To_Menu, theLoader.Load<Texture2D>("quit"));
            pause.addToMenu(PauseMenu.action.Music, theLoader.Load<Texture2D>("music"));
        }

        /// <summary>
        /// Appends a colour to colours unless an equal one is already there, so repeated calls keep
        /// entries distinct.
        /// </summary>
        public void addColour(Color newCol)
        {
            bool addNewColour = true;

            foreach (Color c in colours)
            {
                if (c == newCol)
                {
                    addNewColour = false;
                    break;
                }
            }
            if (addNewColour)
            {
                colours.Add(newCol);
            }
        }

        /// <summary>
        /// Resets the shared board origin; derived modes override this to place their board
        /// elsewhere.
        /// </summary>
        internal virtual void SetUpPositions()
        {
            xPos = 470;
            yPos = 120;
        }

        /// <summary>
        /// Clears pending scores, multipliers, dice chips and queued garbage, removes connectors
        /// and makes an empty 9 by 11 grid, then picks the palette from level and adds four
        /// starting lines. It leaves scoreTotal, level and stage alone, so the running score
        /// carries across stages.
        /// </summary>
        internal virtual void NewGame()
        {
            SetUpPositions();

            scoreToAdd = 0;
            scoreToPlayerTwo = 0;
            multiplier = 1;
            multiplierPlayerTwo = 1;
            linesServed = 0;
            diceChips = 0;


            punishments = new List<int>();

            // Runs before the new grid is made so the chain colour resets; on first construction
            // grid is still null and the overload skips the scan.
            removeAllConnectors();
            grid = new PuzzleBlock[9, 11];
            colours = new List<Color>();

            colours.Add(Color.Blue);
            colours.Add(Color.Red);
            // level 1 plays with three colours, level 2 adds Yellow, and level 3 and above add
            // Purple for five.
            if (level >= 1)
            {
                colours.Add(Color.Green);
            }
            if (level >= 2)
            {
                colours.Add(Color.Yellow);
            }
            if (level >= 3)
            {
                colours.Add(Color.Purple);
            }

            // Goes through the virtual addnewLine, which also advances linesServed to 4 and zeroes
            // the line timer.
            for (int j = 0; j < 4; j++)
            {
                addnewLine();
            }
        }

        //getCorrectionTextureFromColour
        private Texture2D getTexFromCol(Color newCol)
        {
            // Maps each block colour to its symbol texture, with White as the level-clear block
            // and LightGray as the bomb; any other colour, Ivory dice blocks included, gets the
            // plain block texture.
            if (newCol == Color.Red)
            {
                return star;
            }
            else if (newCol == Color.Blue)
            {
                return moon;
            }
            else if (newCol == Color.Green)
            {
                return triangle;
            }
            else if (newCol == Color.Yellow)
            {
                return lightning;
            }
            else if (newCol == Color.Purple)
            {
                return circle;
            }
            else if (newCol == Color.White)
            {
                return happy;
            }
            else if (newCol == Color.LightGray)
            {
                return bomb;
            }
            return normal;
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Single-player entry with no incoming punishment.
        /// </summary>
        public virtual Game1.Mode Update(GameTime gameTime)
        {
            return Update(gameTime, 0, false);
        }

        /// <summary>
        /// Per-frame step returning Stage_Attack to stay, Main_Menu after Quit, Ending once level
        /// reaches 7, or Purchase in trial mode past level 2. The punishment argument is split into
        /// garbage units before the pause check, so it is queued even while paused. Only one of the
        /// pause menu, the game-over menu or the live board is processed per call, in that order.
        /// </summary>
        public virtual Game1.Mode Update(GameTime gameTime, int punishment, bool isTwoPlayer)
        {
            sound.Update((float)gameTime.ElapsedGameTime.TotalSeconds);

            // Opening the system guide forces the pause menu so play stops behind it.
            if (Guide.IsVisible)
            {
                pause.show = true;
            }

            // Level 7 is reached by NextLevel after the last stage of level 6; cue 5 stops and the
            // owner is told to switch to the ending.
            if (level >= 7)
            {
                sound.stopCue(5);
                return Game1.Mode.Ending;
            }

            foreach (RandomCollection rc in blocks)
            {
                rc.Update((float)gameTime.ElapsedGameTime.TotalSeconds);
            }

            foreach (RandomCollection rc in stars)
            {
                rc.Update((float)gameTime.ElapsedGameTime.TotalSeconds);
            }

            // While the level clears, one star effect is added on every frame.
            if (isLevelComplete || isLevelFullyComplete)
            {
                blocks.Add(new RandomCollection(theDevice, theLoader, "star", Color.White, 1,
                    new Vector2(640, 720),
                    generator.Next(), 2)
                    );
            }

            // The split is 3-line units from punishment / 3, then the remainder as one 2-line or
            // one 1-line unit. For example, a value of 8 becomes 7, giving two 3s and one 1.
            punishment = punishment - 1;

            //STAGEATTACK
            if (punishment > 0)
            {
                // With an incoming value of 6, punishment is 5 here: 5 / 3 gives one 3-line unit,
                // 5 % 3 is 2 so one 2-line unit, and 2 % 2 leaves no 1-line unit. An incoming 1, a
                // chain with no combo, becomes 0 and queues nothing.
                int threeLineUses = punishment / 3;
                int twoLineUses = punishment % 3 / 2;
                int oneLineUses = punishment % 3 % 2;

                for (int i = 0; i < threeLineUses; i++)
                {
                    punishments.Add(3);
                }
                for (int j = 0; j < twoLineUses; j++)
                {
                    punishments.Add(2);
                }
                for (int k = 0; k < oneLineUses; k++)
                {
                    punishments.Add(1);
                }
            }


            // Default result keeps the caller in this mode.
            Game1.Mode nextMode = Game1.Mode.Stage_Attack;
            // Cleared each frame so the first COMBO of this Update may start the combo cue.
            playingComboSound = false;

            //trial mode quick start menu
            if (Guide.IsTrialMode && level > 2 && !isTwoPlayer)
            {
                pause.show = false;
                sound.stopCue(5);
                return Game1.Mode.Purchase;
            }

            float seconds = (float)gameTime.ElapsedGameTime.TotalSeconds;
            rumble.Update(ref seconds);

            // Holds waitingToDrop during the two-second intro, then ends isLevelStart; the intro
            // timer does not run while the start quote is showing.
            if (isLevelStart && !isLevelStartQuote)
            {
                waitingToDrop = true;
                levelStartTimer = levelStartTimer + (float)gameTime.ElapsedGameTime.TotalSeconds;

                if (levelStartTimer > 2)
                {
                    isLevelStart = false;
                    levelStartTimer = 0;
                }
            }

            // Pause menu actions: Quit stops all cues and returns Main_Menu, while Music and
            // Background flip the general flags and mark settings for saving.
            if (pause.show)
            {
                PauseMenu.action c = pause.Update((float)gameTime.ElapsedGameTime.TotalSeconds);
                if (c == PauseMenu.action.Quit_To_Menu)
                {
                    nextMode = Game1.Mode.Main_Menu;
                    sound.stopAllCues();
                }
                else if (c == PauseMenu.action.Return_To_Game)
                {
                    pause.show = false;
                }
                else if (c == PauseMenu.action.Music)
                {
                    // Music mutes or unmutes cue 5, which NextLevel loads from LinkPop plus the
                    // level, and records the choice in general.audioEnabled.
                    shouldSaveSettings = true;
                    if (general.audioEnabled)
                    {
                        general.audioEnabled = false;
                        sound.muteCue(5);
                    }
                    else
                    {
                        general.audioEnabled = true;
                        sound.unMuteCue(5);
                    }
                }
                else if (c == PauseMenu.action.Background)
                {
                    shouldSaveSettings = true;
                    if (general.displayBackground)
                    {
                        general.displayBackground = false;
                    }
                    else
                    {
                        general.displayBackground = true;
                    }
                    changeAvatarLighting();
                }
            }
            else if(isGameOver)
            {
                // Game over: effects keep playing and only the game-over menu is read.
                explosion.Update(gameTime);
                smoke.Update(gameTime);

                PauseMenu.action c = gameOver.Update((float)gameTime.ElapsedGameTime.TotalSeconds);
                if (c == PauseMenu.action.Quit_To_Menu)
                {
                    nextMode = Game1.Mode.Main_Menu;
                    sound.stopAllCues();
                }
                else if (c == PauseMenu.action.Restart && DateTime.Now > gameOverTime.AddSeconds(2))
                {
                    // Restart returns to the starting level at stage 1 with zero score, restarts
                    // cue 5 if audio is on, stops cues 1 and 6, lets a derived mode reset lives,
                    // and rebuilds the board.
                    isGameOver = false;
                    scoreTotal = 0;
                    level = startedLevel;
                    stage = 1;
                    if (general.audioEnabled)
                    {
                        sound.unMuteCue(5);
                    }
                    sound.stopCue(1);
                    sound.stopCue(6);
                    ResetLives();
                    NewGame();
                }
            }
            else
            {//if not paused then update and check keyboard

                // Live play. waitingToDrop is rebuilt from the blocks each frame, so the intro's
                // value does not carry into this branch.
                bool shouldDrop = false;
                waitingToDrop = false;
                //need to check each block has stopped its "flipping"
                for (int i = 0; i < 9; i++)
                {
                    for (int j = 0; j < 11; j++)
                    {

                        // Each block animates; a removed one leaves its cell here, and any removed
                        // cell triggers one drop pass this frame.
                        if (grid[i, j] != null)
                        {
                            grid[i, j].Update(gameTime);
                            if (grid[i, j].state == PuzzleBlock.blockState.removing)
                            {
                                waitingToDrop = true;
                            }
                            if (grid[i, j].state == PuzzleBlock.blockState.removed)
                            {
                                shouldDrop = true;
                                grid[i, j] = null;
                            }
                        }
                    }
                }

                // The drop pass removes connectors, lets blocks fall and may start combos; its
                // null result also ends the current chain colour.
                if (shouldDrop)
                {
                    currentConnectorColour = DropDownBlocks();
                    noDrops++;
                }
                else if (!waitingToDrop)
                {//nothing dropped bc already dropped, now add score + punish
                    // Board settled: the chain's multiplier becomes the outgoing punishment,
                    // pending points are committed and multiplier returns to 1. A chain that
                    // raised multiplier to 3 gives getPunishment a 3, which, passed to Update as
                    // punishment, becomes 2 and queues one 2-line unit.
                    punishToTheForceOf = multiplier;
                    multiplier = 1;
                    scoreTotal = scoreTotal + scoreToAdd;
                    scoreToAdd = 0;
                    noDrops = 0;
                }



                // Garbage arrives only on a frame where blocks were cleared and dropped, nothing
                // is left removing, and four or more such frames have come in a row; each time one
                // queued unit is delivered.
                if (shouldDrop && !waitingToDrop && noDrops >= 4)
                {//in this case more blocks should be dropped but none are marked to be removed
                    dealPunishment();
                }


                // The base version clears the board row by row once isLevelComplete is set.
                modeSpecificUpdate();

                // Automatic lines wait for the start quote, running removals, level completion and
                // game over.
                if (blocksTimer >= blockAddAt && !isLevelComplete && !isGameOver && !waitingToDrop && !isLevelStartQuote)
                {
                    addnewLines();
                }

                // The line timer pauses while blocks are removing.
                if (!waitingToDrop)
                {
                    blocksTimer = blocksTimer + (float)gameTime.ElapsedGameTime.TotalSeconds;
                }

                // Input is read after the board updates, so a connector fired this frame meets the
                // grid as this frame left it.
                updateKeyboard(gameTime);

                base.Update(gameTime);
                explosion.Update(gameTime);
                smoke.Update(gameTime);

                if (blendedAnimation.FinishedAnimation) // if the animation hasnt changed the animation repeats
                {
                    avatarIdle = true;
                    int stimulus = generator.Next();
                    // Picks one of the eight stand animations.
                    if (stimulus % 8 == 0)
                    {
                        blendedAnimation.Play(new AvatarAnimation(AvatarAnimationPreset.Stand0));
                    }
                    if (stimulus % 8 == 1)
                    {
                        blendedAnimation.Play(new AvatarAnimation(AvatarAnimationPreset.Stand1));
                    }
                    if (stimulus % 8 == 2)
                    {
                        blendedAnimation.Play(new AvatarAnimation(AvatarAnimationPreset.Stand2));
                    }
                    if (stimulus % 8 == 3)
                    {
                        blendedAnimation.Play(new AvatarAnimation(AvatarAnimationPreset.Stand3));
                    }
                    if (stimulus % 8 == 4)
                    {
                        blendedAnimation.Play(new AvatarAnimation(AvatarAnimationPreset.Stand4));
                    }
                    if (stimulus % 8 == 5)
                    {
                        blendedAnimation.Play(new AvatarAnimation(AvatarAnimationPreset.Stand5));
                    }
                    if (stimulus % 8 == 6)
                    {
                        blendedAnimation.Play(new AvatarAnimation(AvatarAnimationPreset.Stand6));
                    }
                    if (stimulus % 8 == 7)
                    {
                        blendedAnimation.Play(new AvatarAnimation(AvatarAnimationPreset.Stand7));
                    }
                }

                // Avatar animation freezes while the cleared-level banner shows.
                if (avRenderer.IsLoaded && !isLevelFullyComplete)
                {
                    blendedAnimation.Update(gameTime.ElapsedGameTime, false);
                }
            }

            return nextMode;
        }

        /// <summary>
        /// Hook for derived modes with lives; the base has none.
        /// </summary>
        internal virtual void ResetLives() { }

        /// <summary>
        /// Virtual so derived modes can add more lines, or lines with extras, per timer tick.
        /// </summary>
        internal virtual void addnewLines()
        {
            addnewLine();
        }

        /// <summary>
        /// Per-frame hook run from Update after the drop step.
        /// </summary>
        internal virtual void modeSpecificUpdate()
        {
            if (isLevelComplete)
            {
                LevelComplete();
            }
        }

        /// <summary>
        /// Advances with progress saving.
        /// </summary>
        internal void NextLevel()
        {
            NextLevel(true);
        }

        /// <summary>
        /// Moves to the next stage, rolling past stagesInALevel to stage 1 of the next level; level
        /// 2 stage 3 becomes level 3 stage 1 with clearBlocksAt 20 and blockAddAt 7. It resets the
        /// clear state and cues, records a newly reached level when saveProgress is set, loads
        /// music and background, shows the start quote on stage 1 and rebuilds the board with the
        /// intro.
        /// </summary>
        internal virtual void NextLevel(bool saveProgress)
        {
            isLevelComplete = false;
            isLevelFullyComplete = false;
            if (general.audioEnabled)
            {
                sound.unMuteCue(5);
            }
            sound.stopCue(1);
            sound.stopCue(6);

            linesServed = 0;
            stage++;
            if (stage > stagesInALevel)
            {
                stage = 1;
                level++;
            }

            // At level 7 it stops before loading anything, and Update returns Ending on its next
            // call.
            if (level >= 7)
            {
                return;
            }

            // Later stages wait longer for the White clear blocks: 20, 30 and 40 lines for stages
            // 1 to 3.
            clearBlocksAt = 10 + 10 * stage;

            // Lines come faster as level rises, from every 9 seconds at level 1 to every 4 at
            // level 6.
            blockAddAt = 10 - level;

            // Only a level above general.unlockedLevels is written, and shouldSaveSettings then
            // asks for a save.
            if (saveProgress && level > general.unlockedLevels)
            {
                general.unlockedLevels = level;
                shouldSaveSettings = true;
            }

            sound.stopCue(5);
            sound.newCue(5, "LinkPop" + level);
            loadStageMedia();

            if (stage == 1)
            {
                isLevelStartQuote = true;
            }

            // NewGame runs after level is updated, so the palette matches the new level, and
            // before isLevelStart is set.
            NewGame();
            isLevelStart = true;
        }

        /// <summary>
        /// Called each frame while isLevelComplete. It finds the highest row, from 9 down, holding
        /// any block, calls VanishBlock on each block in it and returns; a row is found again on
        /// later calls while its cells stay non-null, so rows clear one at a time from the top.
        /// With no block left it marks the level fully complete, mutes cue 5, starts levelEnd if
        /// cue 1 is not playing and resets the celebration pick.
        /// </summary>
        internal void LevelComplete()
        {
            int rowToRemove = -1;

            for (int j = 9; j >= 0; j--)
            {
                bool rowHasBlock = false;
                for (int i = 0; i < 9; i++)
                {
                    if (grid[i, j] != null)
                    {
                        rowHasBlock = true;
                        break;
                    }
                }
                if (rowHasBlock)
                {
                    rowToRemove = j;
                    break;
                }
            }

            if (rowToRemove >= 0)
            {

                // Picks a row between 1 and the first row found; with a top row of 6 the celebrate
                // animation starts when the clear reaches some row from 1 to 6.
                if (levelCelebrateAt == -1)
                {
                    levelCelebrateAt = generator.Next(1, rowToRemove + 1);
                }
                if (rowToRemove == levelCelebrateAt && !levelCelebrate)
                {
                    blendedAnimation.Play(new AvatarAnimation(AvatarAnimationPreset.Celebrate));
                    levelCelebrate = true;
                }

                for (int i = 0; i < 9; i++)
                {
                    if (grid[i, rowToRemove] != null)
                    {
                        if (grid[i, rowToRemove] != null)
                        {
                            grid[i, rowToRemove].VanishBlock();
                        }
                    }
                }
                return;
            }
            isLevelFullyComplete = true;
            sound.muteCue(5);
            if (sound.getCue(1) == null || !sound.getCue(1).IsPlaying)
            {
                sound.newCue(1, "levelEnd");
            }
            levelCelebrateAt = -1;
            levelCelebrate = false;
        }        

        /// <summary>
        /// Odd levels use backgrounds 1 to 3 by stage and even levels 4 to 6, so level 2 stage 1
        /// loads puzzleLinkBG4.
        /// </summary>
        internal virtual void loadStageMedia()
        {
            int stageNo = stage;
            if (level % 2 == 0)
            {
                stageNo = stage + 3;
            }
            background = globalLoader.Load<Texture2D>("puzzleLinkBG" + stageNo);
        }

        /// <summary>
        /// Draws the board layer: wall, optional background, cursor guide, play area, each cell
        /// with its connector shape and danger shake, effects, cursor and HUD. A column reaching
        /// row 8 or 9 also plays an avatar reaction while the avatar is idle and pulses the pad on
        /// a timer. twoPlayer moves the score and combo text and switches rumble to player1.
        /// </summary>
        internal virtual void Draw(SpriteBatch sBatch, GameTime gameTime, float aspectRatio, bool twoPlayer)
        {
            // In two-player mode the rumble follows player1, recreated whenever its controller
            // differs.
            if (twoPlayer && rumble.getCurrentController() != general.player1)
            {
                rumble = new GamePadRumble(general.player1);
            }

            sBatch.Draw(brickWall, new Rectangle(0, 0, brickWall.Width, brickWall.Height), Color.White);
            if (general.displayBackground)
            {
                sBatch.Draw(background, new Rectangle(0, 0, background.Width, background.Height), Color.White);
            }
            // bgChar is drawn in the bottom-right corner of a 1280 by 720 screen when
            // general.isCommunist is set.
            if (general.isCommunist)
            {
                sBatch.Draw(bgChar, new Rectangle(1280 - bgChar.Width, 720 - bgChar.Height, bgChar.Width, bgChar.Height), Color.White);
            }

            if (!isGameOver)
            {
                // The guide sits under the cursor column; each column is 45 pixels wide.
                sBatch.Draw(guide, new Rectangle(xPos - 2 + 45 * playerPosition, yPos, guide.Width, guide.Height), Color.White);
            }

            //block outlines
            sBatch.Draw(playArea, new Rectangle(0, 0, playArea.Width, playArea.Height), Color.White);

            //THE GRID
            bool forceWarning = false;//because block hits bottom or second block above
            // forceWarning is set when any column has a real block in row 8, forceSevereWarning
            // when it also has one in row 9; both drive the rumble after the grid loop.
            bool forceSevereWarning = false; 

            for (int i = 0; i < 9; i++)
            {
                // Per-column danger flags that choose the avatar reaction and the shake for this
                // column's blocks.
                bool veryBad = false, ultraBad = false;
                if (grid[i, 8] != null && !grid[i, 8].isConnector)
                {
                    veryBad = true;
                    forceWarning = true;

                    if (grid[i, 9] != null && !grid[i, 9].isConnector)
                    {
                        ultraBad = true;
                        forceSevereWarning = true;
                    }
                }

                // Severe danger picks angry or crying at random. Clearing avatarIdle lets only the
                // first endangered column in a frame start a reaction, and Update makes the avatar
                // idle again when an animation finishes.
                if (ultraBad && avatarIdle)
                {
                    avatarIdle = false;
                    int stimulus = generator.Next();
                    if (stimulus % 2 == 0)
                    {
                        if (avDesc.BodyType == AvatarBodyType.Male)
                        {
                            blendedAnimation.Play(new AvatarAnimation(AvatarAnimationPreset.MaleAngry));
                        }
                        else
                        {
                            blendedAnimation.Play(new AvatarAnimation(AvatarAnimationPreset.FemaleAngry));
                        }
                    }
                    else
                    {
                        if (avDesc.BodyType == AvatarBodyType.Male)
                        {
                            blendedAnimation.Play(new AvatarAnimation(AvatarAnimationPreset.MaleCry));
                        }
                        else
                        {
                            blendedAnimation.Play(new AvatarAnimation(AvatarAnimationPreset.FemaleCry));
                        }
                    }
                }

                if (veryBad && avatarIdle)
                {
                    avatarIdle = false;
                    int stimulus = generator.Next();
                    if (stimulus % 2 == 0)
                    {
                        if (avDesc.BodyType == AvatarBodyType.Male)
                        {
                            blendedAnimation.Play(new AvatarAnimation(AvatarAnimationPreset.MaleSurprised));
                        }
                        else
                        {
                            blendedAnimation.Play(new AvatarAnimation(AvatarAnimationPreset.FemaleShocked));
                        }
                    }
                    else
                    {
                        if (avDesc.BodyType == AvatarBodyType.Male)
                        {
                            blendedAnimation.Play(new AvatarAnimation(AvatarAnimationPreset.MaleConfused));
                        }
                        else
                        {
                            blendedAnimation.Play(new AvatarAnimation(AvatarAnimationPreset.FemaleConfused));
                        }
                    }
                }


                for (int j = 0; j < 11; j++)
                {
                    if (grid[i, j] != null)
                    {
                        // Frame index passed to PuzzleBlock.Draw: 14 for every non-connector
                        // block, while connectors choose a shape from their neighbours.
                        int linkTexPosition = 14; //all blocks

                        //connectors need to be set to an appropriate texture
                        if (grid[i, j].isConnector)
                        {

                            bool top = false;
                            bool left = false;
                            bool right = false;
                            bool bottom = false;

                            // A side counts as linked when the neighbour is another connector or
                            // matches the current chain colour; with no chain colour only
                            // connectors count.
                            if (i - 1 >= 0 && grid[i - 1, j] != null)
                            {
                                Color cur = grid[i - 1, j].colour;
                                if ((currentConnectorColour == cur && currentConnectorColour != null) || grid[i - 1, j].isConnector)
                                {
                                    right = true; //actually left, looking at opposite side
                                }
                            }
                            if (i + 1 < 9 && grid[i + 1, j] != null)
                            {
                                Color cur = grid[i + 1, j].colour;
                                if ((currentConnectorColour == cur && currentConnectorColour != null) || grid[i + 1, j].isConnector)
                                {
                                    left = true; //actually right
                                }
                            }

                            if (j - 1 >= 0 && grid[i, j - 1] != null)
                            {
                                Color cur = grid[i, j - 1].colour;
                                if ((currentConnectorColour == cur && currentConnectorColour != null) || grid[i, j - 1].isConnector)
                                {
                                    bottom = true; //isn't correct because stuff is flipped vertically
                                }
                            }
                            if (j + 1 < 11 && grid[i, j + 1] != null)
                            {
                                Color cur = grid[i, j + 1].colour;
                                if ((currentConnectorColour == cur && currentConnectorColour != null) || grid[i, j + 1].isConnector)
                                {
                                    top = true; //actually bottom
                                }
                            }

                            // Shapes are tested from most sides to fewest, so a three-way join
                            // wins over any two-way match; a connector with no linked side keeps
                            // frame 14.
                            if (top && left && right && bottom)
                            {
                                linkTexPosition = 9; //+
                            }
                            else if (top && left && bottom)
                            {
                                linkTexPosition = 6; //)
                            }
                            else if (bottom && right && top)
                            {
                                linkTexPosition = 7; //(
                            }
                            else if (right && left && top)
                            {
                                linkTexPosition = 8; // "T"
                            }
                            else if (right && left && bottom)
                            {
                                linkTexPosition = 15; // upside down "T"
                            }
                            else if (top && left)
                            {
                                linkTexPosition = 0; //reverse L
                            }
                            else if (left && bottom)
                            {
                                linkTexPosition = 1; //L

                            }
                            else if (bottom && right)
                            {
                                linkTexPosition = 2; // opposite reverse L 

                            }
                            else if (right && top)
                            {
                                linkTexPosition = 3; // opposite L 

                            }
                            else if (right && left)
                            {
                                linkTexPosition = 4; // two lines  

                            }
                            else if (top && bottom)
                            {
                                linkTexPosition = 5; // two lines 90d  

                            }

                            else if (top)
                            {
                                linkTexPosition = 10; //up
                            }
                            else if (left)
                            {
                                linkTexPosition = 11; //right
                            }
                            else if (bottom)
                            {
                                linkTexPosition = 12; // down
                            }
                            else if (right)
                            {
                                linkTexPosition = 13; // left
                            }
                        }


                        // veryBad gives an offset of -2 to 1 pixels per axis and ultraBad -5 to 4,
                        // redrawn each frame, so blocks in an endangered column jitter.
                        Vector2 shake = new Vector2();

                        if (veryBad)
                        {
                            shake = new Vector2(generator.Next(4) - 2, generator.Next(4) - 2);
                        }
                        if (ultraBad)
                        {
                            shake = new Vector2(generator.Next(10) - 5, generator.Next(10) - 5);
                        }

                        // Row 0 draws at the bottom on a 45-pixel cell: with the default origin,
                        // cell (2, 3) draws at (560, 480).
                        grid[i, j].Draw(sBatch, new Rectangle(xPos + 45 * i + (int)shake.X, yPos + 45 * (11 - j) + (int)shake.Y, 0, 0),
                            linkTexPosition);
                    }
                }
            }
            foreach (RandomCollection rc in blocks)
            {
                rc.Draw(sBatch, (float)gameTime.ElapsedGameTime.TotalSeconds);
            }
            foreach (RandomCollection rc in stars)
            {
                rc.Draw(sBatch, (float)gameTime.ElapsedGameTime.TotalSeconds);
            }

            if (!pause.show)
            { //rumble
                // Pulses while the timer is 0 or between 0.35 and 0.6 seconds; severe danger
                // passes 1, 1 to ShakePad and plain danger .5, .5.
                if (forceSevereWarning && !isLevelComplete && !isGameOver)
                {
                    if (rumbleTimer == 0 || rumbleTimer >= .35 && rumbleTimer <= 0.6)
                    {
                        rumble.ShakePad(.3f, 1, 1);//1 pulse 
                    }
                }
                else if (!pause.show && forceWarning && !isLevelComplete && !isGameOver)
                {
                    if (rumbleTimer == 0 || rumbleTimer >= .35 && rumbleTimer <= 0.6)
                    {
                        rumble.ShakePad(.3f, .5f, .5f);//1 pulse 

                    }
                }
            }
            // The cycle restarts when danger ends, or after 1.2 seconds for severe and 1.7 seconds
            // for plain danger, so severe danger pulses more often. The timer advances per Draw
            // call, so pulse timing follows the draw rate.
            if (!forceSevereWarning && !forceWarning)
            {
                rumbleTimer = 0;
            }
            if (forceWarning || forceSevereWarning)
            {
                rumbleTimer += (float)gameTime.ElapsedGameTime.TotalSeconds;
            }
            if (forceSevereWarning && rumbleTimer >= 1.2)
            {
                rumbleTimer = 0;
            }
            else if (rumbleTimer >= 1.7)
            {
                rumbleTimer = 0;
            }



            if (!isGameOver)
            {
                // The cursor uses the triangle texture's size, drawn 22 pixels left of and 15
                // above its column.
                sBatch.Draw(puzzleBlockPlayer, new Rectangle(xPos - 22 + 45 * playerPosition, yPos - 15, triangle.Width, triangle.Height), Color.Orange);
            }

            if (!twoPlayer)
            {
                sBatch.DrawString(punkSmall, "Stage: " + stage, new Vector2(xPos + 430, yPos), Color.White);
                sBatch.DrawString(punkSmall, "Level: " + level, new Vector2(xPos + 430, yPos + 50), Color.White);
            }

            Vector2 offset = new Vector2();
            if (twoPlayer)
            {
                offset = new Vector2(0, -110);
            }
            // In two-player mode this score moves 110 pixels up to leave room for the second
            // score.
            sBatch.DrawString(punkSmall, "Score:\r\n " + scoreTotal, new Vector2(xPos + offset.X + 430, yPos + offset.Y + 100), Color.White);

            if (twoPlayer)
            {
                offset = new Vector2(20, 130);
                sBatch.DrawString(punkSmall, "Score:\r\n " + scoreTotalPlayerTwo, new Vector2(xPos + offset.X + 430, yPos + offset.Y + 100), Color.White);
            }

            // multiplier is only set to 1 or raised in this class, so the combo panel is drawn on
            // every call.
            if (multiplier >= 1)
            {
                offset = new Vector2();
                if (twoPlayer)
                {
                    offset = new Vector2(0, -90);
                }

                sBatch.DrawString(punkSmall, "COMBO", new Vector2(xPos + offset.X + 494 - punkSmall.MeasureString("COMBO").X / 2, yPos + offset.Y + 200), Color.White);
                sBatch.DrawString(fontStampLarge, multiplier.ToString(), new Vector2(xPos + offset.X + 510 - fontStampLarge.MeasureString(multiplier.ToString()).X / 2, yPos + offset.Y + 220), Color.White);

                if (twoPlayer)
                {
                    offset = new Vector2(0, 90 + 66);
                    sBatch.DrawString(punkSmall, "COMBO", new Vector2(xPos + offset.X + 494 - punkSmall.MeasureString("COMBO").X / 2, yPos + offset.Y + 200), Color.White);
                    sBatch.DrawString(fontStampLarge, multiplierPlayerTwo.ToString(), new Vector2(xPos + offset.X + 510 - fontStampLarge.MeasureString(multiplierPlayerTwo.ToString()).X / 2, yPos + offset.Y + 220), Color.White);
                }

            }
        }

        internal virtual void Draw2(SpriteBatch sBatch, GameTime gameTime, float aspectRatio)
        {
            Draw2(sBatch, gameTime, aspectRatio, false);
        }

        /// <summary>
        /// Draws the overlay layer after Draw: fading paper, start title and quote, READY/GO, the
        /// stage or level banner, the open menu, effects and game-over text, then the avatar in
        /// single player. The opacity steps run once per call, so fade speed follows the draw rate.
        /// </summary>
        internal virtual void Draw2(SpriteBatch sBatch, GameTime gameTime, float aspectRatio, bool isTwoPlayer)
        {
            // During a full clear or game over the overlay fades in by 2 per call up to about 200,
            // or to 255 on the final stage's clear; otherwise it fades out toward 60. Nothing
            // changes while the start quote shows.
            if ((isLevelFullyComplete || isGameOver) && !isLevelStartQuote)
            {
                if (bgOpacity < 255 && isLevelFullyComplete && stage == stagesInALevel)
                {
                    bgOpacity += 2;
                    if (bgOpacity >= 255)
                    {
                        bgOpacity = 255;
                    }
                }
                else if (bgOpacity < 200)
                {
                    bgOpacity += 2;
                }
            }
            else if(!isLevelStartQuote)
            {
                if (bgOpacity > 60)
                {
                    bgOpacity -= 2;
                }
            }

            //oldPaper
            if (general.isCommunist)
            {
                sBatch.Draw(oldPaper, new Vector2(0, 0), new Color(Color.White, bgOpacity));
            }

            // Banner growth in pixels: at opacity 59 it is (200 - 118) * 8 = 656, reaching 0 by
            // opacity 100, so the complete banner shrinks to its own size as the overlay fades in.
            int titleFontGrow = (200 - bgOpacity * 2) * 8;
            if (titleFontGrow < 0)
            {
                titleFontGrow = 0;
            }



            // Without general.isCommunist the quote is dropped at once, so the READY intro starts
            // straight away.
            if (isLevelStartQuote)
            {
                if (!general.isCommunist)
                {
                    isLevelStartQuote = false;
                }
                if (general.isCommunist)
                {
                    // The title gets a black shadow offset 2 pixels under the red text; both are
                    // centred 100 pixels above screen centre, and the quote 100 below.
                    string toWrite = title[level];
                    sBatch.DrawString(fontStampLarge, toWrite, new Vector2(640 - fontStampLarge.MeasureString(toWrite).X / 2 + 2, 360 - (fontStampLarge.MeasureString(toWrite).Y) / 2 - 100 + 2), Color.Black);
                    sBatch.DrawString(fontStampLarge, toWrite, new Vector2(640 - fontStampLarge.MeasureString(toWrite).X / 2, 360 - (fontStampLarge.MeasureString(toWrite).Y) / 2 - 100), Color.Red);

                    toWrite = quotes[level];
                    sBatch.DrawString(punkSmall, toWrite, new Vector2(640 - punkSmall.MeasureString(toWrite).X / 2, 360 - (punkSmall.MeasureString(toWrite).Y) / 2 + 100), Color.Black);
                }
            }

            if (isLevelStart && !isLevelStartQuote)
            {
                string toWrite = "...READY...";
                // READY shows for the first 1.4 seconds of the two-second intro.
                if (levelStartTimer > 1.4f)
                {
                    toWrite = "GO";
                }
                sBatch.DrawString(fontStampLarge, toWrite, new Vector2(640 - fontStampLarge.MeasureString(toWrite).X / 2, 360 - (fontStampLarge.MeasureString(toWrite).Y) / 2), Color.White);
            }

            if (isLevelFullyComplete)
            {
                Texture2D toDraw = stageComplete;
                if (stage == stagesInALevel)
                {
                    toDraw = levelComplete;
                }
                // The banner is centred on (640, 360) and enlarged by titleFontGrow in width and
                // height.
                sBatch.Draw(toDraw, new Rectangle(640 - (toDraw.Width + titleFontGrow) / 2, 360 - (toDraw.Height + titleFontGrow) / 2, toDraw.Width + titleFontGrow, toDraw.Height + titleFontGrow), Color.White);
            }
            else if (pause.show)
            {
                pause.Draw(sBatch, 150, 0);
            }
            else if (isGameOver)
            {
                gameOver.Draw(sBatch, 100, 50);
            }

            explosion.Draw(gameTime);
            smoke.Draw(gameTime);

            if (isGameOver)
            {
                // causedGameOver 1 is set when this board tops out, so Player 2 wins; 2 gives
                // Player 1 the win. Single-player keeps GameOverText.
                if (causedGameOver == 2 && isTwoPlayer)
                {
                    GameOverText = "Player 1 WINS";
                }
                else if (causedGameOver == 1)
                {
                    if (isTwoPlayer)
                    {
                        GameOverText = "Player 2 WINS";
                    }
                }

                string toWrite = GameOverText;
                sBatch.DrawString(fontStampLarge, toWrite, new Vector2(640 - fontStampLarge.MeasureString(toWrite).X / 2, 360 - (fontStampLarge.MeasureString(toWrite).Y) / 2 - 200), Color.White);
                toWrite = "Score: " + scoreTotal;
                sBatch.DrawString(punkSmall, toWrite, new Vector2(640 - punkSmall.MeasureString(toWrite).X / 2, 360 - (punkSmall.MeasureString(toWrite).Y) / 2 - 130), Color.White);

                // Equal scores also count, and since currentHighScore is raised here the banner
                // stays for the rest of the game-over screen.
                if (scoreTotal >= currentHighScore)
                {
                    currentHighScore = scoreTotal;

                    toWrite = "NEW HIGH SCORE";
                    sBatch.DrawString(fontStampLarge, toWrite, new Vector2(640 - fontStampLarge.MeasureString(toWrite).X / 2, 360 - (fontStampLarge.MeasureString(toWrite).Y) / 2 - 60), Color.White);
                }
            }

            // Ending the caller's sprite batch flushes everything queued so far, so the avatar
            // renders over those sprites; a new deferred non-premultiplied batch is then left open
            // for the caller to end.
            if (!isLevelStartQuote && !isTwoPlayer)
            {
                //avatar end 

                sBatch.End();
                sBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

                // Turns the avatar 180 degrees to face the camera, viewed through a 45-degree lens
                // from (0, 1, 3) toward a point right of the model, so the avatar sits left of
                // screen centre.
                avRenderer.World = Matrix.CreateRotationY(MathHelper.ToRadians(180));
                avRenderer.Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45.0f), aspectRatio, 0.01f, 200f);
                avRenderer.View = Matrix.CreateLookAt(new Vector3(0, 1.0f, 3.0f), new Vector3(1.2f, 0.8f, 0.2f), Vector3.Up);

                avRenderer.Draw(blendedAnimation.BoneTransforms, blendedAnimation.Expression);
            }

        }

        internal virtual void updateKeyboard(GameTime elapsed)
        {
            updateKeyboard(elapsed, Game1.Mode.Stage_Attack);
        }

        /// <summary>
        /// Reads the keyboard and a pad (player1 in Two_Player, else controllerInUse) and acts on
        /// presses. A latch in lastKeyPressed and lastButtonPressed makes a held input act once;
        /// holding past 0.2 seconds clears the latch so it repeats, and actions are read only while
        /// mButtonElapsed is above 0.25.
        /// </summary>
        internal virtual void updateKeyboard(GameTime elapsed, Game1.Mode currentMode)
        {
            KeyboardState keyState;
            GamePadState padState;
            keyState = Keyboard.GetState();
            if (currentMode == Game1.Mode.Two_Player)
            {
                padState = GamePad.GetState(general.player1);
            }
            else
            {
                padState = GamePad.GetState(general.controllerInUse);
            }

            // A disconnected pad opens the pause menu with Start and Escape latched in both this
            // class and the menu, as pressing Start does further on.
            if (!padState.IsConnected)
            {
                pause.show = true;
                pause.lastKeyPressed = Keys.Escape;
                pause.lastButtonPressed = Buttons.Start;
                pause.mButtonElapsed = 0;
                lastKeyPressed = Keys.Escape;
                lastButtonPressed = Buttons.Start;
            }

            mButtonElapsed = mButtonElapsed + (float)elapsed.ElapsedGameTime.TotalSeconds;

            float maxHoldTime = 0.2f;
            // Releasing the latched input, or holding it past maxHoldTime, clears the latch and
            // sets mButtonElapsed to 10 so the gated block below acts in this same call.
            if ((keyState.IsKeyUp(lastKeyPressed) && padState.IsButtonUp(lastButtonPressed) || mButtonHeldElapsed > maxHoldTime))
            {
                lastKeyPressed = Keys.None;
                lastButtonPressed = Buttons.BigButton;
                mButtonElapsed = 10;
            }
            // Hold time counts only while the latched input is down and returns to 0 once it is
            // released or cleared.
            if (keyState.IsKeyDown(lastKeyPressed) || padState.IsButtonDown(lastButtonPressed))
            {
                mButtonHeldElapsed = mButtonHeldElapsed + (float)elapsed.ElapsedGameTime.TotalSeconds;
            }
            else
            {
                mButtonHeldElapsed = 0;
            }

            // All actions below run at most once per 0.25 seconds, unless a release or repeat has
            // just set mButtonElapsed to 10.
            if (mButtonElapsed > .25)
            {

                mButtonElapsed = 0;

                if (keyState.IsKeyDown(Keys.Escape) || padState.IsButtonDown(Buttons.Start))
                {
                    pause.show = true;
                    pause.lastKeyPressed = Keys.Escape;
                    pause.lastButtonPressed = Buttons.Start;
                    pause.mButtonElapsed = 0;
                    lastKeyPressed = Keys.Escape;
                    lastButtonPressed = Buttons.Start;
                }

                // Up and Down only set the latch and move nothing here; they are skipped while A
                // is held.
                if (keyState.IsKeyDown(Keys.Up) || padState.IsButtonDown(Buttons.DPadUp) || padState.ThumbSticks.Left.Y <= -yDeadZone)
                {
                    if (lastKeyPressed != Keys.Up && lastButtonPressed != Buttons.DPadUp && lastButtonPressed != Buttons.LeftThumbstickUp && !padState.IsButtonDown(Buttons.A))
                    {
                        lastKeyPressed = Keys.Up;
                        if (padState.IsButtonDown(Buttons.DPadUp))
                        {
                            lastButtonPressed = Buttons.DPadUp;
                        }
                        if (padState.ThumbSticks.Left.Y <= -yDeadZone)
                        {
                            lastButtonPressed = Buttons.LeftThumbstickUp;
                        }
                    }
                }
                if (keyState.IsKeyDown(Keys.Down) || padState.IsButtonDown(Buttons.DPadDown) || padState.ThumbSticks.Left.Y >= yDeadZone)
                {
                    if (lastKeyPressed != Keys.Down && lastButtonPressed != Buttons.DPadDown && lastButtonPressed != Buttons.LeftThumbstickDown && !padState.IsButtonDown(Buttons.A))
                    {
                        lastKeyPressed = Keys.Down;
                        if (padState.IsButtonDown(Buttons.DPadDown))
                        {
                            lastButtonPressed = Buttons.DPadDown;
                        }
                        if (padState.ThumbSticks.Left.Y >= yDeadZone)
                        {
                            lastButtonPressed = Buttons.LeftThumbstickDown;
                        }
                    }
                }
                // Right also accepts the right shoulder; movement stops at column 8 and is frozen
                // after game over.
                if (keyState.IsKeyDown(Keys.Right) || (padState.IsButtonDown(Buttons.DPadRight) || (padState.ThumbSticks.Left.X >= xDeadZone || padState.IsButtonDown(Buttons.RightShoulder))))
                {
                    if (lastKeyPressed != Keys.Right && lastButtonPressed != Buttons.DPadRight && lastButtonPressed != Buttons.LeftThumbstickRight && lastButtonPressed != Buttons.RightShoulder)
                    {
                        if (playerPosition < 8 && !isGameOver)
                        {
                            playerPosition++;
                        }
                        lastKeyPressed = Keys.Right;
                        if (padState.IsButtonDown(Buttons.DPadRight))
                        {
                            lastButtonPressed = Buttons.DPadRight;
                        }
                        if (padState.ThumbSticks.Left.X >= xDeadZone)
                        {
                            lastButtonPressed = Buttons.LeftThumbstickRight;
                        }
                        if (padState.IsButtonDown(Buttons.RightShoulder))
                        {
                            lastButtonPressed = Buttons.RightShoulder;
                        }
                    }

                }
                if (keyState.IsKeyDown(Keys.Left) || padState.IsButtonDown(Buttons.DPadLeft) || (padState.ThumbSticks.Left.X <= -xDeadZone || padState.IsButtonDown(Buttons.LeftShoulder)))
                {
                    if (lastKeyPressed != Keys.Left && lastButtonPressed != Buttons.DPadLeft && lastButtonPressed != Buttons.LeftThumbstickLeft && lastButtonPressed != Buttons.LeftShoulder)
                    {
                        if (playerPosition > 0 && !isGameOver)
                        {
                            playerPosition--;
                        }
                        lastKeyPressed = Keys.Left;
                        if (padState.IsButtonDown(Buttons.DPadLeft))
                        {
                            lastButtonPressed = Buttons.DPadLeft;
                        }
                        if (padState.ThumbSticks.Left.X <= -xDeadZone)
                        {
                            lastButtonPressed = Buttons.LeftThumbstickLeft;
                        }
                        if (padState.IsButtonDown(Buttons.LeftShoulder))
                        {
                            lastButtonPressed = Buttons.LeftShoulder;
                        }
                    }
                }

                // A or Z leaves the start quote; otherwise it fires when play is live and nothing
                // is removing, or advances once the level is fully cleared.
                if (keyState.IsKeyDown(Keys.Z) || padState.IsButtonDown(Buttons.A))
                {
                    if (lastKeyPressed != Keys.Z && lastButtonPressed != Buttons.A)
                    {
                        if (isLevelStartQuote)
                        {//if click on quote then return to game
                            isLevelStartQuote = false;
                        }
                        else if (!isLevelComplete && !isGameOver && !isLevelStart)
                        {
                            if (!waitingToDrop)
                            {
                                fireConnector(elapsed);
                            }
                        }
                        else if (isLevelFullyComplete)
                        {
                            NextLevel();
                        }

                        lastKeyPressed = Keys.Z; lastButtonPressed = Buttons.A;
                    }
                }
                // B or X clears every connector and the chain colour, only while play is live and
                // nothing is removing.
                if (keyState.IsKeyDown(Keys.X) || padState.IsButtonDown(Buttons.B))
                {
                    if (lastKeyPressed != Keys.X && lastButtonPressed != Buttons.B)
                    {
                        if (!isLevelComplete && !waitingToDrop && !isGameOver && !isLevelStart)
                        {
                            removeAllConnectors();
                        }

                        lastKeyPressed = Keys.X; lastButtonPressed = Buttons.B;
                    }
                }
                // X on the pad or C adds a line at once, which also zeroes the line timer.
                if (keyState.IsKeyDown(Keys.C) || padState.IsButtonDown(Buttons.X))
                {
                    if (lastKeyPressed != Keys.C && lastButtonPressed != Buttons.X)
                    {

                        if (!isLevelComplete && !waitingToDrop && !isGameOver && !isLevelStart)
                        {
                            addnewLine();
                        }

                        lastKeyPressed = Keys.C; lastButtonPressed = Buttons.X;
                    }
                }
                // Holding both shoulders, Back and the right stick skips ahead: stage is raised
                // here and NextLevel raises it again, so stage 1 goes to stage 3, and the score is
                // zeroed. Not available in Two_Player.
                if (padState.IsButtonDown(Buttons.LeftShoulder) && padState.IsButtonDown(Buttons.RightShoulder) &&
                    padState.IsButtonDown(Buttons.Back) && padState.IsButtonDown(Buttons.RightStick) && lastButtonPressed != Buttons.RightShoulder && currentMode != Game1.Mode.Two_Player)
                {
                    scoreTotal = 0;
                    stage = stage + 1;
                    NextLevel();
                    lastButtonPressed = Buttons.RightShoulder;
                }

            }
        }

        public Color? getCurrentConnectorColour()
        {
            return currentConnectorColour;
        }

        /// <summary>
        /// Fires into this board's grid at the cursor and keeps the returned chain colour.
        /// </summary>
        protected void fireConnector(GameTime gameTime)
        {
            currentConnectorColour = fireConnector(gameTime, grid, playerPosition, currentConnectorColour);
        }

        /// <summary>
        /// Drops a connector into column thisPlayerPosition and resolves any link, returning the
        /// chain colour to keep. The scan goes from row 9 down to the first occupied cell and
        /// places the connector in the cell above it. With no chain colour the connector takes the
        /// colour of the block it lands on, and landing on concrete with no colour places nothing.
        /// </summary>
        protected virtual Color? fireConnector(GameTime gameTime, PuzzleBlock[,] thisGrid, int thisPlayerPosition, Color? thisConnectorColour)
        {
            Rectangle connectorAddedAt = new Rectangle();
            for (int i = 9; i >= 0; i--)
            {
                // Row 9 is the highest row scanned; an empty column takes a connector only when a
                // chain colour is already set.
                if (thisGrid[thisPlayerPosition, i] != null || (i == 0 && thisGrid[thisPlayerPosition, i] == null && thisConnectorColour != null))
                {
                    //use this block to work out the colour
                    if (i + 1 < 11)
                    {
                        // First connector of a chain: its colour comes from the target block.
                        if (thisConnectorColour == null && !thisGrid[thisPlayerPosition, i].isConcrete)
                        {
                            thisConnectorColour = thisGrid[thisPlayerPosition, i].colour;
                        }
                        else if (thisConnectorColour == null && thisGrid[thisPlayerPosition, i].isConcrete)
                        {

                            break;
                        }
                        // Empty column: i becomes -1 so the connector is placed in row 0.
                        if (i == 0 && thisGrid[thisPlayerPosition, i] == null)
                        {
                            i = -1; //this puts it at the bottom
                        }

                        connectorAddedAt = new Rectangle(thisPlayerPosition, i + 1, 0, 0);

                        // A connector sticks when it sits on a real block, or touches a real block
                        // at its left or right in its new row, or lands in an empty column.
                        if (i < 0 || ((thisGrid[thisPlayerPosition, i] != null && !thisGrid[thisPlayerPosition, i].isConnector)
                            || (thisPlayerPosition - 1 >= 0 && thisGrid[thisPlayerPosition - 1, i + 1] != null && !thisGrid[thisPlayerPosition - 1, i + 1].isConnector)
                            || (thisPlayerPosition + 1 < 9 && thisGrid[thisPlayerPosition + 1, i + 1] != null && !thisGrid[thisPlayerPosition + 1, i + 1].isConnector)))
                        {
                            // add a new connector at this location
                            thisGrid[thisPlayerPosition, i + 1] = new PuzzleBlock(connector, true, (Color)thisConnectorColour, fontForBombTimer, diceTex, concreteTex);
                            break;
                        }

                        //for when a connector tries to fire where there are none to stick to on the left or right
                        // it will stick if it is the first one.
                        if (i >= 0 && ((thisGrid[thisPlayerPosition, i] == null || thisGrid[thisPlayerPosition, i].isConnector) &&
                            ((thisPlayerPosition - 1 < 0 || thisGrid[thisPlayerPosition - 1, i] == null ||
                            thisGrid[thisPlayerPosition - 1, i].isConnector || !thisGrid[thisPlayerPosition, i].isConnector))
                            && ((thisPlayerPosition + 1) >= 9 || thisGrid[thisPlayerPosition + 1, i] == null || thisGrid[thisPlayerPosition + 1, i].isConnector || !thisGrid[thisPlayerPosition, i].isConnector)))
                        {
                            // Here the cell below is a connector; when that connector also has
                            // only empty cells or connectors at its sides, nothing is placed.
                            break;
                        }

                        // Otherwise the lower connector touches a real block sideways, so a
                        // connector is stacked on it.
                        thisGrid[thisPlayerPosition, i + 1] = new PuzzleBlock(connector, true, (Color)thisConnectorColour, fontForBombTimer, diceTex, concreteTex);
                        break;

                    }//else its the top position and unobstructed so fail and add nothing 
                    else
                    {
                        return thisConnectorColour;
                    }
                }
            }

            // findSiblingGridsFrom gathers every connector joined to the new one, and each of
            // those then flood-fills the matching blocks next to it into its own list. A lone
            // connector instead gets four lists, one per side, so a single connector can join two
            // groups.
            List<Rectangle> siblings = new List<Rectangle>();
            List<PuzzleBlock> checkedForSiblingGrids = new List<PuzzleBlock>();
            siblings = findSiblingGridsFrom(connectorAddedAt, siblings, checkedForSiblingGrids, thisGrid);
            // No neighbouring connectors: the new connector is the only member.
            if (siblings.Count == 0)
            {
                siblings.Add(connectorAddedAt);
                checkedForSiblingGrids.Add(thisGrid[connectorAddedAt.X, connectorAddedAt.Y]);
            }

            List<PuzzleBlock>[] connectedGrids = new List<PuzzleBlock>[siblings.Count];

            for (int i = 0; i < siblings.Count; i++)
            {
                connectedGrids[i] = new List<PuzzleBlock>();
                findConnectedBlocksFrom(siblings[i], connectedGrids[i], false, thisGrid, thisConnectorColour);
            }

            bool linkMade = false;
            int totalSumOfCons = 0;
            // Lone connector: the fills run separately from below, above, left and right; only
            // blocks of the chain colour start a fill, and an Ivory dice block is taken without
            // spreading from it.
            if (connectedGrids.Length == 1)
            {
                connectedGrids = new List<PuzzleBlock>[4];
                connectedGrids[0] = new List<PuzzleBlock>();
                connectedGrids[1] = new List<PuzzleBlock>();
                connectedGrids[2] = new List<PuzzleBlock>();
                connectedGrids[3] = new List<PuzzleBlock>();

                if (connectorAddedAt.Y - 1 >= 0 && thisGrid[connectorAddedAt.X, connectorAddedAt.Y - 1] != null
                    && !thisGrid[connectorAddedAt.X, connectorAddedAt.Y - 1].isConnector
                    && !connectedGrids[0].Contains(thisGrid[connectorAddedAt.X, connectorAddedAt.Y - 1]))
                {
                    Color cur = thisGrid[connectorAddedAt.X, connectorAddedAt.Y - 1].colour;
                    if (thisConnectorColour == cur)
                    {
                        connectedGrids[0].Add(thisGrid[connectorAddedAt.X, connectorAddedAt.Y - 1]);
                        if (thisConnectorColour != Color.Ivory)
                        {
                            findConnectedBlocksFrom(new Rectangle(connectorAddedAt.X, connectorAddedAt.Y - 1, 0, 0), connectedGrids[0], false, thisGrid, thisConnectorColour);
                        }
                    }
                }
                // The side above is read only when the connector is in row 7 or lower.
                if (connectorAddedAt.Y + 2 < 10 && thisGrid[connectorAddedAt.X, connectorAddedAt.Y + 1] != null
                    && !thisGrid[connectorAddedAt.X, connectorAddedAt.Y + 1].isConnector
                    && !connectedGrids[1].Contains(thisGrid[connectorAddedAt.X, connectorAddedAt.Y + 1]))
                {
                    Color cur = thisGrid[connectorAddedAt.X, connectorAddedAt.Y + 1].colour;
                    if (thisConnectorColour == cur)
                    {
                        connectedGrids[1].Add(thisGrid[connectorAddedAt.X, connectorAddedAt.Y + 1]);
                        if (thisConnectorColour != Color.Ivory)
                        {
                            findConnectedBlocksFrom(new Rectangle(connectorAddedAt.X, connectorAddedAt.Y + 1, 0, 0), connectedGrids[1], false, thisGrid, thisConnectorColour);
                        }
                    }
                }
                if (connectorAddedAt.X - 1 >= 0 && thisGrid[connectorAddedAt.X - 1, connectorAddedAt.Y] != null
                    && !thisGrid[connectorAddedAt.X - 1, connectorAddedAt.Y].isConnector
                    && !connectedGrids[2].Contains(thisGrid[connectorAddedAt.X - 1, connectorAddedAt.Y]))
                {
                    Color cur = thisGrid[connectorAddedAt.X - 1, connectorAddedAt.Y].colour;
                    if (thisConnectorColour == cur)
                    {
                        connectedGrids[2].Add(thisGrid[connectorAddedAt.X - 1, connectorAddedAt.Y]);
                        if (thisConnectorColour != Color.Ivory)
                        {
                            findConnectedBlocksFrom(new Rectangle(connectorAddedAt.X - 1, connectorAddedAt.Y, 0, 0), connectedGrids[2], false, thisGrid, thisConnectorColour);
                        }
                    }
                }
                if (connectorAddedAt.X + 1 < 9 && thisGrid[connectorAddedAt.X + 1, connectorAddedAt.Y] != null
                    && !thisGrid[connectorAddedAt.X + 1, connectorAddedAt.Y].isConnector
                    && !connectedGrids[3].Contains(thisGrid[connectorAddedAt.X + 1, connectorAddedAt.Y]))
                {
                    Color cur = thisGrid[connectorAddedAt.X + 1, connectorAddedAt.Y].colour;
                    if (thisConnectorColour == cur)
                    {
                        connectedGrids[3].Add(thisGrid[connectorAddedAt.X + 1, connectorAddedAt.Y]);
                        if (thisConnectorColour != Color.Ivory)
                        {
                            findConnectedBlocksFrom(new Rectangle(connectorAddedAt.X + 1, connectorAddedAt.Y, 0, 0), connectedGrids[3], false, thisGrid, thisConnectorColour);
                        }
                    }
                }

                if (connectorAddedAt.Y == -1)
                {
                    connectorAddedAt.Y = 0;
                }
            }

            // numberTotalCon counts lists that share a block with another list of the same size,
            // that is the same group reached twice; totalSumOfCons counts the non-empty lists.
            int numberTotalCon = 0;

            for (int i = 0; i < connectedGrids.Length; i++)
            {
                if (connectedGrids[i].Count > 0)
                {
                    totalSumOfCons = totalSumOfCons + 1;
                }
                for (int j = 0; j < connectedGrids[i].Count; j++)
                {
                    bool foundDuplicate = false;

                    for (int k = 0; k < connectedGrids.Length; k++)
                    {
                        if (i != k)
                        {
                            for (int l = 0; l < connectedGrids[k].Count; l++)
                            {
                                if (connectedGrids[i][j] == connectedGrids[k][l])
                                {
                                    // A shared block counts unless both entries are concrete; a
                                    // shared dice block is nulled in the other list so its number
                                    // and removal count once.
                                    if ((connectedGrids[k][l].isConcrete && (connectedGrids[i][j].isConcrete)) == false)
                                    {
                                        if (connectedGrids[i][j].numberBlock && connectedGrids[k][l].numberBlock)
                                        {
                                            connectedGrids[k][l] = null;
                                        }
                                        if (connectedGrids[i].Count == connectedGrids[k].Count)
                                        {
                                            numberTotalCon = numberTotalCon + 1;
                                            foundDuplicate = true;
                                            break;
                                        }
                                    }
                                }

                            }
                            if (foundDuplicate)
                            {
                                break;
                            }
                        }
                        if (foundDuplicate)
                        {
                            break;
                        }
                    }
                    if (foundDuplicate)
                    {
                        break;
                    }
                }
            }
            // A link needs a group not duplicated elsewhere and two or more non-empty lists. A
            // lone connector between a red pair on its left and a red triple on its right gives
            // two lists with no shared block, so 0 < 2 and the link is made; if both sides reach
            // one red group, both lists match and numberTotalCon 2 blocks it.
            if (numberTotalCon < totalSumOfCons)
            {
                linkMade = true;
            }

            if (totalSumOfCons <= 1)
            {
                linkMade = false;
            }

            if (!chainLinksAsNormal)
            {
                linkMade = false;
            }

            //not fired in chain means only deletes if a line is created
            int totalLinksCreated = 0;
            // A link that would remove only one block in total is refused.
            for (int i = 0; i < connectedGrids.Length; i++)
            {
                for (int j = 0; j < connectedGrids[i].Count; j++)
                {
                    if (connectedGrids[i][j] != null)
                    {
                        totalLinksCreated = totalLinksCreated + 1;
                    }
                }
            }
            if (totalLinksCreated == 1)
            {
                linkMade = false;
            }

            // Removal pass: every block in every list is found in the grid, removed or stripped of
            // concrete, and scored.
            if (linkMade)
            {
                bool isLevelFinised = true;

                //DICE CALCUALTIONS
                int diceSum = 0;
                // diceSum totals every dice block across all lists before anything is removed, so
                // the chip payout covers the whole link; dice is emptied here and refilled as the
                // numbers are removed.
                bool addedChips = false;
                foreach (List<PuzzleBlock> pbr in connectedGrids)
                {
                    foreach (PuzzleBlock pb in pbr)
                    {
                        if (pb != null)
                        {
                            if (pb.numberBlock)
                            {
                                diceSum = diceSum + pb.number;
                                dice.Clear();
                            }
                        }
                    }
                }


                // Each list scores separately: totalExplodes restarts per list and addToScore gets
                // the running count, so a list of 3 at multiplier 1 gives 10 + 20 + 30 = 60.
                bool linkedUp = false;
                foreach (List<PuzzleBlock> pbr in connectedGrids)
                {
                    int totalExplodes = 0;
                    foreach (PuzzleBlock pb in pbr)
                    {
                        for (int i = 0; i < 9; i++)
                        {
                            for (int j = 0; j < 11; j++)
                            {
                                if (thisGrid[i, j] != null)
                                {
                                    if (thisGrid[i, j] == pb)
                                    {
                                        totalExplodes = totalExplodes + 1;

                                        // Concrete is not removed on its first link; it loses its
                                        // concrete flag, leaves smoke, and can go on a later link.
                                        if (!thisGrid[i, j].isConcrete)
                                        {
                                            thisGrid[i, j].RemoveBlock();
                                        }
                                        else if (thisGrid[i, j].isConcrete)
                                        {
                                            thisGrid[i, j].isConcrete = false;
                                            smoke.AddParticles(new Vector2(xPos + 45 * i, yPos + 45 * (11 - j)));
                                        }
                                        linkedUp = true;
                                        addToScore(totalExplodes, thisGrid);
                                        if (pb.numberBlock)
                                        {
                                            dice.Add(pb.number);
                                        }

                                        // Chips are paid once per link, on the first Ivory cell
                                        // met.
                                        if (thisGrid[i, j].colour == Color.Ivory && !addedChips)
                                        {
                                            addedChips = true;
                                            addPokerChips(getDiceChipsWorth(diceSum));
                                        }

                                        // A link made only of White blocks finishes the level; any
                                        // other colour cancels that.
                                        if (pb.colour != Color.White)
                                        {
                                            isLevelFinised = false;
                                        }

                                        // Linking a LightGray bomb disarms it through the virtual
                                        // disarmedBomb.
                                        if (pb.colour == Color.LightGray)
                                        {
                                            disarmedBomb(i, j);
                                        }

                                    }
                                }
                            }
                        }

                    }
                }

                // linkedUp is set by any block found in the grid, so every removing link plays the
                // combo cue on channel 2.
                if (linkedUp)
                {
                    sound.newCue(2, "combo");
                }

                if (isLevelFinised)
                {
                    isLevelComplete = true;
                }
            }

            return thisConnectorColour;
        }
        /// <summary>
        /// Applies the same payout table as getDiceChipsWorth directly through addPokerChips.
        /// </summary>
        private void addToDiceRoll(int connectedNumbers)
        {
            if (connectedNumbers == 7)
            {
                addPokerChips(25);
            }
            if (connectedNumbers == 6 || connectedNumbers == 8)
            {
                addPokerChips(15);
            }
            if (connectedNumbers == 5 || connectedNumbers == 9)
            {
                addPokerChips(10);
            }
            if (connectedNumbers == 4 || connectedNumbers == 10)
            {
                addPokerChips(5);
            }

            if (connectedNumbers == 3 || connectedNumbers == 11)
            {
                addPokerChips(-10);
            }
            if (connectedNumbers == 2 || connectedNumbers >= 12)
            {
                addPokerChips(-20);
            }

        }

        /// <summary>
        /// Chip payout for a dice total, highest at 7: 7 gives 25, 6 or 8 give 15, 5 or 9 give 10,
        /// 4 or 10 give 5, 3 or 11 lose 10, and 2 or 12 and above lose 20, while 0 or 1 gives 0.
        /// Dice showing 3 and 4 pay 25.
        /// </summary>
        internal int getDiceChipsWorth(int connectedNumbers)
        {
            if (connectedNumbers == 7)
            {
                return 25;
            }
            if (connectedNumbers == 6 || connectedNumbers == 8)
            {
                return 15;
            }
            if (connectedNumbers == 5 || connectedNumbers == 9)
            {
                return 10;
            }
            if (connectedNumbers == 4 || connectedNumbers == 10)
            {
                return 5;
            }
            if (connectedNumbers == 3 || connectedNumbers == 11)
            {
                return -10;
            }
            if (connectedNumbers == 2 || connectedNumbers >= 12)
            {
                return -20;
            }
            return 0;
        }

        /// <summary>
        /// Adds to diceChips and spawns one PokerChip per chip: gains start near the top (y from
        /// -100 to 99), losses near the bottom (y 800 to 899) with a negated first argument. For
        /// gains, 15 or more requests Celebrate then MaleLaugh, 10 to 14 Clap then MaleLaugh, 5 to
        /// 9 MaleLaugh; a loss of up to 10, or zero, looks around, and a bigger loss cries.
        /// </summary>
        internal virtual void addPokerChips(int numberOfChipsToAdd)
        {
            diceChips = diceChips + numberOfChipsToAdd;
            if (numberOfChipsToAdd > 0)
            {
                if (numberOfChipsToAdd >= 15)
                {
                    blendedAnimation.Play(new AvatarAnimation(AvatarAnimationPreset.Celebrate));
                }
                else if (numberOfChipsToAdd >= 10)
                {
                    blendedAnimation.Play(new AvatarAnimation(AvatarAnimationPreset.Clap));
                }

                if (numberOfChipsToAdd >= 5)
                {
                    blendedAnimation.Play(new AvatarAnimation(AvatarAnimationPreset.MaleLaugh));
                }
                for (int i = 0; i < numberOfChipsToAdd; i++)
                {
                    chips.Add(new PokerChip(pokerChip,
                        (float)generator.NextDouble() * 10, generator.Next(0, 100) / 1000f, new Vector2(generator.Next(100, 350), generator.Next(100, 300) - 200), generator.Next(80, 120) / 100f));
                }
            }
            else
            {
                if (numberOfChipsToAdd >= -10)
                {
                    blendedAnimation.Play(new AvatarAnimation(AvatarAnimationPreset.MaleIdleLookAround));
                }
                else
                {
                    blendedAnimation.Play(new AvatarAnimation(AvatarAnimationPreset.MaleCry));
                }
                for (int i = 0; i < numberOfChipsToAdd * -1; i++)
                {
                    chips.Add(new PokerChip(pokerChip,
                        (float)generator.NextDouble() * 10 * -1, generator.Next(0, 100) / 1000f, new Vector2(generator.Next(100, 350), generator.Next(800, 900)), generator.Next(80, 120) / 100f));
                }
            }
        }

        /// <summary>
        /// Smoke at the bomb's cell and the disarm cue on channel 4; virtual so a mode can react
        /// further.
        /// </summary>
        internal virtual void disarmedBomb(int i, int j)
        {
            smoke.AddParticles(new Vector2(xPos + 45 * i, yPos + 45 * (11 - j)));
            sound.newCue(4, "disarm");
        }

        public Color? DropDownBlocks()
        {
            return DropDownBlocks(grid, currentConnectorColour);
        }

        //BIG FUNCTION - COmbo added in chain function now 
        public virtual Color? DropDownBlocks(PuzzleBlock[,] thisGrid, Color? thisCol)
        {
            // Removes connectors, records each block's left, right and bottom neighbour colours,
            // then lets blocks fall one cell per move until nothing moves. A block that comes to
            // rest beside a same-colour block that was not its recorded neighbour is queued as a
            // combo start for COMBO. Returns null, which ends the chain colour.
            thisCol = removeAllConnectors(thisGrid, thisCol);
            for (int i = 0; i < 9; i++)
            {
                for (int j = 0; j < 11; j++)
                {
                    // Side colours are recorded only while nothing is removing; the bottom colour
                    // is recorded for rows 2 and up.
                    if (!waitingToDrop)
                    {
                        if ((i - 1 >= 0) && thisGrid[i, j] != null)
                        {
                            if (thisGrid[i - 1, j] == null)
                            {
                                thisGrid[i, j].colourAtLeft = null;
                            }
                            else
                            {
                                thisGrid[i, j].colourAtLeft = thisGrid[i - 1, j].colour;
                            }
                        }

                        if (i + 1 < 9 && thisGrid[i, j] != null)
                        {
                            if (thisGrid[i + 1, j] == null)
                            {
                                thisGrid[i, j].colourAtRight = null;
                            }
                            else
                            {
                                thisGrid[i, j].colourAtRight = thisGrid[i + 1, j].colour;
                            }
                        }
                    }

                    if ((j - 1 > 0) && thisGrid[i, j] != null)
                    {
                        if (thisGrid[i, j - 1] == null)
                        {
                            thisGrid[i, j].colourAtBottom = null;
                        }
                        else
                        {
                            thisGrid[i, j].colourAtBottom = thisGrid[i, j - 1].colour;
                        }
                    }
                }
            }

            List<Rectangle> tempCombos = new List<Rectangle>();
            bool shouldBeDropping = true;
            while (shouldBeDropping)
            {
                shouldBeDropping = false;
                // Passes go from row 1 upward, so a block falls at most one cell per pass and the
                // while loop repeats until a pass moves nothing; row 10 is not moved.
                for (int j = 1; j < 10; j++)
                {
                    for (int i = 0; i < 9; i++)
                    {
                        if (thisGrid[i, j] != null && thisGrid[i, j - 1] == null)
                        {
                            shouldBeDropping = true;
                            thisGrid[i, j - 1] = thisGrid[i, j];
                            thisGrid[i, j] = null;
                            // A match below counts only if the recorded bottom colour was empty or
                            // different, so blocks already resting on their own colour do not
                            // trigger again.
                            if (j - 2 >= 0 && thisGrid[i, j - 2] != null && thisGrid[i, j - 1].colour == thisGrid[i, j - 2].colour
                                && (thisGrid[i, j - 1].colourAtBottom == null || thisGrid[i, j - 1].colour != (Color)thisGrid[i, j - 1].colourAtBottom))
                            {
                                tempCombos.Add(new Rectangle(i, j - 1, 0, 0));
                                continue;
                            }
                            // Right side: counts when nothing was recorded at the right, or the
                            // block beside the cell it fell from differs from that record; a start
                            // is queued at each cell where a check passes, so one falling block
                            // can queue several.
                            if (j - 1 >= 0 && i + 1 < 9 && thisGrid[i + 1, j - 1] != null && thisGrid[i, j - 1] != null
                                && thisGrid[i, j - 1].colour == thisGrid[i + 1, j - 1].colour
                                && (thisGrid[i, j - 1].colourAtRight == null ||
                                (thisGrid[i + 1, j] != null && thisGrid[i + 1, j].colour != (Color)thisGrid[i, j - 1].colourAtRight)))
                            {
                                tempCombos.Add(new Rectangle(i, j - 1, 0, 0));
                                continue;
                            }
                            //if i diff also need to check every block that it is above positions is diff colour, else check if adding this
                            //would form combo
                            if (j - 1 >= 0 && i - 1 >= 0 && thisGrid[i - 1, j - 1] != null && thisGrid[i, j - 1] != null
                                && thisGrid[i, j - 1].colour == thisGrid[i - 1, j - 1].colour
                                && (thisGrid[i, j - 1].colourAtLeft == null ||
                                (thisGrid[i - 1, j] != null && thisGrid[i - 1, j].colour != (Color)thisGrid[i, j - 1].colourAtLeft)))
                            {
                                tempCombos.Add(new Rectangle(i, j - 1, 0, 0));
                            }
                        }
                    }
                }
            }
            // The collected starts run the combo chain, which raises the multiplier and recurses
            // through further falls.
            COMBO(tempCombos, thisGrid, thisCol);

            thisCol = null; //or else when a whole line of blocks are destroyed via bomb it causes weirdness
            return thisCol;
        }

        /// <summary>
        /// Delivers the oldest queued unit as new blocks in the first empty cell from the bottom of
        /// chosen columns, rows 0 to 9: a 3 fills all nine columns, a 2 four adjacent columns from
        /// a random start of 0 to 4, a 1 two adjacent columns from 0 to 6. A 2 starting at 3 fills
        /// columns 3 to 6; a column full to row 9 gets nothing. Blocks are created at scale 0.
        /// </summary>
        private void dealPunishment()
        {
            if (punishments.Count > 0)
            {
                int number = punishments[0];
                punishments.RemoveAt(0);
                if (number == 3)
                {
                    for (int i = 0; i < 9; i++)
                    {
                        for (int j = 0; j < 10; j++)
                        {
                            if (grid[i, j] == null)
                            {
                                addNewBlock(i, j, grid, 0);
                                break;
                            }
                        }
                    }
                }
                else if (number == 2)
                {
                    int randomDown = generator.Next(0, 5);

                    for (int i = randomDown; i < randomDown + 4; i++)
                    {
                        for (int j = 0; j < 10; j++)
                        {
                            if (grid[i, j] == null)
                            {
                                addNewBlock(i, j, grid, 0);
                                break;
                            }
                        }
                    }
                }
                else if (number == 1)
                {
                    int randomDown = generator.Next(0, 7);
                    for (int i = randomDown; i < randomDown + 2; i++)
                    {
                        for (int j = 0; j < 10; j++)
                        {
                            if (grid[i, j] == null)
                            {
                                addNewBlock(i, j, grid, 0);
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Hook for derived modes; the base does nothing.
        /// </summary>
        public virtual void dealPunishment2()
        {
        }

        private void COMBO(List<Rectangle> startedAt)
        {
            COMBO(startedAt, grid, currentConnectorColour);
        }

        /// <summary>
        /// For each start cell it may raise the multiplier, flood-fills by colour, removes every
        /// non-Ivory block found (concrete only loses its flag) and scores each with a running
        /// count. It then lets blocks fall again to collect new starts, plays the combo cue and a
        /// cheering avatar, and recurses on those starts; the recursion ends when a fall yields no
        /// new starts.
        /// </summary>
        private void COMBO(List<Rectangle> startedAt, PuzzleBlock[,] thisGrid, Color? thisConnectorColour)
        {
            foreach (Rectangle r in startedAt)
            {
                // The multiplier of the grid being played rises only for starts that still hold a
                // normal-state block; a start whose cell has changed since it was queued still
                // runs the fill below.
                if (thisGrid[r.X, r.Y] != null && thisGrid[r.X, r.Y].state == PuzzleBlock.blockState.normal)
                {
                    if (thisGrid == grid)
                    {
                        multiplier = multiplier + 1;
                    }
                    else
                    {
                        multiplierPlayerTwo = multiplierPlayerTwo + 1;
                    }
                }

                // ignoreColour makes the fill use each visited cell's own colour, collecting the
                // same-colour region around the start plus neighbouring concrete.
                List<PuzzleBlock> blocksOfCombo = findConnectedBlocksFrom(r, new List<PuzzleBlock>(), true, thisGrid, thisConnectorColour);
                int totalToExplode = 0;
                foreach (PuzzleBlock pb in blocksOfCombo)
                {
                    for (int i = 0; i < 9; i++)
                    {
                        for (int j = 0; j < 11; j++)
                        {
                            // Dice blocks are left in place by combos.
                            if (thisGrid[i, j] == pb && pb.colour != Color.Ivory)
                            {
                                if (!thisGrid[i, j].isConcrete)
                                {
                                    thisGrid[i, j].RemoveBlock();
                                }
                                else if (thisGrid[i, j].isConcrete)
                                {
                                    thisGrid[i, j].isConcrete = false;
                                    smoke.AddParticles(new Vector2(xPos + 45 * i, yPos + 45 * (11 - j)));
                                }
                                totalToExplode = totalToExplode + 1;
                                addToScore(totalToExplode, thisGrid);
                            }
                        }
                    }
                }

                List<Rectangle> tempCombos = new List<Rectangle>();
                bool shouldBeDropping = true;
                while (shouldBeDropping)
                {
                    shouldBeDropping = false;
                    for (int j = 1; j < 10; j++)
                    {
                        for (int i = 0; i < 9; i++)
                        {
                            if (thisGrid[i, j] != null && thisGrid[i, j - 1] == null)
                            {
                                shouldBeDropping = true;
                                thisGrid[i, j - 1] = thisGrid[i, j];
                                thisGrid[i, j] = null;
                                if (j - 2 >= 0 && thisGrid[i, j - 2] != null && thisGrid[i, j - 1].colour == thisGrid[i, j - 2].colour
                                    && (thisGrid[i, j - 1].colourAtBottom == null ||
                                    thisGrid[i, j - 1].colour != (Color)thisGrid[i, j - 1].colourAtBottom))
                                {
                                    tempCombos.Add(new Rectangle(i, j - 1, 0, 0));
                                    continue;
                                }
                                if (j - 1 >= 0 && i + 1 < 9 && thisGrid[i + 1, j - 1] != null && thisGrid[i, j - 1] != null
                                    && thisGrid[i, j - 1].colour == thisGrid[i + 1, j - 1].colour
                                    && (thisGrid[i, j - 1].colourAtRight == null ||
                                    (thisGrid[i + 1, j] != null
                                    && (thisGrid[i + 1, j].colour != (Color)thisGrid[i, j - 1].colourAtRight))))
                                {
                                    tempCombos.Add(new Rectangle(i, j - 1, 0, 0));
                                    continue;
                                }
                                //if i diff also need to check every block that it is above positions is diff colour, else check if adding this
                                //would form combo
                                if (j - 1 >= 0 && i - 1 >= 0 && thisGrid[i - 1, j - 1] != null && thisGrid[i, j - 1] != null
                                    && thisGrid[i, j - 1].colour == thisGrid[i - 1, j - 1].colour
                                    && (thisGrid[i, j - 1].colourAtLeft == null ||
                                    (thisGrid[i - 1, j] != null && thisGrid[i - 1, j].colour != (Color)thisGrid[i, j - 1].colourAtLeft)))
                                {
                                    tempCombos.Add(new Rectangle(i, j - 1, 0, 0));
                                }
                            }
                        }
                    }
                }
                //play combo sound
                if (sound.getCue(2).IsPlaying)
                {
                    sound.stopCue(2);
                }
                if (!playingComboSound)
                {
                    sound.newCue(2, "combo");
                }

                // Each combo step plays Celebrate or Clap at random and marks the avatar busy, so
                // danger reactions wait for it to finish.
                if (generator.Next() % 2 == 0)
                {
                    blendedAnimation.Play(new AvatarAnimation(AvatarAnimationPreset.Celebrate));
                }
                else
                {
                    blendedAnimation.Play(new AvatarAnimation(AvatarAnimationPreset.Clap));
                }
                avatarIdle = false;
                COMBO(tempCombos, thisGrid, thisConnectorColour);
            }
            // playingComboSound is set after the first COMBO call with starts; until Update clears
            // it, later steps only stop cue 2 and start nothing.
            if (startedAt.Count > 0 && !playingComboSound)
            {
                sound.newCue(2, "combo");
                playingComboSound = true;
            }
        }

        /// <summary>
        /// Adds 10 × count × multiplier to the pending score of whichever grid is passed; with the
        /// running count from callers, a 4-block combo at multiplier 2 adds 20 + 40 + 60 + 80 =
        /// 200.
        /// </summary>
        private void addToScore(int totalBlocksLinked, PuzzleBlock[,] thisGrid)
        {
            if (thisGrid == grid)
            {
                scoreToAdd = scoreToAdd + (10 * totalBlocksLinked * multiplier);
            }
            else
            {
                scoreToPlayerTwo = scoreToPlayerTwo + (10 * totalBlocksLinked * multiplierPlayerTwo);
            }
        }

        private List<PuzzleBlock> findConnectedBlocksFrom(Rectangle addedAt, List<PuzzleBlock> connected)
        {
            return findConnectedBlocksFrom(addedAt, connected, false);
        }

        /// <summary>
        /// Convenience overloads run on grid with currentConnectorColour.
        /// </summary>
        private List<PuzzleBlock> findConnectedBlocksFrom(Rectangle addedAt, List<PuzzleBlock> connected, bool ignoreColour)
        {
            return findConnectedBlocksFrom(addedAt, connected, ignoreColour, grid, currentConnectorColour);
        }

        /// <summary>
        /// Recursive four-way flood fill from addedAt: a neighbour joins when it is not a
        /// connector, not already listed, and matches the colour or is concrete, and the fill then
        /// continues from it. When the colour is Ivory the block is taken without spreading
        /// further. The start cell is listed only if a neighbour leads back to it, and rows 0 to 9
        /// are searched.
        /// </summary>
        protected List<PuzzleBlock> findConnectedBlocksFrom(Rectangle addedAt, List<PuzzleBlock> connected, bool ignoreColour, PuzzleBlock[,] thisGrid, Color? thisConnectorColour)
        {
            // With ignoreColour the target colour is re-read from the current cell before each
            // direction, so it comes from the block being expanded rather than the chain.
            if (addedAt.Y - 1 >= 0 && ((ignoreColour && thisGrid[addedAt.X, addedAt.Y] != null)))
            {
                thisConnectorColour = thisGrid[addedAt.X, addedAt.Y].colour;
            }
            if (addedAt.Y - 1 >= 0 && thisGrid[addedAt.X, addedAt.Y - 1] != null
                && !thisGrid[addedAt.X, addedAt.Y - 1].isConnector
                && !connected.Contains(thisGrid[addedAt.X, addedAt.Y - 1]))
            {
                Color cur = thisGrid[addedAt.X, addedAt.Y - 1].colour;
                if (thisConnectorColour == cur || thisGrid[addedAt.X, addedAt.Y - 1].isConcrete)
                {
                    connected.Add(thisGrid[addedAt.X, addedAt.Y - 1]);
                    if (thisConnectorColour != Color.Ivory)
                    {
                        findConnectedBlocksFrom(new Rectangle(addedAt.X, addedAt.Y - 1, 0, 0), connected, ignoreColour, thisGrid, thisConnectorColour);
                    }
                }
            }

            if (addedAt.Y + 1 < 10 && ((ignoreColour && thisGrid[addedAt.X, addedAt.Y] != null)))
            {
                thisConnectorColour = thisGrid[addedAt.X, addedAt.Y].colour;
            }
            if (addedAt.Y + 1 < 10 && thisGrid[addedAt.X, addedAt.Y + 1] != null
                && !thisGrid[addedAt.X, addedAt.Y + 1].isConnector
                && !connected.Contains(thisGrid[addedAt.X, addedAt.Y + 1]))
            {
                Color cur = thisGrid[addedAt.X, addedAt.Y + 1].colour;
                if (thisConnectorColour == cur || thisGrid[addedAt.X, addedAt.Y + 1].isConcrete)
                {
                    connected.Add(thisGrid[addedAt.X, addedAt.Y + 1]);
                    if (thisConnectorColour != Color.Ivory)
                    {
                        findConnectedBlocksFrom(new Rectangle(addedAt.X, addedAt.Y + 1, 0, 0), connected, ignoreColour, thisGrid, thisConnectorColour);
                    }
                }
            }

            if (addedAt.X - 1 >= 0 && ((ignoreColour && thisGrid[addedAt.X, addedAt.Y] != null)))
            {
                thisConnectorColour = thisGrid[addedAt.X, addedAt.Y].colour;
            }
            if (addedAt.X - 1 >= 0 && thisGrid[addedAt.X - 1, addedAt.Y] != null
                && !thisGrid[addedAt.X - 1, addedAt.Y].isConnector
                && !connected.Contains(thisGrid[addedAt.X - 1, addedAt.Y]))
            {
                Color cur = thisGrid[addedAt.X - 1, addedAt.Y].colour;
                if (thisConnectorColour == cur || thisGrid[addedAt.X - 1, addedAt.Y].isConcrete)
                {
                    connected.Add(thisGrid[addedAt.X - 1, addedAt.Y]);
                    if (thisConnectorColour != Color.Ivory)
                    {
                        findConnectedBlocksFrom(new Rectangle(addedAt.X - 1, addedAt.Y, 0, 0), connected, ignoreColour, thisGrid, thisConnectorColour);
                    }
                }
            }

            if (addedAt.X + 1 < 9 && ((ignoreColour && thisGrid[addedAt.X, addedAt.Y] != null)))
            {
                thisConnectorColour = thisGrid[addedAt.X, addedAt.Y].colour;
            }
            if (addedAt.X + 1 < 9 && thisGrid[addedAt.X + 1, addedAt.Y] != null
                && !thisGrid[addedAt.X + 1, addedAt.Y].isConnector
                && !connected.Contains(thisGrid[addedAt.X + 1, addedAt.Y]))
            {
                Color cur = thisGrid[addedAt.X + 1, addedAt.Y].colour;
                if (thisConnectorColour == cur || thisGrid[addedAt.X + 1, addedAt.Y].isConcrete)
                {
                    connected.Add(thisGrid[addedAt.X + 1, addedAt.Y]);
                    if (thisConnectorColour != Color.Ivory)
                    {
                        findConnectedBlocksFrom(new Rectangle(addedAt.X + 1, addedAt.Y, 0, 0), connected, ignoreColour, thisGrid, thisConnectorColour);
                    }
                }
            }

            return connected;
        }

        /// <summary>
        /// Recursive four-way fill over connector cells only, listing each reached connector's
        /// position once, with crossCheckBlocks as the visited set. The start is listed too when a
        /// neighbouring connector leads back to it, and an isolated connector returns an empty
        /// list.
        /// </summary>
        private List<Rectangle> findSiblingGridsFrom(Rectangle addedAt, List<Rectangle> siblings, List<PuzzleBlock> crossCheckBlocks, PuzzleBlock[,] thisGrid)
        {
            if (addedAt.Y - 1 >= 0 && thisGrid[addedAt.X, addedAt.Y - 1] != null
                && thisGrid[addedAt.X, addedAt.Y - 1].isConnector
                && !crossCheckBlocks.Contains(thisGrid[addedAt.X, addedAt.Y - 1]))
            {
                crossCheckBlocks.Add(thisGrid[addedAt.X, addedAt.Y - 1]);
                siblings.Add(new Rectangle(addedAt.X, addedAt.Y - 1, 0, 0));

                findSiblingGridsFrom(new Rectangle(addedAt.X, addedAt.Y - 1, 0, 0), siblings, crossCheckBlocks, thisGrid);
            }
            if (addedAt.Y + 1 < 10 && thisGrid[addedAt.X, addedAt.Y + 1] != null
                && thisGrid[addedAt.X, addedAt.Y + 1].isConnector
                && !crossCheckBlocks.Contains(thisGrid[addedAt.X, addedAt.Y + 1]))
            {
                crossCheckBlocks.Add(thisGrid[addedAt.X, addedAt.Y + 1]);
                siblings.Add(new Rectangle(addedAt.X, addedAt.Y + 1, 0, 0));

                findSiblingGridsFrom(new Rectangle(addedAt.X, addedAt.Y + 1, 0, 0), siblings, crossCheckBlocks, thisGrid);
            }

            if (addedAt.X - 1 >= 0 && thisGrid[addedAt.X - 1, addedAt.Y] != null
                && thisGrid[addedAt.X - 1, addedAt.Y].isConnector
                && !crossCheckBlocks.Contains(thisGrid[addedAt.X - 1, addedAt.Y]))
            {
                crossCheckBlocks.Add(thisGrid[addedAt.X - 1, addedAt.Y]);
                siblings.Add(new Rectangle(addedAt.X - 1, addedAt.Y, 0, 0));

                findSiblingGridsFrom(new Rectangle(addedAt.X - 1, addedAt.Y, 0, 0), siblings, crossCheckBlocks, thisGrid);
            }
            if (addedAt.X + 1 < 9 && thisGrid[addedAt.X + 1, addedAt.Y] != null
                && thisGrid[addedAt.X + 1, addedAt.Y].isConnector
                && !crossCheckBlocks.Contains(thisGrid[addedAt.X + 1, addedAt.Y]))
            {
                crossCheckBlocks.Add(thisGrid[addedAt.X + 1, addedAt.Y]);
                siblings.Add(new Rectangle(addedAt.X + 1, addedAt.Y, 0, 0));

                findSiblingGridsFrom(new Rectangle(addedAt.X + 1, addedAt.Y, 0, 0), siblings, crossCheckBlocks, thisGrid);
            }

            return siblings;
        }

        /// <summary>
        /// Clears connectors on grid and resets the chain colour.
        /// </summary>
        public virtual void removeAllConnectors()
        {
            currentConnectorColour = removeAllConnectors(grid, currentConnectorColour);
        }

        /// <summary>
        /// Nulls every connector cell in thisGrid and returns null for the caller to store as the
        /// new chain colour; a null grid, as during first construction, is skipped.
        /// </summary>
        public Color? removeAllConnectors(PuzzleBlock[,] thisGrid, Color? thisCol)
        {
            if (thisGrid != null)
            {
                for (int i = 0; i < 9; i++)
                {
                    for (int j = 0; j < 11; j++)
                    {
                        if (thisGrid[i, j] != null)
                        {
                            if (thisGrid[i, j].isConnector)
                            {
                                thisGrid[i, j] = null;
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Standard line, with White clear blocks when due.
        /// </summary>
        internal virtual void addnewLine()
        {
            addnewLine(1);
        }

        internal void addnewLine(int extraStuff)
        {
            addnewLine(extraStuff, grid, xPos, yPos);
        }

        /// <summary>
        /// Pushes every column up one row and fills row 0 with nine new blocks. extraStuff 1 puts
        /// White clear blocks in columns 2 and 6 when linesServed equals clearBlocksAt, 2 puts
        /// LightGray bombs on every sixth line, 3 puts Ivory dice blocks on odd lines, and other
        /// values add plain colours. Returns true, after ending the game, when a real block already
        /// sat in row 9.
        /// </summary>
        internal bool addnewLine(int extraStuff, PuzzleBlock[,] thisGrid, int xxPos, int yyPos)
        {
            blocksTimer = 0;
            bool pushedOffScreen = false;
            for (int i = 0; i < 9; i++)
            {
                // Shifting from row 8 down copies each cell up one, so row 8 overwrites row 9 and
                // row 10 is untouched; bombs in rows 0 to 8 lose one from timeTillExplosion per
                // new line.
                for (int j = 8; j >= 0; j--)
                {
                    if (j == 8 && thisGrid[i, j + 1] != null && !thisGrid[i, j + 1].isConnector)
                    {
                        pushedOffScreen = true;
                    }
                    if (thisGrid[i, j] != null)
                    {
                        if (thisGrid[i, j].bomb)
                        {
                            thisGrid[i, j].timeTillExplosion = thisGrid[i, j].timeTillExplosion - 1;
                        }
                    }
                    thisGrid[i, j + 1] = thisGrid[i, j];

                }
            }

            int sameColourRun = 0;
            Color prevColour = Color.Red;
            // Special columns for bombs and dice: one from 0 to 3 and one from 5 to 8, so the two
            // are never adjacent.
            int routineBomb = generator.Next(0, 4);
            int secondBomb = generator.Next(5, 9);
            for (int i = 0; i < 9; i++)
            {
                Color newCol = colours[generator.Next(colours.Count)];
                if (extraStuff == 1)
                {
                    if (linesServed == clearBlocksAt)
                    {
                        if (i == 2 || i == 6)
                        {
                            newCol = Color.White;
                        }
                    }
                }
                if (extraStuff == 2)
                {
                    if (linesServed % 6 == 5)
                    {
                        if (i == routineBomb || i == secondBomb)
                        {
                            newCol = Color.LightGray;
                        }
                    }
                }
                if (extraStuff == 3)
                {
                    if (linesServed % 2 == 1)
                    {
                        if (i == routineBomb || i == secondBomb)
                        {
                            newCol = Color.Ivory;
                        }
                    }
                }

                // sameColourRun counts repeats of the previous colour. On the fourth same colour in a
                // row it rerolls, which keeps runs at no more than three. This needs at least two
                // colours or the reroll would never end.
                if (newCol == prevColour)
                {
                    sameColourRun = sameColourRun + 1;
                }
                else
                {
                    sameColourRun = 0;
                }
                prevColour = newCol;
                if (sameColourRun >= 3 && colours.Count > 1)
                {
                    while (prevColour == newCol)
                    {
                        newCol = colours[generator.Next(colours.Count)];
                    }
                    prevColour = newCol;
                }
                PuzzleBlock newBlock = new PuzzleBlock(getTexFromCol(newCol), false, newCol, fontForBombTimer, diceTex, concreteTex);
                if (extraStuff == 2)
                {
                    if (newCol == Color.LightGray)
                    {
                        newBlock.bomb = true;
                        // The bomb fuse is 9 - stage lines: 8 at stage 1, 6 at stage 3.
                        newBlock.timeTillExplosion = 9 - stage;
                    }
                }
                if (extraStuff == 3)
                {
                    if (newCol == Color.Ivory)
                    {
                        newBlock.numberBlock = true;
                        // Dice face from 1 to 6.
                        newBlock.number = generator.Next(1, 7);
                    }
                }
                thisGrid[i, 0] = newBlock;
            }

            // Counted after the line is built, so with clearBlocksAt 20 the 21st line since
            // NewGame, starting lines included, is the clear line.
            linesServed = linesServed + 1;

            // The check comes after the shift, and pushedBlocksOffStage then turns the whole board
            // into effects.
            if (pushedOffScreen)
            {
                pushedBlocksOffStage(blocks, thisGrid, xxPos, yyPos);
            }
            return pushedOffScreen;
        }

        /// <summary>
        /// Full-size block; dealPunishment passes scale 0 instead.
        /// </summary>
        public void addNewBlock(int x, int y, PuzzleBlock[,] thisGrid)
        {
            addNewBlock(x, y, thisGrid, 1);
        }

        /// <summary>
        /// Random colour from the current palette.
        /// </summary>
        public void addNewBlock(int x, int y, PuzzleBlock[,] thisGrid, float scale)
        {
            Color newCol = colours[generator.Next(colours.Count)];
            addNewBlock(x, y, thisGrid, scale, newCol);
        }

        public void addNewBlock(int x, int y, PuzzleBlock[,] thisGrid, float scale, Color newCol)
        {
            PuzzleBlock newBlock = new PuzzleBlock(getTexFromCol(newCol), false, newCol, fontForBombTimer, diceTex, concreteTex);
            newBlock.setScale = scale;
            thisGrid[x, y] = newBlock;
        }

        /// <summary>
        /// Ends the game for this board: sets causedGameOver to 1 and gameOverTime, mutes cue 5,
        /// starts the gameover cue if cue 6 is not playing, and turns every block into a star
        /// effect at its screen position before emptying its cell. Virtual so a mode can handle a
        /// topped-out board differently.
        /// </summary>
        public virtual void pushedBlocksOffStage(List<RandomCollection> randoms, PuzzleBlock[,] theGrid, int xxPos, int yyPos)
        {
            isGameOver = true;
            causedGameOver = 1;
            gameOverTime = DateTime.Now;
            sound.muteCue(5);
            if (sound.getCue(6) == null || !sound.getCue(6).IsPlaying)
            {
                sound.newCue(6, "gameover");
            }

            for (int i = 0; i < 9; i++)
            {
                for (int j = 0; j < 11; j++)
                {
                    if (theGrid[i, j] != null)
                    {
                        randoms.Add(new RandomCollection(theDevice, theLoader, "puzzleBlockStar", theGrid[i, j].colour, 1,
                            new Vector2(xxPos + 45 * i, yyPos + 45 * (11 - j)),
                            generator.Next(), 0)
                            );
                        theGrid[i, j] = null;
                    }
                }
            }
        }

        internal void Unload(Game1 game1)
        {
        }

        /// <summary>
        /// Reloads the background for the current level and stage.
        /// </summary>
        internal void sortOutTheMusic(Game1 game1)
        {
            loadStageMedia();
        }

        /// <summary>
        /// Counts rows 0 to 9 that hold at least one real block; connectors alone do not count.
        /// </summary>
        internal int currentLines()
        {
            int count = 0;
            for (int j = 0; j < 10; j++)
            {
                for (int i = 0; i < 9; i++)
                {
                    if (grid[i, j] != null)
                    {
                        if (!grid[i, j].isConnector)
                        {
                            count = count + 1;
                            break;
                        }
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Getter and setter over shouldSaveSettings, so the flag can be read and reset from
        /// outside.
        /// </summary>
        public bool saveSettings
        {
            get { return shouldSaveSettings; }
            set { shouldSaveSettings = value; }
        }

        /// <summary>
        /// Explosion effect at the screen position of cell (i, j) and the explosion cue on channel
        /// 3.
        /// </summary>
        protected void explodeAt(int i, int j)
        {
            explosion.AddParticles(new Vector2(xPos + 45 * i, yPos + 45 * (11 - j)));
            sound.newCue(3, "explosion");
        }

        public int score
        {
            get { return scoreTotal; }
        }
        public DateTime time
        {
            get { return DateTime.Now; }
        }

        /// <summary>
        /// Starts at level startWithLevel + 1; stage is lowered by one so NextLevel's increment
        /// restores it. With stage 1 and startWithLevel 2, play opens at level 3 stage 1, and
        /// startedLevel records 3 for Restart.
        /// </summary>
        internal void startWithLevel(int startWithLevel)
        {
            startedLevel = startWithLevel + 1;
            stage--;
            level = startWithLevel + 1;
            NextLevel();
            loadStageMedia();
        }

        internal void setHighScore(int p)
        {
            currentHighScore = p;
        }

        internal virtual void Draw(SpriteBatch sBatch, GameTime gameTime, float aspectRatio)
        {
            Draw(sBatch, gameTime, aspectRatio, false);
        }


        /// <summary>
        /// Read-once: returns the multiplier captured when the board last settled and zeroes it, so
        /// each chain is handed out one time.
        /// </summary>
        public int getPunishment
        {
            get
            {
                int returnMe = punishToTheForceOf;
                punishToTheForceOf = 0;
                return returnMe;
            }
        }

        public void changeAvatarLighting()
        {
        }

        /// <summary>
        /// Empties every cell, connectors included, without touching the chain colour.
        /// </summary>
        protected void clearEntireGrid()
        {
            for (int i = 0; i < 9; i++)
            {
                for (int j = 0; j < 11; j++)
                {
                    grid[i, j] = null;
                }
            }
        }

        /// <summary>
        /// Tutorial board, positions given as column then row from the bottom: blue, red, blue
        /// stacks in columns 0 and 1 and a red pair in columns 5 and 6 on row 0.
        /// </summary>
        protected void setUpTutorial33()
        {
            for (int i = 0; i < 9; i++)
            {
                for (int j = 0; j < 11; j++)
                {
                    grid[i, j] = null;
                }
            }
            addNewBlock(0, 0, grid, 1, Color.Blue);
            addNewBlock(1, 0, grid, 1, Color.Blue);
            addNewBlock(0, 2, grid, 1, Color.Blue);
            addNewBlock(1, 2, grid, 1, Color.Blue);
            addNewBlock(0, 1, grid, 1, Color.Red);
            addNewBlock(1, 1, grid, 1, Color.Red);
            addNewBlock(5, 0, grid, 1, Color.Red);
            addNewBlock(6, 0, grid, 1, Color.Red);
        }

        /// <summary>
        /// Tutorial board with two prepared stacks, in columns 0 to 2 and 4 to 7, across rows 0 to
        /// 4.
        /// </summary>
        protected void setUpTutorial35()
        {
            for (int i = 0; i < 9; i++)
            {
                for (int j = 0; j < 11; j++)
                {
                    grid[i, j] = null;
                }
            }
            addNewBlock(1, 3, grid, 1, Color.Red);
            addNewBlock(1, 4, grid, 1, Color.Red);
            addNewBlock(0, 2, grid, 1, Color.Blue);
            addNewBlock(1, 2, grid, 1, Color.Blue);
            addNewBlock(2, 2, grid, 1, Color.Blue);
            addNewBlock(0, 1, grid, 1, Color.Green);
            addNewBlock(1, 1, grid, 1, Color.Green);
            addNewBlock(2, 1, grid, 1, Color.Green);
            addNewBlock(0, 0, grid, 1, Color.Red);
            addNewBlock(1, 0, grid, 1, Color.Red);
            addNewBlock(2, 0, grid, 1, Color.Blue);

            addNewBlock(5, 2, grid, 1, Color.Blue);
            addNewBlock(6, 2, grid, 1, Color.Red);
            addNewBlock(7, 2, grid, 1, Color.Green);
            addNewBlock(4, 1, grid, 1, Color.Red);
            addNewBlock(5, 1, grid, 1, Color.Red);
            addNewBlock(6, 1, grid, 1, Color.Green);
            addNewBlock(7, 1, grid, 1, Color.Green);
            addNewBlock(4, 0, grid, 1, Color.Blue);
            addNewBlock(5, 0, grid, 1, Color.Blue);
            addNewBlock(6, 0, grid, 1, Color.Red);
            addNewBlock(7, 0, grid, 1, Color.Green);
        }

        /// <summary>
        /// Five lines on an empty board with clearBlocksAt 3, so with the base addnewLines and
        /// addnewLine the fourth line carries the White clear blocks.
        /// </summary>
        protected void setStageAttackTutorial1()
        {
            clearEntireGrid();
            linesServed = 0;
            clearBlocksAt = 3;

            for (int i = 0; i < 5; i++)
            {
                addnewLines();
            }
        }

        /// <summary>
        /// linesServed 5 makes the first line a bomb line with fuse 9 - 3 = 6; the next four lines
        /// each take one off while it stays in rows 0 to 8, leaving 2. addnewLine(2) adds no White
        /// blocks, whatever clearBlocksAt holds.
        /// </summary>
        protected void setBombAttackTutorial1()
        {
            level = 4;
            stage = 3;
            linesServed = 5;
            clearBlocksAt = 0;
            for (int i = 0; i < 5; i++)
            {
                addnewLine(2);
            }
        }
        /// <summary>
        /// One bomb line at stage 1, so its fuse is 8.
        /// </summary>
        protected void setBombAttackTutorial2()
        {
            level = 1;
            stage = 1;
            linesServed = 5;
            clearBlocksAt = 0;
            addnewLine(2);
        }

        protected void setLineAttackTutorial1()
        {
            // One plain line with no special blocks.
            addnewLine(0);
        }

        /// <summary>
        /// Seven dice lines; dice appear on those built while linesServed is odd.
        /// </summary>
        protected void setDiceTutorial1()
        {
            for (int i = 0; i < 7; i++)
            {
                addnewLine(3);
            }
        }

        /// <summary>
        /// Stops cue 5 and releases sound, leaving it null; Update calls sound.Update first, so
        /// Update must not run again on this instance.
        /// </summary>
        protected void stopMusic()
        {
            sound.stopCue(5);
            sound.Unload(null, null);
            sound = null;
        }
    }
}
