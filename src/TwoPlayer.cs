/*
 * Runs a two-player versus mode on top of PuzzleLink. The base class keeps driving its own grid,
 * while this subclass adds a second 9-column grid, grid2, drawn from x 780 and played through
 * general.player2's gamepad or the O, P, A, S, D and F1 keys. Each frame, Update turns
 * getPunishment into queued penalties in punishments2 and advances and drops grid2's blocks. It
 * then passes player two's settled multiplier into base.Update, adds a line to both grids on a
 * shared timer, and reads player two's input. Draw renders grid2 over the base drawing and pulses
 * the pad's rumble when columns near the top fill. NewGame must run before Update or Draw, because
 * it is what creates grid2.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace LinkPop
{
    public class TwoPlayer : PuzzleLink
    {
        /// <summary>
        /// Vibration goes to player two's pad. The textures come from a separate ContentManager
        /// rooted at Content. xPos and level are base-class fields set for this mode.
        /// </summary>
        public TwoPlayer(Game game) : base(game)
        {
            rumble = new GamePadRumble(general.player2);
            ContentManager content = new ContentManager(game.Services);
            content.RootDirectory = "Content";
            guide = content.Load<Texture2D>("guide");
            triangle = content.Load<Texture2D>("puzzleBlockPlayer");
            playArea = content.Load<Texture2D>("playArea2Player");
            generator = new Random();
            xPos = 120;
            level = 2;
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// The shared input routine receives Two_Player as the mode; player two's own controls are
        /// read separately by updateKeyboard2.
        /// </summary>
        internal override void updateKeyboard(GameTime elapsed)
        {
            base.updateKeyboard(elapsed, Game1.Mode.Two_Player);
        }

        // A two player game never unlocks single-player levels.
        internal override void NextLevel(bool saveProgress)
        {
            base.NextLevel(false);
        }

        /// <summary>
        /// Order matters here. grid2 settles and its multiplier is captured before base.Update, so
        /// the base sees this frame's value. punishToTheForceOf is cleared right after that call,
        /// so the value is used only once.
        /// </summary>
        public override Game1.Mode Update(GameTime gameTime)
        {
            isLevelStartQuote = false;
            // This is one less than getPunishment, so a value of 1 or less queues nothing. For
            // example, getPunishment = 5 gives punishment = 4, which queues one 3 and then one 1.
            int punishment = getPunishment - 1;
            if (punishment > 0)
            {
                // Splits the count into queued penalties: punishment / 3 entries of size 3, then the
                // remainder as one of size 2 or 1. For punishment = 7 that queues two 3s and one 1.
                int threeLineUses = punishment / 3;
                int twoLineUses = punishment % 3 / 2;
                int oneLineUses = punishment % 3 % 2;
                for (int i = 0; i < threeLineUses; i++)
                {
                    punishments2.Add(3);
                }
                for (int i = 0; i < twoLineUses; i++)
                {
                    punishments2.Add(2);
                }
                for (int i = 0; i < oneLineUses; i++)
                {
                    punishments2.Add(1);
                }
            }
            float seconds = (float) gameTime.ElapsedGameTime.TotalSeconds;
            rumble.Update(ref seconds);
            // shouldDrop marks that some block finished removing this frame and its cell was
            // emptied. waitingToDrop marks that a block is still mid-removal. This scan covers
            // rows 0 to 9.
            bool shouldDrop = false;
            waitingToDrop = false;
            for (int j = 0; j < 9; j++)
            {
                for (int k = 0; k < 10; k++)
                {
                    if(grid2[j,k] != null)
                    {
                        grid2[j, k].Update(gameTime);
                        if (grid2[j, k].state == PuzzleBlock.blockState.removing)
                        {
                            waitingToDrop = true;
                        }
                        if (grid2[j, k].state == PuzzleBlock.blockState.removed)
                        {
                            shouldDrop = true;
                            grid2[j, k] = null;
                        }                        
                    }
                }
            }
            // A frame with a drop adds to noDrops. A frame where nothing is removing or removed
            // counts as settled: the multiplier is captured and reset to 1, the pending score is
            // banked, and noDrops is cleared. Later settled frames therefore pass 1, and frames
            // that are still animating pass 0.
            if (shouldDrop)
            {
                currentConnectorColour2 = DropDownBlocks(grid2, currentConnectorColour2);
                noDrops++;
            }
            else if (!waitingToDrop)
            {
                punishToTheForceOf = multiplierPlayerTwo;
                multiplierPlayerTwo = 1;
                scoreTotalPlayerTwo += scoreToPlayerTwo;
                scoreToPlayerTwo = 0;
                noDrops = 0;
            }
            // Once four or more drop frames have happened since grid2 last settled, a drop frame
            // with no removal still animating pays out one queued penalty onto grid2.
            if (shouldDrop && !waitingToDrop && noDrops >= 4)
            {
                dealPunishment2();
            }
            Game1.Mode result = base.Update(gameTime, punishToTheForceOf, true);
            punishToTheForceOf = 0;
            modeSpecificUpdate();
            // The shared timer is compared before this frame's time is added. It adds a line to
            // both grids, and is blocked while the level is over or grid2 is still clearing. It
            // stops advancing while the pause menu is shown.
            if (blocksTimer >= blockAddAt && !isLevelComplete && !isGameOver && !waitingToDrop && !isLevelStartQuote)
            {
                addnewLines();
                blocksTimer = 0f;
            }
            if (!pause.show)
            {
                blocksTimer += (float)gameTime.ElapsedGameTime.TotalSeconds;
            }
            if (!pause.show)
            {
                updateKeyboard2(gameTime);
            }
            // A Stage_Attack result from the base is reported as Two_Player, so the game stays in
            // this mode.
            if (result == Game1.Mode.Stage_Attack)
            {
                return Game1.Mode.Two_Player;
            }
            return result;
        }

        /// <summary>
        /// Drawing order is: the guide under the cursor column, then every grid2 block, then the
        /// rumble update, then the yellow cursor marker. Cells are 45 pixels. Column i sits at
        /// xPos2 + 45 * i and row j at yPos2 + 45 * (11 - j), so row 0 lands lowest at y 615 and
        /// row 10 at y 165.
        /// </summary>
        internal override void Draw(SpriteBatch sBatch, GameTime gameTime, float aspectRatio)
        {
            base.Draw(sBatch, gameTime, aspectRatio, true);
            {
                if (!isGameOver)
                {
                    sBatch.Draw(guide, new Rectangle(xPos2 - 6 + 45 * playerPosition2, yPos2, guide.Width, guide.Height), Color.White);
                }
                // These flags record whether any column is in the veryBad or ultraBad state, and
                // they drive the pad rumble below.
                bool forceWarning = false;
                bool forceSevereWarning = false;
                for (int i = 0; i < 9; i++)
                {
                    bool veryBad = false;
                    bool ultraBad = false;
                    // veryBad and ultraBad mean a non-connector block sits in row 8, and also in
                    // row 9 of this column. Rows are numbered from the
                    // bottom, and this is the danger zone near the top.
                    if (grid2[i, 8] != null && !grid2[i, 8].isConnector)
                    {
                        veryBad = true;
                        forceWarning = true;
                        if (grid2[i, 9] != null && !grid2[i, 9].isConnector)
                        {
                            ultraBad = true;
                            forceSevereWarning = true;
                        }
                    }
                    for (int j = 0; j < 11; j++)
                    {
                        if (grid2[i, j] != null)
                        {
                            // Index 14 is the sprite for a non-connector block, or for a connector
                            // with no linked neighbour.
                            int linkTexPosition = 14;
                            if (grid2[i, j].isConnector)
                            {
                                // A neighbour links to this connector when it has the current
                                // connector colour or is itself a connector. The bounds checks
                                // keep i within 0 to 8 and j within 0 to 10. above means row j +
                                // 1, which is drawn higher on screen.
                                bool above = false;
                                bool below = false;
                                bool left = false;
                                bool right = false;
                                if (i - 1 >= 0 && grid2[i - 1, j] != null)
                                {
                                    if (grid2[i - 1, j].colour == currentConnectorColour2 || grid2[i - 1, j].isConnector)
                                    {
                                        left = true;
                                    }
                                }
                                if (i + 1 < 9 && grid2[i + 1, j] != null)
                                {
                                    if (grid2[i + 1, j].colour == currentConnectorColour2 || grid2[i + 1, j].isConnector)
                                    {
                                        right = true;
                                    }
                                }
                                if (j - 1 >= 0 && grid2[i, j - 1] != null)
                                {
                                    if (grid2[i, j - 1].colour == currentConnectorColour2 || grid2[i, j - 1].isConnector)
                                    {
                                        below = true;
                                    }
                                }
                                if (j + 1 < 11 && grid2[i, j + 1] != null)
                                {
                                    if (grid2[i, j + 1].colour == currentConnectorColour2 || grid2[i, j + 1].isConnector)
                                    {
                                        above = true;
                                    }
                                }
                                // The sprite index follows the links. It is 9 for all four. The
                                // three-way shapes missing left, right, below and above get 6, 7,
                                // 8 and 15. Pairs get 0 to 5 and single links get 10 to 13. For
                                // example, a connector linked only left and above gets 3.
                                if (above && right && below && left)
                                {
                                    linkTexPosition = 9;
                                }
                                else if (above && right && below)
                                {
                                    linkTexPosition = 6;
                                }
                                else if (below && left && above)
                                {
                                    linkTexPosition = 7;
                                }
                                else if (left && right && above)
                                {
                                    linkTexPosition = 8;
                                }
                                else if (below && left && right)
                                {
                                    linkTexPosition = 15;
                                }
                                else if (above && right)
                                {
                                    linkTexPosition = 0;
                                }
                                else if (right && below)
                                {
                                    linkTexPosition = 1;
                                }
                                else if (below && left)
                                {
                                    linkTexPosition = 2;
                                }
                                else if (left && above)
                                {
                                    linkTexPosition = 3;
                                }
                                else if (left && right)
                                {
                                    linkTexPosition = 4;
                                }
                                else if (above && below)
                                {
                                    linkTexPosition = 5;
                                }
                                else if (above)
                                {
                                    linkTexPosition = 10;
                                }
                                else if (right)
                                {
                                    linkTexPosition = 11;
                                }
                                else if (below)
                                {
                                    linkTexPosition = 12;
                                }
                                else if (left)
                                {
                                    linkTexPosition = 13;
                                }
                            }
                            Vector2 shake = new Vector2();
                            // Blocks in a column that is filled close to the top jitter by up to 2
                            // pixels, or by up to 5 when row 9 is also full, as a visual warning.
                            // ultraBad overrides veryBad.
                            if (veryBad)
                            {
                                // generator.Next(4) returns 0 to 3, so each offset here is -2 to
                                // 1. In the ultraBad case, Next(10) gives offsets of -5 to 4.
                                shake = new Vector2(generator.Next(4) - 2, generator.Next(4) - 2);
                            }
                            if (ultraBad)
                            {
                                shake = new Vector2(generator.Next(10) - 5, generator.Next(10) - 5);
                            }
                            grid2[i, j].Draw(sBatch, new Rectangle(xPos2 + 45 * i + (int)shake.X, yPos2 + 45 * (11 - j) + (int)shake.Y, 0, 0), linkTexPosition);
                        }
                    }
                }
                // The pad vibrates at full strength for a severe warning and at half strength
                // otherwise. It does so only when rumbleTimer is exactly 0 or between 0.35 and 0.6
                // seconds, and only in live play. The cycle restarts at 1.2 seconds when severe
                // and 1.7 otherwise. With no column in danger, the timer is held at 0.
                if (forceSevereWarning && !isLevelComplete && !isGameOver && !pause.show && (rumbleTimer == 0f || (rumbleTimer >= 0.35 && rumbleTimer <= 0.6)))
                {
                    rumble.ShakePad(0.3f, 1f, 1f);
                }
                else if (forceWarning && !isLevelComplete && !isGameOver && !pause.show && (rumbleTimer == 0f || (rumbleTimer >= 0.35 && rumbleTimer <= 0.6)))
                {
                    rumble.ShakePad(0.3f, 0.5f, 0.5f);
                }
                else if (!forceSevereWarning && !forceWarning)
                {
                    rumbleTimer = 0f;
                }
                if (forceWarning || forceSevereWarning)
                {
                    rumbleTimer += (float)gameTime.ElapsedGameTime.TotalSeconds;
                }
                if (forceSevereWarning && rumbleTimer >= 1.2)
                {
                    rumbleTimer = 0f;
                }
                else if (rumbleTimer >= 1.7)
                {
                    rumbleTimer = 0f;
                }
                if (!isGameOver)
                {
                    sBatch.Draw(triangle, new Rectangle(xPos2 - 25 + 45 * playerPosition2, yPos2 - 15, triangle.Width, triangle.Height), Color.Yellow);
                }
            }
        }

        /// <summary>
        /// punishments2 is replaced before base.NewGame runs. grid2 is then rebuilt as 9 by 11 and
        /// seeded with four lines, each added through addnewLine2, so an overflow still ends the
        /// game.
        /// </summary>
        internal override void NewGame()
        {
            punishments2 = new List<int>();
            base.NewGame();
            grid2 = new PuzzleBlock[9, 11];
            for (int i = 0; i < 4; i++)
            {
                addnewLine2();
            }
        }

        /// <summary>
        /// Pushes a line into grid2 through the base addnewLine. A true result is treated as player
        /// two's grid overflowing: the game ends with causedGameOver = 2, the time is stamped, and
        /// both penalty queues are emptied.
        /// </summary>
        internal void addnewLine2()
        {
            if (addnewLine(-1, grid2, xPos2, yPos2))
            {
                causedGameOver = 2;
                isGameOver = true;
                gameOverTime = DateTime.Now;
                punishments = new List<int>();
                punishments2 = new List<int>();
            }
        }

        /// <summary>
        /// Adds times lines to the base grid with one addnewLine(-1) call each. A count of zero or
        /// less adds nothing.
        /// </summary>
        private void addNewLinesToEnemy(int times)
        {
            for (int i = 0; i < times; i++)
            {
                addnewLine(-1);
            }
        }

        /// <summary>
        /// A timed line feeds the base grid first and then grid2.
        /// </summary>
        internal override void addnewLines()
        {
            addnewLine(-1);
            addnewLine2();
        }

        /// <summary>
        /// lastKeyPressed and lastButtonPressed remember the input last acted on. Each action below
        /// is skipped while its own input is still the remembered one, so a held input does not
        /// fire every frame. Keys.None and Buttons.BigButton serve as the cleared values.
        /// </summary>
        internal virtual void updateKeyboard2(GameTime elapsed)
        {
            KeyboardState keyState = Keyboard.GetState();
            GamePadState padState = GamePad.GetState(general.player2);
            if (isGameOver)
            {
                return;
            }
            // A disconnected pad opens the pause menu. Escape and Start are recorded as last
            // pressed, both in the menu and here, and the menu's timer is zeroed.
            if (!padState.IsConnected)
            {
                pause.show = true;
                pause.lastKeyPressed = Keys.Escape;
                pause.lastButtonPressed = Buttons.Start;
                pause.mButtonElapsed = 0f;
                lastKeyPressed = Keys.Escape;
                lastButtonPressed = Buttons.Start;
            }
            mButtonElapsed += (float)elapsed.ElapsedGameTime.TotalSeconds;
            float maxHoldTime = 0.2f;
            // Releasing the remembered input, or holding it longer than maxHoldTime, clears it.
            // mButtonElapsed is then set to 10, so the 0.25-second gate below opens on this same
            // frame. With nothing held, input is therefore read every frame, and a held direction
            // steps again after about 0.2 seconds.
            if ((keyState.IsKeyUp(lastKeyPressed) && padState.IsButtonUp(lastButtonPressed)) || mButtonHeldElapsed > maxHoldTime)
            {
                lastKeyPressed = Keys.None;
                lastButtonPressed = Buttons.BigButton;
                mButtonElapsed = 10f;
            }
            if (keyState.IsKeyDown(lastKeyPressed) || padState.IsButtonDown(lastButtonPressed))
            {
                mButtonHeldElapsed += (float)elapsed.ElapsedGameTime.TotalSeconds;
            }
            else
            {
                mButtonHeldElapsed = 0f;
            }
            // Without such a clear, input is read only after more than 0.25 seconds since the last
            // read, and each read restarts that count.
            if (mButtonElapsed > 0.25)
            {
                mButtonElapsed = 0f;
                if (keyState.IsKeyDown(Keys.F1) || padState.IsButtonDown(Buttons.Start))
                {
                    pause.show = true;
                    pause.lastKeyPressed = Keys.Escape;
                    pause.lastButtonPressed = Buttons.Start;
                    pause.mButtonElapsed = 0f;
                    lastKeyPressed = Keys.Escape;
                    lastButtonPressed = Buttons.Start;
                }
                // Up and Down only record themselves as the last input and change nothing else. A
                // stick Y of -0.5 or below counts as Up, and +0.5 or above counts as Down. Holding
                // A suppresses both.
                if ((keyState.IsKeyDown(Keys.Up) || padState.IsButtonDown(Buttons.DPadUp) || padState.ThumbSticks.Left.Y <= -yDeadZone) && lastKeyPressed != Keys.Up && lastButtonPressed != Buttons.DPadUp && lastButtonPressed != Buttons.LeftThumbstickUp && !padState.IsButtonDown(Buttons.A))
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
                if ((keyState.IsKeyDown(Keys.Down) || padState.IsButtonDown(Buttons.DPadDown) || padState.ThumbSticks.Left.Y >= yDeadZone) && lastKeyPressed != Keys.Down && lastButtonPressed != Buttons.DPadDown && lastButtonPressed != Buttons.LeftThumbstickDown && !padState.IsButtonDown(Buttons.A))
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
                // These inputs move the cursor one column right, stopping at 8, and the matching
                // left inputs below stop at 0. When several pad inputs are held at once, the last
                // one checked is the one remembered.
                if ((keyState.IsKeyDown(Keys.P) || padState.IsButtonDown(Buttons.DPadRight) || padState.ThumbSticks.Left.X >= xDeadZone || padState.IsButtonDown(Buttons.RightShoulder)) && lastKeyPressed != Keys.P && lastButtonPressed != Buttons.DPadRight && lastButtonPressed != Buttons.LeftThumbstickRight && lastButtonPressed != Buttons.RightShoulder)
                {
                    if (playerPosition2 < 8 && !isGameOver)
                    {
                        playerPosition2++;
                    }
                    lastKeyPressed = Keys.P;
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
                if ((keyState.IsKeyDown(Keys.O) || padState.IsButtonDown(Buttons.DPadLeft) || padState.ThumbSticks.Left.X <= -xDeadZone || padState.IsButtonDown(Buttons.LeftShoulder)) && lastKeyPressed != Keys.O && lastButtonPressed != Buttons.DPadLeft && lastButtonPressed != Buttons.LeftThumbstickLeft && lastButtonPressed != Buttons.LeftShoulder)
                {
                    if (playerPosition2 > 0 && !isGameOver)
                    {
                        playerPosition2--;
                    }
                    lastKeyPressed = Keys.O;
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
                // A fires a connector into the cursor column, unless the level is over or
                // starting, or grid2 is still clearing. On a fully completed level it advances to
                // the next level instead.
                if ((keyState.IsKeyDown(Keys.A) || padState.IsButtonDown(Buttons.A)) && lastKeyPressed != Keys.A && lastButtonPressed != Buttons.A)
                {
                    if (!isLevelComplete && !isGameOver && !isLevelStart)
                    {
                        if (!waitingToDrop)
                        {
                            currentConnectorColour2 = fireConnector(elapsed, grid2, playerPosition2, currentConnectorColour2);
                        }
                    }
                    else if (isLevelFullyComplete)
                    {
                        NextLevel();
                    }
                    lastKeyPressed = Keys.A;
                    lastButtonPressed = Buttons.A;
                }
                // B removes all connectors from grid2 and hands back the resulting connector
                // colour.
                if ((keyState.IsKeyDown(Keys.S) || padState.IsButtonDown(Buttons.B)) && lastKeyPressed != Keys.S && lastButtonPressed != Buttons.B)
                {
                    if (!isLevelComplete && !waitingToDrop && !isLevelStart)
                    {
                        currentConnectorColour2 = removeAllConnectors(grid2, currentConnectorColour2);
                    }
                    lastKeyPressed = Keys.S;
                    lastButtonPressed = Buttons.B;
                }
                // X pushes a line into grid2 early, which ends the game if the grid overflows.
                if ((keyState.IsKeyDown(Keys.D) || padState.IsButtonDown(Buttons.X)) && lastKeyPressed != Keys.D && lastButtonPressed != Buttons.X)
                {
                    if (!isLevelComplete && !waitingToDrop && !isLevelStart)
                    {
                        addnewLine2();
                    }
                    lastKeyPressed = Keys.D;
                    lastButtonPressed = Buttons.X;
                }
            }
        }

        internal override void Draw2(SpriteBatch sBatch, GameTime gameTime, float aspectRatio)
        {
            base.Draw2(sBatch, gameTime, aspectRatio, true);
        }

        /// <summary>
        /// Restarts sound cue 5 with a track from LinkPop1 to LinkPop6, since Next(1, 7) excludes
        /// 7. The background is picked from the same range with a separate draw, so music and
        /// background need not match.
        /// </summary>
        internal override void loadStageMedia()
        {
            sound.stopCue(5);
            sound.newCue(5, "LinkPop" + generator.Next(1, 7));
            background = globalLoader.Load<Texture2D>("puzzleLinkBG" + generator.Next(1, 7));
        }

        /// <summary>
        /// Overridden with an empty body, so the base version's positioning does not run in this
        /// mode.
        /// </summary>
        internal override void SetUpPositions()
        {
        }

        /// <summary>
        /// Takes the oldest queued penalty and adds blocks to grid2 with 0f as the last argument.
        /// Each chosen column gets one block in its lowest empty cell among rows 0 to 9; a column
        /// already full up to row 9 gets none. Size 3 covers all 9 columns. Size 2 covers four
        /// adjacent columns from a random start of 0 to 4; a start of 4 fills columns 4 to 7. Size
        /// 1 covers two adjacent columns from a start of 0 to 6. An empty queue does nothing.
        /// </summary>
        public override void dealPunishment2()
        {
            {
                if (punishments2.Count > 0)
                {
                    int number = punishments2[0];
                    punishments2.RemoveAt(0);
                    if (number == 3)
                    {
                        for (int i = 0; i < 9; i++)
                        {
                            for (int j = 0; j < 10; j++)
                            {
                                if (grid2[i, j] == null)
                                {
                                    addNewBlock(i, j, grid2, 0f);
                                    break;
                                }
                            }
                        }
                        return;
                    }
                    if (number == 2)
                    {
                        int randomDown = generator.Next(0, 5);
                        for (int i = randomDown; i < randomDown + 4; i++)
                        {
                            for (int j = 0; j < 10; j++)
                            {
                                if (grid2[i, j] == null)
                                {
                                    addNewBlock(i, j, grid2, 0f);
                                    break;
                                }
                            }
                        }
                        return;
                    }
                    if (number == 1)
                    {
                        int randomDown = generator.Next(0, 7);
                        for (int i = randomDown; i < randomDown + 2; i++)
                        {
                            for (int j = 0; j < 10; j++)
                            {
                                if (grid2[i, j] == null)
                                {
                                    addNewBlock(i, j, grid2, 0f);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        private Texture2D guide;

        private Texture2D triangle;

        /// <summary>
        /// Colour of player two's active connector. Each grid2 call that can change it returns the
        /// new value, which is stored back here.
        /// </summary>
        protected Color? currentConnectorColour2;

        private GamePadRumble rumble;

        /// <summary>
        /// Penalty sizes for grid2, filled in Update and consumed from the front by
        /// dealPunishment2.
        /// </summary>
        public List<int> punishments2 = new List<int>();

        /// <summary>
        /// Indexed as [column, row], with 9 columns and 11 rows, row 0 at the bottom. A null cell
        /// is empty.
        /// </summary>
        public PuzzleBlock[,] grid2;

        /// <summary>
        /// Player two's cursor column, kept within 0 to 8 by updateKeyboard2.
        /// </summary>
        protected int playerPosition2;

        /// <summary>
        /// True while any scanned block of grid2 is in the removing state. It blocks connector
        /// firing, connector removal and timed lines.
        /// </summary>
        public bool waitingToDrop;

        private int scoreTotal;

        private int scoreToAdd;

        /// <summary>
        /// Seconds since the last timed line, compared against blockAddAt.
        /// </summary>
        private float blocksTimer;

        /// <summary>
        /// Value passed to base.Update for one frame only: 0 while grid2 is busy, otherwise the
        /// multiplier captured on settling.
        /// </summary>
        private int punishToTheForceOf;

        /// <summary>
        /// Seconds into the current rumble cycle. It grows only while some column is in danger.
        /// </summary>
        private float rumbleTimer;

        /// <summary>
        /// Number of drop frames since grid2 last settled; it gates dealPunishment2.
        /// </summary>
        private int noDrops;

        /// <summary>
        /// Pixel origin of grid2 on screen, also used for the guide and cursor marker.
        /// </summary>
        private int xPos2 = 780;

        private int yPos2 = 120;

        /// <summary>
        /// Seconds since input was last read, and, for mButtonHeldElapsed, how long the remembered
        /// input has been held.
        /// </summary>
        private float mButtonElapsed;

        private float mButtonHeldElapsed;

        /// <summary>
        /// Stick deflection, from 0 to 1, needed before a tilt counts as a direction.
        /// </summary>
        private float xDeadZone = 0.5f;

        private float yDeadZone = 0.5f;

        private Keys lastKeyPressed;

        private Buttons lastButtonPressed;

        private Random generator;
    }
}
