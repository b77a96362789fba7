using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Xml.Serialization;

namespace LinkPop
{
    #region pause menu

    public partial class PauseMenu
    {
        // actions a user can take in select these 
        public enum action
        {
            /// <summary>
            /// None entries add no text line and aren't counted by getNoMenuItems, but still take a
            /// slot in menuGraphic and in the image row.
            /// </summary>
            None,
            Quit_To_Menu,
            Restart,
            Options,
            Retire,
            Return_To_Game,
            Music,
            Instructions,
            Background
        }

        // The key or button pressed on the last update 
        public Keys lastKeyPressed;
        /// <summary>
        /// After a release these reset to Keys.None and Buttons.BigButton, which serve as the
        /// nothing-held values.
        /// </summary>
        public Buttons lastButtonPressed;

        // Elapsed time since the key or button was pressed
        public float mButtonElapsed;
        /// <summary>
        /// How long the last acted-on input has been held; past 1.7 the latch clears so a held
        /// input repeats.
        /// </summary>
        float mButtonHeldElapsed;

        // default the pause menu to not showing
        bool iShow = false;

        // if the pause menu is active or not 
        public bool show { get { return iShow; } set { iShow = value; } }

        // which action if any has been selected from the menu
        List<action> menuAction;
        List<Texture2D> menuGraphic;
        action selectedAction = action.None;

        // the currently selected menu item
        int selectedItem = 0;

        // messages to the user tied to menu actions
        Dictionary<action, string> message;

        // bool to know if we are showing the game instructions for the mode chosen
        public bool showInstructions = false;

        // Position on screen to draw the selected menu item's right pointer
        float selectedXposition;
        float selectedYposition;
        int i;
        /// <summary>
        /// i and j step once per Update and drive the selected image's wobble; j starting at 75
        /// puts the X and Y sine waves out of phase, with periods of 200 and 150 updates.
        /// </summary>
        int j = 75;

        // dead zone for the joystick for scrolling left and right        
        float xDeadZone = 0.5f;
        float yDeadZone = 0.5f;

        // moving values ofr the joysticks
        Vector2 lStick = new Vector2();
        Vector2 rStick = new Vector2();

        Random generator;
        Vector2 screenSize;
        /// <summary>
        /// Wobble amplitude: selectedXposition = sin(...) * 75/2π + 75, about 63.1 to 86.9; Draw
        /// subtracts 75 again, so the image moves roughly ±11.9 px.
        /// </summary>
        int maxMovement = 75;

        Texture2D pointer;
        Color pointerCol = Color.White;
        Texture2D pauseBG = null;

        SpriteFont Font1;

        // constructor for pause menu without overlay image to draw behind the words
        // load in graphics and save file settings in if it exists
        public PauseMenu(GraphicsDevice theDevice, ContentManager theLoader, Texture2D background)
        {
            pauseBG = null;

            pointer = theLoader.Load<Texture2D>("puzzleBlockPlayer");
            Font1 = theLoader.Load<SpriteFont>("h1");

            setUpLocationsForThings();
        }

        // constructor for pause menu WITH overlay image to draw behind the words
        // load in graphics and save file settings in if it exists
        public PauseMenu(GraphicsDevice theDevice, ContentManager theLoader)
        {
            pauseBG = theLoader.Load<Texture2D>("pause");
            pointer = theLoader.Load<Texture2D>("puzzleBlockPlayer");

            Font1 = theLoader.Load<SpriteFont>("pauseText");

            setUpLocationsForThings();

        }

        private void setUpLocationsForThings()
        {
            generator = new Random();
            menuAction = new List<action>();
            menuGraphic = new List<Texture2D>();

            // All layout numbers below assume a fixed 1280x720 screen, whatever the device size.
            screenSize.X = 1280;
            screenSize.Y = 720;

            // messages to describe what each menu item does
            message = new Dictionary<action, string>();
            // Options and None get no message, so indexing the dictionary with either throws
            // KeyNotFoundException.
            message.Add(action.Return_To_Game, "Get back to the action");
            message.Add(action.Quit_To_Menu, "Go back to the main menu");
            message.Add(action.Restart, "Try again");
            message.Add(action.Retire, "Quit out and save your high score");
            message.Add(action.Music, "Do you want the\r\nmusic on or off?");
            message.Add(action.Instructions, "View the instructions for this mode");
            message.Add(action.Background, "Background too bright?\r\nTurn it down a notch");
        }

        // three draw routines, one with no offsets just to draw, one where we can pass an amount to move pointer
        // and an option for moving extra y ie, levelcompletes
        // draw menu items
        public void Draw(SpriteBatch theSpriteBatch)
        {
            Draw(theSpriteBatch, 0, 0);
        }

        // draw the menu
        public void Draw(SpriteBatch theSpriteBatch, int addExtraToY, int extraXForPointer)
        {
            // draw background if one is set
            if (pauseBG != null)
            {
                // Centred horizontally and raised 130 px above the vertical centre; a 400x300
                // image lands at X 440, Y 80.
                Rectangle destination = new Rectangle(((int)screenSize.X / 2) - (pauseBG.Width / 2), (int)((screenSize.Y / 2) - (pauseBG.Height / 2)) - 130, pauseBG.Width, pauseBG.Height);
                theSpriteBatch.Draw(pauseBG, destination, Color.White);

            }

            string menuItems = "";
            int additionalSpace = 0;

            int imageNumber = 0;

            foreach (action theAction in menuAction)
            {
                if (theAction != action.None)
                {
                    // Music and Background didnt fit nicely as a message
                    // but need to reflect their on/off status
                    string addedSpace = "";

                    if (theAction == action.Music)
                    {
                        addedSpace = ": OFF";
                        if (general.audioEnabled)
                            addedSpace = ": ON";

                        // additionalSpace is set only when the selected item is Music or
                        // Background, so the pointer sits past the ": ON" or ": OFF" suffix.
                        if (menuAction[selectedItem] == action.Music)
                            additionalSpace = (int)Font1.MeasureString(addedSpace).X;
                    }

                    if (theAction == action.Background)
                    {
                        addedSpace = ": OFF";
                        if (general.displayBackground)
                            addedSpace = ": ON";

                        if (menuAction[selectedItem] == action.Background)
                            additionalSpace = (int)Font1.MeasureString(addedSpace).X;

                    }


                    // Enum names become labels with underscores turned to spaces, e.g.
                    // Quit_To_Menu shows as "Quit To Menu"; each label ends its own line.
                    menuItems += theAction.ToString().Replace('_', ' ');
                    menuItems += addedSpace + "\n";
                }

                // check our menu items have images assigned to them if they want to display them
                if (menuGraphic[imageNumber] != null)
                {
                    // Images are cut as squares of the texture's height, so a strip of frames laid
                    // side by side shows only its first frame.
                    Rectangle source = new Rectangle(0, 0, menuGraphic[imageNumber].Height, menuGraphic[imageNumber].Height);

                    if (theAction == action.Music)
                    {
                        source = new Rectangle(0, 0, menuGraphic[imageNumber].Height, menuGraphic[imageNumber].Height);

                        if (general.audioEnabled == false)
                        {
                            // With audio off, the Music image shifts one frame right in its strip.
                            source.X = menuGraphic[imageNumber].Height;
                        }
                    }

                    Rectangle positionOfImage = new Rectangle(0, 0, menuGraphic[imageNumber].Height, menuGraphic[imageNumber].Height);
                    // Images step 250 px apart and the row is centred on that step; with 3 items
                    // they sit at X 265, 515 and 765.
                    positionOfImage.X = 640 - (((menuGraphic.Count * 250) / 2)) + (imageNumber * 250);
                    positionOfImage.Y = 350;

                    if (selectedItem == imageNumber)
                    {
                        positionOfImage.X = positionOfImage.X + (int)selectedXposition - maxMovement;
                        positionOfImage.Y = positionOfImage.Y + (int)selectedYposition - maxMovement;
                    }

                    // draw the image
                    theSpriteBatch.Draw(menuGraphic[imageNumber], positionOfImage, source, Color.White);
                }
                // imageNumber advances for every entry, None included, so menuGraphic needs one
                // texture per menuAction entry.
                imageNumber++;
            }

            Vector2 originPos = Font1.MeasureString(menuItems);
            originPos /= 2;
            originPos.Y += 15;

            Vector2 basePosition = new Vector2(640, 380 + addExtraToY);

            // get the height and width we need to place the pointer next to the selected item
            Vector2 pointPos = new Vector2(0, pointer.Height / 2);
            // Pointer X is measured from the shown label plus any ON/OFF width; Y steps one
            // LineSpacing per item index.
            Rectangle rect = new Rectangle(
                            (int)(extraXForPointer + basePosition.X + Font1.MeasureString(menuAction[selectedItem].ToString().Replace('_', ' ')).X) + additionalSpace - (int)originPos.X / 2,
                            (int)(basePosition.Y - Font1.MeasureString(menuItems).Y / 2) + (selectedItem * Font1.LineSpacing) - 10,
                            pointer.Width,
                            pointer.Height);

            Vector2 messagePos = new Vector2(630, 510 + addExtraToY);

            theSpriteBatch.DrawString(Font1, menuItems, basePosition, Color.White, 0, originPos, 1f, SpriteEffects.None, 0.5f);
            theSpriteBatch.Draw(pointer, rect, null, pointerCol, 0, pointPos, SpriteEffects.None, 0);
            string text = message[menuAction[selectedItem]];
            theSpriteBatch.DrawString(Font1, text, messagePos, Color.White, 0, Font1.MeasureString(text) / 2, 1f, SpriteEffects.None, 0.5f);
        }

        // update the menu
        // return any action based on user selection, none is default
        public action Update(float elapsed)
        {
            i++; j++;
            selectedXposition = (float)(Math.Sin(MathHelper.TwoPi * j / 200) * (maxMovement / MathHelper.TwoPi)) + maxMovement;
            selectedYposition = (float)(Math.Sin(MathHelper.TwoPi * i / 150) * (maxMovement / MathHelper.TwoPi)) + maxMovement;



            // Cleared every call, so a chosen action is returned for one update only.
            selectedAction = action.None;

            UpdateKeyboard(elapsed);

            return selectedAction;
        }

        // keyboard handling of the menu
        public void UpdateKeyboard(float elapsed)
        {
            KeyboardState keyboard = Keyboard.GetState();
            GamePadState gstate = GamePad.GetState(general.controllerInUse);
            lStick = gstate.ThumbSticks.Left;
            rStick = gstate.ThumbSticks.Right;

            // if a menu has been pressed and released - allow it again
            // also this is the pause menu - enough delay between a press, release, press again to actually respond
            mButtonElapsed += elapsed;
            // lastKeyPressed and lastButtonPressed latch the input that last acted so it fires
            // once per press; the latch clears when both are released or after a hold longer than
            // 1.7.
            if ((keyboard.IsKeyUp(lastKeyPressed) && gstate.IsButtonUp(lastButtonPressed)) || mButtonHeldElapsed > 1.7f)
            {
                lastKeyPressed = Keys.None;
                lastButtonPressed = Buttons.BigButton;
            }

            if (keyboard.IsKeyDown(lastKeyPressed) || gstate.IsButtonDown(lastButtonPressed))
            {
                mButtonHeldElapsed += elapsed;
            }
            else mButtonHeldElapsed = 0;

            // Input is acted on only once more than 0.1 has built up in mButtonElapsed, which then
            // restarts.
            if (mButtonElapsed > .1)
            {
                // if a menu has been pressed and released - allow it again
                mButtonElapsed = 0.0f;

                // Navigate between menu items
                if (keyboard.IsKeyDown(Keys.Left) || gstate.IsButtonDown(Buttons.DPadLeft) || gstate.ThumbSticks.Left.X <= -xDeadZone)
                {
                    // Ignored while the same direction is still latched, so holding Left moves one
                    // item until release or the 1.7 hold repeat.
                    if (lastKeyPressed != Keys.Left && lastButtonPressed != Buttons.DPadLeft && lastButtonPressed != Buttons.LeftStick)
                    {
                        mButtonHeldElapsed = 0;

                        if (selectedItem > 0)
                            selectedItem--;
                        else selectedItem = getNoMenuItems() - 1;

                        lastKeyPressed = Keys.Left;

                        // Latching LeftThumbstickLeft rather than DPadLeft lets the release check
                        // see the stick return to centre.
                        if (gstate.ThumbSticks.Left.X <= -xDeadZone)
                        {
                            lastButtonPressed = Buttons.LeftThumbstickLeft;
                        }
                        else lastButtonPressed = Buttons.DPadLeft;

                        // update the pointer colour
                        pointerCol = new Color((byte)generator.Next(255), (byte)generator.Next(255), (byte)generator.Next(255));
                    }
                }

                if (keyboard.IsKeyDown(Keys.Right) || gstate.IsButtonDown(Buttons.DPadRight) || gstate.ThumbSticks.Left.X >= xDeadZone)
                {
                    if (lastKeyPressed != Keys.Right && lastButtonPressed != Buttons.DPadRight && lastButtonPressed != Buttons.LeftStick)
                    {
                        mButtonHeldElapsed = 0;
                        if (selectedItem < getNoMenuItems() - 1)
                            selectedItem++;
                        else selectedItem = 0;
                        lastKeyPressed = Keys.Right;

                        if (gstate.ThumbSticks.Left.X >= xDeadZone)
                        {
                            lastButtonPressed = Buttons.LeftThumbstickRight;
                        }
                        else lastButtonPressed = Buttons.DPadRight;

                        // update the pointer colour
                        pointerCol = new Color((byte)generator.Next(255), (byte)generator.Next(255), (byte)generator.Next(255));
                    }
                }

                // select the highlighted menu item
                if (keyboard.IsKeyDown(Keys.Z) || gstate.IsButtonDown(Buttons.A))
                {
                    if (lastKeyPressed != Keys.Z && lastButtonPressed != Buttons.A)
                    {
                        mButtonHeldElapsed = 0;
                        // While instructions are shown, A only closes them and returns no action.
                        if (showInstructions)
                        {
                            showInstructions = false;
                        }
                        else selectedAction = menuAction[selectedItem];

                        lastKeyPressed = Keys.Z;
                        lastButtonPressed = Buttons.A;

                    }
                }

                if (keyboard.IsKeyDown(Keys.X) || gstate.IsButtonDown(Buttons.B))
                {
                    if (lastKeyPressed != Keys.X && lastButtonPressed != Buttons.B)
                    {
                        mButtonHeldElapsed = 0;
                        lastKeyPressed = Keys.X;
                        lastButtonPressed = Buttons.B;
                        if (showInstructions)
                        {
                            showInstructions = false;
                        }
                        else
                        {
                            // Closing the menu also puts the selection back on the first item for
                            // the next time it opens.
                            show = false;
                            selectedItem = 0;
                        }
                    }
                }

                // return back to game
                if ((keyboard.IsKeyDown(Keys.Escape) || gstate.IsButtonDown(Buttons.Back)) &&
                    lastKeyPressed != Keys.Escape && lastButtonPressed != Buttons.Back)
                {
                    mButtonHeldElapsed = 0;
                    lastKeyPressed = Keys.Escape;
                    lastButtonPressed = Buttons.Back;
                    if (showInstructions)
                    {
                        showInstructions = false;
                    }
                    else
                    {
                        show = false;
                        selectedItem = 0;
                    }
                }
            }
        }

        // add a new menu code and overlay image
        public void addToMenu(action actionToAdd)
        {
            // Items added without a texture reuse the pointer as their image, keeping menuGraphic
            // the same length as menuAction.
            menuAction.Add(actionToAdd);
            menuGraphic.Add(pointer);
        }

        // add a new menu code and overlay image
        internal void addToMenu(action actionToAdd, Texture2D tex)
        {
            menuAction.Add(actionToAdd);
            menuGraphic.Add(tex);
        }

        private int getNoMenuItems()
        {
            // Counts only non-None entries; navigation wraps at this bound.
            int count = 0;
            foreach (action a in menuAction)
            {
                if (a != action.None)
                {
                    count++;
                }
            }

            return count;
        }

        internal void removeAll()
        {
            menuAction.Clear();
            menuGraphic.Clear();
        }
    }
    #endregion

}
