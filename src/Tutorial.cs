/*
 * Runs a scripted tutorial on top of the PuzzleLink game. An ordered list of captions is stepped
 * through by index. A parallel flag array marks the steps that wait for the player to act in the
 * live playfield rather than press continue. updateKeyboard drives the script, and currentTexts is
 * the state it shares with Update and Draw2: it advances, steps back to a retry message or lays
 * out the grid at fixed indices, and passes input to the base game only on interactive steps.
 * Draw2 shows the current caption in a word-wrapped bubble or a yes/no question. setStartMode
 * appends one mode's steps after the shared ones, and Update hands control to another mode once
 * the script ends.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace LinkPop
{
    public class Tutorial : PuzzleLink
    {
        /// <summary>
        /// Caption for each step, indexed by currentTexts; the shared steps come first and
        /// setStartMode appends the mode steps after them.
        /// </summary>
        List<string> texts;
        /// <summary>
        /// Parallel to texts: true marks a step the player finishes by acting in the playfield,
        /// false a step finished by the continue key.
        /// </summary>
        bool[] interactions;
        /// <summary>
        /// Index of the step on screen; Draw2 reads it and only updateKeyboard changes it.
        /// </summary>
        int currentTexts = 0;
        /// <summary>
        /// Mode whose extra steps were appended, with Main_Menu stored as Stage_Attack; Update
        /// returns it when the tutorial ends unless isFromMenu is set.
        /// </summary>
        Game1.Mode startMode;
        public Game1.Mode cameFrom = Game1.Mode.Main_Menu;
        /// <summary>
        /// When true, the finished tutorial returns to cameFrom instead of startMode.
        /// </summary>
        public bool isFromMenu = false;
        /// <summary>
        /// Once set, Update stops running the game and returns the next mode, and Draw2 draws only
        /// the dark overlay over the base game.
        /// </summary>
        bool tutorialFinished = false;

        SpriteFont punkSmall;
        Texture2D tutorialBubble;
        Texture2D giveItAGo;
        Texture2D pressYtoContinue;
        Texture2D yes;
        Texture2D no;
        Texture2D black;
        Texture2D playTheTutorial;
        Texture2D playModeTutorial;
        Texture2D clearLine;
        Texture2D buttonGlow;
        Texture2D returnToGame;
        Texture2D quit;

        /// <summary>
        /// Seconds since the last input check; updateKeyboard reads buttons only once this passes a
        /// per-step threshold.
        /// </summary>
        float tmButtonElapsed = 0;
        /// <summary>
        /// Seconds the latched key or button has been held; past 0.7 s the latch is cleared so a
        /// held input repeats.
        /// </summary>
        float tmButtonHeldElapsed = 0;

        /// <summary>
        /// Latch shared by the Pressed helpers and the continue key: an input counts as a new press
        /// only while it differs from the one stored here and in tlastButtonPressed.
        /// </summary>
        Keys tlastKeyPressed = Keys.None;
        Buttons tlastButtonPressed = Buttons.None;

        /// <summary>
        /// Left-stick X magnitude needed for PressedLeft or PressedRight to count as a press.
        /// </summary>
        float txDeadZone = 0.5f;
        float tyDeadZone = 0.5f;

        /// <summary>
        /// Counters for the interactive steps with the matching index (9, 19, 27, 41); none of them
        /// is reset when a step is repeated.
        /// </summary>
        int nineCount = 0;
        int nineteenCount = 0;
        int twentySevenCount = 0;
        int fortyOneCount = 0;
        /// <summary>
        /// Score when the current attempt began; steps 24, 27, 33 and 36 react once score rises
        /// above it.
        /// </summary>
        int previousScore = 0;
        int bombLineCount = 0;

        /// <summary>
        /// Number of shared steps, recorded by setStartMode before the mode steps are appended;
        /// mode steps are addressed as offsets from it, and it stays 0 until setStartMode runs.
        /// </summary>
        int noOfDefaultTexts = 0;

        int lineAttackLineCount = 0;

        int linesAdded = 0;

        /// <summary>
        /// Bombs disarmed so far, counted in disarmedBomb; the Bomb_Attack step at offset 5 waits
        /// for it to be non-zero.
        /// </summary>
        int noOfBombsDisarmed = 0;


        /// <summary>
        /// Loads the tutorial's own assets through a separate ContentManager rooted at Content,
        /// then builds the pause menu, the shared script and a new game at level 0.
        /// </summary>
        public Tutorial(Game game)
            : base(game)
        {

            ContentManager Content = new ContentManager(game.Services);
            Content.RootDirectory = "Content";

            punkSmall = Content.Load<SpriteFont>("punkSmall");

            tutorialBubble = Content.Load<Texture2D>("tutorialBubble");

            giveItAGo = Content.Load<Texture2D>("giveItAGo");
            pressYtoContinue = Content.Load<Texture2D>("pressYtoContinue");

            yes = Content.Load<Texture2D>("yes");
            no = Content.Load<Texture2D>("no");
            black = Content.Load<Texture2D>("black");

            playTheTutorial = Content.Load<Texture2D>("playTheTutorial");
            playModeTutorial = Content.Load<Texture2D>("playModeTutorial");

            clearLine = Content.Load<Texture2D>("clearline");

            buttonGlow = Content.Load<Texture2D>("buttonGlow");

            returnToGame = Content.Load<Texture2D>("returnToGame");
            quit = Content.Load<Texture2D>("quit");

            // Runs after returnToGame and quit are loaded because the pause menu entries are built
            // from those textures.
            setUpPauseMenu();

            // A player who has not played the tutorial skips the play-the-tutorial question and
            // starts at step 0; otherwise the field initializer has already turned the question
            // on.
            if (general.playedTutorial == false)
            {
                askingToPlayGeneralTutorial = false;
            }


            loadTexts();

            loadInteractions();

            level = 0;

            NewGame();
        }


        /// <summary>
        /// Rebuilds the shared script from scratch, so any mode steps appended earlier are dropped;
        /// currentTexts and the counters are not reset. The order here fixes the indices
        /// updateKeyboard tests: index 4 is the first fire prompt, 41 the add-lines step and 47 the
        /// last shared line.
        /// </summary>
        public void loadTexts()
        {
            texts = new List<String>();

            texts.Add("Hello and welcome to the Avatar Puzzle Pop tutorial");
            texts.Add("The objective of the game is to clear each stage in order to move onto the next");
            

            texts.Add("To do this you must clear groups of blocks from the playfield.");
            
            texts.Add("You do this by joining the groups of colours to each other with connector pieces.");

            texts.Add("To fire a connector piece from your player press the A button. Try it now.");
            texts.Add("Oh dear. Lets go through that again");
            texts.Add("Excellent!! Multiple connector pieces will join together to create chains.");

            texts.Add("Now what we'll do is lay down a few more connector pieces to create a chain.");
            texts.Add("To do this use the D-Pad or the Control Stick to move your player from Left to Right.");
            texts.Add("Now. Move the player around and lay some more connectors. Notice how they chain together.");
            texts.Add("Great!! Did you notice how the connectors chained together?");
            
            texts.Add("Only problem... you made a bit of a mess... Press the B Button to remove all connectors.");
            texts.Add("Oh dear. Lets go through that again.");
            texts.Add("Smashing. Use the B button whenever you have made a mistake and want to cancel your chain.");

            texts.Add("You may have noticed that the first colour you fired your selection block at is your currently chosen colour.");
            texts.Add("Try and select a blue (Spiral) block to change your connector blue. Go on... try it!");
            texts.Add("Oops. Wrong one. Select a Blue block... the one with the Spiral on it.");
            texts.Add("Excellent work. See how the connector is Blue...");

            texts.Add("Pressing B will not only remove all chains but will also reset your connector colour");
            texts.Add("Use B to remove all your chains and then use A to select a Red (Star) Block.");
            texts.Add("Oops. Wrong one. Select a Red block... the one with the Star on it.");
            texts.Add("Great. Your selector is now Red.");

            texts.Add("As mentioned previously, you remove blocks by connecting two groups of the same colour.");
            texts.Add("The two groups must not touch at any point. Blocks do not count as touching if they are diagonal to each other.");
            texts.Add("Try connecting two groups of blocks together. The blocks must be of the same colour.");
            texts.Add("Wow, did you see those blocks dissapear!");

            texts.Add("Did you see what happened? The blocks that you connected together using the chain, dissapeared.");
            texts.Add("Try it again!!");

            texts.Add("Brilliant. The blocks are affected by gravity. So when a block has the one under it removed, if will fall.");
            texts.Add("This can be really useful as falling blocks will impact with same colour blocks, removing them.");
            texts.Add("This process of using falling blocks to remove blocks in called Combo-ing. Use Combos to remove blocks quicker.");
            texts.Add("Combos also build up your multiplier, this helps you build up your score.");

            texts.Add("Ok, look at the way the blocks are organised.");
            texts.Add("By linking the red blocks, the higher blue blocks will fall. Go for it!");
            texts.Add("Link the RED blocks, those are the one with the stars on them.");

            texts.Add("Magic eh?");

            texts.Add("Ok, lets have a look at this one. try to figure out which blocks you have to connect to clear the screen");
            texts.Add("Unlucky. Think about how each block will drop down onto a similar colour.");
            texts.Add("Brilliant work. Good combo skills are the key to getting a really high score.");



            texts.Add("As the game progresses, more blocks will be added to the screen. The more you play, the quicker blocks will be added.");
            texts.Add("You can also add blocks yourself. In later stages this is madness but earlier on this will help you boost your score.");
            texts.Add("Tap your X button to add a row of blocks... go on... add a few lines");
            texts.Add("Err... looks like you got a bit carried away there. If the blocks reach the top of the play area then it's Game Over.");

            texts.Add("Well that's the basic rules of Avatar Puzzle Pop covered.");
            texts.Add("Each mode has it's own method of play so check out the mode specific tutorials for how to play.");
            texts.Add("See if you can beat the high scores for each mode.");
            texts.Add("If you want to play through the tutorials again then you can find them on the main menu.");
            texts.Add("I hope you have fun playing Avatar Puzzle Pop. Enjoy!");

        }



        /// <summary>
        /// Reallocates the flag array, clearing every flag, then marks the shared interactive
        /// steps; it has to run after texts is final because its size comes from the list.
        /// </summary>
        public void loadInteractions()
        {
            // Capacity is never below Count, so every index of texts has a flag.
            interactions = new bool[texts.Capacity];

            interactions[4] = true;
            interactions[9] = true;
            interactions[11] = true;
            interactions[15] = true;
            interactions[19] = true;
            interactions[24] = true;
            interactions[27] = true;
            interactions[33] = true;
            interactions[36] = true;
            interactions[41] = true;
        }

        public override void Initialize()
        {
            base.Initialize();

        }




        int i = 0;
        int j = 75;
        int maxMovement = 75;

        float selectedXposition;
        float selectedYposition;

        /// <summary>
        /// Advances the yes/no wobble, pins some base settings, then either ends the tutorial or
        /// runs one base game update.
        /// </summary>
        public override Game1.Mode Update(GameTime gameTime)
        {

            // i and j count Update calls; j starts 75 ahead so the two axes are out of phase.
            i++;
            j++;
            // Sine wobble around maxMovement with amplitude 75/(2π), about 11.9 px; X repeats
            // every 200 frames, Y every 150. At j = 75, sin(0.75π) ≈ 0.707 gives 75 + 8.4 ≈ 83.4,
            // an offset of about 8 px once Draw2 subtracts maxMovement.
            selectedXposition = (float)((Math.Sin(Math.PI * 2 * j / 200) * (maxMovement / (Math.PI * 2))) + maxMovement);
            selectedYposition = (float)((Math.Sin(Math.PI * 2 * i / 150) * (maxMovement / (Math.PI * 2))) + maxMovement); 





            // Reassigned every frame, so any change made to blockAddAt elsewhere is undone before
            // each base update.
            blockAddAt = 10000;

            // Before step 22, chainLinksAsNormal is forced off every frame, so setting it true
            // earlier lasts only until the next Update; from step 23 on, updateKeyboard turns it
            // on.
            if (currentTexts < 22)
            {
                chainLinksAsNormal = false;
            }

            // A finished tutorial marks itself as played and returns the next mode without
            // updating the game.
            if (tutorialFinished)
            {
                general.playedTutorial = true;

                if (isFromMenu == true)
                {
                    return cameFrom;
                }
                else
                {
                    return startMode;
                }
                
            }
            else
            {
                // A Stage_Attack result from the base update is reported as Tutorial instead; any
                // other mode passes through unchanged.
                Game1.Mode tMode = base.Update(gameTime);

                if (tMode == Game1.Mode.Stage_Attack)
                {
                    return Game1.Mode.Tutorial;
                }

                return tMode;
            }
        }


        /// <summary>
        /// Lines served before Draw2 shows the clear-line marker and the Line_Attack check at
        /// offset 4 applies; the Line_Attack script sets it to 3.
        /// </summary>
        int clearLineAt = 10;

        /// <summary>
        /// Starts true and is switched off by the constructor for a first-time player; answering No
        /// to it raises askingToPlayModeTutorial.
        /// </summary>
        bool askingToPlayGeneralTutorial = true;
        bool askingToPlayModeTutorial = false;
        /// <summary>
        /// 0 highlights Yes and 1 highlights No; it wraps between the two and is never reset, so
        /// answering No to the first question leaves No highlighted on the second.
        /// </summary>
        int selectedMenuItem = 0;

        /// <summary>
        /// Draws the base game, then either the yes/no question or the current caption with its
        /// prompt; all positions assume a 1280×720 screen.
        /// </summary>
        internal override void Draw2(SpriteBatch sBatch, GameTime gameTime, float aspectRatio)
        {
            base.Draw2(sBatch, gameTime, aspectRatio);




            // Dims the game under a question, or after the end, with black at alpha 220 of 255.
            if (askingToPlayGeneralTutorial == true || askingToPlayModeTutorial == true || tutorialFinished == true)
            {
                //Draw Black Shadow
                sBatch.Draw(black, new Rectangle(0, 0, 1280, 720), new Color(0,0,0,220));
            }


            if (askingToPlayGeneralTutorial == true || askingToPlayModeTutorial == true)
            {
                if (askingToPlayGeneralTutorial == true)
                {
                    sBatch.Draw(playTheTutorial, new Rectangle(640 - playTheTutorial.Width / 2, 180, playTheTutorial.Width, playTheTutorial.Height), Color.White);
                }
                else if (askingToPlayModeTutorial == true)
                {
                    sBatch.Draw(playModeTutorial, new Rectangle(640 - playModeTutorial.Width / 2, 180, playModeTutorial.Width, playModeTutorial.Height), Color.White);
                }

                //draw yes
                Rectangle yesRec = new Rectangle(320 - yes.Width / 2, 360, yes.Width, yes.Height);
                // Yes is centred at x = 320 and No at x = 960, both 360 px down.
                Rectangle noRec = new Rectangle(960 - no.Width / 2, 360, no.Width, no.Height);

                // The unselected choice is drawn dark grey; the selected one is white and wobbles.
                Color yesColour = new Color(40, 40, 40);
                Color noColour = new Color(40, 40, 40);

                // Subtracting maxMovement turns the wobble range of about 63 to 87 into an offset
                // of about ±12 px around the resting position.
                if (selectedMenuItem == 0)
                {
                    //selected
                    yesRec.X += (int)selectedXposition - maxMovement;
                    yesRec.Y += (int)selectedYposition - maxMovement;
                    yesColour = Color.White;
                }
                else if (selectedMenuItem == 1)
                {
                    noRec.X += (int)selectedXposition - maxMovement;
                    noRec.Y += (int)selectedYposition - maxMovement;
                    noColour = Color.White;
                }

                sBatch.Draw(yes, yesRec, yesColour);
                sBatch.Draw(no, noRec, noColour);
            }
            else if (tutorialFinished == false)
            {
                // The caption is re-wrapped every frame from the current step's string.
                string drawTexts = splitUpString(texts[currentTexts]);


                
                // Text starts at (150, 180); the bubble begins 20 px up and left of it and is 30
                // px wider than the text and as tall as it.
                int offsetX = 150;

                int offsetY = 180;


                //draw tubble around text
                sBatch.Draw(tutorialBubble, new Rectangle(offsetX - 20, offsetY - 20, (int)punkSmall.MeasureString(drawTexts).X + 30, (int)punkSmall.MeasureString(drawTexts).Y), Color.White);


                // Interactive steps show the give-it-a-go prompt, all others the
                // press-Y-to-continue prompt.
                Texture2D useTexture;
                if (interactions[currentTexts] == true)
                {
                    useTexture = giveItAGo;
                }
                else
                {
                    useTexture = pressYtoContinue;
                }

                // The origin is the texture centre, so the prompt is centred horizontally on the
                // text and its centre sits 10 px below the text's bottom.
                sBatch.Draw(useTexture, new Rectangle(offsetX + (int)punkSmall.MeasureString(drawTexts).X / 2, 
                                                      offsetY + (int)punkSmall.MeasureString(drawTexts).Y + 10, 
                                                      useTexture.Width,
                                                      useTexture.Height),
                                                      null,
                                                      Color.White, 
                                                      0, 
                                                      new Vector2((useTexture.Width / 2), (useTexture.Height / 2)), 
                                                      SpriteEffects.None, 
                                                      0);

                sBatch.DrawString(punkSmall, drawTexts, new Vector2(offsetX, offsetY), Color.White);



                // Line_Attack only: the marker appears once linesServed is at least one past
                // clearLineAt.
                if (startMode == Game1.Mode.Line_Attack)
                {
                    if (linesServed >= clearLineAt + 1)
                    {
                        // Each served line past clearLineAt raises the marker 45 px. With
                        // clearLineAt 3 and linesServed 4, the term is 45 × 13 = 585, so the
                        // marker is drawn at yPos + 507.
                        sBatch.Draw(clearLine, new Rectangle(xPos - 75, yPos - 78 + (45*(14 - (linesServed - clearLineAt))), 
                            clearLine.Width, clearLine.Height), Color.White);
                    }
                }
            }
        }

        /// <summary>
        /// Maximum caption line width in pixels, as measured with punkSmall.
        /// </summary>
        int widthOfLine = 270;

        string splitUpString(string originalString)
        {
            List<string> lines = new List<string>();

            // A caption that already fits is returned untrimmed, with one line break added.
            if (punkSmall.MeasureString(originalString).X <= widthOfLine)
            {
                return originalString + "\r\n";
            }


            bool morethingsLeftToDo = true;
            string newLine = originalString;
            int nextStart = 0;
            do
            {
                // Fits: store this piece and continue from the part of the original string that
                // follows it.
                if (punkSmall.MeasureString(newLine).X <= widthOfLine)
                {
                    lines.Add(newLine.Trim());

                    if (lines.Count >= 999)
                    {
                        string output = "";
                        int j = 0;
                        foreach (string thisLine in lines)
                        {
                            if (j > 0)
                            {
                                output += "\r\n";
                            }
                            output += thisLine;

                            j++;
                        }

                        lines.Clear();
                    }
                    // nextStart moves by the untrimmed prefix length, so the space it was cut at
                    // starts the next piece. Trim removes that space again.
                    nextStart += newLine.Length;
                    newLine = originalString.Substring(nextStart);
                }
                else
                {
                    // Too wide: cut off everything from the last space and measure again.
                    newLine = newLine.Substring(0, newLine.LastIndexOf(' '));
                }

                // The loop ends when the remainder is empty or blank, which happens right after
                // the final piece is stored.
                if (newLine.Trim() == "")
                {
                    morethingsLeftToDo = false;
                }
            } while (morethingsLeftToDo == true);

            // Every line, the last one included, gets a trailing \r\n, matching the single-line
            // case above.
            string outString = "";
            foreach (string thisLine in lines)
            {
                outString += thisLine + "\r\n";
            }

            return outString;
        }


    


        /// <summary>
        /// At step 9 each fired connector adds to nineCount; updateKeyboard also counts A presses
        /// there, so both feed the same threshold.
        /// </summary>
        protected override Color? fireConnector(GameTime gameTime, PuzzleBlock[,] thisGrid, int thisPlayerPosition, Color? thisConnectorColour)
        {
            if (currentTexts == 9)
            {
                nineCount++;
            }
            
            return base.fireConnector(gameTime, thisGrid, thisPlayerPosition, thisConnectorColour);
        }


        /// <summary>
        /// Drives the script once per frame. It keeps the input latch and timing, handles the
        /// yes/no questions, then either reacts to the continue key or checks whether an
        /// interactive step's task is done. The base game gets input only on interactive steps, and
        /// only while updateGame stays true.
        /// </summary>
        internal override void updateKeyboard(GameTime elapsed)
        {
            bool isInteractiveStep = false;
            if (interactions[currentTexts] == true)
            {
                isInteractiveStep = true;
            }

            KeyboardState kState = Keyboard.GetState();
            // The keyboard and the gamepad chosen in general.controllerInUse are read together,
            // and every check accepts either one.
            GamePadState gState = GamePad.GetState(general.controllerInUse);

            tmButtonElapsed += (float)elapsed.ElapsedGameTime.TotalSeconds;
            
            // How long the latched input must be held before it is released and can fire again.
            float buttonCooldown = 0.7f;

            // Releasing the latched input, or holding it past the cooldown, clears the latch and
            // sets tmButtonElapsed to 10, above both thresholds, so the next check runs at once. A
            // held key therefore repeats about every 0.7 s: the latch clears, and the same press
            // is seen as new and latched again.
            if ((kState.IsKeyUp(tlastKeyPressed) && gState.IsButtonUp(tlastButtonPressed)) ||
                tmButtonHeldElapsed > buttonCooldown)
            {
                tlastKeyPressed = Keys.None;
                tlastButtonPressed = Buttons.BigButton;
                tmButtonElapsed = 10;
            }

            // Hold time grows only while the latched key or button is still down.
            if (kState.IsKeyDown(tlastKeyPressed) ||
                gState.IsButtonDown(tlastButtonPressed))
            {
                tmButtonHeldElapsed += (float)elapsed.ElapsedGameTime.TotalSeconds;
            }
            else
            {
                tmButtonHeldElapsed = 0;
            }

            // Interactive steps are checked almost every frame; continue steps wait over a second
            // unless the latch was just cleared.
            float elapsedFireMin = 0.0001f;
            if (isInteractiveStep == false)
            {
                elapsedFireMin = 1; ;
            }

            if (tmButtonElapsed > elapsedFireMin)
            {
                // The timer restarts at every check, whether or not anything was pressed.
                tmButtonElapsed = 0;

                // Left and Right cycle the yes/no choice at every check, even when no question is
                // showing.
                if (PressedLeft(kState, gState) == true)
                {
                    selectedMenuItem--;
                    if (selectedMenuItem < 0)
                    {
                        selectedMenuItem = 1;
                    }
                }

                if (PressedRight(kState, gState) == true)
                {
                    selectedMenuItem++;
                    if (selectedMenuItem > 1)
                    {
                        selectedMenuItem = 0;
                    }
                }

                // An A press answers the question, and each branch returns so the same press
                // cannot also advance a step.
                if (askingToPlayGeneralTutorial == true || askingToPlayModeTutorial)
                {
                    if (PressedA(kState, gState) == true)
                    {
                        if (askingToPlayGeneralTutorial == true)
                        {
                            // Yes starts the shared script where it stands; No skips it and asks
                            // about the mode tutorial, jumping to the first mode step.
                            if (selectedMenuItem == 0)
                            {
                                askingToPlayGeneralTutorial = false;
                            }
                            else
                            {
                                askingToPlayGeneralTutorial = false;
                                askingToPlayModeTutorial = true;
                                chainLinksAsNormal = true;
                                // Depends on setStartMode having set noOfDefaultTexts; before that
                                // it is 0.
                                currentTexts = noOfDefaultTexts;
                            } 
                            return;
                        }
                        else if (askingToPlayModeTutorial == true)
                        {
                            if (selectedMenuItem == 0)
                            {
                                // Yes plays the mode steps; No ends at once, with currentTexts on
                                // the last step.
                                askingToPlayModeTutorial = false;
                            }
                            else
                            {
                                askingToPlayModeTutorial = false;
                                tutorialFinished = true;
                                currentTexts = texts.Count - 1;
                            } 
                            return;
                        }
                    }
                }


                // Continue steps advance on keyboard A or gamepad Y, latched as A/Y so a held key
                // cannot skip several steps.
                if (isInteractiveStep == false)
                {
                    if ((kState.IsKeyDown(Keys.A) || gState.IsButtonDown(Buttons.Y)) &&
                        (tlastKeyPressed != Keys.A && tlastButtonPressed != Buttons.Y))
                    {
                        tlastKeyPressed = Keys.A;
                        tlastButtonPressed = Buttons.Y;
                        // While a question is showing, keyboard A or gamepad Y only sets the
                        // latch.
                        if (askingToPlayGeneralTutorial == true || askingToPlayModeTutorial == true)
                        {
                            return;
                        }
                        else if (currentTexts == 5)
                        {
                            // Steps 5, 12, 16, 20, 34 and 37 are retry messages: continuing goes
                            // back to the step before, first undoing what the failed attempt
                            // changed where needed.
                            currentTexts--;
                        }
                        else if (currentTexts == 12)
                        {
                            currentTexts--;
                        }
                        else if (currentTexts == 16)
                        {
                            // Step 16 (wrong colour) clears connectors before going back to 15, so
                            // a new colour can be picked.
                            currentTexts--;
                            removeAllConnectors();
                        }
                        else if (currentTexts == 20)
                        {
                            // Step 20 clears connectors and returns to 19; nineteenCount is
                            // already above 0, so B need not be pressed again.
                            removeAllConnectors();
                            currentTexts--;
                        }
                        else if (currentTexts == 34)
                        {
                            // Step 34 rebuilds the step-33 layout and takes a fresh score
                            // baseline.
                            currentTexts--;
                            setUpTutorial33();

                            previousScore = score;
                        }
                        else if (currentTexts == 37)
                        {
                            // Step 37 goes back to 36, and the arrival check for 36 below then
                            // runs too, calling setUpTutorial35 a second time and setting
                            // previousScore.
                            currentTexts--;
                            setUpTutorial35();
                        }
                        else
                        {
                            // Any other step moves forward; continuing on the last step ends the
                            // tutorial.
                            if (currentTexts < texts.Count - 1)
                            {
                                currentTexts++;


                            }
                            else
                            {
                                tutorialFinished = true;
                            }
                        }

                        // Arrival hooks: reaching 23 enables normal chain links and clears
                        // connectors, while reaching 32 or 36 lays out a combo puzzle and records
                        // the score a success must beat.
                        if (currentTexts == 23)
                        {
                            chainLinksAsNormal = true;
                            removeAllConnectors();
                        }

                        if (currentTexts == 32)
                        {
                            setUpTutorial33();
                            previousScore = score;
                        }

                        if (currentTexts == 36)
                        {
                            setUpTutorial35();
                            previousScore = score;
                        }

                        // Mode arrival hooks, by offset from noOfDefaultTexts: Stage clears the
                        // grid at 0 and sets up its puzzle at 2, which is also its interactive
                        // step.
                        if (startMode == Game1.Mode.Stage_Attack)
                        {
                            if (currentTexts == noOfDefaultTexts )
                            {
                                clearEntireGrid();
                            }

                            if (currentTexts == noOfDefaultTexts + 2)
                            {
                                setStageAttackTutorial1();
                            }
                        }
                        // Bomb clears the grid at 0 and lays out the bomb pair at 4 and the timer
                        // demonstration at 7, one step before the interactive steps 5 and 8 that
                        // use them.
                        if (startMode == Game1.Mode.Bomb_Attack)
                        {
                            if (currentTexts == noOfDefaultTexts)
                            {
                                clearEntireGrid();
                            }

                            if (currentTexts == noOfDefaultTexts + 5 - 1)
                            {
                                clearEntireGrid();
                                setBombAttackTutorial1();
                            }
                            else if (currentTexts == noOfDefaultTexts + 8 - 1)
                            {
                               clearEntireGrid();
                               setBombAttackTutorial2();
                            }
                        }
                        // Line clears the grid at 0; at 2 it clears it again, restarts
                        // linesServed, sets the marker 3 lines in and adds a line before the
                        // player adds more at offset 3.
                        if (startMode == Game1.Mode.Line_Attack)
                        {
                            if (currentTexts == noOfDefaultTexts)
                            {
                                clearEntireGrid();
                            }
                            
                            if (currentTexts == noOfDefaultTexts + 3 - 1)
                            {
                                clearEntireGrid();
                                linesServed = 0;
                                clearLineAt = 3;
                                addnewLines();
                            }
                        }
                        // Dice clears the grid at 1, and at 7 stores the chip total before laying
                        // out the dice, so offset 8 can detect changes.
                        if (startMode == Game1.Mode.Dice_Attack)
                        {
                            if (currentTexts == noOfDefaultTexts + 1)
                            {
                                clearEntireGrid();
                            }
                            if (currentTexts == noOfDefaultTexts + 8 - 1)
                            {
                                previousDiceChips = diceChips;
                                setDiceTutorial1();
                            }
                        }
                    }
                }
                else if (isInteractiveStep == true)
                {
                    // Interactive steps: each block checks its own step and may advance it, and
                    // updateGame false withholds this frame's input from the base game. The blocks
                    // are separate ifs, so a step that advances can be checked again by a later
                    // block in the same frame.
                    bool updateGame = true;
                    //do specific stuff
                    if (currentTexts == 4)
                    {
                        // Step 4: A jumps past the retry message to 6; B or X goes to retry
                        // message 5 and is not passed to the game.
                        if (PressedA(kState, gState) == true)
                        {
                            currentTexts += 2;
                        }
                        else if (PressedB(kState, gState) == true ||
                                 PressedX(kState, gState) == true)
                        {
                            updateGame = false;
                         
                            currentTexts++;
                        }
                    }
                    // Step 9 withholds B and X from the game and ends once nineCount exceeds 7.
                    if (currentTexts == 9)
                    {
                        if (PressedA(kState, gState) == true)
                        {
                            nineCount++;
                        }

                        if (PressedX(kState, gState) == true ||
                            PressedB(kState, gState) == true)
                        {
                            updateGame = false;
                        }


                        if (nineCount > 7)
                        {
                            currentTexts++;
                        }
                    }

                    // Step 11: B skips the retry message and goes to 13; A or X goes to retry
                    // message 12 and is withheld from the game.
                    if (currentTexts == 11)
                    {
                        if (PressedB(kState, gState) == true)
                        {
                            currentTexts += 2;
                        }
                        else if (PressedA(kState, gState) == true ||
                                 PressedX(kState, gState) == true)
                        {
                            currentTexts++;
                            updateGame = false;
                            
                            chainLinksAsNormal = true;
                        }
                    }

                    // Step 15 needs no press: once a connector colour is set, Blue goes to 17 and
                    // any other colour to retry message 16.
                    if (currentTexts == 15)
                    {
                        if (getCurrentConnectorColour() != null)
                        {
                            if (getCurrentConnectorColour() == Color.Blue)
                            {
                                currentTexts += 2;
                            }
                            else
                            {
                                currentTexts += 1;
                            }
                        }
                    }

                    // Step 19 first needs one B press; after that the chosen colour decides, Red
                    // going to 21 with a new score baseline and any other colour to retry message
                    // 20.
                    if (currentTexts == 19)
                    {
                        
                        if (PressedB(kState, gState) == true)
                        {
                            nineteenCount++;
                        }
                        else if (nineteenCount > 0)
                        {
                            if (getCurrentConnectorColour() != null)
                            {
                                if (getCurrentConnectorColour() == Color.Red)
                                {
                                    currentTexts += 2;
                                    previousScore = score;
                                }
                                else
                                {
                                    currentTexts += 1;
                                }
                            }
                        }
                    }

                    // Step 24 ends on any score gain above the baseline.
                    if (currentTexts == 24)
                    {
                        if (score > previousScore)
                        {
                            previousScore = score;

                            currentTexts += 1;
                        }
                        
                    }

                    // Step 27 adds one line the first time it runs, then waits for another score
                    // gain.
                    if (currentTexts == 27)
                    {
                        if (twentySevenCount == 0)
                        {
                            twentySevenCount++;

                            addnewLines();
                        }

                        if (score > previousScore)
                        {
                            previousScore = score;
                            currentTexts += 1;
                        }
                    }

                    // Steps 33 and 36 judge a scoring move by whether the named grid cells are
                    // empty: success skips the retry message (33 to 35, 36 to 38), anything else
                    // goes to it (34 or 37).
                    if (currentTexts == 33)
                    {
                        if (score > previousScore)
                        {
                            if ((grid[0, 0] == null) &&
                                (grid[6, 0] == null))
                            {
                                previousScore = score;

                                currentTexts += 2;
                            }
                            else
                            {
                                currentTexts += 1;
                            }
                        }
                    }

                    if (currentTexts == 36)
                    {
                        if (score > previousScore)
                        {
                            if (grid[0, 0] == null)
                            {
                                previousScore = score;

                                currentTexts += 2;
                            }
                            else
                            {
                                currentTexts += 1;
                            }
                        }
                    }

                    // Step 41 withholds all input from the game and adds a line itself on each X
                    // press; the ninth press (count above 8) moves on to 42.
                    if (currentTexts == 41)
                    {
                        updateGame = false;

                        if (PressedX(kState, gState) == true)
                        {
                            fortyOneCount++;
                            addnewLines();

                        }

                        if (fortyOneCount > 8)
                        {
                            currentTexts += 1;
                        }
                    }


                    // Stage_Attack: the puzzle step ends when the base game reports a completed
                    // level; the flag is cleared so it is handled only once, and the grid is
                    // emptied.
                    if (startMode == Game1.Mode.Stage_Attack)
                    {
                        if (currentTexts == noOfDefaultTexts + 2)
                        {
                            if (isLevelComplete == true)
                            {
                                isLevelComplete = false;
                                currentTexts++;
                                clearEntireGrid();
                            }
                        }
                    }
                    // Bomb_Attack: X is withheld on every interactive step except offset 8, which
                    // reads X itself; PressedX latches X, so a second call in the same frame would
                    // return false.
                    if (startMode == Game1.Mode.Bomb_Attack)
                    {
                        if (currentTexts != noOfDefaultTexts + 8)
                        {
                            if (PressedX(kState, gState) == true)
                            {
                                updateGame = false;
                            }
                        }

                        // Offset 5 ends once any bomb is disarmed; offset 8 withholds input, adds
                        // a line on each X press and moves on after seven presses.
                        if (currentTexts == noOfDefaultTexts + 5)
                        {
                            if (noOfBombsDisarmed > 0)
                            {
                                currentTexts += 1;
                            }
                        }
                        else if (currentTexts == noOfDefaultTexts + 8)
                        {
                            updateGame = false;
                            if (PressedX(kState, gState) == true)
                            {
                                bombLineCount++;
                                addnewLines();
                            }

                            if (bombLineCount > 6)
                            {
                                currentTexts += 1;
                            }
                        }
                    }
                    // Line_Attack offset 3: each X press adds a line, other frames withhold input,
                    // and the fourth press moves on to offset 4.
                    if (startMode == Game1.Mode.Line_Attack)
                    {
                        if (currentTexts == noOfDefaultTexts + 3)
                        {
                            if (PressedX(kState, gState) == true)
                            {
                                lineAttackLineCount++;
                                addnewLines();
                            } 
                            else
                            {
                                updateGame = false;
                            }

                            if (lineAttackLineCount > 3)
                            {
                                currentTexts += 1;
                            }
                        }
                        // Offset 4 withholds X, and ends when the game is not over and linesServed
                        // minus clearLineAt exceeds currentLines().
                        if (currentTexts == noOfDefaultTexts + 4)
                        {
                            if (PressedX(kState, gState) == true)
                            {
                                updateGame = false;
                            }
                            else
                            {
                                if (linesServed >= clearLineAt)
                                {
                                    if (isGameOver == false)
                                    {
                                        if ((linesServed) - clearLineAt > currentLines())
                                        {
                                            currentTexts += 1; 
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Dice_Attack: X is always withheld; offset 8 counts changes to diceChips and
                    // moves on after two of them.
                    if (startMode == Game1.Mode.Dice_Attack)
                    {
                        if (PressedX(kState, gState) == true)
                        {
                            updateGame = false;
                        }

                        if (currentTexts == noOfDefaultTexts + 8)
                        {
                            
                            if (diceChips != previousDiceChips)
                            {
                                diceUpdates++;
                                previousDiceChips = diceChips;
                            }

                            if (diceUpdates >= 2)
                            {
                                currentTexts += 1;
                            }
                        }
                    }
                    

                    // Only here does the base game get input, so during continue steps and
                    // questions the playfield does not respond to the player.
                    if (updateGame == true)
                    {
                        base.updateKeyboard(elapsed);
                    }

                    
                }
            }
        }

        /// <summary>
        /// Chip total last seen at offset 8 of the Dice script, and how many times it has changed
        /// since.
        /// </summary>
        int previousDiceChips = 0;
        int diceUpdates = 0;


        /// <summary>
        /// Write-only property that rebuilds the script for a mode. It reloads the shared steps,
        /// keeps their count in noOfDefaultTexts, appends the mode's steps and rebuilds the flags
        /// with the mode's interactive offsets. Main_Menu is treated as Stage_Attack.
        /// </summary>
        public Game1.Mode setStartMode
        {
            set
            {
                loadTexts();

                if (value == Game1.Mode.Main_Menu)
                {
                    startMode = Game1.Mode.Stage_Attack;
                }
                else
                {
                    startMode = value;
                }


                // The shared script has 48 steps, so for example the Stage puzzle step at offset 2
                // is index 50.
                noOfDefaultTexts = texts.Count;


                if (startMode == Game1.Mode.Stage_Attack)
                {
                    texts.Add("In Stage mode your task is to clear the screen.");
                    texts.Add("this is achieved by connecting the two silver blocks with the radioactive logo on them.");
                    texts.Add("Connect the silver radioactive blocks to complete the level. You may need to remove some blocks first.");
                    texts.Add("Excellent work! As you work through the levels the difficulty will increase.");
                    texts.Add("Good luck. We hope you enjoy Avatar puzzle Pop and have fun!");

                    // Flags are rebuilt after appending so the array covers the new steps; the
                    // mode flags are then set by offset.
                    loadInteractions();

                    interactions[noOfDefaultTexts + 2] = true;
                }
                else if (startMode == Game1.Mode.Bomb_Attack)
                {
                    texts.Add("In Bomb mode your task is to defuse a number of bombs to complete the level.");
                    texts.Add("You defuse Bombs by linking them together.");
                    texts.Add("Each bomb has a timer, if the timer reaches 0 then the bomb will detonate.");
                    texts.Add("For each pair of bombs that detonate, you will lose a life");
                    
                    texts.Add("Oh no, it appears that a pair or Bombs have been added to the stage");
                    texts.Add("Connect the two bombs together to see what happens.");
                    texts.Add("Excellent work. The Bombs diffused in a puff of smoke");
                    texts.Add("With every line that gets added, the timer on the bomb will decrease");
                    texts.Add("Tap the X button to add more lines and watch the timer decrease");
                    texts.Add("Bomb mode is also different because you won't lose the game if Blocks go off the top of the stage.");
                    texts.Add("Just keep an eye on those bombs! Good luck");

                    loadInteractions();

                    interactions[noOfDefaultTexts + 5] = true;
                    interactions[noOfDefaultTexts + 8] = true;
                }
                else if (startMode == Game1.Mode.Line_Attack)
                {
                    texts.Add("In Line attack mode you have to clear the blocks on screen to complete the level.");
                    texts.Add("You do this by removing any blocks above the Clear Line.");
                    texts.Add("The Clear Line will start off screen and will move up as more lines are added.");
                    texts.Add("Add a few lines with the X Button to make the Clear Line appear.");
                    texts.Add("Excellent, This is the Clear Line. Now remove all the Blocks from above the Clear Line.");
                    texts.Add("Well done. Do this to complete the level. Don't let any blocks go off the screen though.");
                    texts.Add("The Clear Line will start further down the screen the more you play. Good luck!");

                
                    loadInteractions();

                    interactions[noOfDefaultTexts + 3] = true;
                    interactions[noOfDefaultTexts + 4] = true;
                }
                else if (startMode == Game1.Mode.Endless)
                {
                    texts.Add("Endless mode doesn't have a specific objective. Just keep removing blocks and aim for the high score.");
                    texts.Add("Endless will get steadily more difficult so watch out. Good luck!");

                    // Endless adds two continue-only steps and no interactive ones.
                    loadInteractions();
                }
                else if (startMode == Game1.Mode.Dice_Attack)
                {
                    texts.Add("The objective in Dice mode is to clear the level by acheiving a certain score.");
                    texts.Add("To do this you must connect the dice blocks together to earn chips.");
                    texts.Add("The connection will yield a different amount of chips depending on the total of the connected dice");
                    texts.Add("The perfect number to hit is 7. This will give you 25 chips.");
                    texts.Add("From here the values decrease. thats 6 or 8 will give you 15 chips");
                    texts.Add("5 or 9 will give you 10 chips.");
                    texts.Add("4 or 10 will give you 5 chips.");
                    texts.Add("If you get less than 3 or greater than 11 then you will lose chips. So be careful of snake eyes!");

                    texts.Add("Ok, lets add some dice block to the stage. Match 2 of the sets.");
                    texts.Add("When you match the dice you will be told what dice you matched how many chips you earned");
                    texts.Add("Earn the amount specified for the level to move on to the next level");
                    texts.Add("You won't lose the level if blocks go off the screen");
                    texts.Add("But for every row that goes off the screen, you will loose chips. Don't go bankrupt!");

                    texts.Add("Good luck!");
                    
                    loadInteractions();
                 
                    // Dice has a single interactive step, at offset 8.
                    interactions[noOfDefaultTexts + 8] = true;
                }
            }
        }

        /// <summary>
        /// Counts disarmed bombs for the Bomb_Attack script, then lets the base game handle the
        /// disarm.
        /// </summary>
        internal override void disarmedBomb(int i, int j)
        {
            noOfBombsDisarmed++;

            base.disarmedBomb(i, j);
        }

        









        /// <summary>
        /// Edge-detected A action: keyboard Z or gamepad A counts only when neither is latched, and
        /// it then latches Z/A, so it reports once until updateKeyboard clears the latch.
        /// </summary>
        public bool PressedA(KeyboardState aKeyboard, GamePadState aGamePad)
        {
            if (aKeyboard.IsKeyDown(Keys.Z) || aGamePad.IsButtonDown(Buttons.A))
            {
                if (tlastKeyPressed != Keys.Z && tlastButtonPressed != Buttons.A)
                {
                    tlastKeyPressed = Keys.Z;
                    tlastButtonPressed = Buttons.A;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Edge-detected left: arrow key, D-pad, left stick past txDeadZone or left shoulder. It is
        /// refused while gamepad A is held. The pad source that fired is latched, with the shoulder
        /// overriding the stick and the stick overriding the D-pad.
        /// </summary>
        public bool PressedLeft(KeyboardState aKeyboard, GamePadState aGamePad)
        {
            if (aKeyboard.IsKeyDown(Keys.Left) || aGamePad.IsButtonDown(Buttons.DPadLeft)
                || aGamePad.ThumbSticks.Left.X <= -txDeadZone || aGamePad.IsButtonDown(Buttons.LeftShoulder))
            {
                if (tlastKeyPressed != Keys.Left && tlastButtonPressed != Buttons.DPadLeft
                    && tlastButtonPressed != Buttons.LeftThumbstickLeft
                    && tlastButtonPressed != Buttons.LeftShoulder && !aGamePad.IsButtonDown(Buttons.A))
                {

                    tlastKeyPressed = Keys.Left;
                    if (aGamePad.IsButtonDown(Buttons.DPadLeft))
                    {
                        tlastButtonPressed = Buttons.DPadLeft;
                    }
                    if (aGamePad.ThumbSticks.Left.X <= -txDeadZone)
                    {
                        tlastButtonPressed = Buttons.LeftThumbstickLeft;
                    }
                    if (aGamePad.IsButtonDown(Buttons.LeftShoulder))
                    {
                        tlastButtonPressed = Buttons.LeftShoulder;
                    }

                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Mirror of PressedLeft for the right direction, also refused while gamepad A is held.
        /// </summary>
        public bool PressedRight(KeyboardState aKeyboard, GamePadState aGamePad)
        {
            if (aKeyboard.IsKeyDown(Keys.Right) || aGamePad.IsButtonDown(Buttons.DPadRight)
                || aGamePad.ThumbSticks.Left.X >= txDeadZone || aGamePad.IsButtonDown(Buttons.RightShoulder))
            {
                if (tlastKeyPressed != Keys.Right && tlastButtonPressed != Buttons.DPadRight &&
                    tlastButtonPressed != Buttons.LeftThumbstickRight &&
                    tlastButtonPressed != Buttons.RightShoulder && !aGamePad.IsButtonDown(Buttons.A))
                {
                    tlastKeyPressed = Keys.Right;
                    if (aGamePad.IsButtonDown(Buttons.DPadRight))
                    {
                        tlastButtonPressed = Buttons.DPadRight;
                    }
                    if (aGamePad.ThumbSticks.Left.X >= txDeadZone)
                    {
                        tlastButtonPressed = Buttons.LeftThumbstickRight;
                    }
                    if (aGamePad.IsButtonDown(Buttons.RightShoulder))
                    {
                        tlastButtonPressed = Buttons.RightShoulder;
                    }
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// B action: keyboard X or gamepad B, latched the same way as PressedA.
        /// </summary>
        public bool PressedB(KeyboardState aKeyboard, GamePadState aGamePad)
        {
            if (aKeyboard.IsKeyDown(Keys.X) || aGamePad.IsButtonDown(Buttons.B))
            {
                if (tlastKeyPressed != Keys.X && tlastButtonPressed != Buttons.B)
                {
                    tlastKeyPressed = Keys.X;
                    tlastButtonPressed = Buttons.B;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// X action: keyboard C or gamepad X, latched the same way, so two calls in one frame give
        /// true at most once.
        /// </summary>
        public bool PressedX(KeyboardState aKeyboard, GamePadState aGamePad)
        {
            if (aKeyboard.IsKeyDown(Keys.C) || aGamePad.IsButtonDown(Buttons.X))
            {
                if (tlastKeyPressed != Keys.C && tlastButtonPressed != Buttons.X)
                {
                    tlastKeyPressed = Keys.C;
                    tlastButtonPressed = Buttons.X;
                    return true;
                }
            }
            return false;
        }








        /// <summary>
        /// Forwards to the PuzzleLink implementation.
        /// </summary>
        internal void stopMusic()
        {
            base.stopMusic();
        }

        int gameWillStartWithLevel = 0;
        internal void willStartWithLevel(int startWithLevel)
        {
            gameWillStartWithLevel = startWithLevel;
        }




        /// <summary>
        /// Clears the pause menu, then adds the return-to-game and quit-to-menu entries in that
        /// order.
        /// </summary>
        public override void setUpPauseMenu()
        {
            pause.removeAll();

            pause.addToMenu(PauseMenu.action.Return_To_Game, returnToGame);
            pause.addToMenu(PauseMenu.action.Quit_To_Menu, quit);
        }

    }
}
