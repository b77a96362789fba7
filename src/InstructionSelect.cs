using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;

namespace LinkPop
{
    // Used for the instruction select screen
    public class InstructionSelect
    {
        // Globals
        private float mButtonElapsed; // Used for button presses
        /// <summary>
        /// Seconds since the last resetCooloff. It stops growing past 10. Input is read only once
        /// it exceeds 0.5.
        /// </summary>
        float buttonCoolOff; // Used so that the player cannot klick too quickly between new screens
        int selectedItem = 0;
        /// <summary>
        /// Starts locked on Z and A, so a Z or A still held when the screen appears is not taken as
        /// a choice until it is released.
        /// </summary>
        private Keys lastKeyPressed = Keys.Z;
        public Buttons lastButtonPressed = Buttons.A;

        private float mButtonHeldElapsed;

        private float xDeadZone = 0.5f;
        private float yDeadZone = 0.5f;

        private Vector2 screenSize;

        private Random rand = new Random();

        Sound menuMusic;

        Microsoft.Xna.Framework.Graphics.Texture2D tutorialButton;

        SpriteFont Font1;
        Vector2 FontPos;

        List<string> menuItems = new List<string>();
        Texture2D pointer;

        Texture2D background;
        Texture2D oldpaper;

        List<Texture2D> menuGraphics = new List<Texture2D>();

        Color pointerCol = Color.White;

        /// <summary>
        /// i and j are frame counters for the wobble of the selected button. j starts 75 frames
        /// ahead so the two sine waves are out of phase.
        /// </summary>
        int maxMovement = 75;
        float selectedXposition; float selectedYposition;
        int i = 0;
        int j = 75;

        public Game1.Mode startMode;


        public InstructionSelect(Microsoft.Xna.Framework.Game game, Sound soundPlayer)
        {
            ContentManager Content = new ContentManager(game.Services);
            Content.RootDirectory = "Content";
            // Load menu graphics
            pointer = Content.Load<Texture2D>("point");
            background = Content.Load<Texture2D>("intro");
            oldpaper = Content.Load<Texture2D>("oldpaper1");

            menuMusic = soundPlayer;

            Font1 = Content.Load<SpriteFont>("h1");
            FontPos = new Vector2(341, 440);

            // Order matters: Update returns the index into this list, and menuGraphics holds the
            // matching button at the same index.
            menuItems.Add("Stage Attack");
            menuItems.Add("Line Attack");
            menuItems.Add("Bomb Attack");
            menuItems.Add("Dice Attack");
            menuItems.Add("Endless Attack");
            menuItems.Add("Back to Main Menu");
            menuGraphics = new List<Texture2D>();
            menuGraphics.Add(Content.Load<Texture2D>("stageButton"));
            menuGraphics.Add(Content.Load<Texture2D>("lineButton"));
            menuGraphics.Add(Content.Load<Texture2D>("bombButton"));
            menuGraphics.Add(Content.Load<Texture2D>("diceButton"));
            menuGraphics.Add(Content.Load<Texture2D>("endlessButton"));

            tutorialButton = Content.Load<Texture2D>("tutorialButton");

            screenSize.X = 1280;
            screenSize.Y = 720;

            pointerCol = new Color((byte)rand.Next(255), (byte)rand.Next(255), (byte)rand.Next(255));
        }

        // Update the instruction select screen
        internal int Update(float elapsed)
        {
            // The counters advance once per Update call, so the wobble speed follows the frame
            // rate, not elapsed time.
            i++;
            j++;
            // Ranges from 75 - 75/2π to 75 + 75/2π, about 63 to 87, with a period of 200 frames
            // (150 for Y). Draw subtracts maxMovement, so the button moves about ±12 pixels. For
            // example, j = 50 gives 75 + 11.9 = 86.9, an offset of +11.
            selectedXposition = (float)(Math.Sin(((2 * Math.PI) * j) / 200) * (maxMovement / ((2 * Math.PI)))) + maxMovement;
            selectedYposition = (float)(Math.Sin(((2 * Math.PI) * i) / 150) * (maxMovement / ((2 * Math.PI)))) + maxMovement;
            menuMusic.playCue(0);

            // Make sure that a cool off time is kept between screens so that things don't go crazy on the player
            if (buttonCoolOff <= 10)
            {
                buttonCoolOff += elapsed;
            }

            // Keyboard input handler, returns the chosen item, -2 to go back or -1 when nothing was chosen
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

            // Convertion process that is due to the back to main menu option being at the back of the list but we want it to be at the beginning

            if (returnValue == 5)
            {
                selectedItem = 0;
                returnValue = -2;
            }

            // Returns 0 to 4 for a chosen mode in menu order, -2 for back, and -1 when nothing was
            // chosen.
            return returnValue;
        }

        // Draws the menu
        internal void Draw(SpriteBatch spriteBatch)
        {
            // Make sure that we are printing out with the correct background colour used on all screens
            spriteBatch.Draw(background, new Rectangle(0, 0, background.Width, background.Height), Color.White);

            // Make strings to be drawn for the menu items
            string allText = "";
            for (int i = 0; i < menuItems.Count; i++)
            {
                allText += menuItems[i].Replace('_', ' ');
                allText += "\n";
            }

            Vector2 FontOrigin = Font1.MeasureString(allText) / 2;
            Vector2 FontOffset = new Vector2(FontPos.X + 3, FontPos.Y + 3);


            int deltaX = 60; int deltaY = 70;
            // Draw the menu buttons
            for (int i = menuItems.Count() - 2; i >= 0; --i)
            {
                Rectangle location = new Rectangle(300 + (i * deltaX), 100 + (i * deltaY), menuGraphics[i].Width, menuGraphics[i].Height);
                Color color = Color.DarkGray;
                // The selected button is skipped here and drawn last below, so it appears in white
                // on top of the others.
                if (i != selectedItem)
                    spriteBatch.Draw(menuGraphics[i], location, color);
            }

            // Same slot as the unselected layout, shifted by the wobble offset from Update.
            Rectangle selectedLocation = new Rectangle(300 + ((selectedItem) * deltaX), 100 + ((selectedItem) * deltaY), menuGraphics[selectedItem].Width, menuGraphics[selectedItem].Height);
            selectedLocation.X = selectedLocation.X + (int)selectedXposition - maxMovement;
            selectedLocation.Y = selectedLocation.Y + (int)selectedYposition - maxMovement;
            spriteBatch.Draw(menuGraphics[selectedItem], selectedLocation, Color.White);

            Vector2 PointOrigin = new Vector2(0, pointer.Height / 4);
            Rectangle PointDest = new Rectangle((int)(FontPos.X + Font1.MeasureString(menuItems[selectedItem]).X) - 50, 
                (int)(FontPos.Y - Font1.MeasureString(allText).Y / 2 + (selectedItem) * Font1.LineSpacing - 10), pointer.Width, pointer.Height);

            spriteBatch.Draw(tutorialButton, new Rectangle(700, 200, tutorialButton.Width, tutorialButton.Height), Color.White);
        }
        
        // Update the keyboard based on input
        private int updateKeyboard(float elapsed)
        {
            KeyboardState keyboardState = Keyboard.GetState();
            GamePadState gamePadState = GamePad.GetState(general.controllerInUse);

            // Keep track of how long buttons are being pressed
            mButtonElapsed += (elapsed);

            // In case the player is holding a button, the player will lose the ability to use his finger after holding for 0.7 seconds
            if ((keyboardState.IsKeyUp(lastKeyPressed) && gamePadState.IsButtonUp(lastButtonPressed)) || mButtonHeldElapsed > 0.7f)
            {
                lastKeyPressed = Keys.None;
                lastButtonPressed = Buttons.BigButton;
            }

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

                // Whenever the up key is pressed, we will move the menu up one and loop if reaching the top
                if (keyboardState.IsKeyDown(Keys.Up) || gamePadState.IsButtonDown(Buttons.DPadUp) || (gamePadState.ThumbSticks.Left.Y >= (yDeadZone)))
                {
                    if ((lastKeyPressed != Keys.Up) && lastButtonPressed != Buttons.DPadUp && lastButtonPressed != Buttons.LeftStick)
                    {
                        // Wraps from 0 to 4, so up and down cycle only through the five mode
                        // entries.
                        if (selectedItem > 0)
                            selectedItem--;
                        else
                            selectedItem = 4;
                        // Recording Up as the last key blocks a repeat on the next poll, whether
                        // the press came from keyboard, D-pad or stick.
                        lastKeyPressed = Keys.Up;
                        if (gamePadState.ThumbSticks.Left.Y >= (yDeadZone))
                        {
                            lastButtonPressed = Buttons.LeftThumbstickUp;
                        }
                        else
                        {
                            lastButtonPressed = Buttons.DPadUp;
                        }
                        pointerCol = new Color((byte)rand.Next(255), (byte)rand.Next(255), (byte)rand.Next(255));
                    }
                }

                // Whenever the down key is pressed, we will move the menu down one and loop if reaching the bottom
                if (keyboardState.IsKeyDown(Keys.Down) || gamePadState.IsButtonDown(Buttons.DPadDown) || (gamePadState.ThumbSticks.Left.Y <= -(yDeadZone)))
                {
                    if ((lastKeyPressed != Keys.Down) && lastButtonPressed != Buttons.DPadDown && lastButtonPressed != Buttons.LeftStick)
                    {
                        // Wraps from 4 back to 0, which mirrors the up case.
                        if (selectedItem < 4)
                            selectedItem++;
                        else
                            selectedItem = 0;
                        lastKeyPressed = Keys.Down;
                        if (gamePadState.ThumbSticks.Left.Y <= -(yDeadZone))
                        {
                            lastButtonPressed = Buttons.LeftThumbstickDown;
                        }
                        else
                        {
                            lastButtonPressed = Buttons.DPadDown;
                        }
                        pointerCol = new Color((byte)rand.Next(255), (byte)rand.Next(255), (byte)rand.Next(255));
                    }
                }

                // If the player presses A, and the menu is selected, then the game should be started with the appropriate game mode
                if (keyboardState.IsKeyDown(Keys.Z) || gamePadState.IsButtonDown(Buttons.A))
                {
                    if (lastKeyPressed != Keys.Z && lastButtonPressed != Buttons.A)
                    {
                        lastKeyPressed = Keys.Z;
                        lastButtonPressed = Buttons.A;
                        return selectedItem;
                    }
                }

                // If the player presses B then we go back to the main menu from the instruction select screen
                if (keyboardState.IsKeyDown(Keys.X) || gamePadState.IsButtonDown(Buttons.B))
                {
                    if (lastKeyPressed != Keys.X && lastButtonPressed != Buttons.B)
                    {
                        lastKeyPressed = Keys.X;
                        lastButtonPressed = Buttons.B;
                        // Resets the selection so the next visit starts on the first entry.
                        selectedItem = 0;
                        return -2;
                    }
                }

                // Only arms the repeat lock. It returns nothing, so Escape or Back stays on this
                // screen.
                if (keyboardState.IsKeyDown(Keys.Escape) || gamePadState.IsButtonDown(Buttons.Back))
                {
                    lastKeyPressed = Keys.Escape;
                    lastButtonPressed = Buttons.Back;
                }
            }

            return -1;
        }

        // Used between different modes so that there are no ghost clicking between screens
        public void resetCooloff()
        {
            // Call on entering this screen. Input is ignored for the next 0.5 seconds.
            buttonCoolOff = 0.000f;
        }

    }

}
