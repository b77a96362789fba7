using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace LinkPop
{
    /// <summary>
    /// A short list of text choices for the purchase and player select screens, read from the
    /// keyboard and the pad in use with the menus' latch against a held key or button: Up/Down
    /// move, Z/A accepts, X/B goes back.
    /// </summary>
    public class ChoiceMenu
    {
        public enum Choice { None, Accept, Back }

        string[] menuItems;
        public int selectedItem = 0;
        public Keys lastKeyPressed = Keys.Z;
        public Buttons lastButtonPressed = Buttons.A;
        float mButtonElapsed;
        float mButtonHeldElapsed;
        float yDeadZone = .5f;
        Random rand = new Random();
        Color pointerCol;

        public ChoiceMenu(params string[] items)
        {
            menuItems = items;
            pointerCol = new Color((byte)rand.Next(255), (byte)rand.Next(255), (byte)rand.Next(255));
        }

        /// <summary>
        /// Back to the first choice, with the accept press that opened the screen still held.
        /// </summary>
        public void Open()
        {
            selectedItem = 0;
            lastKeyPressed = Keys.Z;
            lastButtonPressed = Buttons.A;
        }

        /// <summary>
        /// Input is read every 0.1 s; a released input, or one held past 0.7 s, can act again.
        /// </summary>
        public Choice Update(float elapsed)
        {
            KeyboardState keyboard = Keyboard.GetState();
            GamePadState aState = GamePad.GetState(general.controllerInUse);
            mButtonElapsed += elapsed;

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
                return Choice.None;
            mButtonElapsed = 0;

            bool up = keyboard.IsKeyDown(Keys.Up) || aState.IsButtonDown(Buttons.DPadUp) || aState.ThumbSticks.Left.Y >= yDeadZone;
            bool down = keyboard.IsKeyDown(Keys.Down) || aState.IsButtonDown(Buttons.DPadDown) || aState.ThumbSticks.Left.Y <= -yDeadZone;
            if (up && lastKeyPressed != Keys.Up && lastButtonPressed != Buttons.DPadUp && lastButtonPressed != Buttons.LeftThumbstickUp)
            {
                selectedItem = (selectedItem + menuItems.Length - 1) % menuItems.Length;
                lastKeyPressed = Keys.Up;
                lastButtonPressed = aState.ThumbSticks.Left.Y >= yDeadZone ? Buttons.LeftThumbstickUp : Buttons.DPadUp;
                pointerCol = new Color((byte)rand.Next(255), (byte)rand.Next(255), (byte)rand.Next(255));
            }
            else if (down && lastKeyPressed != Keys.Down && lastButtonPressed != Buttons.DPadDown && lastButtonPressed != Buttons.LeftThumbstickDown)
            {
                selectedItem = (selectedItem + 1) % menuItems.Length;
                lastKeyPressed = Keys.Down;
                lastButtonPressed = aState.ThumbSticks.Left.Y <= -yDeadZone ? Buttons.LeftThumbstickDown : Buttons.DPadDown;
                pointerCol = new Color((byte)rand.Next(255), (byte)rand.Next(255), (byte)rand.Next(255));
            }

            if ((keyboard.IsKeyDown(Keys.Z) || aState.IsButtonDown(Buttons.A)) && lastKeyPressed != Keys.Z && lastButtonPressed != Buttons.A)
            {
                lastKeyPressed = Keys.Z;
                lastButtonPressed = Buttons.A;
                mButtonHeldElapsed = 0;
                return Choice.Accept;
            }
            if ((keyboard.IsKeyDown(Keys.X) || aState.IsButtonDown(Buttons.B)) && lastKeyPressed != Keys.X && lastButtonPressed != Buttons.B)
            {
                lastKeyPressed = Keys.X;
                lastButtonPressed = Buttons.B;
                return Choice.Back;
            }
            return Choice.None;
        }

        /// <summary>
        /// The choices one line apart from the first one's centre, each with a black copy 3 pixels
        /// down and right as its shadow, and the pointer beside the selected one.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, SpriteFont font, Texture2D pointer, Vector2 firstPos)
        {
            for (int i = 0; i < menuItems.Length; i++)
            {
                Vector2 pos = new Vector2(firstPos.X, firstPos.Y + i * font.LineSpacing);
                Vector2 origin = font.MeasureString(menuItems[i]) / 2;
                Color colour = i == selectedItem ? pointerCol : Color.White;
                spriteBatch.DrawString(font, menuItems[i], pos + new Vector2(3, 3), Color.Black, 0, origin, 1.0f, SpriteEffects.None, .5f);
                spriteBatch.DrawString(font, menuItems[i], pos, colour, 0, origin, 1.0f, SpriteEffects.None, .5f);
                if (i == selectedItem)
                    spriteBatch.Draw(pointer, new Rectangle((int)(pos.X + origin.X) + 20, (int)pos.Y - pointer.Height / 2, pointer.Width, pointer.Height), pointerCol);
            }
        }
    }
}
