/*
 * Shows a stack of instruction pages and turns player input into the next Game1.Mode. setStartMode
 * has to be assigned after construction and before the first Draw or Update, because only it
 * builds instructionScreens from the textures the constructor loads. Each frame, Update advances
 * the cool-off and asks updateKeyboard for a code: -1 for nothing, -2 for back, anything else for
 * start. It keeps music cue 0 looping and maps the code to cameFrom, startMode or Instructions.
 * Draw piles up every page from the first to currentScreen, each with its own tilt, and
 * resetCooloff makes input wait half a second.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;

namespace LinkPop
{
    // Used for the instructions screen
    public class InstructionScreen
    {
        // Globals
        private float mButtonElapsed; // Used for button presses
        /// <summary>
        /// Seconds since the last resetCooloff. Input is accepted only once it passes 0.5, and it
        /// stops growing just past 10.
        /// </summary>
        float buttonCoolOff; // Used so that the player cannot klick too quickly between new screens
        int selectedItem = 0;
        /// <summary>
        /// Key that last triggered an action. The same key is ignored until it is released or held
        /// past 0.7 seconds, so one press makes one action.
        /// </summary>
        private Keys lastKeyPressed = Keys.None;
        /// <summary>
        /// When true, leaving for startMode keeps the menu music playing.
        /// </summary>
        public bool isFromMenu = false;

        /// <summary>
        /// Seconds the latched key or button has stayed down. Past 0.7 the latch clears, so a held
        /// input repeats roughly every 0.7 seconds.
        /// </summary>
        private float mButtonHeldElapsed;

        /// <summary>
        /// Gamepad counterpart of lastKeyPressed. Starting as A means an A press still held when
        /// the screen first updates is ignored until it is released.
        /// </summary>
        private Buttons lastButtonPressed = Buttons.A;

        /// <summary>
        /// Stick X must reach 0.5 or more, or -0.5 or less, to count as a right or left press.
        /// </summary>
        private float xDeadZone = 0.5f;
        private float yDeadZone = 0.5f;

        private Vector2 screenSize;

        private Random rand = new Random();

        Sound menuMusic;

        SpriteFont Font1;
        Vector2 FontPos;

        Texture2D fadedBG;

        List<string> menuItems = new List<string>();
        Texture2D pointer;

        Random generator = new Random();

        Texture2D background;
        Texture2D next;
        Texture2D previous;
        Texture2D pressA;

        Texture2D bgStage;
        Texture2D bgLine;
        Texture2D bgBomb;
        Texture2D bgNumber;
        Texture2D bgEndless;

        Texture2D genericInstructions1;
        Texture2D genericInstructions2;
        Texture2D genericInstructions3;
        Texture2D genericInstructions4;
        Texture2D genericInstructions5;

        /// <summary>
        /// Index of the front page in instructionScreens. Every exit resets it to 0, so the next
        /// visit starts from the first page.
        /// </summary>
        int currentScreen = 0;

        /// <summary>
        /// One tilt angle per page index, filled once in the constructor. Draw indexes it with the
        /// page index.
        /// </summary>
        List<float> rotations;

        List<Texture2D> instructionScreens;

        Color pointerCol = Color.White;

        private Game1.Mode startMode = Game1.Mode.Instructions;
        /// <summary>
        /// Mode returned when the player backs out with B or X.
        /// </summary>
        public Game1.Mode cameFrom = Game1.Mode.Instruction_Select;

        

        /// <summary>
        /// Rebuilds the page list as five generic pages plus one page for the chosen attack mode.
        /// For example, Bomb_Attack gives six pages ending with bgBomb, while any other mode gets
        /// only the five generic ones.
        /// </summary>
        public Game1.Mode setStartMode 
        { 
            set
            {
                startMode = value;
                instructionScreens = new List<Texture2D>();
                instructionScreens.Add(genericInstructions1);
                instructionScreens.Add(genericInstructions2);
                instructionScreens.Add(genericInstructions3);
                instructionScreens.Add(genericInstructions4);
                instructionScreens.Add(genericInstructions5);
                if (startMode == Game1.Mode.Stage_Attack)
                {
                    instructionScreens.Add(bgStage);
                }
                if (startMode == Game1.Mode.Bomb_Attack)
                {
                    instructionScreens.Add(bgBomb);
                }
                if (startMode == Game1.Mode.Endless)
                {
                    instructionScreens.Add(bgEndless);
                }
                if (startMode == Game1.Mode.Line_Attack)
                {
                    instructionScreens.Add(bgLine);
                }
                if (startMode == Game1.Mode.Dice_Attack)
                {
                    instructionScreens.Add(bgNumber);
                }
            }
        }

        public InstructionScreen(Microsoft.Xna.Framework.Game game, Sound soundPlayer)
        {
            // Uses its own ContentManager rooted at "Content", so these textures load through this
            // screen's manager.
            ContentManager Content = new ContentManager(game.Services);
            Content.RootDirectory = "Content";

            fadedBG = Content.Load<Texture2D>("fadedBG");
            // Load menu graphics
            pointer = Content.Load<Texture2D>("point");
            bgBomb = Content.Load<Texture2D>("bombAttackInstructions1");
            bgEndless = Content.Load<Texture2D>("endlessAttackInstructions1");
            bgLine = Content.Load<Texture2D>("lineAttackInstructions1");
            bgNumber = Content.Load<Texture2D>("diceAttackInstructions1");
            bgStage = Content.Load<Texture2D>("stageAttackInstructions1");

            next = Content.Load<Texture2D>("nextButton");
            previous = Content.Load<Texture2D>("PreviousButton");
            pressA = Content.Load<Texture2D>("pressAtoContinue");

            genericInstructions1 = Content.Load<Texture2D>("genericInstructions1");
            genericInstructions2 = Content.Load<Texture2D>("genericInstructions2");
            genericInstructions3 = Content.Load<Texture2D>("genericInstructions3");
            genericInstructions4 = Content.Load<Texture2D>("genericInstructions4");
            genericInstructions5 = Content.Load<Texture2D>("genericInstructions5");

            menuMusic = soundPlayer;

            Font1 = Content.Load<SpriteFont>("h1");
            FontPos = new Vector2(640, 510);

            menuItems.Add("Continue");

            screenSize.X = 1280;
            screenSize.Y = 720;

            pointerCol = new Color((byte)rand.Next(255), (byte)rand.Next(255), (byte)rand.Next(255));

            rotations = new List<float>();
            // Builds 20 tilts in radians. Even indices get a value in [0, 0.2) and odd indices the
            // same range shifted down by 0.2. For example, a draw of 0.5 gives 0.1 at even indices
            // and -0.1 at odd ones, so stacked pages alternate their lean.
            for (int i = 0; i < 20; ++i)
            {
                float div = 0.2f;
                if (i % 2 == 0)
                    div = 0.000f;
                rotations.Add((float)generator.NextDouble() / 5 - div);
            }
        }

        // Update the instructions screen
        internal Game1.Mode Update(float elapsed)
        {
            menuMusic.playCue(0);
            // Make sure that a cool off time is kept between screens so that things don't go crazy on the player
            if (buttonCoolOff <= 10)
            {
                buttonCoolOff += elapsed;
            }

            // Keyboard input handler, returns -1 when nothing happened and -2 to go back
            int returnValue = updateKeyboard(elapsed);

            menuMusic.Update(elapsed);

            // If the selected cue has stopped playing, then start the process of starting another cue
            if (menuMusic.getCue(0) != null)
            {
                if (!menuMusic.getCue(0).IsPlaying)
                {
                    // The selected cue has stopped playing so we have to start it again
                    string selectedTrack = menuMusic.getCue(0).Name;
                    menuMusic.newCue(0, selectedTrack);
                }
            }


            // Back goes to cameFrom without touching the music.
            if (returnValue == -2)
            {
                currentScreen = 0;
                return cameFrom;
            }

            // Any other code is the start signal. The music stops unless the target is the main
            // menu or the screen was opened from the menu.
            if (returnValue != -1)
            {
                currentScreen = 0;

                if (startMode != Game1.Mode.Main_Menu && !isFromMenu)
                    menuMusic.stopCue(0);

                return startMode;
            }

            // Nothing was chosen, so the game stays on this screen.
            return Game1.Mode.Instructions;
        }

        // Draws the menu
        internal void Draw(SpriteBatch spriteBatch)
        {
            // Make sure that we are printing out with the correct background colour used on all screens
            spriteBatch.Draw(fadedBG, new Rectangle(0, 0, fadedBG.Width, fadedBG.Height), Color.White);


            // Draws pages 0 through currentScreen, so page 2 shows three stacked pages. Earlier
            // pages are tinted gray and only the front one is drawn white.
            for (int i = 0; i < currentScreen + 1; ++i)
            {
                Color col = Color.Gray;

                if (i == currentScreen)
                {
                    col = Color.White;
                }
                // The origin is half of fadedBG's size. Pages the same size as fadedBG are
                // therefore centred 40 pixels left of the background's centre and rotate around
                // their middle.
                spriteBatch.Draw(instructionScreens[i], new Rectangle(fadedBG.Width / 2 - 40, fadedBG.Height / 2, fadedBG.Width, fadedBG.Height),
                  null, col, rotations[i], new Vector2(fadedBG.Width / 2, fadedBG.Height / 2), SpriteEffects.None, 0f);
            }


            // Make strings to be drawn for the menu items
            string allText = "";
            for (int i = 0; i < menuItems.Count; i++)
            {
                allText += menuItems[i].Replace('_', ' ');
                allText += "\n";
            }

            Vector2 FontOrigin = Font1.MeasureString(allText) / 2;


            // Draw the pointer
            Vector2 PointOrigin = new Vector2(0, pointer.Height / 4);
            Rectangle PointDest = new Rectangle((int)(FontPos.X + Font1.MeasureString(allText).X / 2) + pointer.Width,
                (int)(FontPos.Y - Font1.MeasureString(allText).Y / 2 + (selectedItem) * Font1.LineSpacing), pointer.Width, pointer.Height);

            // Shows the previous arrow only past the first page.
            if (currentScreen > 0)
                spriteBatch.Draw(previous, new Rectangle(80, 100, previous.Width, previous.Height), Color.White);

            // Exactly one of the next arrow and the press-A prompt is drawn. The prompt appears
            // only on the last page.
            if (currentScreen + 1 < instructionScreens.Count)
                spriteBatch.Draw(next, new Rectangle(1100, 100, next.Width, next.Height), Color.White);

            if (currentScreen + 1 >= instructionScreens.Count)
                spriteBatch.Draw(pressA, new Rectangle(1000, 60, pressA.Width, pressA.Height), Color.White);
        }

        // Update the keyboard based on input
        private int updateKeyboard(float elapsed)
        {
            KeyboardState keyboardState = Keyboard.GetState();
            // Reads the gamepad chosen by general.controllerInUse.
            GamePadState gamePadState = GamePad.GetState(general.controllerInUse);

            // Keep track of how long buttons are being pressed
            mButtonElapsed += (elapsed);

            // In case the player is holding a button, the player will lose the ability to use his finger after holding for 0.7 seconds
            if ((keyboardState.IsKeyUp(lastKeyPressed) && gamePadState.IsButtonUp(lastButtonPressed)) || mButtonHeldElapsed > 0.7f)
            {
                lastKeyPressed = Keys.None;
                lastButtonPressed = Buttons.BigButton;
            }

            // Times only the latched input. Right after the latch clears this is normally up, so
            // the hold timer drops back to 0.
            if (keyboardState.IsKeyDown(lastKeyPressed) || gamePadState.IsButtonDown(lastButtonPressed))
            {
                mButtonHeldElapsed += elapsed;
            }
            else
            {
                mButtonHeldElapsed = 0.000f;
            }

            // Keyboard input listener, once the cool-off since the screen opened has passed
            if (mButtonElapsed > 0.1 && buttonCoolOff > 0.5f)
            {
                mButtonElapsed = 0;

                // Whenever the left key is pressed, we will go back one page unless at the first one
                if (keyboardState.IsKeyDown(Keys.Left) || gamePadState.IsButtonDown(Buttons.DPadLeft) || (gamePadState.ThumbSticks.Left.X <= -(xDeadZone)) || gamePadState.IsButtonDown(Buttons.LeftShoulder))
                {
                    // Any left source that is still latched blocks a repeat from every left
                    // source, not only its own.
                    if ((lastKeyPressed != Keys.Left) && lastButtonPressed != Buttons.DPadLeft && lastButtonPressed != Buttons.LeftThumbstickLeft && lastButtonPressed != Buttons.LeftShoulder)
                    {
                        // Stops at the first page instead of wrapping.
                        if (currentScreen > 0)
                            --currentScreen;

                        lastKeyPressed = Keys.Left;
                        if (gamePadState.IsButtonDown(Buttons.DPadLeft))
                            lastButtonPressed = Buttons.DPadLeft;
                        // If several sources are down together, the later checks win the latch:
                        // stick over D-pad, and shoulder over both.
                        if (gamePadState.ThumbSticks.Left.X <= -(xDeadZone))
                        {
                            lastButtonPressed = Buttons.LeftThumbstickLeft;
                        }
                        if (gamePadState.IsButtonDown(Buttons.LeftShoulder))
                            lastButtonPressed = Buttons.LeftShoulder;
                        pointerCol = new Color((byte)rand.Next(255), (byte)rand.Next(255), (byte)rand.Next(255));
                    }
                }

                // Whenever the right key is pressed, we will go forward one page unless at the last one
                if (keyboardState.IsKeyDown(Keys.Right) || gamePadState.IsButtonDown(Buttons.DPadRight) || (gamePadState.ThumbSticks.Left.X >= (xDeadZone)) || gamePadState.IsButtonDown(Buttons.RightShoulder))
                {
                    if ((lastKeyPressed != Keys.Right) && lastButtonPressed != Buttons.DPadRight && lastButtonPressed != Buttons.LeftThumbstickRight && lastButtonPressed != Buttons.RightShoulder)
                    {
                        // Stops at the last page instead of wrapping.
                        if (currentScreen < instructionScreens.Count - 1)
                            ++currentScreen;

                        lastKeyPressed = Keys.Right;
                        if (gamePadState.IsButtonDown(Buttons.DPadRight))
                        {
                            lastButtonPressed = Buttons.DPadRight;
                        }
                        if (gamePadState.ThumbSticks.Left.X >= (xDeadZone))
                        {
                            lastButtonPressed = Buttons.LeftThumbstickRight;
                        }
                        if (gamePadState.IsButtonDown(Buttons.RightShoulder))
                            lastButtonPressed = Buttons.RightShoulder;
                        pointerCol = new Color((byte)rand.Next(255), (byte)rand.Next(255), (byte)rand.Next(255));
                    }
                }

                // If the player presses A, we go to the next page or, at the last page, start the current game
                if (keyboardState.IsKeyDown(Keys.Z) || gamePadState.IsButtonDown(Buttons.A))
                {
                    // A steps forward one page. On the last page it returns selectedItem, which is
                    // 0 here and which Update treats as the start signal.
                    if (lastKeyPressed != Keys.Z && lastButtonPressed != Buttons.A)
                    {
                        lastKeyPressed = Keys.Z;
                        lastButtonPressed = Buttons.A;
                        if (currentScreen < instructionScreens.Count - 1)
                            ++currentScreen;
                        else
                            return selectedItem;
                    }
                }


                // If the player presses B then we go back to the screen we came from
                if (keyboardState.IsKeyDown(Keys.X) || gamePadState.IsButtonDown(Buttons.B))
                {
                    if (lastKeyPressed != Keys.X && lastButtonPressed != Buttons.B)
                    {
                        lastKeyPressed = Keys.X;
                        lastButtonPressed = Buttons.B;
                        // Update maps -2 to cameFrom.
                        return -2;
                    }
                }

                // If the player presses Enter or Start then we start the game
                if (keyboardState.IsKeyDown(Keys.Enter) || gamePadState.IsButtonDown(Buttons.Start))
                {
                    if (lastKeyPressed != Keys.Enter && lastButtonPressed != Buttons.Start)
                    {
                        lastKeyPressed = Keys.Enter;
                        lastButtonPressed = Buttons.Start;
                        // Enter or Start skips any remaining pages and starts at once.
                        return selectedItem;
                    }
                }

                // Escape and Back only set the latch. No action is taken.
                if (keyboardState.IsKeyDown(Keys.Escape) || gamePadState.IsButtonDown(Buttons.Back))
                {
                    lastKeyPressed = Keys.Escape;
                    lastButtonPressed = Buttons.Back;
                }

            }
            // -1 tells Update that nothing was chosen.
            return -1;
        }

        // Used between different modes so that there are no ghost clicking between screens
        public void resetCooloff()
        {
            // The next half second of input is ignored, so a press carried over from the previous
            // screen cannot act here.
            buttonCoolOff = 0.000f;
        }
    }
}
