/*
 * Shows a level-picking screen for one game mode: six level thumbnails stacked diagonally, with
 * the highlighted one bobbing on top. Keyboard or gamepad input moves the highlight and confirms
 * or goes back. setStartMode must run first, because it sets the mode badge that Draw uses, and
 * the mode decides which unlocked-level count Update reads from general. The owner then calls
 * Update every frame and Draw inside an already begun SpriteBatch. Update returns the chosen index
 * (0 or more), -2 for back, or -1 for nothing, and keeps menu music cue 0 looping until a level is
 * chosen.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace LinkPop
{
    public class LevelSelect
    {
        /// <summary>
        /// Labels for the current mode, rebuilt by setStartMode; Draw uses menuGraphics rather than
        /// these.
        /// </summary>
        List<string> menuItems = new List<string>();
        /// <summary>
        /// Seconds since input was last polled; updateKeyboard acts only once this exceeds 0.1 and
        /// then zeroes it.
        /// </summary>
        float mButtonElapsed;
        /// <summary>
        /// Grown by Update only while at or below 10, so it settles just past 10; resetCooloff sets
        /// it back to zero.
        /// </summary>
        float buttonCoolOff;
        /// <summary>
        /// Input that triggered the last action, which blocks a repeat of that action until
        /// released or held over 0.7 s. Starting at Z and A means a confirm input already held when
        /// updates begin does not pick a level until it is let go.
        /// </summary>
        Keys lastKeyPressed = Keys.Z;
        Buttons lastButtonPressed = Buttons.A;
        int selectedItem = 0;
        /// <summary>
        /// How long the remembered key or button has been held, in seconds.
        /// </summary>
        float mButtonHeldElapsed = 0;
        float xDeadZone = .5f;
        /// <summary>
        /// Left-stick Y at or beyond plus or minus 0.5 counts as up or down.
        /// </summary>
        float yDeadZone = .5f;
        Vector2 screenSize;
        Sound menuMusic;
        SpriteFont Font1;
        Vector2 FontPos;

        Random rand = new Random();
        Color pointerCol = Color.White;

        Texture2D pointer;
        Texture2D background;
        Texture2D oldpaper;
        Texture2D modeGraphic;
        List<Texture2D> menuGraphics = new List<Texture2D>();
        
        Texture2D stageButton, lineButton, diceButton, bombButton;

        /// <summary>
        /// Sets the bob: amplitude 75/(2π) ≈ 11.9 px around a centre of 75, which Draw subtracts
        /// back out.
        /// </summary>
        int maxMovement = 75;
        float selectedXposition;
        float selectedYposition;
        /// <summary>
        /// -1 until the first Update copies in the count for the current mode.
        /// </summary>
        int unlockedLevels = -1;
        /// <summary>
        /// Frame counters for the vertical (i) and horizontal (j) bob; j starts 75 ahead so the two
        /// waves begin out of phase.
        /// </summary>
        int i;
        int j = 75;

        Game1.Mode startMode;
        

        public LevelSelect(Game game, Sound soundPlayer)
        {
            // A private ContentManager rooted at Content loads every asset this screen uses.
            ContentManager content = new ContentManager(game.Services);
            content.RootDirectory = "Content";
            pointer = content.Load<Texture2D>("point");
            background = content.Load<Texture2D>("intro");
            oldpaper = content.Load<Texture2D>("oldpaper1");
            menuMusic = soundPlayer;

            stageButton = content.Load<Texture2D>("stageButton");
            lineButton = content.Load<Texture2D>("lineButton");
            diceButton = content.Load<Texture2D>("diceButton");
            bombButton = content.Load<Texture2D>("bombButton");

            Font1 = content.Load<SpriteFont>("h1");
            FontPos = new Vector2(320, 120);


            menuItems.Add("Level One");
            menuItems.Add("Level Two");
            menuItems.Add("Level Three");
            menuItems.Add("Level Four");
            menuItems.Add("Level Five");
            menuItems.Add("Level Six");



            menuGraphics.Add(content.Load<Texture2D>("level1"));
            menuGraphics.Add(content.Load<Texture2D>("level2"));
            menuGraphics.Add(content.Load<Texture2D>("level3"));
            menuGraphics.Add(content.Load<Texture2D>("level4"));
            menuGraphics.Add(content.Load<Texture2D>("level5"));
            menuGraphics.Add(content.Load<Texture2D>("level6"));
            
            screenSize.X = 1280;
            screenSize.Y = 720;
            // rand.Next(255) yields 0 to 254 for each channel.
            pointerCol = new Color((byte)rand.Next(255), (byte)rand.Next(255), (byte)rand.Next(255));
        }


        /// <summary>
        /// Allows the game component to update itself.
        /// </summary>
        /// <param name="elapsed">Seconds elapsed since the last update.</param>
        internal int Update(float elapsed)
        {
           
            // The bob advances one step per call, not per second: x repeats every 200 calls, y
            // every 150.
            i++;
            j++;
            // Example: at j = 125, sin(2π·125/200) ≈ -0.707, giving 75 - 8.4 ≈ 66.6, which places
            // the thumbnail 8.4 px left of rest once Draw subtracts 75.
            selectedXposition = (float)(Math.Sin(Math.PI * 2 * j / 200) * (maxMovement / (Math.PI * 2))) + maxMovement;
            selectedYposition = (float)(Math.Sin(Math.PI * 2 * i / 150) * (maxMovement / (Math.PI * 2))) + maxMovement;

            // Stage Attack, Endless and any other mode use this general count; the three checks
            // below replace it for their own modes.
            unlockedLevels = general.unlockedLevels;

            if(startMode == Game1.Mode.Line_Attack)
            {
                unlockedLevels = general.unlockedLineLevels;
            }

            if (startMode == Game1.Mode.Bomb_Attack)
            {
                unlockedLevels = general.unlockedBombLevels;
            }

            if (startMode == Game1.Mode.Dice_Attack)
            {
                unlockedLevels = general.unlockedNumberLevels;
            }



            menuMusic.playCue(0);
            if (buttonCoolOff <= 10)
            {
                buttonCoolOff += elapsed;
            }


            int returnVal = updateKeyboard(elapsed);
            menuMusic.Update(elapsed);
            // When cue 0 has finished, a new cue with the same name replaces it, so the music
            // loops.
            if (menuMusic.getCue(0) != null)
                if (!menuMusic.getCue(0).IsPlaying)
                {
                    String name = menuMusic.getCue(0).Name;

                    menuMusic.newCue(0, name);
                }

            // Only a chosen level stops the music; -2 (back) and -1 leave it playing.
            if (returnVal >= 0)
                menuMusic.stopCue(0);

            return returnVal;
        }

        internal void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(background, new Rectangle(0, 0, background.Width, background.Height), Color.White);

            // modeGraphic is assigned only in setStartMode, so that call must come before the
            // first Draw.
            spriteBatch.Draw(modeGraphic, new Rectangle(700, 150, modeGraphic.Width, modeGraphic.Height), Color.White);
            int deltaX = 60;
            int deltaY = 70;
            Rectangle destination;
            Color col;

            // Indices run from 5 down to 0, so lower-numbered thumbnails are drawn over higher
            // ones. Each step moves 60 px right and 70 px down, so index 2 sits at (420, 240).
            for (int i = 5; i >= 0; i--)
            {
                destination = new Rectangle(300 + i * deltaX, 100 + i * deltaY, menuGraphics[i].Width, menuGraphics[i].Height);
                col = Color.DarkGray;
                // Levels at or past the unlocked count are drawn darker; while unlockedLevels is
                // -1, every thumbnail is dark.
                if (i >= unlockedLevels)
                {
                    col = new Color(40, 40, 40);
                }
                    // The selected thumbnail is skipped here and drawn last, in white, so it sits
                    // on top.
                    if (i != selectedItem)
                {
                    spriteBatch.Draw(menuGraphics[i], destination, col);
                }


            }
            destination = new Rectangle(300 + selectedItem * deltaX, 100 + selectedItem * deltaY, menuGraphics[selectedItem].Width, menuGraphics[selectedItem].Height);
            // Adds the bob offset, roughly plus or minus 11.9 px on each axis.
            destination.X += (int)selectedXposition - maxMovement;
            destination.Y += (int)selectedYposition - maxMovement;
            spriteBatch.Draw(menuGraphics[selectedItem], destination, Color.White);
        }

        private int updateKeyboard(float elapsed)
        {
            KeyboardState newState = Keyboard.GetState();
			GamePadState gpState = GamePad.GetState(general.controllerInUse);

            mButtonElapsed += elapsed;


            // Clearing the remembered input to Keys.None and Buttons.BigButton re-arms every
            // action. This happens on release or after 0.7 s of holding, which gives a held
            // direction auto-repeat.
            if ( (newState.IsKeyUp(lastKeyPressed) && gpState.IsButtonUp(lastButtonPressed) ) || mButtonHeldElapsed > .7f)
            {
                lastKeyPressed = Keys.None;
                lastButtonPressed = Buttons.BigButton;
            }
            // The held time restarts at zero whenever the remembered input is not down, including
            // straight after the clearing above.
            if (newState.IsKeyDown(lastKeyPressed) || gpState.IsButtonDown(lastButtonPressed))
            {
                mButtonHeldElapsed += elapsed;
            }
            else {
                mButtonHeldElapsed = 0;
            }
            if (mButtonElapsed > .1)
            {
                mButtonElapsed = 0;

                // Keyboard Up, D-pad Up or the stick past the dead zone all count as one Up.
                if (newState.IsKeyDown(Keys.Up) || gpState.IsButtonDown(Buttons.DPadUp) || gpState.ThumbSticks.Left.Y >= yDeadZone)
                {
                    // lastKeyPressed becomes Up whichever device was used, and that alone blocks
                    // another step until the clearing above runs.
                    if (lastKeyPressed != Keys.Up && lastButtonPressed != Buttons.DPadUp && lastButtonPressed != Buttons.LeftStick)
                    {
                        // From the top item, Up wraps to the last unlocked level: with 4 unlocked
                        // it goes from 0 to 3, and with -1 it stays at 0. In trial mode it goes to
                        // 1, so the trial only reaches items 0 and 1.
                        if (selectedItem > 0)
                        {
                            selectedItem--;
                        }
                        else
                        {
							if (!Guide.IsTrialMode)
							{
								if (unlockedLevels == -1)
								{
									selectedItem = 0;
								}
								else
								{
									selectedItem = unlockedLevels - 1;
								}
							}
							else {
								selectedItem = 1;
							}
                        }
                        lastKeyPressed = Keys.Up;
                        if (gpState.ThumbSticks.Left.Y >= yDeadZone)
                            lastButtonPressed = Buttons.LeftThumbstickUp;
                        else
                            lastButtonPressed = Buttons.DPadUp;
                        

                        // Each move picks a new random pointer colour.
                        pointerCol = new Color((byte)rand.Next(255), (byte)rand.Next(255), (byte)rand.Next(255));
                    }
                }

                if (newState.IsKeyDown(Keys.Down) || gpState.IsButtonDown(Buttons.DPadDown) || gpState.ThumbSticks.Left.Y <= -yDeadZone)
                {
                    if (lastKeyPressed != Keys.Down && lastButtonPressed != Buttons.DPadDown && lastButtonPressed != Buttons.LeftStick)
                    {
						if (!Guide.IsTrialMode)
						{
							// Down steps up to unlockedLevels - 1 and then wraps, so with 4
							// unlocked it goes 0, 1, 2, 3, 0. With 0 or -1 unlocked it stays at 0.
							if (selectedItem < unlockedLevels - 1)
							{
								selectedItem++;
							}
							else
							{
								selectedItem = 0;
							}
						}
						else
						{
							// In trial mode Down toggles between 0 and 1.
							if (selectedItem < 1)
							{
								selectedItem++;
							}
							else
							{
								selectedItem = 0;
							}
						}
                        lastKeyPressed = Keys.Down;
                        if (gpState.ThumbSticks.Left.Y <= -yDeadZone)
                            lastButtonPressed = Buttons.LeftThumbstickDown;
                        else
                            lastButtonPressed = Buttons.DPadDown;

                        pointerCol = new Color((byte)rand.Next(255), (byte)rand.Next(255), (byte)rand.Next(255));
                    }
                }

                if (newState.IsKeyDown(Keys.Z) || gpState.IsButtonDown(Buttons.A))
                {
                    if (lastKeyPressed != Keys.Z && lastButtonPressed != Buttons.A)
                    {
                        lastKeyPressed = Keys.Z;
                        lastButtonPressed = Buttons.A;
                        // The index is saved before selectedItem is reset to 0, so the next visit
                        // starts at the top.
                        int chosenItem = selectedItem;
                        selectedItem = 0;
                        return chosenItem;
                    }

                }
                if (newState.IsKeyDown(Keys.X) || gpState.IsButtonDown(Buttons.B))
                {
                    if (lastKeyPressed != Keys.X && lastButtonPressed != Buttons.B)
                    {
                        lastKeyPressed = Keys.X;
                        lastButtonPressed = Buttons.B;
                        lastButtonPressed = Buttons.A;
                        selectedItem = 0;
                        
                        
                        // -2 tells the caller to go back, and the highlight is reset to the top as
                        // with a selection.
                        return -2;
                    }
                }
                // Escape or Back only records itself as the last input and gives no result, so the
                // call falls through to -1.
                if (newState.IsKeyDown(Keys.Escape) || gpState.IsButtonDown(Buttons.Back))
                {
                    lastKeyPressed = Keys.Escape;
                    lastButtonPressed = Buttons.Back;
                }
            }
            // -1 means nothing was chosen, which includes every call skipped by the 0.1 s gate.
            return -1;
        }

        public void resetCooloff()
        {
            // Restarts the cool-off count that Update grows toward 10.
            buttonCoolOff = 0;
        }

        public void setStartMode(Game1.Mode mode)
        {
            this.startMode = mode;
            // Labels are cleared first, so repeated calls never stack them.
            menuItems.Clear();
            if (startMode == Game1.Mode.Stage_Attack ||
                startMode == Game1.Mode.Line_Attack ||
                startMode == Game1.Mode.Bomb_Attack ||
                startMode == Game1.Mode.Dice_Attack ||
                startMode == Game1.Mode.Endless)
            {
                menuItems.Add("Level One");
                menuItems.Add("Level Two");
                menuItems.Add("Level Three");
                menuItems.Add("Level Four");
                menuItems.Add("Level Five");
                menuItems.Add("Level Six");
                // Endless gets the six level labels but keeps whatever modeGraphic was set before.
                if (startMode == Game1.Mode.Stage_Attack) {
                    modeGraphic = stageButton;
                }
                if (startMode == Game1.Mode.Line_Attack)
                {
                    modeGraphic = lineButton;
                }
                if (startMode == Game1.Mode.Bomb_Attack)
                {
                    modeGraphic = bombButton;
                }
                if (startMode == Game1.Mode.Dice_Attack)
                {
                    modeGraphic = diceButton;
                }
            }
            // The remaining modes get their own option labels and also keep the previous
            // modeGraphic.
            if (startMode == Game1.Mode.Blackjack)
            {
                menuItems.Add("Instructions");
                menuItems.Add("Start");
            }
            if (startMode == Game1.Mode.Card_Solitaire) {
                menuItems.Add("3 Draw Turn");
                menuItems.Add("1 Draw Turn");
            }
            if (startMode == Game1.Mode.Cedrick_Bounce)
            {
                menuItems.Add("Easy");
                menuItems.Add("Medium");
                menuItems.Add("Hard");
            }
            if (startMode == Game1.Mode.Code_Breaker) {
                menuItems.Add("Easy - 6 Colours");
                menuItems.Add("Medium - 8 Colours");
                menuItems.Add("Hard - 6 Colours + 5 Pegs");
                menuItems.Add("Impossible - 8 Colours + 6 Pegs");
            }
            if (startMode == Game1.Mode.Peg_Solitaire)
            {
                menuItems.Add("Cross");
                menuItems.Add("Plus");
                menuItems.Add("Fireplace");
                menuItems.Add("Pyramid");
                menuItems.Add("Arrow");
                menuItems.Add("Double Arrow");
                menuItems.Add("Diamond");
                menuItems.Add("Solitaire");
            }
            if (startMode == Game1.Mode.Tri_Peaks)
            {
                menuItems.Add("Instructions");
                menuItems.Add("Start");
            }
            if (startMode == Game1.Mode.Whack_A_Cedrick)
            {
                menuItems.Add("Easy");
                menuItems.Add("Medium");
                menuItems.Add("Hard");
                menuItems.Add("DRUMS!!");
            }
        }

        public Game1.Mode getStartMode() {
            return startMode;
        }
    }
}
