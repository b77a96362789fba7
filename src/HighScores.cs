/*
 * Keeps five high-score tables, one per game mode, loads and saves them as XML in a storage
 * container, and runs the screen that shows and scrolls them. Loading starts in doPreLoad, which
 * handles sign-in and storage-device choice through the Guide and then queues an entry in
 * loadTheFollowing. Update hands that entry to preLoad, which reads the saved tables or fills in
 * defaults. Saving works the same way: saveHighScores queues a mode, and a later Update passes it
 * to SerializeScores, which writes all five tables plus the settings through finallyDoTheSave.
 * Update must run each frame for queued work to happen; it then polls input and returns the next
 * screen mode.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;
using System.Xml.Serialization;

namespace LinkPop
{
    /// <summary>
    /// Table order is fixed: scores (Stage Attack), linescores, bombscores, dicescores,
    /// endlessscores. finallyDoTheSave writes them in that order, and loadHighScores reads them
    /// back by index 0 to 4.
    /// </summary>
    public class HighScores
    {
        private SpriteFont Font1;
        private Texture2D bumperLeft;
        private Texture2D bumperRight;
        /// <summary>
        /// Anchor point for the score text; Draw centres the text block near it through a computed
        /// origin.
        /// </summary>
        private Vector2 FontPos;
        private Texture2D background;
        /// <summary>
        /// Stage Attack table. For a guest, addScore also puts scores here for any mode outside the
        /// other four.
        /// </summary>
        private List<Score> scores = new List<Score>();
        private List<Score> linescores = new List<Score>();
        private List<Score> bombscores = new List<Score>();
        private List<Score> dicescores = new List<Score>();
        private List<Score> endlessscores = new List<Score>();
        /// <summary>
        /// Time since input was last acted on; UpdateKeyboard reacts only once this passes 0.1
        /// seconds.
        /// </summary>
        float mButtonElapsed;
        /// <summary>
        /// Index of the first row shown. Up and Down keep it between 0 and the table's count minus
        /// 10.
        /// </summary>
        private int posInTable = 0;
        /// <summary>
        /// How long the last acted-on key or button has been held; past 0.7 seconds the press is
        /// cleared so it repeats.
        /// </summary>
        float mButtonHeldElapsed = 0.0f;
        /// <summary>
        /// Set when sign-in is still missing after one prompt, or when the storage selector returns
        /// no connected device.
        /// </summary>
        public bool cancelledDeviceSelector = false;
        /// <summary>
        /// Set by loadHighScores when a read or deserialize throws.
        /// </summary>
        public bool madLoadingError = false;
        /// <summary>
        /// Ensures the sign-in prompt is shown once; on later passes a missing gamer sets
        /// cancelledDeviceSelector instead.
        /// </summary>
        bool askedForUser = false;
        /// <summary>
        /// Pending saves. saveHighScores adds only when this is empty, and each save writes every
        /// table, so one entry is enough.
        /// </summary>
        private List<Game1.Mode> saveTheFollowing = new List<Game1.Mode>();
        /// <summary>
        /// Mode of the save in progress. Update starts the head of saveTheFollowing only when it
        /// differs from this, so a running save is not started twice.
        /// </summary>
        Game1.Mode currentlySaving = Game1.Mode.Start;
        private List<Game1.Mode> loadTheFollowing = new List<Game1.Mode>();
        /// <summary>
        /// Same guard as currentlySaving, for loadTheFollowing; preLoad resets it to Start when it
        /// ends.
        /// </summary>
        Game1.Mode currentlyLoading = Game1.Mode.Start;
        /// <summary>
        /// Table shown by Draw and scrolled by UpdateKeyboard; cycleLeft and cycleRight step it
        /// through the five table modes.
        /// </summary>
        Game1.Mode currentMode = Game1.Mode.Stage_Attack;
        private Setting setting;
        /// <summary>
        /// Thumbstick deflection needed to count as a direction, on a scale of -1 to 1.
        /// </summary>
        private float xDeadZone = 0.5f;
        private float yDeadZone = 0.5f;
        /// <summary>
        /// While true, Update and shouldPreLoad call doPreLoad again. It starts true, so the first
        /// Update begins loading.
        /// </summary>
        bool retryPreLoad = true;
        private int noOfExceptions = 0;
        /// <summary>
        /// Turns false once no load is queued and the Stage Attack table has entries; exposed
        /// through loadMoreScores.
        /// </summary>
        private bool shouldLoadMoreScores = true;
        /// <summary>
        /// Starting at Z and A means a Z or A still held when the screen opens counts as handled,
        /// so it does not return to the menu until released.
        /// </summary>
        private Keys lastKeyPressed = Keys.Z;
        
        public Buttons lastButtonPressed = Buttons.A;
        /// <summary>
        /// Loads no textures or font, while Draw uses them.
        /// </summary>
        public HighScores(Game game)
        {
        }
        /// <summary>
        /// Returns entry 0, which is the best score because every add and load sorts descending.
        /// The chosen table must hold at least one entry, or the index throws.
        /// </summary>
        public int getHighScoreForMode(Game1.Mode mode)
        {
            if (mode == Game1.Mode.Line_Attack)
                return linescores[0].score;
            else if (mode == Game1.Mode.Bomb_Attack)
                return bombscores[0].score;
            else if (mode == Game1.Mode.Endless)
                return endlessscores[0].score;
            else if (mode == Game1.Mode.Dice_Attack)
                return dicescores[0].score;
            else if(mode == Game1.Mode.Stage_Attack )
                return scores[0].score;
            // Any mode outside the five tables, such as Arcade.
            return -1;
        }
        /// <summary>
        /// Loads the screen's art and font through the content pipeline; the asset names must exist
        /// in the content project.
        /// </summary>
        public HighScores(GraphicsDevice theDevice, ContentManager theLoader)
        {
            background = theLoader.Load<Texture2D>("highscrorescreen");
            bumperLeft = theLoader.Load<Texture2D>("bumper_left");
            bumperRight = theLoader.Load<Texture2D>("bumper_right");
            Font1 = theLoader.Load<SpriteFont>("h2");
            FontPos = new Vector2(640, 410);
        }
        /// <summary>
        /// Moves one step through the load flow each time it is called. It does nothing while the
        /// Guide is open. With no gamer signed in on general.controllerInUse, it prompts once. With
        /// no connected device, it opens the selector, and LoadCallBack finishes. Otherwise it
        /// queues the load directly. retryPreLoad stays true wherever a later call must try again.
        /// </summary>
        private void doPreLoad()
        {
            try
            {
                if (!Guide.IsVisible)
                {
                    // Indexing SignedInGamers by player index gives null when no one is signed in
                    // on that controller.
                    if (Gamer.SignedInGamers[general.controllerInUse] == null)
                    {
                        if (!askedForUser)
                        {
                            Guide.ShowSignIn(1, false);
                            askedForUser = true;
                        }
                        else
                        {
                            // retryPreLoad stays true here, so this branch runs again on every
                            // Update until someone signs in.
                            cancelledDeviceSelector = true;
                        }
                    }
                    else if (general.generalDevice == null || !general.generalDevice.IsConnected)
                    {

                        try
                        {
                            // Asynchronous: LoadCallBack runs when the player picks a device or
                            // cancels.
                            Guide.BeginShowStorageDeviceSelector(LoadCallBack, null);
                            // Cleared so Update doesn't open a second selector while this one is
                            // showing.
                            retryPreLoad = false;
                        }
                        catch
                        {
                            // Beginning the selector can throw, for example while the Guide is
                            // already visible, so the next Update tries again.
                            retryPreLoad = true;
                        }
                    }
                    else
                    {
                        // A device is already connected, so the load can be queued without asking.
                        addToLoad();
                        retryPreLoad = false;
                    }
                }

            }
            catch
            {
                retryPreLoad = true;
            }
        }
        /// <summary>
        /// Runs the head entry of loadTheFollowing. It reads the saved tables if the file exists
        /// and otherwise fills the defaults. Either way the finally removes that entry and resets
        /// currentlyLoading, so Update can move on. An exception sets retryPreLoad, so doPreLoad
        /// queues the load again while all tables are still empty.
        /// </summary>
        public List<Score> preLoad(List<Score> scoreList, string saveLocation, Game1.Mode mode)
        {
            // The passed location is replaced by the single file name that finallyDoTheSave
            // writes.
            saveLocation = "allTheScores";
            try
            {
                string filePath = null;
                bool fileExists = false;
                // The container is opened only to build the path and check for the file;
                // loadHighScores opens it again to read.
                using (StorageContainer container = general.generalDevice.OpenContainer("AvatarPuzzlePopScores"))
                {
                    filePath = Path.Combine(container.Path, saveLocation);
                    fileExists = File.Exists(filePath);
                }
                if (fileExists)
                {
                    // loadHighScores catches its own errors and replaces the table fields itself,
                    // so a bad file comes back as unchanged tables with madLoadingError set, not
                    // as an exception here.
                    loadHighScores(scoreList, saveLocation);
                }
                else
                {
                    // Fills all five tables, not just scoreList, and queues a save so the defaults
                    // are written out.
                    createNewScoreTable(scoreList, mode);
                }
                sortByScoreDESC(scoreList);
            }
            catch (InvalidOperationException)
            {
                retryPreLoad = true;
            }
            catch (Exception)
            {
                retryPreLoad = true;
            }
            finally
            {
                // Runs on success and failure alike, so a failed load never blocks the queue.
                loadTheFollowing.RemoveAt(0);
                currentlyLoading = Game1.Mode.Start;
            }
            return scoreList;
        }

        public void addScore(int score, DateTime time)
        {
            // Uses Arcade, which matches none of the five tables. A signed-in gamer's score is not
            // added to any table, while a guest's falls through to the Stage Attack table.
            addScore(score, time, Game1.Mode.Arcade);
        }
        /// <summary>
        /// Appends the score under the signed-in gamer's gamertag, or "Guest". It then queues a
        /// save and re-sorts every table.
        /// </summary>
        public void addScore(int score, DateTime time,Game1.Mode mode)
        {
            // The Count check is made first, so the controller lookup is reached only when someone
            // is signed in.
            if (Gamer.SignedInGamers.Count > 0 && Gamer.SignedInGamers[general.controllerInUse] != null)
            {
                if (mode == Game1.Mode.Line_Attack)
                    linescores.Add(new Score(score, time, Gamer.SignedInGamers[general.controllerInUse].Gamertag.ToString()));
                else if (mode == Game1.Mode.Bomb_Attack)
                    bombscores.Add(new Score(score, time, Gamer.SignedInGamers[general.controllerInUse].Gamertag.ToString()));
                else if (mode == Game1.Mode.Endless)
                    endlessscores.Add(new Score(score, time, Gamer.SignedInGamers[general.controllerInUse].Gamertag.ToString()));
                else if (mode == Game1.Mode.Dice_Attack)
                    dicescores.Add(new Score(score, time, Gamer.SignedInGamers[general.controllerInUse].Gamertag.ToString()));
                else if (mode == Game1.Mode.Stage_Attack)
                    scores.Add(new Score(score, time, Gamer.SignedInGamers[general.controllerInUse].Gamertag.ToString()));
            }
            else
            {
                if (mode == Game1.Mode.Line_Attack)
                    linescores.Add(new Score(score, time, "Guest"));
                else if (mode == Game1.Mode.Bomb_Attack)
                    bombscores.Add(new Score(score, time, "Guest"));
                else if (mode == Game1.Mode.Endless)
                    endlessscores.Add(new Score(score, time, "Guest"));
                else if (mode == Game1.Mode.Dice_Attack)
                    dicescores.Add(new Score(score, time, "Guest"));
                else
                    scores.Add(new Score(score, time, "Guest"));
            }
            // The write happens in a later Update, so the sort on the next line still runs before
            // the tables are saved.
            saveHighScores(mode);
            sortByScoreDESC();

        }

        /// <summary>
        /// Keeps every table descending, so entry 0 is always the best score.
        /// </summary>
        private void sortByScoreDESC()
        {
            sortByScoreDESC(scores);
            sortByScoreDESC(linescores);
            sortByScoreDESC(bombscores);
            sortByScoreDESC(endlessscores);
            sortByScoreDESC(dicescores);
        }
        /// <summary>
        /// Same as the public overloads, but adds a ready-made Score straight to the Stage Attack
        /// table.
        /// </summary>
        private void addScore(Score score)
        {
            scores.Add(score);
            saveHighScores(Game1.Mode.Stage_Attack);
            sortByScoreDESC();
        }
        /// <summary>
        /// Sorts scoreList in place, highest first.
        /// </summary>
        public void sortByScoreDESC(List<Score> scoreList)
        {
            Comparison<Score> ByScore = delegate(Score s1, Score s2)
            {
                // Comparing s2 to s1 reverses the natural order: for 500 and 250,
                // 250.CompareTo(500) is negative, so 500 sorts first. List.Sort is not stable, so
                // equal scores may swap places.
                return s2.score.CompareTo(s1.score);
            };
            scoreList.Sort(ByScore);
        }

        /// <summary>
        /// Lets callers push the load forward outside Update.
        /// </summary>
        public void shouldPreLoad()
        {
            if (retryPreLoad)
                doPreLoad();
        }

        /// <summary>
        /// The order of steps matters. Loading is started before saving, so a fresh default table
        /// can be queued and written. Each queue starts only its head entry, and only once per
        /// attempt.
        /// </summary>
        internal Game1.Mode Update(float elapsed)
        {

            if (retryPreLoad)
                doPreLoad();
            // The head entry is started only if it is not already the one in progress.
            if (loadTheFollowing.Count > 0 && currentlyLoading != loadTheFollowing[0])
            {
                currentlyLoading = loadTheFollowing[0];
                doTheDamnLoadAlready(loadTheFollowing[0]);
            }
            // currentlySaving is set before the call, so a save that waits on the device selector
            // is not started again on the next frame.
            if (saveTheFollowing.Count > 0 && currentlySaving != saveTheFollowing[0])
            {
                currentlySaving = saveTheFollowing[0];
                SerializeScores(saveTheFollowing[0]);
            }
            if (loadTheFollowing.Count <= 0 && scores.Count > 0)
            {
                shouldLoadMoreScores = false;
            }
            else if (scores == null || scores.Count <= 0)
            {
                // Only when nothing is queued and a retry is pending; doPreLoad then tries again
                // to reach a queued load.
                if (loadTheFollowing.Count <= 0)
                    if (retryPreLoad)
                        doPreLoad();
            }
            // Input is polled last, so its returned mode decides whether the screen stays open.
            return UpdateKeyboard(elapsed);
            
        }

        /// <summary>
        /// Every load is the same single-file read, so the mode argument only picks which queue
        /// entry is running.
        /// </summary>
        private void doTheDamnLoadAlready(Game1.Mode mode)
        {
            preLoad(scores, "singlePlayerHighScores", Game1.Mode.Stage_Attack);
        }

        /// <summary>
        /// Draws the background, a window of up to 10 rows from the table chosen by currentMode, a
        /// title, and the two bumper images.
        /// </summary>
        internal void Draw(SpriteBatch spriteBatch,float elapsed)
        {
            spriteBatch.Draw(background, new Rectangle(0, 0, background.Width, background.Height), Color.White);

            // If currentMode matched no table, this empty list makes the loop draw nothing.
            List<Score> drawList = new List<Score>();
            if (currentMode == Game1.Mode.Stage_Attack)
                drawList = scores;
            if (currentMode == Game1.Mode.Line_Attack)
                drawList = linescores;
            if (currentMode == Game1.Mode.Bomb_Attack)
                drawList = bombscores;
            if (currentMode == Game1.Mode.Endless)
                drawList = endlessscores;
            if (currentMode == Game1.Mode.Dice_Attack)
                drawList = dicescores;
            // Shows a window that starts at posInTable. It shows 10 rows when the table has 10 or
            // more entries, otherwise every entry. Example: 12 entries with posInTable 2 shows
            // entries 2 through 11.
            String scoreDraw = "";
            int drawCount = 10;
            if (drawList.Count < 10)
                drawCount = drawList.Count;
            for (int i = posInTable; i < drawCount+posInTable; i++)
            {
                if (i < drawList.Count)
                {
                    // Shown as day/month, so the default entries dated year 1 read "1/1".
                    string date = drawList[i].time.Day + "/" + drawList[i].time.Month;
                    if (drawList[i] != null)
                        scoreDraw += drawList[i].tag + " - " + date + " - " + drawList[i].score + "\n";
                }
            }
            // Centres the block on FontPos with a shift of 50 left and 40 up; MeasureString covers
            // every line of the joined text.
            Vector2 origin = new Vector2(Font1.MeasureString(scoreDraw).X / 2 - 50, Font1.MeasureString(scoreDraw).Y / 2 - 40);
            spriteBatch.DrawString(Font1, scoreDraw, FontPos, Color.Black, 0, origin, 1f, SpriteEffects.None, 0.5f);

            // The title comes from the enum name: "Stage_Attack" becomes "Stage " and "Endless"
            // stays "Endless".
            string title = currentMode.ToString().Replace('_', ' ');
            title = title.Replace("Attack", "");
            Vector2 titleOrigin = new Vector2(Font1.MeasureString(title).X / 2, Font1.MeasureString(title).Y / 2);
            spriteBatch.DrawString(Font1, title, new Vector2(690, 210), Color.Black, 0, titleOrigin, 1, SpriteEffects.None, .5f);

            // Each bumper is centred horizontally on x 205 and x 1060.
            spriteBatch.Draw(bumperLeft, new Vector2(205-bumperLeft.Width/2, 150), Color.White);
            spriteBatch.Draw(bumperRight, new Vector2(1060-bumperRight.Width/2, 150), Color.White);
        }
        /// <summary>
        /// Reads keyboard and the active gamepad. It acts at most once every 0.1 seconds and
        /// ignores an input that is still held, until it is released or held past 0.7 seconds.
        /// Returns Main_Menu for a back or confirm press and High_Score otherwise.
        /// </summary>
        private Game1.Mode UpdateKeyboard(float elapsed)
        {
            KeyboardState keyState = Keyboard.GetState();
            GamePadState gamePad = GamePad.GetState(general.controllerInUse);

            // Runs every frame, including frames where nothing is pressed.
            mButtonElapsed += elapsed;

            // Once the last input is released, or held past 0.7 seconds, it is cleared to values
            // nothing presses. That lets the same input act again, which gives roughly one repeat
            // every 0.7 to 0.8 seconds while held.
            if ((keyState.IsKeyUp(lastKeyPressed) && gamePad.IsButtonUp(lastButtonPressed)) || mButtonHeldElapsed > 0.7f)
            {
                lastKeyPressed = Keys.None;
                lastButtonPressed = Buttons.BigButton;
            }

            // The hold timer runs only while the remembered input stays down, and resets to zero
            // on release.
            if (keyState.IsKeyDown(lastKeyPressed) || gamePad.IsButtonDown(lastButtonPressed))
                mButtonHeldElapsed += elapsed;
            else
                mButtonHeldElapsed = 0.0f;
            if (mButtonElapsed > .1)
            {
                mButtonElapsed = 0;
                // Down scrolls toward the top of the table by lowering posInTable.
                if (keyState.IsKeyDown(Keys.Down) || gamePad.IsButtonDown(Buttons.DPadDown) || gamePad.ThumbSticks.Left.Y <= -yDeadZone)
                {
                    // Either the key or a button matching the last acted-on input blocks the
                    // action. Both stick directions are recorded as LeftThumbstickRight.
                    if (lastKeyPressed != Keys.Down && lastButtonPressed != Buttons.DPadDown && lastButtonPressed != Buttons.LeftThumbstickRight)
                    {
                        if (posInTable > 0)
                            posInTable--;
                        lastKeyPressed = Keys.Down;
                        if (gamePad.IsButtonDown(Buttons.DPadDown))
                            lastButtonPressed = Buttons.DPadDown;
                        if (gamePad.ThumbSticks.Left.Y <= -yDeadZone)
                            lastButtonPressed = Buttons.LeftThumbstickRight;
                    }
                }
                // Up scrolls further down the table by raising posInTable.
                if (keyState.IsKeyDown(Keys.Up) || gamePad.IsButtonDown(Buttons.DPadUp) || gamePad.ThumbSticks.Left.Y >= yDeadZone)
                {
                    if (lastKeyPressed != Keys.Up && lastButtonPressed != Buttons.DPadUp && lastButtonPressed != Buttons.LeftThumbstickRight)
                    {
                        int drawListCount = 0;
                        if (currentMode == Game1.Mode.Stage_Attack)
                            drawListCount = scores.Count;
                        if (currentMode == Game1.Mode.Line_Attack)
                            drawListCount = linescores.Count;
                        if (currentMode == Game1.Mode.Bomb_Attack)
                            drawListCount = bombscores.Count;
                        if (currentMode == Game1.Mode.Dice_Attack)
                            drawListCount = dicescores.Count;
                        if (currentMode == Game1.Mode.Endless)
                            drawListCount = endlessscores.Count;


                        // Caps posInTable at count minus 10. With 12 entries it stops at 2,
                        // showing entries 2 to 11. With 9 default Stage entries the limit is -1,
                        // so the table never scrolls.
                        if (posInTable < drawListCount - 10)
                            posInTable++;
                        lastKeyPressed = Keys.Up;
                        if (gamePad.IsButtonDown(Buttons.DPadUp))
                            lastButtonPressed = Buttons.DPadUp;
                        if (gamePad.ThumbSticks.Left.Y >= yDeadZone)
                            lastButtonPressed = Buttons.LeftThumbstickRight;
                    }

                }
                // Z or A, and on the next check X or B, leave the screen. Scrolling checked above
                // has already been applied on the same tick.
                if (keyState.IsKeyDown(Keys.Z) || gamePad.IsButtonDown(Buttons.A))
                {
                    if (lastKeyPressed != Keys.Z && lastButtonPressed != Buttons.A)
                    {
                        lastKeyPressed = Keys.Z;
                        lastButtonPressed = Buttons.A;

                        return Game1.Mode.Main_Menu;
                    }
                }
                if (keyState.IsKeyDown(Keys.X) || gamePad.IsButtonDown(Buttons.B))
                {
                    if (lastKeyPressed != Keys.X && lastButtonPressed != Buttons.B)
                    {
                        lastKeyPressed = Keys.X;
                        lastButtonPressed = Buttons.B;

                        return Game1.Mode.Main_Menu;
                    }
                }
                // Left or right changes table and resets the window to the top, because posInTable
                // from the old table may exceed the new table's limit.
                if (keyState.IsKeyDown(Keys.Left) || gamePad.IsButtonDown(Buttons.DPadLeft) || gamePad.ThumbSticks.Left.X <= -xDeadZone || gamePad.IsButtonDown(Buttons.LeftShoulder))
                {
                    if (lastKeyPressed != Keys.Left && lastButtonPressed != Buttons.DPadLeft && lastButtonPressed != Buttons.LeftThumbstickLeft && lastButtonPressed != Buttons.LeftShoulder)
                    {
                        lastKeyPressed = Keys.Left;
                        if (gamePad.IsButtonDown(Buttons.DPadLeft))
                            lastButtonPressed = Buttons.DPadLeft;
                        if (gamePad.ThumbSticks.Left.X <= -xDeadZone)
                            lastButtonPressed = Buttons.LeftThumbstickLeft;
                        if (gamePad.IsButtonDown(Buttons.LeftShoulder))
                            lastButtonPressed = Buttons.LeftShoulder;
                        posInTable = 0;
                        cycleLeft();
                    }
                }
                if (keyState.IsKeyDown(Keys.Right) || gamePad.IsButtonDown(Buttons.DPadRight) || gamePad.ThumbSticks.Left.X >= xDeadZone || gamePad.IsButtonDown(Buttons.RightShoulder))
                {
                    // Shares LeftThumbstickRight with the vertical stick moves, so after scrolling
                    // with the stick a right push waits for release.
                    if (lastKeyPressed != Keys.Right && lastButtonPressed != Buttons.DPadRight && lastButtonPressed != Buttons.LeftThumbstickRight && lastButtonPressed != Buttons.RightShoulder)
                    {
                        lastKeyPressed = Keys.Right;
                        if (gamePad.IsButtonDown(Buttons.DPadRight))
                            lastButtonPressed = Buttons.DPadRight;
                        if (gamePad.ThumbSticks.Left.X >= xDeadZone)
                            lastButtonPressed = Buttons.LeftThumbstickRight;
                        if (gamePad.IsButtonDown(Buttons.RightShoulder))
                            lastButtonPressed = Buttons.RightShoulder;
                        posInTable = 0;
                        cycleRight();
                    }
                }
            }
            return Game1.Mode.High_Score;
        }
        /// <summary>
        /// Steps backward through Stage, Endless, Dice, Bomb, Line, then back to Stage; cycleRight
        /// goes the other way.
        /// </summary>
        private void cycleLeft()
        {
            if (currentMode == Game1.Mode.Stage_Attack)
                currentMode = Game1.Mode.Endless;
            else if (currentMode == Game1.Mode.Endless)
                currentMode = Game1.Mode.Dice_Attack;
            else if (currentMode == Game1.Mode.Dice_Attack)
                currentMode = Game1.Mode.Bomb_Attack;
            else if (currentMode == Game1.Mode.Bomb_Attack)
                currentMode = Game1.Mode.Line_Attack;
            else if (currentMode == Game1.Mode.Line_Attack)
                currentMode = Game1.Mode.Stage_Attack;
        }
        /// <summary>
        /// Steps forward through Stage, Line, Bomb, Dice, Endless, then back to Stage. Any other
        /// currentMode stays unchanged.
        /// </summary>
        private void cycleRight()
        {
            if (currentMode == Game1.Mode.Stage_Attack)
                currentMode = Game1.Mode.Line_Attack;
            else if (currentMode == Game1.Mode.Line_Attack)
                currentMode = Game1.Mode.Bomb_Attack;
            else if (currentMode == Game1.Mode.Bomb_Attack)
                currentMode = Game1.Mode.Dice_Attack;
            else if (currentMode == Game1.Mode.Dice_Attack)
                currentMode = Game1.Mode.Endless;
            else if (currentMode == Game1.Mode.Endless)
                currentMode = Game1.Mode.Stage_Attack;
        }
        /// <summary>
        /// Queues a save only when none is pending. The write covers all tables whatever mode is
        /// passed, so a pending save also captures later changes.
        /// </summary>
        public void saveHighScores(Game1.Mode mode)
        {
            if (saveTheFollowing.Count <= 0)
            {
                saveTheFollowing.Add(mode);
            }
        }
        /// <summary>
        /// Reads the table file and then the settings file from the container, and replaces all
        /// five table fields and setting. If the score file reads but the settings file fails,
        /// tables is already set and loadSet is null. The tables are still applied and setting
        /// becomes null.
        /// </summary>
        public void loadHighScores(List<Score> scorelist, string fileLocation)
        {
            List<List<Score>> tables = null;
            FileStream fs = null;
            Setting loadSet = null;
            try
            {

                string filePath = null;

                using (StorageContainer container = general.generalDevice.OpenContainer("AvatarPuzzlePopScores"))
                {
                    filePath = Path.Combine(container.Path, fileLocation);
                    // fs is declared outside so the finally can reach it; the using has already
                    // closed it by then on the normal path.
                    using (fs = File.Open(filePath, FileMode.Open, FileAccess.Read))
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(List<List<Score>>));
                        tables = (List<List<Score>>)serializer.Deserialize(fs);
                    }
                    // Settings share the container but are kept in their own file, written by
                    // finallyDoTheSave.
                    filePath = Path.Combine(container.Path, "settings");
                    using (fs = File.Open(filePath, FileMode.Open, FileAccess.Read))
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(Setting));
                        loadSet = (Setting)serializer.Deserialize(fs);
                    }
                }

            }
            catch (InvalidOperationException)
            {
                // Both catch blocks only set the flag; the caller is not told by an exception.
                madLoadingError = true;
            }
            catch (Exception)
            {
                madLoadingError = true;
            }
            finally
            {
                if (fs != null)
                    fs.Close();
            }
            // When reading failed the tables are left as they were; madLoadingError reports it.
            if (tables == null)
                return;
            // Indexes 0 to 4 follow the order finallyDoTheSave adds the lists. A file with fewer
            // than five lists throws here, outside the try.
            scores = tables[0];
            linescores = tables[1];
            bombscores = tables[2];
            dicescores = tables[3];
            endlessscores = tables[4];
            this.setting = loadSet;

        }
        public Setting getSetting
        {
            get { return setting; }
            set { setting = value; }
        }
        /// <summary>
        /// Fills every table with default entries, each already in descending order, ignoring
        /// scoreList. It then creates default settings and queues a save so the file exists next
        /// time.
        /// </summary>
        private void createNewScoreTable(List<Score> scoreList, Game1.Mode mode)
        {
            linescores.Add(new Score(500, new DateTime(1, 1, 1, 00, 20, 00), "Bright"));
            linescores.Add(new Score(250, new DateTime(1, 1, 1, 00, 30, 00), "Little"));
            linescores.Add(new Score(100, new DateTime(1, 1, 1, 00, 40, 00), "Bubble"));
            linescores.Add(new Score(25, new DateTime(1, 1, 1, 00, 50, 00), "Games"));

            bombscores.Add(new Score(200000, new DateTime(1, 1, 1, 00, 20, 00), "Fizz"));
            bombscores.Add(new Score(150000, new DateTime(1, 1, 1, 00, 30, 00), "Boom"));
            bombscores.Add(new Score(100000, new DateTime(1, 1, 1, 00, 30, 00), "Spark"));
            bombscores.Add(new Score(75000, new DateTime(1, 1, 1, 00, 30, 00), "Fuse"));
            bombscores.Add(new Score(50000, new DateTime(1, 1, 1, 00, 30, 00), "Blaze"));
            bombscores.Add(new Score(25000, new DateTime(1, 1, 1, 00, 30, 00), "Ember"));
            bombscores.Add(new Score(15000, new DateTime(1, 1, 1, 00, 30, 00), "Flash"));
            bombscores.Add(new Score(10000, new DateTime(1, 1, 1, 00, 30, 00), "Pop"));

            // Nine entries, below the 10-row window, so the Stage table does not scroll until a
            // tenth score is added.
            scores.Add(new Score(200000, new DateTime(1, 1, 1, 00, 20, 00), "Ace"));
            scores.Add(new Score(150000, new DateTime(1, 1, 1, 00, 30, 00), "Rex"));
            scores.Add(new Score(100000, new DateTime(1, 1, 1, 00, 40, 00), "Jinx"));
            scores.Add(new Score(75000, new DateTime(1, 1, 1, 00, 50, 00), "Nova"));
            scores.Add(new Score(50000, new DateTime(1, 1, 1, 00, 50, 00), "Dash"));
            scores.Add(new Score(25000, new DateTime(1, 1, 1, 00, 50, 00), "Zip"));
            scores.Add(new Score(15000, new DateTime(1, 1, 1, 00, 50, 00), "Moxie"));
            scores.Add(new Score(10000, new DateTime(1, 1, 1, 00, 50, 00), "Pip"));
            scores.Add(new Score(7, new DateTime(1, 1, 1, 00, 50, 00), "Tiny"));

            endlessscores.Add(new Score(200000, new DateTime(1, 1, 1, 00, 20, 00), "Loop"));
            endlessscores.Add(new Score(100000, new DateTime(1, 1, 1, 00, 30, 00), "Orbit"));
            endlessscores.Add(new Score(75000, new DateTime(1, 1, 1, 00, 40, 00), "Spiral"));
            endlessscores.Add(new Score(50000, new DateTime(1, 1, 1, 00, 50, 00), "Echo"));
            endlessscores.Add(new Score(25000, new DateTime(1, 1, 1, 00, 59, 00), "Drift"));
            dicescores.Add(new Score(100000, new DateTime(1, 1, 1, 00, 20, 00), "Lucky"));
            dicescores.Add(new Score(75000, new DateTime(1, 1, 1, 00, 30, 00), "Rex"));
            dicescores.Add(new Score(50000, new DateTime(1, 1, 1, 00, 30, 00), "Roller"));
            dicescores.Add(new Score(10000, new DateTime(1, 1, 1, 00, 40, 00), "Snake"));
            dicescores.Add(new Score(10, new DateTime(1, 1, 1, 00, 50, 00), "Pips"));
            setting = new Setting();
            // Queued only, so the defaults are written by a later Update.
            saveHighScores(mode);
        }
        /// <summary>
        /// Runs the head save from Update. With no connected device it asks for one, and
        /// SerialiseCallBack continues. Otherwise it writes at once.
        /// </summary>
        public void SerializeScores(Game1.Mode mode)
        {
            if (!Guide.IsVisible)
            {
              try
                {
                    // The mode travels as the async state so SerialiseCallBack can recover it.
                    if (general.generalDevice == null || !general.generalDevice.IsConnected)
                        Guide.BeginShowStorageDeviceSelector(SerialiseCallBack, mode);
                    else
                        finallyDoTheSave(mode);
                }
                catch (GuideAlreadyVisibleException)
                {
                    // Ending differs from the queued mode, unless that mode is Ending itself, so
                    // Update's guard lets the same entry start again on the next frame.
                    currentlySaving = Game1.Mode.Ending;
                }
            }
            else
            {
                // The Guide is showing, so the next Update starts this save again.
                currentlySaving = Game1.Mode.Ending;
            }
        }
        /// <summary>
        /// Stores the chosen device in general.generalDevice, shared with the save path. It queues
        /// the load if the device is connected, or stops retrying and flags the cancellation if
        /// not. It then runs Update once so a queued load starts straight away.
        /// </summary>
        public void LoadCallBack(IAsyncResult result)
        {
            if (result.IsCompleted)
            {
                general.generalDevice = Guide.EndShowStorageDeviceSelector(result);
                if (general.generalDevice != null && general.generalDevice.IsConnected)
                {
                    addToLoad();

                }
                else
                {
                    // retryPreLoad is cleared so Update does not reopen the selector each frame
                    // after a cancel.
                    retryPreLoad = false;
                    cancelledDeviceSelector = true;
                }
                // This also polls input once from inside the callback; its returned mode is not
                // used.
                Update(.1f);
            }
        }
        /// <summary>
        /// Queues a load only while all five tables are empty, so loading happens once and later
        /// calls don't overwrite tables already in memory.
        /// </summary>
        private void addToLoad()
        {
            if (scores.Count <= 0 && linescores.Count <= 0 && dicescores.Count <= 0 && endlessscores.Count <= 0 && bombscores.Count <= 0)
                loadTheFollowing.Add(Game1.Mode.Stage_Attack);
        }
        /// <summary>
        /// AsyncState carries the mode that SerializeScores passed in. When no device is chosen the
        /// queued save is dropped, so the next request asks again; when the Guide is still showing,
        /// the next Update starts the save again.
        /// </summary>
        public void SerialiseCallBack(IAsyncResult result)
        {
            // The cast requires AsyncState to be a Game1.Mode, as SerializeScores always passes.
            Game1.Mode serialiseWhat = (Game1.Mode)result.AsyncState;
            if (result.IsCompleted && !Guide.IsVisible)
            {
                general.generalDevice = Guide.EndShowStorageDeviceSelector(result);
                if (general.generalDevice != null && general.generalDevice.IsConnected)
                {

                    finallyDoTheSave(serialiseWhat);

                }
                else if (saveTheFollowing.Count > 0)
                    saveTheFollowing.RemoveAt(0);
            }
            // Reset on every path, so Update can start whatever is still at the head of
            // saveTheFollowing.
            currentlySaving = Game1.Mode.Start;
        }
        /// <summary>
        /// Writes all five tables as one List&lt;List&lt;Score&gt;&gt; to "allTheScores" and the
        /// settings to "settings", and removes the head of saveTheFollowing only when both writes
        /// succeed. On failure the entry stays, and the reset below lets the next Update try again.
        /// </summary>
        public void finallyDoTheSave(Game1.Mode serialiseWhat)
        {
            List<List<Score>> serialiseThis = new List<List<Score>>();
            serialiseThis.Add(scores);
            serialiseThis.Add(linescores);
            serialiseThis.Add(bombscores);
            serialiseThis.Add(dicescores);
            serialiseThis.Add(endlessscores);
            try
            {

                string filePath = "";

                // Open the file, creating it if necessary
                using (StorageContainer container = general.generalDevice.OpenContainer("AvatarPuzzlePopScores"))
                {
                    filePath = Path.Combine(container.Path, "allTheScores");
                    // FileMode.Create replaces any earlier file, so the file always holds just the
                    // current tables.
                    using (FileStream fs = File.Open(filePath, FileMode.Create))
                    {
                        try
                        {
                            // Convert the object to XML data and put it in the stream
                            XmlSerializer serializer = new XmlSerializer(typeof(List<List<Score>>));
                            serializer.Serialize(fs, serialiseThis);
                        }
                        finally
                        {
                            fs.Close();
                        }
                    }
                    // Saved after the tables; if this write fails the table file is already
                    // replaced but the queue entry is kept, so both are written again next time.
                    filePath = Path.Combine(container.Path, "settings");
                    using (FileStream fs = File.Open(filePath, FileMode.Create))
                    {
                        try
                        {
                            XmlSerializer serializer = new XmlSerializer(typeof(Setting));
                            serializer.Serialize(fs, setting);
                        }
                        finally
                        {
                            fs.Close();
                        }
                    }
                }
                // Reached only after both files are written.
                saveTheFollowing.RemoveAt(0);
            }
            catch (Exception)
            {
            }
            finally
            {
                // Runs on success and failure, so Update can start the next or repeated save.
                currentlySaving = Game1.Mode.Start;
            }
        }
        /// <summary>
        /// False once no load is queued and the Stage table has entries, as set in Update.
        /// </summary>
        public bool loadMoreScores
        {
            get{return shouldLoadMoreScores; }
        }
        /// <summary>
        /// Backing count with open get and set; nothing in this class changes it.
        /// </summary>
        public int NoOfExceptions
        {
            get {return noOfExceptions; }
            set {noOfExceptions = value; }
        }
    }
}
