using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace LinkPop
{
    /// <summary>
    /// Tells a trial player that the full game is needed and offers the marketplace or a way back.
    /// It never unlocks anything itself: it only leaves for startMode once the trial is over, or
    /// when the player backs out.
    /// </summary>
    public class PurchaseScreen
    {
        float mButtonElapsed;
        float mButtonHeldElapsed;
        float yDeadZone = .5f;
        int selectedItem = 0;
        Keys lastKeyPressed = Keys.Z;
        /// <summary>
        /// The button that closed the screen; Game1 hands it to the menu's latch.
        /// </summary>
        public Buttons lastButtonPressed = Buttons.A;
        /// <summary>
        /// Where the screen leaves to; set by Game1 before showing it.
        /// </summary>
        public Game1.Mode startMode = Game1.Mode.Main_Menu;
        // showing is false until the first update of each visit; leaving waits for the closing
        // key and button to be released, so the next screen does not read them again.
        bool showing;
        bool leaving;

        Sound menuMusic;
        SpriteFont Font1;
        Vector2 FontPos;
        Texture2D pointer, background, oldpaper, logolong, purchaseButton;
        string[] menuItems = { "Unlock Full Game", "Back" };
        string message = "You need the full game for this.";
        Random rand = new Random();
        Color pointerCol = Color.White;

        public PurchaseScreen(Game game, Sound soundPlayer)
        {
            ContentManager content = new ContentManager(game.Services);
            content.RootDirectory = "Content";
            pointer = content.Load<Texture2D>("point");
            background = content.Load<Texture2D>("intro");
            oldpaper = content.Load<Texture2D>("oldpaper1");
            logolong = content.Load<Texture2D>("logolong");
            purchaseButton = content.Load<Texture2D>("purchaseButton");
            Font1 = content.Load<SpriteFont>("h1");
            FontPos = new Vector2(640, 420);
            menuMusic = soundPlayer;
        }

        /// <summary>
        /// Returns Purchase while showing, and startMode when leaving. A trial player who backs out
        /// of anything but Quit is sent to the main menu, since the mode asked for stays locked.
        /// </summary>
        internal Game1.Mode Update(float elapsed)
        {
            if (!showing)
            {
                showing = true;
                leaving = false;
                selectedItem = 0;
                // the accept press that brought the player here is still held
                lastKeyPressed = Keys.Z;
                lastButtonPressed = Buttons.A;
            }

            menuMusic.Update(elapsed);
            if (menuMusic.getCue(0) == null)
                menuMusic.newCue(0, "LinkPopMenu");
            else if (!menuMusic.getCue(0).IsPlaying)
                menuMusic.newCue(0, menuMusic.getCue(0).Name);

            // bought (possibly while the marketplace was still open): go on to what was asked for
            if (!Guide.IsTrialMode)
                leaving = true;

            if (leaving)
            {
                if (Keyboard.GetState().IsKeyUp(lastKeyPressed) && GamePad.GetState(general.controllerInUse).IsButtonUp(lastButtonPressed))
                {
                    showing = false;
                    if (Guide.IsTrialMode && startMode != Game1.Mode.Quit)
                        startMode = Game1.Mode.Main_Menu;
                    // a bought game mode brings its own music
                    if (startMode == Game1.Mode.Stage_Attack || startMode == Game1.Mode.Endless || startMode == Game1.Mode.Line_Attack ||
                        startMode == Game1.Mode.Bomb_Attack || startMode == Game1.Mode.Dice_Attack)
                        menuMusic.stopCue(0);
                    return startMode;
                }
                return Game1.Mode.Purchase;
            }

            if (!Guide.IsVisible)
                updateKeyboard(elapsed);
            return Game1.Mode.Purchase;
        }

        internal void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(background, new Rectangle(0, 0, background.Width, background.Height), Color.White);
            spriteBatch.Draw(logolong, new Rectangle(640 - logolong.Width / 2, 20, logolong.Width, logolong.Height), Color.White);
            spriteBatch.Draw(purchaseButton, new Rectangle(640 - purchaseButton.Width / 2, 300 - purchaseButton.Height / 2, purchaseButton.Width, purchaseButton.Height), Color.White);

            drawShadowed(spriteBatch, message, FontPos, .8f, Color.White);
            for (int i = 0; i < menuItems.Length; i++)
            {
                Vector2 pos = new Vector2(FontPos.X, FontPos.Y + 100 + i * Font1.LineSpacing);
                drawShadowed(spriteBatch, menuItems[i], pos, 1f, i == selectedItem ? pointerCol : Color.White);
                if (i == selectedItem)
                    spriteBatch.Draw(pointer, new Rectangle((int)(pos.X + Font1.MeasureString(menuItems[i]).X / 2) + 20,
                        (int)pos.Y - pointer.Height / 2, pointer.Width, pointer.Height), pointerCol);
            }
            spriteBatch.Draw(oldpaper, new Vector2(0, 0), new Color(Color.White, 60));
        }

        // Centred text with a black copy 3 pixels down and right as its shadow.
        private void drawShadowed(SpriteBatch spriteBatch, string text, Vector2 pos, float scale, Color colour)
        {
            Vector2 origin = Font1.MeasureString(text) / 2;
            spriteBatch.DrawString(Font1, text, pos + new Vector2(3, 3), Color.Black, 0, origin, scale, SpriteEffects.None, .5f);
            spriteBatch.DrawString(Font1, text, pos, colour, 0, origin, scale, SpriteEffects.None, .5f);
        }

        private void updateKeyboard(float elapsed)
        {
            KeyboardState keyboard = Keyboard.GetState();
            GamePadState aState = GamePad.GetState(general.controllerInUse);
            mButtonElapsed += elapsed;

            // A released input, or one held past 0.7 s, can act again.
            if ((keyboard.IsKeyUp(lastKeyPressed) && aState.IsButtonUp(lastButtonPressed)) || mButtonHeldElapsed > .7f)
            {
                lastKeyPressed = Keys.None;
                lastButtonPressed = Buttons.BigButton;
            }
            if (keyboard.IsKeyDown(lastKeyPressed) || aState.IsButtonDown(lastButtonPressed))
                mButtonHeldElapsed += elapsed;
            else
                mButtonHeldElapsed = 0;

            if (mButtonElapsed <= .1)
                return;
            mButtonElapsed = 0;

            bool up = keyboard.IsKeyDown(Keys.Up) || aState.IsButtonDown(Buttons.DPadUp) || aState.ThumbSticks.Left.Y >= yDeadZone;
            bool down = keyboard.IsKeyDown(Keys.Down) || aState.IsButtonDown(Buttons.DPadDown) || aState.ThumbSticks.Left.Y <= -yDeadZone;
            // two items, so up and down both switch to the other one
            if ((up && lastKeyPressed != Keys.Up && lastButtonPressed != Buttons.DPadUp && lastButtonPressed != Buttons.LeftThumbstickUp) ||
                (down && lastKeyPressed != Keys.Down && lastButtonPressed != Buttons.DPadDown && lastButtonPressed != Buttons.LeftThumbstickDown))
            {
                selectedItem = 1 - selectedItem;
                lastKeyPressed = up ? Keys.Up : Keys.Down;
                if (up)
                    lastButtonPressed = aState.ThumbSticks.Left.Y >= yDeadZone ? Buttons.LeftThumbstickUp : Buttons.DPadUp;
                else
                    lastButtonPressed = aState.ThumbSticks.Left.Y <= -yDeadZone ? Buttons.LeftThumbstickDown : Buttons.DPadDown;
                pointerCol = new Color((byte)rand.Next(255), (byte)rand.Next(255), (byte)rand.Next(255));
            }

            if ((keyboard.IsKeyDown(Keys.Z) || aState.IsButtonDown(Buttons.A)) && lastKeyPressed != Keys.Z && lastButtonPressed != Buttons.A)
            {
                lastKeyPressed = Keys.Z;
                lastButtonPressed = Buttons.A;
                mButtonHeldElapsed = 0;
                // The marketplace decides; the trial check above sees the result.
                if (selectedItem == 0)
                    Guide.ShowMarketplace(general.controllerInUse);
                else
                    leaving = true;
            }
            else if ((keyboard.IsKeyDown(Keys.X) || aState.IsButtonDown(Buttons.B)) && lastKeyPressed != Keys.X && lastButtonPressed != Buttons.B)
            {
                lastKeyPressed = Keys.X;
                lastButtonPressed = Buttons.B;
                leaving = true;
            }
        }
    }
}
