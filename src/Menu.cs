/*
 * Runs the main menu screen: a 3-by-5 grid of game modes that the player walks with the keyboard,
 * D-pad or left stick and confirms to pick a mode, plus a loading screen drawn over the same
 * background. Each frame the caller runs Update, which refreshes the gamer name, reads input
 * through updateKeyboard, keeps the menu music cue going and returns the mode to switch to, or
 * Main_Menu to stay. Draw reads the selection and the wobble offsets that Update computes, so the
 * highlight only moves while Update runs. Input repeat is controlled by remembering the last key
 * and button pressed until both are released or held long enough.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace LinkPop
{
    public class Menu
    {
        /// <summary>
        /// Wrap bounds for moving the selection up, down and left, and the size of menuItems.
        /// </summary>
        static int menuitemcolumns = 5;
        static int menuitemrows = 3;
        /// <summary>
        /// Time since the last input check. updateKeyboard only acts once this passes 0.1 seconds
        /// and then resets it, so navigation steps at most about ten times a second.
        /// </summary>
        float mButtonElapsed = 0;
        /// <summary>
        /// Grows by elapsed on each Update until it passes 10, and resetCooloff sets it back to
        /// zero.
        /// </summary>
        float buttonCoolOff = 0;
        /// <summary>
        /// Row of the highlighted item. Together with selectedcolumn it starts at (1,1), the
        /// Endless slot.
        /// </summary>
        int selectedrow = 1;
        /// <summary>
        /// How long the remembered key or button has been held. Past 1.7 seconds the memory is
        /// cleared, so a held direction repeats.
        /// </summary>
        float mButtonHeldElapsed;
        Vector2 screenSize;
        Sound menuMusic;
        string currentGamer;
        float rTrigger;
        float lTrigger;
        SpriteFont Font1;
        Vector2 FontPos;
        Vector2 FontPos2;
        /// <summary>
        /// Mode for each grid slot. A null marks an empty slot that navigation skips and Draw
        /// leaves blank.
        /// </summary>
        Nullable<Game1.Mode>[,] menuItems = new Nullable<Game1.Mode>[menuitemrows, menuitemcolumns];
        Keys lastKeyPressed = Keys.Z;//default is the accept button
        Buttons lastButtonPressed = Buttons.A; //default is the accept button
        /// <summary>
        /// Left-stick deflection on each axis that counts as a direction press.
        /// </summary>
        float xDeadZone = .5f;
        float yDeadZone = .5f;
        Vector2 lStick;
        Vector2 rStick;
        int selectedcolumn = 1;
        Random rand = new Random();
        /// <summary>
        /// Random tint that is rerolled on each selection move. rand.Next(255) yields 0 to 254 for
        /// each channel.
        /// </summary>
        Color pointerCol = Color.White;

        Texture2D pointer;
        Texture2D background;
        Texture2D oldpaper;
        Texture2D stageButton;
        Texture2D endlessButton;
        Texture2D lineButton;
        Texture2D diceButton;
        Texture2D bombButton;
        Texture2D vsButton;
        Texture2D quitButton;
        Texture2D purchaseButton;
        Texture2D instructionsButton;
        Texture2D highscoreButton;
        Texture2D logolong;
        Texture2D buttonGlow;
        Texture2D tutoralButton;
        Texture2D creditsButton;

        float selectedXposition;
        float selectedYposition;
        /// <summary>
        /// Serves both as the centre and as the scale of the highlight wobble computed in Update.
        /// </summary>
        int maxMovement = 75;
        /// <summary>
        /// Frame counter for the vertical wobble, advanced once per Update.
        /// </summary>
        int i = 0;

        /// <summary>
        /// Frame counter for the horizontal wobble. It starts 75 ahead of i, so the X and Y motions
        /// begin out of phase.
        /// </summary>
        int j = 75;

        public Menu(Game game, Sound musicPlayer)
        {
            // Every texture and the font load through a new ContentManager built on the game's
            // services and rooted at Content.
            ContentManager contentManager = new ContentManager(game.Services);
            contentManager.RootDirectory = "Content";

            pointer = contentManager.Load<Texture2D>("point");
            background = contentManager.Load<Texture2D>("intro");
            oldpaper = contentManager.Load<Texture2D>("oldpaper1");
            stageButton = contentManager.Load<Texture2D>("stageButton");
            endlessButton = contentManager.Load<Texture2D>("endlessButton");
            lineButton = contentManager.Load<Texture2D>("lineButton");
            diceButton = contentManager.Load<Texture2D>("diceButton");
            bombButton = contentManager.Load<Texture2D>("bombButton");
            vsButton = contentManager.Load<Texture2D>("2playerButton");
            quitButton = contentManager.Load<Texture2D>("quitButton");
            purchaseButton = contentManager.Load<Texture2D>("purchaseButton");
            instructionsButton = contentManager.Load<Texture2D>("instructionsButton");
            highscoreButton = contentManager.Load<Texture2D>("highscoreButton");
            logolong = contentManager.Load<Texture2D>("logolong");
            tutoralButton = contentManager.Load<Texture2D>("tutorialButton");
            creditsButton = contentManager.Load<Texture2D>("creditsButton");
            buttonGlow = contentManager.Load<Texture2D>("buttonGlow");

            menuMusic = musicPlayer;

            Font1 = contentManager.Load<SpriteFont>("h1");
            FontPos = new Vector2(300, 440);
            FontPos2 = new Vector2(900, 640);
            // Rows 0 and 1 hold the play modes, drawn as large buttons. Row 2 holds the smaller
            // utility buttons in columns 0 to 3, and every other slot stays null.
            menuItems[0, 0] = Game1.Mode.Line_Attack;
          
            menuItems[0, 1] = Game1.Mode.Stage_Attack;
            
            menuItems[0, 2] = Game1.Mode.Bomb_Attack;
          
            menuItems[1, 0] = Game1.Mode.Dice_Attack;
            
            menuItems[1, 1] = Game1.Mode.Endless;
            
            menuItems[1, 2] = Game1.Mode.Two_Player;

            menuItems[2, 0] = Game1.Mode.High_Score;
            
            menuItems[2, 1] = Game1.Mode.Instruction_Select;
            
            menuItems[2, 2] = Game1.Mode.Purchase;
           
            menuItems[2, 3] = Game1.Mode.Quit;
            screenSize.X = 1280;
            screenSize.Y = 720;
            // Gives the pointer its first random tint before any move rerolls it.
            pointerCol = new Color((byte)rand.Next(255), (byte)rand.Next(255), (byte)rand.Next(255));
        }


        public void addContinue()
        {
        }

        /// <summary>
        /// Outside trial mode the Purchase slot at (2,2) becomes Credits, which Draw then shows
        /// with the credits texture.
        /// </summary>
        public void canRemovePurchase()
        {
            if (Guide.IsTrialMode == false)
            {
                menuItems[2, 2] = null;
                menuItems[2, 2] = Game1.Mode.Credits;
            }
        }

        /// <summary>
        /// Handles input from gamepads and keyboard
        /// </summary>
        /// <param name="elapsed">elapsed time</param>
        internal Game1.Mode Update(float elapsed, bool allowControl)
        {
            // Wobble: the amplitude is maxMovement/(2π), about 11.9, centred on 75, so each
            // position stays between about 63.1 and 86.9, and Draw subtracts maxMovement to get an
            // offset of about ±11.9 pixels. X repeats every 200 calls and Y every 150. On the
            // first call j is 76, giving X ≈ 75 + 11.9·sin(0.76π) ≈ 83.2, and i is 1, giving Y ≈
            // 75.5.
            i++;
            j++;
            selectedXposition = (float)(Math.Sin(2 * Math.PI * j / 200) * (maxMovement / (2 * Math.PI))) + maxMovement;
            selectedYposition = (float)(Math.Sin(2 * Math.PI * i / 150) * (maxMovement / (2 * Math.PI))) + maxMovement;

            // Takes the gamer tag for the active controller when someone is signed in on it. With
            // nobody there, the name becomes guest on first use. If it held a real tag, it is
            // cleared and Start is returned at once, skipping input and music for this frame.
            if(Gamer.SignedInGamers.Count > 0 && Gamer.SignedInGamers[general.controllerInUse] != null)       
                currentGamer = Gamer.SignedInGamers[general.controllerInUse].Gamertag.ToString();
            else
            {
                if (currentGamer == null)
                    currentGamer = "guest";

                if (currentGamer != "guest")//the signed-in gamer has signed out
                {
                    currentGamer = null;
                    return Game1.Mode.Start;
                }
            }

            // Stops accumulating once past 10, so the value stays small while the menu sits idle.
            if (buttonCoolOff <= 10)
                buttonCoolOff += elapsed;

            // Main_Menu means stay on the menu. Input is read only when allowControl is set, but
            // the music steps below run either way.
            Game1.Mode returned = Game1.Mode.Main_Menu;
            if (allowControl)
            {
                Nullable<Game1.Mode> chosenMode = updateKeyboard(elapsed);
                if (chosenMode != null)
                    returned = chosenMode.Value;
            }
            // Music order: play and update slot 0, then check it. If slot 0 has no cue, one named
            // LinkPopMenu is created. If its cue has stopped, a new cue with the same name takes
            // its place, ready for the next playCue(0).
            menuMusic.playCue(0);
            menuMusic.Update(elapsed);
            if (menuMusic.getCue(0) == null)
            {
                menuMusic.newCue(0, "LinkPopMenu");
            }
            else if (!menuMusic.getCue(0).IsPlaying)
            {
                string name = menuMusic.getCue(0).Name;
                menuMusic.newCue(0, name);
            }
            return returned;
        }
        /// <summary>
        /// Draws the main menu or the loading screen
        /// </summary>
        internal void Draw(SpriteBatch spriteBatch, bool drawLoading)
        {
            // Background at its native size, underneath both the loading screen and the menu.
            spriteBatch.Draw(background, new Rectangle(0, 0, background.Width, background.Height), Color.White);

            if (drawLoading)
            {
                // Each text is drawn twice, first in black 3 pixels down and right as a shadow,
                // then in white on top. Using half the measured size as the origin centres the
                // string on its position, here (300, 440).
                String output1up = "LOADING";
                //Find the center of the string
                Vector2 FontOrigin = Font1.MeasureString(output1up) / 2;

                Vector2 FontPos1up = new Vector2(FontPos.X + 3, FontPos.Y + 3);

                spriteBatch.DrawString(Font1, output1up, FontPos1up, Color.Black, 0,
                    FontOrigin, 1.0f, SpriteEffects.None, .5f);

                spriteBatch.DrawString(Font1, output1up, FontPos, Color.White, 0,
                    FontOrigin, 1.0f, SpriteEffects.None, .5f);

                output1up = "please do not\r\nremove the storage device";
                //Find the center of the string
                FontOrigin = Font1.MeasureString(output1up) / 2;

                
                // The storage notice is centred at (400, 550) and drawn at 0.6 scale with the same
                // shadow.
                Vector2 noticePos = new Vector2(FontPos.X + 100, FontPos.Y + 110);
                FontPos1up = new Vector2(noticePos.X + 3, noticePos.Y + 3);

                spriteBatch.DrawString(Font1, output1up, FontPos1up, Color.Black, 0,
                    FontOrigin, .6f, SpriteEffects.None, .5f);

                spriteBatch.DrawString(Font1, output1up, noticePos, Color.White, 0,
                    FontOrigin, .6f, SpriteEffects.None, .5f);
            }
            else
            {
                // Logo centred on x = 640, 20 pixels from the top.
                spriteBatch.Draw(logolong, new Rectangle(640 - logolong.Width / 2, 20, logolong.Width, logolong.Height), Color.White);


                Texture2D texture = stageButton;
                // Rows 0 and 1, columns 0 to 2: buttons centred at x = 320, 640 and 960 and at y =
                // 266 and 482. Any mode not listed, including Stage_Attack, falls to the default
                // stage texture.
                for (int row = 0; row < 2; row++)
                {
                    for (int column = 0; column < 3; column++)
                    {

                        switch (menuItems[row, column])
                        {
                            case Game1.Mode.Dice_Attack: texture = diceButton; break;
                            case Game1.Mode.Line_Attack: texture = lineButton; break;
                            case Game1.Mode.Two_Player: texture = vsButton; break;
                            case Game1.Mode.Bomb_Attack: texture = bombButton; break;
                            case Game1.Mode.Endless: texture = endlessButton; break;
                            default: texture = stageButton; break;
                        }
                        Rectangle aRec = new Rectangle(320 * (column + 1) - texture.Width / 2,
                                                     216 * (row + 1) + 50 - texture.Height / 2,
                                                     texture.Width, texture.Height);
                        Color aColor = Color.White;

                        // The selected button and a glow centred on the same slot both move by the
                        // wobble offset. The glow is drawn first, so it sits under the button.
                        if (selectedrow == row && selectedcolumn == column)
                        {
                            aRec.X += (int)selectedXposition - maxMovement;
                            aRec.Y += (int)selectedYposition - maxMovement;
                            Rectangle bRec = new Rectangle(320 * (column + 1) - buttonGlow.Width / 2,
                                         216 * (row + 1) + 50 - buttonGlow.Height / 2,
                                         buttonGlow.Width, buttonGlow.Height);
                            bRec.X += (int)selectedXposition - maxMovement;
                            bRec.Y += (int)selectedYposition - maxMovement;
                            spriteBatch.Draw(buttonGlow, bRec, aColor);

                        }
                        spriteBatch.Draw(texture, aRec, aColor);
                    }
                }

                {
                    // Row 2 has five slots centred at x = 256, 512, 768, 1024 and 1280, with y =
                    // 628.
                    int row = 2;
                    for (int column = 0; column < 5; column++)
                    {
                        Texture2D aTexture = stageButton;

                        bool buttonNull = false;
                        // A null slot or a mode with no texture here sets buttonNull and draws
                        // nothing, so the null slot (2,4) stays empty. Both Instructions and
                        // Instruction_Select use the tutorial texture.
                        switch (menuItems[row, column])
                        {
                            case Game1.Mode.Level_Select: buttonNull = true; break;
                            case Game1.Mode.Ending: buttonNull = true; break;
                            case Game1.Mode.Start: buttonNull = true; break;
                            case Game1.Mode.Continue: buttonNull = true; break;
                            case Game1.Mode.Quit: aTexture = quitButton; break;
                            case Game1.Mode.Purchase: aTexture = purchaseButton; break;
                            case Game1.Mode.High_Score: aTexture = highscoreButton; break;
                            case Game1.Mode.Instructions: aTexture = instructionsButton; break;
                            case Game1.Mode.Tutorial: aTexture = tutoralButton; break;
                            case Game1.Mode.Instruction_Select: aTexture = tutoralButton; break;
                            case Game1.Mode.Credits: aTexture = creditsButton; break;
                            default: buttonNull = true; break;
                        }
                        Rectangle aRec = new Rectangle(256 * (column + 1) - aTexture.Width / 2, 628 - aTexture.Height / 2, aTexture.Width, aTexture.Height);
                        Color aColor = Color.White;
                        // The selected button on this row wobbles like the others but gets no
                        // glow.
                        if (selectedrow == 2 && selectedcolumn == column)
                        {
                            aRec.X += (int)selectedXposition - maxMovement;
                            aRec.Y += (int)selectedYposition - maxMovement;
                        }
                        if (buttonNull == false)
                            spriteBatch.Draw(aTexture, aRec, aColor);
                    }
                }

                // Gamer name centred at (900, 640), with the same black shadow 3 pixels down and
                // right.
                String output2up = currentGamer;
                //Find the center of the string

                Vector2 FontOrigin1 = Font1.MeasureString(output2up) / 2;

                Vector2 FontPos2up = new Vector2(FontPos2.X + 3, FontPos2.Y + 3);

                spriteBatch.DrawString(Font1, output2up, FontPos2up, Color.Black, 0,
                    FontOrigin1, 1.0f, SpriteEffects.None, .5f);

                spriteBatch.DrawString(Font1, output2up, FontPos2, Color.White, 0,
                    FontOrigin1, 1.0f, SpriteEffects.None, .5f);

            }
            // Paper texture at alpha 60 laid over whichever screen was drawn.
            spriteBatch.Draw(oldpaper, new Vector2(0, 0), new Color(Color.White, 60));

        }
        private Nullable<Game1.Mode> updateKeyboard(float elapsed)
        {
            // Reads the keyboard and the gamepad for general.controllerInUse once per call.
            // Triggers and sticks are cached in fields.
            KeyboardState keyboard = Keyboard.GetState();
            GamePadState aState = GamePad.GetState(general.controllerInUse);
            lTrigger = aState.Triggers.Left;
            rTrigger = aState.Triggers.Right;
            lStick = aState.ThumbSticks.Left;
            rStick = aState.ThumbSticks.Right;
            mButtonElapsed += elapsed;
            // Clears the remembered press once that key and button are both released, so the same
            // direction can register again. It also clears after the press is held for more than
            // 1.7 seconds, which makes a held input auto-repeat. Keys.None and BigButton stand for
            // "nothing pressed" because no menu check compares against them.
            if ((keyboard.IsKeyUp(lastKeyPressed) && aState.IsButtonUp(lastButtonPressed))
                || mButtonHeldElapsed > 1.7f)
            {
                lastKeyPressed = Keys.None;
                lastButtonPressed = Buttons.BigButton;
            }

            // Times how long the remembered input stays down. Any gap resets the timer, so only a
            // continuous hold reaches the 1.7-second repeat.
            if (keyboard.IsKeyDown(lastKeyPressed) || aState.IsButtonDown(lastButtonPressed))
            {
                mButtonHeldElapsed += elapsed;
            }
            else
            {
                mButtonHeldElapsed = 0;
            }
            // Navigation, select and back are all ignored while either trigger is pressed to 0.1
            // or more, and between the 0.1-second checks.
            if (mButtonElapsed > .1 && lTrigger < .1 && rTrigger < .1)
            {
                mButtonElapsed = 0;

                // Up moves one row up and wraps from row 0 to row 2. It is ignored while Up or
                // DPadUp is still remembered, so one press moves once until release or until the
                // hold repeat.
                if ((keyboard.IsKeyDown(Keys.Up) || aState.IsButtonDown(Buttons.DPadUp) ||
                    aState.ThumbSticks.Left.Y >= yDeadZone) && lastKeyPressed != Keys.Up &&
                    lastButtonPressed != Buttons.DPadUp && lastButtonPressed != Buttons.LeftStick)
                {
                    if (selectedrow > 0)
                    {
                        selectedrow--;
                    }
                    else
                    {
                        selectedrow = menuitemrows - 1;
                    }
                    lastKeyPressed = Keys.Up;

                    // Then scans right, wrapping at column 5, until a filled slot. For example,
                    // from Quit at (2,3), Up lands on (1,3), which is null, then (1,4), also null,
                    // then wraps to Dice_Attack at (1,0).
                    while (menuItems[selectedrow, selectedcolumn] == null)
                    {
                        selectedcolumn++;
                        if (selectedcolumn >= menuitemcolumns)
                            selectedcolumn = 0;
                    }

                    // Records which gamepad input made the move. lastKeyPressed is set to Up
                    // either way, so clearing the memory needs both the key and that button up.
                    if (aState.ThumbSticks.Left.Y >= yDeadZone)
                        lastButtonPressed = Buttons.LeftThumbstickUp;
                    else
                        lastButtonPressed = Buttons.DPadUp;
                    pointerCol = new Color((byte)rand.Next(255), (byte)rand.Next(255), (byte)rand.Next(255));

                }
                // Down mirrors Up: it moves one row down, wraps from row 2 to row 0 and then scans
                // right past null slots.
                if ((keyboard.IsKeyDown(Keys.Down) || aState.IsButtonDown(Buttons.DPadDown) ||
                    aState.ThumbSticks.Left.Y <= -yDeadZone) && lastKeyPressed != Keys.Down &&
                    lastButtonPressed != Buttons.DPadDown && lastButtonPressed != Buttons.LeftStick)
                {
                    if (selectedrow < menuitemrows - 1)
                    {
                        selectedrow++;
                    }
                    else
                    {
                        selectedrow = 0;
                    }
                    lastKeyPressed = Keys.Down;

                    while (menuItems[selectedrow, selectedcolumn] == null)
                    {
                        selectedcolumn++;
                        if (selectedcolumn >= menuitemcolumns)
                            selectedcolumn = 0;
                    }

                    if (aState.ThumbSticks.Left.Y <= -yDeadZone)
                        lastButtonPressed = Buttons.LeftThumbstickDown;
                    else
                        lastButtonPressed = Buttons.DPadDown;
                    pointerCol = new Color((byte)rand.Next(255), (byte)rand.Next(255), (byte)rand.Next(255));
                }
                // Left steps back, wrapping to column 4, and keeps stepping left past nulls. For
                // example, from (0,0) it tries columns 4 and 3, both null, and stops on
                // Bomb_Attack at (0,2).
                if ((keyboard.IsKeyDown(Keys.Left) || aState.IsButtonDown(Buttons.DPadLeft) ||
                    aState.ThumbSticks.Left.X <= -xDeadZone) && lastKeyPressed != Keys.Left &&
                    lastButtonPressed != Buttons.DPadLeft && lastButtonPressed != Buttons.LeftStick)
                {
                    selectedcolumn--;
                    if (selectedcolumn < 0)
                        selectedcolumn = menuitemcolumns - 1;

                    lastKeyPressed = Keys.Left;

                    while (menuItems[selectedrow, selectedcolumn] == null)
                    {
                        selectedcolumn--;
                        if (selectedcolumn < 0)
                            selectedcolumn = menuitemcolumns - 1;
                    }
                    if (aState.ThumbSticks.Left.X <= -xDeadZone)
                        lastButtonPressed = Buttons.LeftThumbstickLeft;
                    else
                        lastButtonPressed = Buttons.DPadLeft;
                    pointerCol = new Color((byte)rand.Next(255), (byte)rand.Next(255), (byte)rand.Next(255));

                }
                if ((keyboard.IsKeyDown(Keys.Right) || aState.IsButtonDown(Buttons.DPadRight) ||
                    aState.ThumbSticks.Left.X >= xDeadZone) && lastKeyPressed != Keys.Right &&
                    lastButtonPressed != Buttons.DPadRight && lastButtonPressed != Buttons.LeftStick)
                {
                    // Right wraps to column 0 after column 2 on rows 0 and 1 and after column 3 on
                    // row 2, the last filled column of each row. For example, Bomb_Attack at (0,2)
                    // goes to Line_Attack at (0,0).
                    selectedcolumn++;
                    if (selectedcolumn >= 3 && selectedrow < 2 || selectedcolumn >= 4 && selectedrow == 2)
                        {
                            selectedcolumn = 0;
                        }

                    lastKeyPressed = Keys.Right;
                    while (menuItems[selectedrow, selectedcolumn] == null)
                    {
                        selectedcolumn++;
                        if (selectedcolumn > menuitemcolumns)
                            selectedcolumn = 0;
                    }

                    if (aState.ThumbSticks.Left.X >= xDeadZone)
                        lastButtonPressed = Buttons.LeftThumbstickRight;
                    else
                        lastButtonPressed = Buttons.DPadRight;
                    pointerCol = new Color((byte)rand.Next(255), (byte)rand.Next(255), (byte)rand.Next(255));
                }
                // A fresh Z or A press returns the selected slot's mode and restarts the hold
                // timer. Holding it does not select again, because Z and A are now remembered.
                if (keyboard.IsKeyDown(Keys.Z) || aState.IsButtonDown(Buttons.A)) //this is the "select button"
                {
                    if (lastKeyPressed != Keys.Z && lastButtonPressed != Buttons.A)
                    {
                        lastKeyPressed = Keys.Z;
                        lastButtonPressed = Buttons.A;
                        mButtonHeldElapsed = 0;
                        try
                        {
                            // A null slot returns null, which Update turns into Main_Menu.
                            return menuItems[selectedrow, selectedcolumn];
                        }
                        catch
                        {
                            // If indexing the grid throws, the row goes back to 0 and the menu
                            // stays open.
                            selectedrow = 0;
                            return Game1.Mode.Main_Menu;
                        }

                    }
                }
                // A fresh X or B press returns Start, with the same one-press-per-release rule as
                // select.
                if (keyboard.IsKeyDown(Keys.X) || aState.IsButtonDown(Buttons.B))//this is the "back button"
                {
                    if (lastKeyPressed != Keys.X && lastButtonPressed != Buttons.B)
                    {
                        lastKeyPressed = Keys.X;
                        lastButtonPressed = Buttons.B;
                        mButtonHeldElapsed = 0;
                        return Game1.Mode.Start;
                    }
                }
                // Escape and Back are only remembered here. No mode is returned for them, and the
                // call falls through to Main_Menu.
                if (keyboard.IsKeyDown(Keys.Escape) || aState.IsButtonDown(Buttons.Back))//this is the "quit button"
                {
                    lastKeyPressed = Keys.Escape;
                    lastButtonPressed = Buttons.Back;
                }
            }
            // Reached when the 0.1-second throttle has not passed, a trigger is held, or neither
            // select nor back fired.
            return Game1.Mode.Main_Menu;
        }

        public void resetCooloff()
        {
            // Restarts the cool-off count that Update accumulates.
            buttonCoolOff = 0;
        }

        internal void setPrevButton(Buttons buttons)
        {
            // Seeds the remembered button. Passing A or B blocks select or back until that button
            // is released, for example one still held from the previous screen.
            lastButtonPressed = buttons;
        }

        internal void removeContinue()
        {
        }

        internal void setSelectedItem(int p)
        {
            // Sets only the row. The column keeps its value and is not checked against null slots
            // here.
            selectedrow = p;
        }
    }
}
