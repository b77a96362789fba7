using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace LinkPop
{
    /// <summary>
    /// Picks the opponent for a two player game: another pad ("2 Player") or the computer ("Vs CPU").
    /// Game1 makes a new one each time the screen is entered.
    /// </summary>
    public class PlayerSelect
    {
        float mButtonElapsed;
        float mButtonHeldElapsed;
        float yDeadZone = .5f;
        int selectedItem = 0;
        // the accept press that opened this screen is still held
        Keys lastKeyPressed = Keys.Z;
        Buttons lastButtonPressed = Buttons.A;
        // back is returned only once released, since the menu reads B as back to Start
        bool leaving;

        Sound menuMusic;
        SpriteFont Font1;
        Vector2 FontPos;
        Texture2D pointer, background, oldpaper, logolong, vsButton;
        string[] menuItems = { "2 Player", "Vs CPU" };
        Random rand = new Random();
        Color pointerCol = Color.White;

        public PlayerSelect(Game game, Sound soundPlayer)
        {
            ContentManager content = new ContentManager(game.Services);
            content.RootDirectory = "Content";
            pointer = content.Load<Texture2D>("point");
            background = content.Load<Texture2D>("intro");
            oldpaper = content.Load<Texture2D>("oldpaper1");
            logolong = content.Load<Texture2D>("logolong");
            vsButton = content.Load<Texture2D>("2playerButton");
            Font1 = content.Load<SpriteFont>("h1");
            FontPos = new Vector2(640, 460);
            menuMusic = soundPlayer;
            pointerCol = new Color((byte)rand.Next(255), (byte)rand.Next(255), (byte)rand.Next(255));
        }

        /// <summary>
        /// Returns Player_Select while choosing, Two_Player or Vs_CPU once chosen (with
        /// general.player1/player2 set), or Main_Menu on back.
        /// </summary>
        internal Game1.Mode Update(GameTime gameTime)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

            menuMusic.Update(elapsed);
            if (menuMusic.getCue(0) == null)
                menuMusic.newCue(0, "LinkPopMenu");
            else if (!menuMusic.getCue(0).IsPlaying)
                menuMusic.newCue(0, menuMusic.getCue(0).Name);

            KeyboardState keyboard = Keyboard.GetState();
            GamePadState aState = GamePad.GetState(general.controllerInUse);
            if (leaving)
            {
                if (keyboard.IsKeyUp(Keys.X) && aState.IsButtonUp(Buttons.B))
                    return Game1.Mode.Main_Menu;
                return Game1.Mode.Player_Select;
            }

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
                return Game1.Mode.Player_Select;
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
                general.player1 = general.controllerInUse;
                if (selectedItem == 1)
                    return Game1.Mode.Vs_CPU;

                // player two is the first other pad that is connected; with none there is no one to play
                for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++)
                {
                    if (i != general.controllerInUse && GamePad.GetState(i).IsConnected)
                    {
                        general.player2 = i;
                        return Game1.Mode.Two_Player;
                    }
                }
            }
            if ((keyboard.IsKeyDown(Keys.X) || aState.IsButtonDown(Buttons.B)) && lastKeyPressed != Keys.X && lastButtonPressed != Buttons.B)
            {
                lastKeyPressed = Keys.X;
                lastButtonPressed = Buttons.B;
                leaving = true;
            }
            return Game1.Mode.Player_Select;
        }

        internal void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(background, new Rectangle(0, 0, background.Width, background.Height), Color.White);
            spriteBatch.Draw(logolong, new Rectangle(640 - logolong.Width / 2, 20, logolong.Width, logolong.Height), Color.White);
            spriteBatch.Draw(vsButton, new Rectangle(640 - vsButton.Width / 2, 320 - vsButton.Height / 2, vsButton.Width, vsButton.Height), Color.White);

            for (int i = 0; i < menuItems.Length; i++)
            {
                Vector2 pos = new Vector2(FontPos.X, FontPos.Y + i * Font1.LineSpacing);
                Vector2 origin = Font1.MeasureString(menuItems[i]) / 2;
                Color colour = i == selectedItem ? pointerCol : Color.White;
                spriteBatch.DrawString(Font1, menuItems[i], pos + new Vector2(3, 3), Color.Black, 0, origin, 1.0f, SpriteEffects.None, .5f);
                spriteBatch.DrawString(Font1, menuItems[i], pos, colour, 0, origin, 1.0f, SpriteEffects.None, .5f);
                if (i == selectedItem)
                    spriteBatch.Draw(pointer, new Rectangle((int)(pos.X + origin.X) + 20, (int)pos.Y - pointer.Height / 2, pointer.Width, pointer.Height), pointerCol);
            }
            spriteBatch.Draw(oldpaper, new Vector2(0, 0), new Color(Color.White, 60));
        }
    }
}
