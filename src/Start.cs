/*
 * Runs the game's title screen. It loads its own textures, font and two randomly generated
 * avatars, and each frame it bobs the logo, advances the avatar animations, keeps the menu music
 * looping and polls the keyboard and four gamepads. Update returns Game1.Mode.Start until the
 * screen has been up for more than one second and a pad face button or Start (or Z on the
 * keyboard) is pressed. It then records which controller and button were used and returns
 * Main_Menu. Draw paints the screen and then ends and restarts the caller's sprite batch around
 * the avatar renderers, so the batch must already be begun when Draw is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

namespace LinkPop {
    public class Start {

        /// <summary>
        /// Starts with Main_Menu only; Update removes Purchase from it whenever the game is not in
        /// trial mode.
        /// </summary>
        private List<Game1.Mode> menuItems = new List<Game1.Mode>();

        private float mButtonElapsed = 0;
        /// <summary>
        /// Seconds since resetCooloff. Update stops adding once the value passes 10, so it settles
        /// just above 10 instead of growing without limit.
        /// </summary>
        private float buttonCoolOff;
        private int selectedItem = 0;

        private float xDeadZone = 0.5f, yDeadZone = 0.5f;
        private float logoPosition = 100;

        private System.Random rand = new Random();
        private Color pointerCol = Color.White;

        private Keys lastKeyPressed;
        /// <summary>
        /// The button that ended the screen, chosen by lastPressed in the priority A, B, X, Y,
        /// Start.
        /// </summary>
        public Buttons lastButtonPressed;

        private float mButtonHeldElapsed;
        private Vector2 screenSize;

        private Sound menuMusic;

        /// <summary>
        /// Text drawn under the prompt by the two-argument Draw; it stays empty until pad one's
        /// right shoulder sets it.
        /// </summary>
        private String message = "";
        /// <summary>
        /// Seconds since resetTimer. updateKeyboard reads no input until this exceeds 1.
        /// </summary>
        private float timer;
        /// <summary>
        /// Set true when a press leads to Main_Menu; nothing here sets it back to false.
        /// </summary>
        public bool newSelection;

        private SpriteFont Font1;
        private Vector2 FontPos;

        private Texture2D pointer, background, oldpaper, logo, presstostart;

        private AvatarAnimationBlendingSample.AvatarBlendedAnimation blendedAnimation, blendedAnimation2;

        private AvatarRenderer avRenderer, avRenderer2;
        private AvatarDescription avDesc, avDesc2;
        private AvatarAnimation avAnimation, avAnimation2;

        /// <summary>
        /// Frame counter that drives the logo's sine motion, one full cycle every 200 Update calls.
        /// </summary>
        private int j;

        /// <summary>
        /// Pools of presets picked at random by randomAnimation, split by body type so each avatar
        /// only gets gender-appropriate idles.
        /// </summary>
        List<AvatarAnimationPreset> maleAnim, femaleAnim;


        public Start(Game game, Sound musicPlayer) {
            // A separate ContentManager over the game's services, rooted at "Content", owns these
            // assets; the Sound object is shared with the caller rather than created here.
            ContentManager content = new ContentManager(game.Services);

            content.RootDirectory = "Content";
            pointer = content.Load<Texture2D>("point");
            background = content.Load<Texture2D>("intro");
            oldpaper = content.Load<Texture2D>("oldpaper1");
            logo = content.Load<Texture2D>("logo");
            presstostart = content.Load<Texture2D>("pressAnyButton");
            menuMusic = musicPlayer;
            loadTheAvatars();


            Font1 = content.Load<SpriteFont>("h1");
            // Horizontal centre of a 1280-wide screen. Draw uses half the measured string as the
            // origin, so text is centred on this point.
            FontPos = new Vector2((1280 / 2f), 510);

            menuItems.Add(Game1.Mode.Main_Menu);

            screenSize.X = 1280f;
            screenSize.Y = 720f;

            // rand.Next(255) yields 0 to 254, so each channel stays in byte range.
            pointerCol = new Color((byte)rand.Next(255), (byte)rand.Next(255), (byte)rand.Next(255));

            maleAnim = new List<AvatarAnimationPreset>();
            maleAnim.Add(AvatarAnimationPreset.Celebrate);
            maleAnim.Add(AvatarAnimationPreset.Clap);
            maleAnim.Add(AvatarAnimationPreset.MaleIdleCheckHand);
            maleAnim.Add(AvatarAnimationPreset.MaleIdleLookAround);
            maleAnim.Add(AvatarAnimationPreset.MaleIdleShiftWeight);
            maleAnim.Add(AvatarAnimationPreset.MaleIdleStretch);
            maleAnim.Add(AvatarAnimationPreset.MaleLaugh);
            maleAnim.Add(AvatarAnimationPreset.MaleSurprised);
            maleAnim.Add(AvatarAnimationPreset.Wave);
            
            femaleAnim = new List<AvatarAnimationPreset>();
            femaleAnim.Add(AvatarAnimationPreset.Celebrate);
            femaleAnim.Add(AvatarAnimationPreset.Clap);
            femaleAnim.Add(AvatarAnimationPreset.Wave);
            femaleAnim.Add(AvatarAnimationPreset.FemaleIdleCheckNails);
            femaleAnim.Add(AvatarAnimationPreset.FemaleIdleFixShoe);
            femaleAnim.Add(AvatarAnimationPreset.FemaleIdleLookAround);
            femaleAnim.Add(AvatarAnimationPreset.FemaleIdleShiftWeight);
            femaleAnim.Add(AvatarAnimationPreset.FemaleLaugh);
            femaleAnim.Add(AvatarAnimationPreset.FemaleShocked);

        }

        /// <summary>
        /// Each avatar is created only while its description is null, so repeated calls keep
        /// existing avatars. The first starts with Clap and the second with Wave.
        /// </summary>
        private void loadTheAvatars() {
            if (avDesc == null)
            {
                avDesc = AvatarDescription.CreateRandom();
                avRenderer = new AvatarRenderer(avDesc);
                blendedAnimation = new LinkPop.AvatarAnimationBlendingSample.AvatarBlendedAnimation(new AvatarAnimation(AvatarAnimationPreset.Clap));
            }
            if (avDesc2 == null)
            {
                avDesc2 = AvatarDescription.CreateRandom();
                avRenderer2 = new AvatarRenderer(avDesc2);
                blendedAnimation2 = new LinkPop.AvatarAnimationBlendingSample.AvatarBlendedAnimation(new AvatarAnimation(AvatarAnimationPreset.Wave));
            }
        }

        public void resetTimer(){
            timer = 0f;
        }

        internal Game1.Mode Update(GameTime gameTime)
        {
            timer += (float)gameTime.ElapsedGameTime.TotalSeconds;

            j++;
            // When a clip finishes, a fresh blended animation is built from a random preset
            // matching that avatar's body type, so the avatars keep cycling animations.
            if (blendedAnimation.FinishedAnimation)
            {
                blendedAnimation = new LinkPop.AvatarAnimationBlendingSample.AvatarBlendedAnimation(new AvatarAnimation(randomAnimation(avDesc.BodyType)));
            }
            if (blendedAnimation2.FinishedAnimation)
            {
                blendedAnimation2 = new LinkPop.AvatarAnimationBlendingSample.AvatarBlendedAnimation(new AvatarAnimation(randomAnimation(avDesc2.BodyType)));
            }
            // Amplitude is 200/(2π) ≈ 31.8 pixels around y = 100 with a 200-frame period. At j =
            // 50, sin(π/2) = 1 gives ≈131.8; at j = 150 it gives ≈68.2.
            logoPosition = (float)(Math.Sin(2 * Math.PI * j / 200) * (200 / (2 * Math.PI))) + 100;

            // only show purchase button when in trial
            if (!Guide.IsTrialMode){
                menuItems.Remove(Game1.Mode.Purchase);
            }

            // increment cooloff timer
            if (buttonCoolOff <= 10)
            {
                // Adds frame time only while at or below 10 seconds.
                buttonCoolOff += (float)gameTime.ElapsedGameTime.TotalSeconds;
            }

            //update the controller and return any change of state
            Game1.Mode nextScreen = this.updateKeyboard((float)gameTime.ElapsedGameTime.TotalSeconds);

            // update music
            menuMusic.Update((float)gameTime.ElapsedGameTime.TotalSeconds);

            // An empty slot 0 starts the "LinkPopMenu" cue. A cue that has stopped is recreated
            // under its own name, so the music loops for as long as this screen updates.
            if (menuMusic.getCue(0) == null)
            {
                menuMusic.newCue(0, "LinkPopMenu");
            }
            else if (!menuMusic.getCue(0).IsPlaying)
            {
                string cueName = menuMusic.getCue(0).Name;
                menuMusic.newCue(0, cueName);
            }

            // Update avatar 
            if (avRenderer.IsLoaded)
            {
                // Animations only advance once the renderer reports loaded, so a clip does not run
                // ahead of an avatar that is not yet visible.
                blendedAnimation.Update(gameTime.ElapsedGameTime, false);
            }
            if (avRenderer2.IsLoaded)
            {
                blendedAnimation2.Update(gameTime.ElapsedGameTime, false);
            }
            return nextScreen;
        }

        /// <summary>
        /// Female avatars draw from femaleAnim and any other body type from maleAnim. The upper
        /// bound of rand.Next is exclusive, so the index is 0 to 8 for these nine-entry lists.
        /// </summary>
        private AvatarAnimationPreset randomAnimation(AvatarBodyType avatarBodyType) {
            if (avatarBodyType == AvatarBodyType.Female)
            {
                return femaleAnim[rand.Next(0, femaleAnim.Count)];
            }
            return maleAnim[rand.Next(0, maleAnim.Count)];
        }

        internal void Draw(SpriteBatch spriteBatch, float aspectRatio)
        {
            Draw(spriteBatch, message, aspectRatio);
        }

        /// <summary>
        /// Order sets layering: background, logo, prompt at y 500, a black copy of the text offset
        /// 3 pixels as a shadow under the white text, the paper overlay, and the avatars last on
        /// top.
        /// </summary>
        internal void Draw(SpriteBatch spriteBatch, String print, float aspectRatio)
        {

            spriteBatch.Draw(background, new Rectangle(0, 0, background.Width, background.Height), Color.White);

            // The logo is centred on a fixed 1280 width, with its top edge following logoPosition.
            spriteBatch.Draw(logo, new Rectangle(1280 / 2 - logo.Width / 2, (int)logoPosition, logo.Width, logo.Height), Color.White);
            spriteBatch.Draw(presstostart, new Rectangle(1280 / 2 - presstostart.Width / 2, 500, presstostart.Width, presstostart.Height), Color.White);
            Vector2 fontOrigin = Font1.MeasureString(print) / 2;
            Vector2 fontPosS = new Vector2(FontPos.X + 3, FontPos.Y + 3);
            spriteBatch.DrawString(Font1, print, fontPosS, Color.Black, 0, fontOrigin, 1.0f, SpriteEffects.None, 0.5f);
            spriteBatch.DrawString(Font1, print, FontPos, Color.White, 0, fontOrigin, 1.0f, SpriteEffects.None, 0.5f);

            // The overlay is tinted white with alpha 60 of 255, so it only lightly tints
            // everything drawn before it.
            spriteBatch.Draw(oldpaper, new Vector2(0, 0), new Color(Color.White, 60));

            drawTheAvatars(spriteBatch, aspectRatio);


        }

        /// <summary>
        /// Ending the batch flushes the sprites queued so far before the avatars render. Both
        /// avatars share one eye point but look at different targets, which places them apart on
        /// screen. The method finishes by calling Begin again, so the caller's own End still pairs
        /// up.
        /// </summary>
        private void drawTheAvatars(SpriteBatch spriteBatch, float aspectRatio) {
            // Render some avatars.
            spriteBatch.End();

            // Set the renderer states.
            spriteBatch.Begin();

            #region each Avatar
            // A 180-degree turn about Y spins the model half around before the view is applied.
            avRenderer.World = Matrix.CreateRotationY(MathHelper.ToRadians(180));
            avRenderer.Projection = Matrix.CreatePerspectiveFieldOfView(
                MathHelper.ToRadians(45),
                aspectRatio,
                .01f,
                200f);


            avRenderer.View =
                Matrix.CreateLookAt(new Vector3(0, 1f, 3f), new Vector3(1.2f, 0.8f, .2f), Vector3.Up);

            // draw the banner avatars
            avRenderer.Draw(blendedAnimation.BoneTransforms, blendedAnimation.Expression);

            avRenderer2.World = Matrix.CreateRotationY(MathHelper.ToRadians(180));
            avRenderer2.Projection = Matrix.CreatePerspectiveFieldOfView(
                MathHelper.ToRadians(45),
                aspectRatio,
                .01f,
                200f);


            avRenderer2.View =
                Matrix.CreateLookAt(new Vector3(0, 1f, 3f), new Vector3(-1.3f, 0.8f, -.2f), Vector3.Up);

            // draw the banner avatars
            avRenderer2.Draw(blendedAnimation2.BoneTransforms, blendedAnimation2.Expression);
            #endregion

            // Close the renderer states
            spriteBatch.End();

            spriteBatch.Begin();
        }

        /// <summary>
        /// Pads are checked in order One to Four, and the first pad with a qualifying button down
        /// wins that frame. Keyboard Z counts as player one. With only Z held, lastPressed finds no
        /// pad button down and falls back to A.
        /// </summary>
        private Game1.Mode updateKeyboard(float elapsed)
        {
            //update the game controller's state
            KeyboardState keyState = Keyboard.GetState();
            GamePadState aGamePad1 = GamePad.GetState(PlayerIndex.One);
            GamePadState aGamePad2 = GamePad.GetState(PlayerIndex.Two);
            GamePadState aGamePad3 = GamePad.GetState(PlayerIndex.Three);
            GamePadState aGamePad4 = GamePad.GetState(PlayerIndex.Four);

            //menu navigation delay, prevents quick menu movement due to time rendering complete button press
            if (timer > 1)
            {

                if (aGamePad1.IsButtonDown(Buttons.A) ||
                    aGamePad1.IsButtonDown(Buttons.B) ||
                    aGamePad1.IsButtonDown(Buttons.X) ||
                    aGamePad1.IsButtonDown(Buttons.Y) ||
                    aGamePad1.IsButtonDown(Buttons.Start) ||
                    keyState.IsKeyDown(Keys.Z))
                {
                    // Records the pad that started the game in the shared general state, for use
                    // after this screen.
                    general.controllerInUse = PlayerIndex.One;
                    this.lastButtonPressed = this.lastPressed(aGamePad1);
                    newSelection = true;
                    return Game1.Mode.Main_Menu;
                }

                if (aGamePad2.IsButtonDown(Buttons.A) ||
                    aGamePad2.IsButtonDown(Buttons.B) ||
                    aGamePad2.IsButtonDown(Buttons.X) ||
                    aGamePad2.IsButtonDown(Buttons.Y) ||
                    aGamePad2.IsButtonDown(Buttons.Start))
                {
                    general.controllerInUse = PlayerIndex.Two;
                    this.lastButtonPressed = this.lastPressed(aGamePad2);
                    newSelection = true;
                    return Game1.Mode.Main_Menu;
                }

                if (aGamePad3.IsButtonDown(Buttons.A) ||
                    aGamePad3.IsButtonDown(Buttons.B) ||
                    aGamePad3.IsButtonDown(Buttons.X) ||
                    aGamePad3.IsButtonDown(Buttons.Y) ||
                    aGamePad3.IsButtonDown(Buttons.Start))
                {
                    general.controllerInUse = PlayerIndex.Three;
                    this.lastButtonPressed = this.lastPressed(aGamePad3);
                    newSelection = true;
                    return Game1.Mode.Main_Menu;
                }

                if (aGamePad4.IsButtonDown(Buttons.A) ||
                    aGamePad4.IsButtonDown(Buttons.B) ||
                    aGamePad4.IsButtonDown(Buttons.X) ||
                    aGamePad4.IsButtonDown(Buttons.Y) ||
                    aGamePad4.IsButtonDown(Buttons.Start))
                {
                    general.controllerInUse = PlayerIndex.Four;
                    this.lastButtonPressed = this.lastPressed(aGamePad4);
                    newSelection = true;
                    return Game1.Mode.Main_Menu;
                }

                // Only pad one's right shoulder changes the message. It does not leave the screen,
                // and the text stays until this object is rebuilt.
                if (aGamePad1.IsButtonDown(Buttons.RightShoulder))
                {
                    message = "Press any button to start" + "\r\n" + "\r\n" + "   ...except that one!";
                }

            }

            // Also returned for the whole first second after resetTimer, whatever is pressed.
            return Game1.Mode.Start; // still current
        }

        /// <summary>
        /// Checks A, B, X, Y and Start in that order, so with A and Y both held it returns A. When
        /// none is down it returns A.
        /// </summary>
        private Buttons lastPressed(GamePadState aGamePad)
        {
            if (aGamePad.IsButtonDown(Buttons.A))
                return Buttons.A;
            else if (aGamePad.IsButtonDown(Buttons.B))
                return Buttons.B;
            else if (aGamePad.IsButtonDown(Buttons.X))
                return Buttons.X;
            else if (aGamePad.IsButtonDown(Buttons.Y))
                return Buttons.Y;
            else if (aGamePad.IsButtonDown(Buttons.Start))
                return Buttons.Start;
            else
                return Buttons.A;
        }

        /// <summary>
        /// Same priority as the GamePadState overload, but it reads the pad's current state itself
        /// from the player index.
        /// </summary>
        private Buttons lastPressed(PlayerIndex playerIndex)
        {
            GamePadState aGamePad = GamePad.GetState(playerIndex);

            if (aGamePad.IsButtonDown(Buttons.A))
                return Buttons.A;
            else if (aGamePad.IsButtonDown(Buttons.B))
                return Buttons.B;
            else if (aGamePad.IsButtonDown(Buttons.X))
                return Buttons.X;
            else if (aGamePad.IsButtonDown(Buttons.Y))
                return Buttons.Y;
            else if (aGamePad.IsButtonDown(Buttons.Start))
                return Buttons.Start;
            else
                return Buttons.A;
        }

        /// <summary>
        /// Restarts the cooldown count that Update advances up to just past 10 seconds.
        /// </summary>
        public void resetCooloff(){
            buttonCoolOff = 0f;
        }

    }

}
