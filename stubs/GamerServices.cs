// Stand-in for the Xbox 360's Xbox Live sign-in and Guide services, which do not exist on this
// platform: one local profile (named after this machine's user) signs in on every pad, the Guide's
// storage selector and message box answer at once, and the game always runs as a trial unless a
// test clears Guide.SimulateTrialMode. The component also stands in for the pads that are always
// plugged into the console: when none is connected it attaches two SDL virtual game controllers.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// Runs the Guide's answered callbacks on the game's thread, and provides virtual pads when no
    /// real one is plugged in.
    /// </summary>
    public class GamerServicesComponent : GameComponent
    {
        [DllImport("libSDL2-2.0.so.0")]
        static extern int SDL_JoystickAttachVirtual(int type, int naxes, int nbuttons, int nhats);
        [DllImport("libSDL2-2.0.so.0")]
        static extern IntPtr SDL_JoystickOpen(int deviceIndex);
        [DllImport("libSDL2-2.0.so.0")]
        static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);

        // Virtual joysticks in attach order: index 0 becomes pad One, index 1 pad Two.
        static List<IntPtr> virtualPads = new List<IntPtr>();

        public GamerServicesComponent(Game game)
            : base(game)
        {
        }

        public override void Initialize()
        {
            // SDL is already running here (MonoGame starts it before Game.Initialize); MonoGame
            // picks the new controllers up from SDL's device events over the next frames.
            if (!GamePad.GetState(PlayerIndex.One).IsConnected)
            {
                virtualPads.Clear();
                for (int i = 0; i < 2; i++)
                    virtualPads.Add(SDL_JoystickOpen(SDL_JoystickAttachVirtual(1 /*SDL_JOYSTICK_TYPE_GAMECONTROLLER*/, 6, 15, 1)));
            }
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            Guide.RunCallbacks();
            base.Update(gameTime);
        }

        /// <summary>
        /// Presses or releases a button of a virtual pad (for tests); MonoGame reads it on the next
        /// frame. Only pads One and Two exist, and only when no real pad was plugged in at start.
        /// </summary>
        public static void SetVirtualButton(PlayerIndex player, Buttons button, bool pressed)
        {
            int sdlButton;
            switch (button)
            {
                case Buttons.A: sdlButton = 0; break;
                case Buttons.B: sdlButton = 1; break;
                case Buttons.X: sdlButton = 2; break;
                case Buttons.Y: sdlButton = 3; break;
                case Buttons.Back: sdlButton = 4; break;
                case Buttons.Start: sdlButton = 6; break;
                case Buttons.LeftShoulder: sdlButton = 9; break;
                case Buttons.RightShoulder: sdlButton = 10; break;
                case Buttons.DPadUp: sdlButton = 11; break;
                case Buttons.DPadDown: sdlButton = 12; break;
                case Buttons.DPadLeft: sdlButton = 13; break;
                case Buttons.DPadRight: sdlButton = 14; break;
                default: throw new ArgumentException("No virtual button for " + button);
            }
            SDL_JoystickSetVirtualButton(virtualPads[(int)player], sdlButton, (byte)(pressed ? 1 : 0));
        }
    }

    public abstract class Gamer
    {
        static SignedInGamerCollection signedInGamers = new SignedInGamerCollection();

        public string Gamertag { get; internal set; }

        /// <summary>The profiles signed in on this machine, by pad.</summary>
        public static SignedInGamerCollection SignedInGamers
        {
            get { return signedInGamers; }
        }
    }

    public class SignedInGamer : Gamer
    {
        GamerPresence presence = new GamerPresence();

        public AvatarDescription Avatar { get; internal set; }

        public GamerPresence Presence
        {
            get { return presence; }
        }
    }

    public class SignedInGamerCollection
    {
        SignedInGamer[] gamers = new SignedInGamer[4];

        /// <summary>The gamer signed in on that pad, or null when nobody is.</summary>
        public SignedInGamer this[PlayerIndex index]
        {
            get { return gamers[(int)index]; }
            internal set { gamers[(int)index] = value; }
        }

        public int Count
        {
            get
            {
                int count = 0;
                foreach (SignedInGamer gamer in gamers)
                    if (gamer != null)
                        count++;
                return count;
            }
        }
    }

    /// <summary>What friends would see the gamer doing; kept, shown nowhere.</summary>
    public class GamerPresence
    {
        public GamerPresenceMode PresenceMode { get; set; }
    }

    // The game only sets modes by number.
    public enum GamerPresenceMode
    {
        None
    }

    public enum MessageBoxIcon
    {
        Alert
    }

    public class GuideAlreadyVisibleException : Exception
    {
    }

    public static class Guide
    {
        // Answers waiting for the next GamerServicesComponent.Update, as the console's Guide
        // answers after the call that opened it has returned.
        static List<GuideResult> pending = new List<GuideResult>();

        /// <summary>
        /// Nothing here has been bought: the game is a trial unless a test sets this to false.
        /// </summary>
        public static bool SimulateTrialMode { get; set; } = true;

        public static bool IsTrialMode
        {
            get { return SimulateTrialMode; }
        }

        /// <summary>No Guide screen is ever left open.</summary>
        public static bool IsVisible
        {
            get { return false; }
        }

        /// <summary>
        /// Signs this machine's user in at once on every pad, since the call does not say which pad
        /// asked.
        /// </summary>
        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
            if (Gamer.SignedInGamers[PlayerIndex.One] == null)
            {
                SignedInGamer gamer = new SignedInGamer();
                gamer.Gamertag = Environment.UserName;
                gamer.Avatar = AvatarDescription.CreateRandom();
                for (PlayerIndex pad = PlayerIndex.One; pad <= PlayerIndex.Four; pad++)
                    Gamer.SignedInGamers[pad] = gamer;
            }
        }

        /// <summary>There is no marketplace: the game stays unpaid.</summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
        }

        /// <summary>Chooses the folder device; the callback runs on the next component update.</summary>
        public static IAsyncResult BeginShowStorageDeviceSelector(AsyncCallback callback, object state)
        {
            return answer(new StorageDevice(), callback, state);
        }

        public static StorageDevice EndShowStorageDeviceSelector(IAsyncResult result)
        {
            return (StorageDevice)((GuideResult)result).Result;
        }

        /// <summary>Answers with the focused button; the callback runs on the next component update.</summary>
        public static IAsyncResult BeginShowMessageBox(PlayerIndex player, string title, string text, IEnumerable<string> buttons, int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            return answer((int?)focusButton, callback, state);
        }

        public static int? EndShowMessageBox(IAsyncResult result)
        {
            return (int?)((GuideResult)result).Result;
        }

        static IAsyncResult answer(object value, AsyncCallback callback, object state)
        {
            GuideResult result = new GuideResult(value, callback, state);
            pending.Add(result);
            return result;
        }

        internal static void RunCallbacks()
        {
            List<GuideResult> answered = new List<GuideResult>(pending);
            pending.Clear();
            foreach (GuideResult result in answered)
                if (result.Callback != null)
                    result.Callback(result);
        }

        class GuideResult : IAsyncResult
        {
            public readonly object Result;
            public readonly AsyncCallback Callback;
            readonly object state;

            public GuideResult(object result, AsyncCallback callback, object state)
            {
                Result = result;
                Callback = callback;
                this.state = state;
            }

            public object AsyncState { get { return state; } }
            public WaitHandle AsyncWaitHandle { get { return new ManualResetEvent(true); } }
            public bool CompletedSynchronously { get { return false; } }
            public bool IsCompleted { get { return true; } }
        }
    }
}
