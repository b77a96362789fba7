#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Xml.Serialization;
#endregion

namespace LinkPop
{
    //The main game class
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        //the first part of the game structure. Basically manages which mode the game is in, and the screens for that mode.

        #region Game Modes
        /// <summary>
        /// mode constants for which part of the game we are playing
        /// </summary>
        public enum Mode 
        {
            Intro_Screen,
            Main_Menu,
            Arcade,
            Bi_Towers,
            Tri_Towers,
            Puzzle_Towers,
            Hanoi_Tris,
            High_Score,
            Purchase,
            Level_Select,
            Instructions,
            Ending,
            Start,
            Credits,
            Continue,
            Instruction_Select,
            Quit,
            Peg_Solitaire,
            Cedrick_Bounce,
            Whack_A_Cedrick,
            Card_Solitaire,
            Code_Breaker,
            Tri_Peaks,
            Blackjack,
            Stage_Attack,
            Endless,
            Vs_CPU,
            Puzzle,
            Bomb_Attack,
            Line_Attack,
            Dice_Attack,
            Two_Player,
            Player_Select,
            Tutorial,
        };
        #endregion




        #region Game Instance Vars

        //vars for managing the these parts
        private GraphicsDeviceManager graphics;
        private SpriteBatch spriteBatch;
        private ContentManager content;
              
        public static Random Random = new Random(); //because this is common to all modes this needs to be managed here
        public static SpriteBatch sBatch; //Allow other classes to access the screen with this sprite batch :D

        //so that the game window can be rescaled whenever the graphics mode is changed
        Matrix SpriteScale;

        private Sound soundPlayer;

        private Score thaScore;
        private Mode saveMode;
        private Mode currentMode;

        //the model that manages the intro model
        IntroScreen intro;

        //The model that manages the start screen
        Start startScreen;

        //the model that manages the main menu        
        Menu mainMenu;

        //the model that manages puzzle link itself        
        PuzzleLink puzzleLink;
        //the model that manages endless mode itself        
        Endless endless;
        //the model that manages Line attack itself        
        LineAttack lineAttack;
        //the model that manages Bomb attack itself        
        BombAttack bombAttack;
        //the model that manages Number attack itself        
        NumberAttack numberAttack;
        //the model that manages two player puzzle link itself        
        TwoPlayer twoPlayer;
        //the model that manages vs CPU puzzle link itself        
        VsCPU vsCpu;
        
        //the model that manages the high scores        
        HighScores highScores;

        //the model that manages the level selection
        LevelSelect levelSelect;

        InstructionSelect instructionSelect;

        //the model that manages the instruction screen
        InstructionScreen instructions;

        //the model that manages the purchase screen
        PurchaseScreen purchase;

        //the model that manages the ending
        Ending ending;

        //the model that manages the credits screen
        Credits credits;

        //the model that manages the player select screen
        PlayerSelect playerSelect;

        //the model that manages the tutorial
        Tutorial tutorial;

        //the player's settings
        SettingManager settings;

        List<string> quitQuotes;

        #endregion
        #region Loading Screen
        /// <summary>
        /// when loading saved settings this makes a request to start the game if the settings fail to load
        /// </summary>
        public bool requestedStart = false;

        //so that the game will start on this level when we load up
        private int startWithLevel = 0;

        #endregion
        //because I might be spamming threads... I set this variable to do so (this took an age to track down and fix)
        System.DateTime lastFired = System.DateTime.Now;
        #region Main Game Class
        public Game1()
        {
            //initiate everything
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            content = new ContentManager(Services);
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            //get the gamerservices going
            Components.Add(new Microsoft.Xna.Framework.GamerServices.GamerServicesComponent(this));

            //try 720p
            if (!InitGraphicsMode(1280, 720, false))

            //try nice 4:3s
            if (!InitGraphicsMode(960, 720, false))
            if (!InitGraphicsMode(1024, 768, false))
                
            //fall back to 800*600
            if (!InitGraphicsMode(800, 600, false))

            InitGraphicsMode(640, 360, false);
            //else the window size is whatever the developer has chosen

            base.Initialize();
            content.RootDirectory = "Content"; // this needs to be assigned not in the constructor for the cross assembly menu

            //start up the sound player
            soundPlayer = new Sound(1);

            currentMode = Mode.Intro_Screen;

            //start up the intro screen
            intro = new IntroScreen(this);

            //start up the start screen
            startScreen = new Start(this, soundPlayer);

            //startup the main menu
            mainMenu = new Menu(this, soundPlayer);

            //start up the level select screen
            levelSelect = new LevelSelect(this, soundPlayer);
            //start up the Instruction select
            instructionSelect = new InstructionSelect(this, soundPlayer);
            //start up the instruction screen
            instructions = new InstructionScreen(this, soundPlayer);

            //start the purchase screen
            purchase = new PurchaseScreen(this, soundPlayer);

            //start up the credits
            credits = new Credits(this, soundPlayer);

            //start up the general sprite batch
            sBatch = new SpriteBatch(graphics.GraphicsDevice);

            #region Quit Quotes
            quitQuotes = new List<string>();
            //my quit quotes
            quitQuotes.Add("Thanks for playing!");
            #endregion
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(GraphicsDevice);

            // This is the lowest resolution (iPhone x2) in 16:9
            // Going lower than this could look bad
            float w = GraphicsDevice.Viewport.Width / 1280f;

            SpriteScale = Matrix.CreateScale(w, w, 1); //so that we have the aspect ratio maintained (may render piller/letter box)
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
        }

        
        /// <summary>
        /// Allows the game to run logic.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            #region Initialise Game Settings
            //load up the game if requested and the just set
            if (highScores != null && highScores.getSetting != null && general.unlockedLevels == -1 && highScores.getSetting.NoOfUnlockedLevels >= 0)
            {
                general.unlockedLevels = highScores.getSetting.NoOfUnlockedLevels;
                general.unlockedBombLevels = highScores.getSetting.NoOfUnlockedBombLevels;
                general.unlockedLineLevels = highScores.getSetting.NoOfUnlockedLineLevels;
                general.unlockedNumberLevels = highScores.getSetting.NoOfUnlockedDiceLevels;
                general.audioEnabled = highScores.getSetting.audioEnabled;
                general.displayBackground = highScores.getSetting.backgroundEnabled;
                general.playedTutorial = highScores.getSetting.playedTutorial;

                addContinueToMenu();
            }
            else if (highScores != null && highScores.getSetting != null && general.unlockedLevels > highScores.getSetting.NoOfUnlockedLevels)
            {//save the level completions

                highScores.getSetting.NoOfUnlockedLevels = general.unlockedLevels;
                highScores.getSetting.NoOfUnlockedBombLevels = general.unlockedBombLevels;
                highScores.getSetting.NoOfUnlockedLineLevels = general.unlockedLineLevels;
                highScores.getSetting.NoOfUnlockedDiceLevels = general.unlockedNumberLevels;
                highScores.getSetting.audioEnabled = general.audioEnabled;
                highScores.getSetting.backgroundEnabled = general.displayBackground;
                highScores.getSetting.playedTutorial = general.playedTutorial;

                // Mode.Line_Attack is passed here and in saveSettings alike, so the settings are
                // always written through that mode's save call.
                highScores.SerializeScores(Mode.Line_Attack);
            }

            // Dropping highScores sends the player back to the start screen, where a fresh
            // HighScores is created on the next confirm.
            if (highScores != null && highScores.cancelledDeviceSelector)//handle cancellation of the load dialog
            {
                highScores = null;
                currentMode = Mode.Start;
            }
            #endregion
            #region Load in scores
            //after the settings are loaded in (or now if they are already present) load in the high scored and test how many are loaded in
            if (highScores != null && highScores.loadMoreScores)
            {
                highScores.shouldPreLoad();
                highScores.Update((float)gameTime.ElapsedGameTime.TotalSeconds);
                currentMode = Mode.Main_Menu;

                // Past 25 storage exceptions, or on a loading error, everything is reset to the
                // start-screen state with the -1 sentinels, so the player must pick storage again;
                // an exception while rebuilding is swallowed and the reset is left partial.
                if (highScores.NoOfExceptions > 25 || highScores.madLoadingError)//food game over kill everything so that the player has to back out (can't ask much moore than that, storage is as inballenced as a TEST!
                {                    
                    try
                    {
                        settings = new SettingManager(this);

                        highScores = new HighScores(graphics.GraphicsDevice, content);
                        currentMode = Mode.Start;
                        general.unlockedLevels = -1;
                        general.unlockedBombLevels = -1;
                        general.unlockedLineLevels = -1;
                        general.unlockedNumberLevels = -1;
                        general.generalDevice = null;
                    }
                    catch
                    {
                    }
                }
            }
            #endregion

            #region ControllerCheck!
            //game over! check when the controller is removed and back up to the player select screen
            if (Gamer.SignedInGamers[general.controllerInUse] == null && currentMode != Mode.Start && currentMode != Mode.Intro_Screen && currentMode != Mode.Purchase && !(highScores.loadMoreScores == true))
            {

                if (puzzleLink != null)
                    puzzleLink.Unload(this);

                if (endless != null)
                    endless.Unload(this);


                mainMenu.setPrevButton(Buttons.A);
                startScreen.resetTimer();
                currentMode = Mode.Start;

                // Clearing settings, highScores and the -1 sentinels forces a full reload for
                // whichever profile signs in next, so no progress carries across profiles.
                settings = null;
                highScores = null;
                mainMenu.removeContinue();
                general.unlockedLevels = -1;
                general.unlockedBombLevels = -1;
                general.unlockedLineLevels = -1;
                general.unlockedNumberLevels = -1;
                general.generalDevice = null;
                // Vibration is stopped explicitly because the running game is abandoned without
                // the chance to turn it off.
                GamePad.SetVibration(general.controllerInUse, 0, 0);
            }
            #endregion

            #region Cancellations
            // A cancelled storage selector returns to the start screen; highScores is dropped too
            // so no half-loaded settings survive.
            if (settings != null && settings.cancelledStorageSelect == true)
            {
                currentMode = Mode.Start;
                settings = null;
                highScores = null;
            }
            mainMenu.canRemovePurchase();
            #endregion
            #region How to quit the screens
            // Set by a game mode that returns to the menu; consumed by the high score block at the
            // end of this frame.
            Score thisNewScore = null;
            
            if (currentMode == Mode.Intro_Screen)
            {//just showing the intro get out

                currentMode = intro.Update((float)gameTime.ElapsedGameTime.TotalSeconds);

                #region Change mode stuff because it needs to do stuff
                changeMode();
                #endregion
            }
            else if (currentMode == Mode.Start)//waiting at the start screen
            {
                Mode newMode = startScreen.Update(gameTime);
                mainMenu.setPrevButton(startScreen.lastButtonPressed);

                #region Check should it do the thingy
                // A new selection is held for three seconds from lastFired; until then settings is
                // told the storage dialog may have been cancelled and must not be asked again.
                // lastFired is never updated here, so the window is measured from construction.
                if (startScreen.newSelection && settings != null)
                {
                    if (lastFired.AddSeconds(3) <= System.DateTime.Now )
                    {
                        startScreen.newSelection = false;
                        settings.mightHaveCancelledDontAskUnlessThisIsFalse = false;
                    }
                    else
                    {
                        settings.mightHaveCancelledDontAskUnlessThisIsFalse = true;
                    }

                }
                #endregion


                #region Check for loading
                // Any mode other than Start means the player confirmed; current saved settings are
                // copied out before highScores is replaced with a new instance that loads for the
                // now-chosen profile.
                if (newMode != Mode.Start)//GAME START!
                {
                    //store the new game info
                    if (highScores != null && highScores.getSetting != null)//load up the current settings
                    {
                        general.unlockedLevels = highScores.getSetting.NoOfUnlockedLevels;
                        general.unlockedBombLevels = highScores.getSetting.NoOfUnlockedBombLevels;
                        general.unlockedLineLevels = highScores.getSetting.NoOfUnlockedLineLevels;
                        general.unlockedNumberLevels = highScores.getSetting.NoOfUnlockedDiceLevels;
                        general.audioEnabled = highScores.getSetting.audioEnabled;
                        general.displayBackground = highScores.getSetting.backgroundEnabled;
                        general.playedTutorial = highScores.getSetting.playedTutorial;
                    }
                    //set up the menu to go to new game
                    mainMenu.setSelectedItem(0);

                    //create a new high score class so that we can load things when we need it to
                    highScores = new HighScores(graphics.GraphicsDevice, content);                    
                }
                #endregion
                // requestedStart stays set until a signed-in profile exists on the controller in
                // use, so the menu is not entered without one.
                if (highScores != null && highScores.getSetting != null)//if we have requested a start
                    requestedStart = true;


                if (requestedStart && Gamer.SignedInGamers[general.controllerInUse] != null)//if the start was requested and it's loaded now then start this thing up (ugh I need to stop writing like an idiot :'( )
                {
                    requestedStart = false;
                    currentMode = Mode.Main_Menu;
                    changeMode();
                }
                
                // When preloading has not failed the start screen's chosen mode takes effect
                // immediately, overriding the Main_Menu set above in the same frame.
                if (settings != null && !settings.doPreLoadFailed)
                {
                    requestedStart = false;
                    currentMode = newMode;
                    changeMode();
                }
                
            }
            else if (currentMode == Mode.Main_Menu)//on the main menu
            {
                // Menu input is enabled only once no more scores are loading.
                Mode newMode = mainMenu.Update((float)gameTime.ElapsedGameTime.TotalSeconds, !highScores.loadMoreScores);

                //set their prescence mode to playing whilst on the menu, this helps with not forgetting screens
                if(SignedInGamer.SignedInGamers.Count > 0 && Gamer.SignedInGamers[general.controllerInUse] != null)
                    SignedInGamer.SignedInGamers[general.controllerInUse].Presence.PresenceMode = (GamerPresenceMode)38;
               //cancel any savings on not
                else if(highScores != null && !highScores.loadMoreScores)
                    newMode = Mode.Start;

                if (newMode == Mode.Purchase)
                {
                    // purchase.startMode is where the purchase screen returns to when it exits.
                    purchase.startMode = Mode.Main_Menu;

                    instructions.setStartMode = currentMode;//to get back it can't go through the instructions as that leads to a load cycle thus it can't get back
                    currentMode = newMode;
                    purchase.lastButtonPressed = Buttons.A;
                }
                else if (newMode == Mode.High_Score)
                {

                    currentMode = Mode.High_Score;
                    highScores.lastButtonPressed = Buttons.A;
                }
                else if (newMode == Mode.Ending)
                {

                    currentMode = newMode;
                }

                else if (newMode == Mode.Endless)
                {
                    // Trial players are redirected to purchase, with the intended mode saved so
                    // buying resumes it.
                    if (Guide.IsTrialMode)
                    {
                        currentMode = Mode.Purchase;
                        purchase.startMode = Mode.Endless;
                    }
                    else
                    {
                        currentMode = Mode.Endless;
                    }
                    soundPlayer.stopCue(0);
                }
                else if (newMode == Mode.Instructions)//go to the instruction select
                {
                    soundPlayer.muteCue(0);
                    instructionSelect.lastButtonPressed = Buttons.A;
                    instructions.setStartMode =  currentMode;
                    // Both branches lead to Instruction_Select.
                    if (instructions.isFromMenu)
                        currentMode = Mode.Instruction_Select;
                    else
                        currentMode = Mode.Instruction_Select;
                }
                else if (newMode == Mode.Tutorial)
                {
                    soundPlayer.stopCue(0);
                    currentMode = Mode.Tutorial;
                }//start another game
                else if (newMode == Mode.Start)
                {
                    mainMenu.setPrevButton(Buttons.A);
                    startScreen.resetTimer();
                    currentMode = Mode.Start;
                    settings = null;
                    highScores = null;
                    mainMenu.removeContinue();
                    general.unlockedLevels = -1;
                    general.unlockedBombLevels = -1;
                    general.unlockedLineLevels = -1;
                    general.unlockedNumberLevels = -1;
                    general.generalDevice = null;
                }
                else if (newMode == Mode.Continue)
                {
                    soundPlayer.stopCue(0);
                    mainMenu.removeContinue();
                    currentMode = Mode.Continue;
                }
                else if (newMode == Mode.Quit)//go away
                {
                    
                    // Picks one random quit quote; the list must stay non-empty or Next(0, 0)
                    // returns 0 and the index is out of range.
                    Random r = new Random();                    
                    // The message box is asynchronous: quitGame runs later on its callback, and
                    // button 0 is "Quit".
                    Guide.BeginShowMessageBox(general.controllerInUse, "Are you sure?", quitQuotes[r.Next(0, quitQuotes.Count)] + "\r\n\r\nAre you sure you want to quit?", new string[] { "Quit", "Back to Main Menu" }, 0, MessageBoxIcon.Alert,new AsyncCallback(quitGame),null);
                }
                else if (newMode == Mode.Two_Player)//two player mode thingy ma jiggy
                {
                    if (Guide.IsTrialMode)
                    {
                        currentMode = Mode.Purchase;
                        purchase.startMode = Mode.Player_Select;
                    }
                    else
                    {
                        currentMode = Mode.Player_Select;
                    }
                }
                else if (newMode == Mode.Instruction_Select)
                {
                    instructionSelect.resetCooloff();
                    currentMode = Mode.Instruction_Select;
                }
                else if (newMode == Mode.Dice_Attack)//go to the level select for dice attack
                {
                    soundPlayer.stopCue(0);

                    if (Guide.IsTrialMode)
                    {
                        currentMode = Mode.Purchase;
                        purchase.startMode = Mode.Level_Select;
                    }
                    else
                    {
                        levelSelect.setStartMode(newMode);
                        currentMode = Mode.Level_Select;
                    }
                }
                //show credits
                else if (newMode == Mode.Credits)
                {
                    currentMode = Mode.Credits;
                    credits.startMode = Mode.Main_Menu;
                }
                else if (newMode != Mode.Main_Menu)//go to the level select screen
                {
                    levelSelect.setStartMode(newMode);
                    currentMode = Mode.Level_Select;
                }

                    // Runs on every menu frame; it only builds a game object when currentMode is a
                    // game or player-select mode.
                    changeMode();
                
            }
            else if (currentMode == Mode.Tutorial)//run the tutorial
            {
                Mode newMode = tutorial.Update(gameTime);

                if (newMode != Mode.Tutorial)
                {
                    // Tutorial opened from the instruction menu returns to that menu; otherwise to
                    // the game mode it handed back.
                    if (instructions.isFromMenu)
                        currentMode = Mode.Instruction_Select;
                    else
                        currentMode = newMode;


                    instructions.isFromMenu = false;
                    instructionSelect.resetCooloff();
                    tutorial.stopMusic();
                    
                    soundPlayer.stopCue(0);
                    tutorial.Unload(this);
                    changeMode();
                }
            }
            else if (currentMode == Mode.Level_Select)//wait for the mode to change
            {
                // Level select returns -2 for back, -1 for no choice yet, and otherwise the chosen
                // level index.
                int chosenLevel = levelSelect.Update((float)gameTime.ElapsedGameTime.TotalSeconds);

                if (chosenLevel == -2)//coming out of the level select
                {
                    mainMenu.setPrevButton(Buttons.B);
                    currentMode = Mode.Main_Menu;
                    changeMode();

                }//start puzzle link
                else if (chosenLevel != -1)
                {
                    startWithLevel = chosenLevel;
                    // Level 0 runs the tutorial first unless it has been played; the tutorial is
                    // told which level and mode to continue into.
                    if (chosenLevel > 0 || general.playedTutorial)
                    {
                        currentMode = levelSelect.getStartMode();
                        soundPlayer.muteCue(0);
                        changeMode();
                    }
                    else
                    {
                        soundPlayer.stopCue(0);
                        tutorial = new Tutorial(this);
                        tutorial.cameFrom = Mode.Level_Select;
                        currentMode = Mode.Tutorial;
                        tutorial.loadStageMedia();
                        tutorial.willStartWithLevel(startWithLevel);
                        tutorial.setStartMode = levelSelect.getStartMode();
                        changeMode();
                    }
                }
            }
            else if (currentMode == Mode.Instruction_Select)//wait for the mode to change
            {
                int chosenItem = instructionSelect.Update((float)gameTime.ElapsedGameTime.TotalSeconds);

                // Instruction select returns -2 for back, -1 for no choice, 0 to 4 for the
                // tutorial of a mode and 5 for leaving to the menu.
                if (chosenItem == -2 || chosenItem == 5)//coming out of the instruction select
                {
                    mainMenu.setPrevButton(instructionSelect.lastButtonPressed);
                    currentMode = Mode.Main_Menu;
                    changeMode();

                }//start a game
                else if (chosenItem != -1)
                {
                    currentMode = Mode.Tutorial;
                    soundPlayer.muteCue(0);

                    #region Abunchofcases
                    tutorial = new Tutorial(this);
                    tutorial.loadStageMedia();
                    // startWithLevel here holds whatever the last level select left, 0 if none.
                    tutorial.startWithLevel(startWithLevel);
                    tutorial.cameFrom = Mode.Instruction_Select;
                    if (chosenItem == 0)
                    {
                        tutorial.setStartMode = Mode.Stage_Attack;
                        
                    }
                    else if (chosenItem == 1)
                    {
                        tutorial.setStartMode = Mode.Line_Attack;
                    }
                    else if (chosenItem == 2)
                    {
                        tutorial.setStartMode = Mode.Bomb_Attack;
                    }
                    else if (chosenItem == 3)
                    {
                        tutorial.setStartMode = Mode.Dice_Attack;
                    }
                    else if (chosenItem == 4)
                    {
                        tutorial.setStartMode = Mode.Endless;
                    }
                    tutorial.isFromMenu = true;
                    #endregion

                    changeMode();
                }
            }
            else if (currentMode == Mode.Instructions)//run the instructions
            {
                Mode newMode = instructions.Update((float)gameTime.ElapsedGameTime.TotalSeconds);

                if (newMode != Mode.Instructions)
                {
                    if (instructions.isFromMenu)
                        currentMode = Mode.Instruction_Select;
                    else
                        currentMode = newMode;


                    instructions.isFromMenu = false;
                    changeMode();
                }
            }
            else if (currentMode == Mode.Purchase)//run the purchase screen
            {
                Mode newMode = purchase.Update((float)gameTime.ElapsedGameTime.TotalSeconds);

                if (newMode != Mode.Purchase)
                {
                    // A completed purchase resets the menu cursor to its first item.
                    if (!Guide.IsTrialMode)
                        mainMenu.setSelectedItem(0);

                    if (purchase.startMode == Mode.Main_Menu)
                    {
                        
                        if (puzzleLink != null)
                            puzzleLink.Unload(this);
                    }
                    else if (purchase.startMode == Mode.Quit)
                    {
                        // Quitting from a trial goes via purchase; if still in trial on exit the
                        // game closes, otherwise the purchase unlocked it and the menu is shown.
                        if (Guide.IsTrialMode)
                            this.Exit();
                        else
                            currentMode = Mode.Main_Menu;
                    }
                    // The paused game modes re-establish their music when the purchase screen
                    // returns to them.
                    if (puzzleLink != null && purchase.startMode == Mode.Stage_Attack)
                    {
                        puzzleLink.sortOutTheMusic(this);
                    }
                    if (lineAttack != null && purchase.startMode == Mode.Line_Attack)
                    {
                        lineAttack.sortOutTheMusic(this);
                    }
                    if (bombAttack != null && purchase.startMode == Mode.Bomb_Attack)
                    {
                        bombAttack.sortOutTheMusic(this);
                    }
                    if (numberAttack != null && purchase.startMode == Mode.Dice_Attack)
                    {
                        numberAttack.sortOutTheMusic(this);
                    }

                    mainMenu.setPrevButton(purchase.lastButtonPressed);
                    
                    if (purchase.startMode != Mode.Quit)
                        currentMode = purchase.startMode;

                    // Endless and Player_Select objects are created only through changeMode, so
                    // returning to them needs it; the attack modes keep their existing objects.
                    if (purchase.startMode == Mode.Endless || purchase.startMode == Mode.Player_Select)
                        changeMode();

                    // The purchase route for dice attack goes to level select, which must be
                    // pointed back at Dice_Attack.
                    if (purchase.startMode == Mode.Level_Select)
                    {
                        levelSelect.setStartMode(Mode.Dice_Attack);
                    }
                }
            }
            else if (currentMode == Mode.Ending)
            {
                
                
                // The ending is created lazily the first time it is shown and then kept.
                if (ending == null)
                    ending = new Ending(graphics.GraphicsDevice, content, this);
                
                Mode newMode = ending.Update((float)gameTime.ElapsedGameTime.TotalSeconds, gameTime);

                currentMode = newMode;
                
                // Credits reached from the ending exit to the high score screen rather than the
                // menu.
                if (newMode == Mode.Credits)
                {
                    credits.startMode = Mode.High_Score;
                }
            }
            
            else if (currentMode == Mode.Credits)//run the credits
            {
                Mode newMode = credits.Update((float)gameTime.ElapsedGameTime.TotalSeconds);
                currentMode = newMode;
            }
            
            else if (currentMode == Mode.Continue )//load the game
            {
                mainMenu.setSelectedItem(0);
            }

            #region the modes change methods
            // These are separate ifs, not else-ifs, so a game entered earlier in this frame also
            // updates in this frame.
            if (currentMode == Mode.Stage_Attack)//if puzzle link
            {
                Mode newMode = puzzleLink.Update(gameTime);

                // Games raise saveSettings when progress changes; it is cleared after writing so
                // the save happens once.
                if (puzzleLink.saveSettings)
                {
                    saveSettings();
                    puzzleLink.saveSettings = false;
                }
                if (newMode == Mode.Purchase)
                {
                    purchase.startMode = Mode.Stage_Attack;
                    puzzleLink.Unload(this);
                    currentMode = newMode;
                }
                if (newMode == Mode.Main_Menu)//back to menu
                {
                    // The score is taken before puzzleLink is dropped, and saveMode records which
                    // table it belongs to.
                    thisNewScore = new Score(puzzleLink.score, puzzleLink.time,"");

                    saveMode = Mode.Stage_Attack;
                    currentMode = newMode;
                    puzzleLink = null;
                    mainMenu.resetCooloff();
                    mainMenu.setPrevButton(Buttons.A);
                    mainMenu.setSelectedItem(0);
                }
                else if (newMode == Mode.Ending)//on to the ending
                {
                    thisNewScore = new Score(puzzleLink.score, puzzleLink.time, "");

                    saveMode = Mode.Stage_Attack;
                    currentMode = newMode;
                    
                }
            }
            if (currentMode == Mode.Endless)//if endless
            {
                Mode newMode = endless.Update(gameTime);

                if (newMode == Mode.Main_Menu)//back to menu
                {
                    thisNewScore = new Score(endless.score, endless.time, "");

                    saveMode = Mode.Endless;
                    currentMode = newMode;
                    // puzzleLink is cleared here rather than endless; the endless object stays
                    // until replaced by changeMode.
                    puzzleLink = null;
                    mainMenu.resetCooloff();
                    mainMenu.setPrevButton(Buttons.A);
                    mainMenu.setSelectedItem(0);
                }
                else if (newMode == Mode.Ending)//on to the ending
                {
                    thisNewScore = new Score(endless.score, endless.time, "");
                    saveMode = Mode.Endless;
                    currentMode = newMode;
                }
                if (newMode == Mode.Purchase)
                {
                    purchase.startMode = Mode.Endless;
                    endless.Unload(this);
                    currentMode = newMode;
                }
            }
            if (currentMode == Mode.Line_Attack)//if line attack
            {
                Mode newMode = lineAttack.Update(gameTime);
                if (lineAttack.saveSettings)
                {
                    saveSettings();
                    lineAttack.saveSettings = false;
                }
                
                if (newMode == Mode.Purchase)
                {
                    purchase.startMode = Mode.Line_Attack;
                    lineAttack.Unload(this);
                    currentMode = newMode;
                }
                if (newMode == Mode.Main_Menu)//back to menu
                {
                    thisNewScore = new Score(lineAttack.score, lineAttack.time, "");

                    saveMode = Mode.Line_Attack;
                    currentMode = newMode;
                    puzzleLink = null;
                    mainMenu.resetCooloff();
                    mainMenu.setPrevButton(Buttons.A);
                    mainMenu.setSelectedItem(0);
                }
                else if (newMode == Mode.Ending)//on to the ending
                {
                    thisNewScore = new Score(lineAttack.score, lineAttack.time, "");
                    saveMode = Mode.Line_Attack;
                    currentMode = newMode;
                }
            }
            if (currentMode == Mode.Bomb_Attack)//if bomb attack
            {
                Mode newMode = bombAttack.Update(gameTime);
                if (bombAttack.saveSettings)
                {
                    saveSettings();
                    bombAttack.saveSettings = false;
                }
                if (newMode == Mode.Purchase)
                {
                    purchase.startMode = Mode.Bomb_Attack;
                    bombAttack.Unload(this);
                    currentMode = newMode;
                }
                if (newMode == Mode.Main_Menu)//back to menu
                {
                    thisNewScore = new Score(bombAttack.score, bombAttack.time, "");

                    saveMode = Mode.Bomb_Attack;
                    currentMode = newMode;
                    puzzleLink = null;
                    mainMenu.resetCooloff();
                    mainMenu.setPrevButton(Buttons.A);
                    mainMenu.setSelectedItem(0);
                }
                else if (newMode == Mode.Ending)//on to the ending
                {
                    thisNewScore = new Score(bombAttack.score, bombAttack.time, "");
                    saveMode = Mode.Bomb_Attack;
                    currentMode = newMode;
                }
            }
            if (currentMode == Mode.Dice_Attack)//if dice attack
            {
                Mode newMode = numberAttack.Update(gameTime);
                if (numberAttack.saveSettings)
                {
                    saveSettings();
                    numberAttack.saveSettings = false;
                }
                if (newMode == Mode.Purchase)
                {
                    purchase.startMode = Mode.Dice_Attack;
                    numberAttack.Unload(this);
                    currentMode = newMode;
                }
                if (newMode == Mode.Main_Menu)//back to menu
                {
                    thisNewScore = new Score(numberAttack.score, numberAttack.time, "");

                    saveMode = Mode.Dice_Attack;
                    currentMode = newMode;
                    puzzleLink = null;
                    mainMenu.resetCooloff();
                    mainMenu.setPrevButton(Buttons.A);
                    mainMenu.setSelectedItem(0);
                }
                else if (newMode == Mode.Ending)//on to the ending
                {
                    thisNewScore = new Score(numberAttack.score, numberAttack.time, "");
                    saveMode = Mode.Dice_Attack;
                    currentMode = newMode;
                }
            }
            if (currentMode == Mode.Two_Player)//if two player
            {
                Mode newMode = twoPlayer.Update(gameTime);


                if (newMode == Mode.Main_Menu)//back to menu
                {

                    currentMode = newMode;
                    twoPlayer = null;
                    mainMenu.resetCooloff();
                    mainMenu.setPrevButton(Buttons.A);
                    mainMenu.setSelectedItem(0);
                }
                if (newMode == Mode.Purchase)
                {
                    purchase.startMode = Mode.Two_Player;
                    twoPlayer.Unload(this);
                    currentMode = newMode;
                }
            }
            if (currentMode == Mode.Vs_CPU)
            {
                Mode newMode = vsCpu.Update(gameTime);


                if (newMode == Mode.Main_Menu)//back to menu
                {

                    currentMode = newMode;
                    vsCpu = null;
                    mainMenu.resetCooloff();
                    mainMenu.setPrevButton(Buttons.A);
                    mainMenu.setSelectedItem(0);
                }

            }

            if (currentMode == Mode.Player_Select)//if player select
            {
                Mode newMode = playerSelect.Update(gameTime);

                currentMode = newMode;
                if (newMode != Mode.Player_Select)
                {
                    if (newMode == Mode.Two_Player || newMode == Mode.Vs_CPU)
                        soundPlayer.stopCue(0);
                    changeMode();
                }
            }
            #endregion
            //do the high score thing
            if (currentMode == Mode.High_Score || thisNewScore != null || thaScore != null)
            {
                if (SignedInGamer.SignedInGamers.Count > 0 && Gamer.SignedInGamers[general.controllerInUse] != null)
                    SignedInGamer.SignedInGamers[general.controllerInUse].Presence.PresenceMode = (GamerPresenceMode)31;

                if (thaScore != null)
                {
                    // Scores go into the table for saveMode, the game mode that produced them.
                    highScores.addScore(thaScore.score, thaScore.time, saveMode);
                    thaScore = null;
                }
                if (thisNewScore != null)
                {
                    highScores.addScore(thisNewScore.score, thisNewScore.time, saveMode);
                    thisNewScore = null;
                }

                Mode newMode = highScores.Update((float)gameTime.ElapsedGameTime.TotalSeconds);
                
                // Leaving is honoured only on the high score screen itself, so a score added from
                // a game does not switch modes here.
                if (newMode == Mode.Main_Menu && currentMode == Mode.High_Score)//back to menu
                {
                    mainMenu.setPrevButton(highScores.lastButtonPressed);
                    highScores.lastButtonPressed = Buttons.A;
                    currentMode = newMode;
                    mainMenu.resetCooloff();
                }
            }


            #endregion
            base.Update(gameTime);
        }
        private void addContinueToMenu()
        {
            
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            //clear the screen
            GraphicsDevice.Clear(Color.White);
            // Everything is drawn through SpriteScale, so all screens lay out at 1280 wide and are
            // scaled uniformly to the back buffer.
            sBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied, null, null, null, null, SpriteScale);
           

            #region Draw each mode
            if (currentMode == Mode.Intro_Screen)
            {
                intro.Draw(sBatch);
            }
            else if (currentMode == Mode.Main_Menu)
            {
                mainMenu.Draw(sBatch, highScores.loadMoreScores);
            }
            else if (currentMode == Mode.High_Score)
            {
                highScores.Draw(sBatch, (float)gameTime.ElapsedGameTime.TotalSeconds);
            }
            else if (currentMode == Mode.Level_Select)
            {
                levelSelect.Draw(sBatch);
            }
            else if (currentMode == Mode.Instructions)
            {
                instructions.Draw(sBatch);
            }
            else if (currentMode == Mode.Tutorial)
            {
                tutorial.Draw(sBatch, gameTime, GraphicsDevice.Viewport.AspectRatio);
                tutorial.Draw2(sBatch, gameTime, GraphicsDevice.Viewport.AspectRatio);
            }
            else if (currentMode == Mode.Purchase)
            {
                purchase.Draw(sBatch);
            }
            else if (currentMode == Mode.Ending)
            {
                if (ending != null)
                    ending.Draw(sBatch, (float)gameTime.ElapsedGameTime.TotalSeconds, gameTime);
            }
            else if (currentMode == Mode.Start)
            {
                startScreen.Draw(sBatch, GraphicsDevice.Viewport.AspectRatio);
            }
            else if (currentMode == Mode.Credits)
            {
                credits.Draw(sBatch);
            }
            else if (currentMode == Mode.Continue)
            {
                // Continue reuses the start screen with a loading message while the game is being
                // resumed.
                startScreen.Draw(sBatch, "Loading...\r\nDo not remove storage device", GraphicsDevice.Viewport.AspectRatio);
            }
            else if (currentMode == Mode.Instruction_Select)
            {
                instructionSelect.Draw(sBatch);
            }
            else if (currentMode == Mode.Player_Select)
            {
                playerSelect.Draw(sBatch);
            }


            if (currentMode == Mode.Stage_Attack)
            {
                puzzleLink.Draw(sBatch, gameTime, GraphicsDevice.Viewport.AspectRatio);
                puzzleLink.Draw2(sBatch, gameTime, GraphicsDevice.Viewport.AspectRatio);
            }
            if (currentMode == Mode.Endless)
            {
                endless.Draw(sBatch, gameTime, GraphicsDevice.Viewport.AspectRatio);
                endless.Draw2(sBatch, gameTime, GraphicsDevice.Viewport.AspectRatio);
            }
            if (currentMode == Mode.Line_Attack)
            {
                lineAttack.Draw(sBatch, gameTime, GraphicsDevice.Viewport.AspectRatio);
                lineAttack.Draw2(sBatch, gameTime, GraphicsDevice.Viewport.AspectRatio);
            }
            if (currentMode == Mode.Bomb_Attack)
            {
                bombAttack.Draw(sBatch, gameTime, GraphicsDevice.Viewport.AspectRatio);
                bombAttack.Draw2(sBatch, gameTime, GraphicsDevice.Viewport.AspectRatio);
            }
            if (currentMode == Mode.Dice_Attack)
            {
                numberAttack.Draw(sBatch, gameTime, GraphicsDevice.Viewport.AspectRatio);
                numberAttack.Draw2(sBatch, gameTime, GraphicsDevice.Viewport.AspectRatio);
            }
            if (currentMode == Mode.Two_Player)
            {
                twoPlayer.Draw(sBatch, gameTime, GraphicsDevice.Viewport.AspectRatio);
                twoPlayer.Draw2(sBatch, gameTime, GraphicsDevice.Viewport.AspectRatio);
            }
            if (currentMode == Mode.Vs_CPU)
            {
                vsCpu.Draw(sBatch, gameTime, GraphicsDevice.Viewport.AspectRatio);
            }
            #endregion
            sBatch.End();
            base.Draw(gameTime);
        }

        /// <summary>
        /// Windowed modes need only fit the current desktop; full-screen modes must match a
        /// supported display mode exactly.
        /// </summary>
        private bool InitGraphicsMode(int iWidth, int iHeight, bool bFullScreen)
        {

            if (bFullScreen == false)
            {
                if ((iWidth <= GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Width)
                    && (iHeight <= GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Height))
                {
                    graphics.PreferredBackBufferWidth = iWidth;
                    graphics.PreferredBackBufferHeight = iHeight;
                    graphics.IsFullScreen = bFullScreen;
                    graphics.ApplyChanges();
                    return (true);
                }

            }
            else
            {
                foreach (DisplayMode dm in GraphicsAdapter.DefaultAdapter.SupportedDisplayModes)
                {
                    if ((dm.Width == iWidth) && (dm.Height == iHeight))
                    {
                        graphics.PreferredBackBufferWidth = iWidth;
                        graphics.PreferredBackBufferHeight = iHeight;
                        graphics.IsFullScreen = bFullScreen;
                        graphics.ApplyChanges();
                        return (true);
                    }
                }
            }
            return (false);
        }
        /// <summary>
        /// Builds a fresh game object for the current mode, started at startWithLevel and given
        /// that mode's best score; highScores must be non-null for the single-player modes.
        /// </summary>
        private void changeMode()
        {
            if (currentMode == Mode.Stage_Attack)//create the game class
            {
                puzzleLink = new PuzzleLink(this);                
                puzzleLink.startWithLevel(startWithLevel);
                puzzleLink.setHighScore(highScores.getHighScoreForMode(Mode.Stage_Attack));
            }
            
            if (currentMode == Mode.Endless)//create the game class
            {
                endless = new Endless(this);
                endless.startWithLevel(startWithLevel);
                endless.setHighScore(highScores.getHighScoreForMode(Mode.Endless));
            }
            if (currentMode == Mode.Line_Attack)//create the game class
            {
                lineAttack = new LineAttack(this);
                lineAttack.startWithLevel(startWithLevel);
                lineAttack.setHighScore(highScores.getHighScoreForMode(Mode.Line_Attack));
            }
            if (currentMode == Mode.Bomb_Attack)//create the game class
            {
                bombAttack = new BombAttack(this);
                bombAttack.startWithLevel(startWithLevel);
                bombAttack.setHighScore(highScores.getHighScoreForMode(Mode.Bomb_Attack));
            }
            if (currentMode == Mode.Dice_Attack)//create the game class
            {
                numberAttack = new NumberAttack(this);
                numberAttack.startWithLevel(startWithLevel);
                numberAttack.setHighScore(highScores.getHighScoreForMode(Mode.Dice_Attack));
            }
            if (currentMode == Mode.Two_Player)//create the game class
            {
                twoPlayer = new TwoPlayer(this);
                // Two player always starts at level 2, and that overwrites startWithLevel for
                // later modes too.
                startWithLevel = 2;
                twoPlayer.startWithLevel(startWithLevel);
            }
            if (currentMode == Mode.Vs_CPU)//create the game class
            {
                vsCpu = new VsCPU(this);
                vsCpu.startWithLevel(startWithLevel);
            }
            if (currentMode == Mode.Player_Select)//create the game class
            {
                playerSelect = new PlayerSelect(this, soundPlayer);
            }
        }
        private void quitGame(IAsyncResult result)
        {
            // The result is null when the box is dismissed without a choice, so it matches neither
            // branch and the game stays on the menu.
            int? returnValue = Guide.EndShowMessageBox(result);

            // Full versions exit; trial players see the purchase screen first, which exits if they
            // still have not bought.
            if (returnValue == 0 && !Guide.IsTrialMode)
            {
                this.Exit();
            }
            else if (returnValue == 0)
            {
                currentMode = Mode.Purchase;
                purchase.startMode = Mode.Quit;
            }
        }

        /// <summary>
        /// returns a value between two floats
        /// </summary>
        /// <param name="min">the lower bound</param>
        /// <param name="max">the higher bound</param>
        /// <returns>a value between these two numbers</returns>
        public static float RandomBetween(float min, float max)
        {
            return min + (float)Random.NextDouble() * (max - min);
        }

        /// <summary>
        /// Pushes current progress and options into the saved settings and writes them; nothing
        /// happens while highScores is null, so progress made then is not saved.
        /// </summary>
        public void saveSettings()
        {
            if (highScores != null)
            {
                highScores.getSetting.NoOfUnlockedLevels = general.unlockedLevels;
                highScores.getSetting.NoOfUnlockedBombLevels = general.unlockedBombLevels;
                highScores.getSetting.NoOfUnlockedLineLevels = general.unlockedLineLevels;
                highScores.getSetting.NoOfUnlockedDiceLevels = general.unlockedNumberLevels;
                highScores.getSetting.audioEnabled = general.audioEnabled;
                highScores.getSetting.backgroundEnabled = general.displayBackground;
                highScores.getSetting.playedTutorial = general.playedTutorial;

                highScores.SerializeScores(Mode.Line_Attack);
            }
        }
        #endregion       
    }
}
