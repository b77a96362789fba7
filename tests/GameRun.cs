using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LinkPop.Tests
{
    /// <summary>
    /// Runs Game1 through MonoGame's own loop, as Program.Main does, and steps a test script once a
    /// frame after the game's own Update. A script yields null to wait a frame, or another
    /// enumerable (Press, Until, ToMenu) to run it in place.
    /// </summary>
    public class GameRun
    {
        public Game1 Game;
        public int Frame;
        public string Storage;

        [DllImport("libc")]
        static extern int setenv(string name, string value, int overwrite);

        static GameRun()
        {
            // Mesa's GLX crashes when a second SDL window opens in the same process; EGL does not.
            setenv("SDL_VIDEO_X11_FORCE_EGL", "1", 1);
        }

        public static void Play(Func<GameRun, IEnumerable> script, string storage = null, int maxFrames = 60 * 90)
        {
            typeof(general).TypeInitializer.Invoke(null, null);
            Guide.SimulateTrialMode = true;
            GameRun run = new GameRun();
            run.Storage = storage ?? Directory.CreateTempSubdirectory("linkpop").FullName;
            Environment.SetEnvironmentVariable("LINKPOP_STORAGE", run.Storage);
            using (run.Game = new Game1())
            {
                Stack<IEnumerator> steps = new Stack<IEnumerator>();
                steps.Push(script(run).GetEnumerator());
                run.Game.Components.Add(new Stepper(run, steps, maxFrames));
                run.Game.Run();
                Assert.True(steps.Count == 0, "the game ended before the script did");
            }
        }

        class Stepper : GameComponent
        {
            GameRun run;
            Stack<IEnumerator> steps;
            int maxFrames;

            public Stepper(GameRun run, Stack<IEnumerator> steps, int maxFrames) : base(run.Game)
            {
                this.run = run;
                this.steps = steps;
                this.maxFrames = maxFrames;
                UpdateOrder = int.MaxValue;
            }

            public override void Update(GameTime gameTime)
            {
                run.Frame++;
                if (run.Frame > maxFrames)
                    throw new TimeoutException("the script did not finish in " + maxFrames + " frames");
                while (steps.Count > 0)
                {
                    if (!steps.Peek().MoveNext())
                    {
                        steps.Pop();
                        continue;
                    }
                    if (steps.Peek().Current is IEnumerable inner)
                    {
                        steps.Push(inner.GetEnumerator());
                        continue;
                    }
                    return;
                }
                Game.Exit();
            }
        }

        public Game1.Mode Mode
        {
            get { return Field<Game1.Mode>(Game, "currentMode"); }
        }

        /// <summary>A private field of the game or one of its screens, as the game holds it.</summary>
        public static T Field<T>(object owner, string name)
        {
            for (Type t = owner.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                if (f != null)
                    return (T)f.GetValue(owner);
            }
            throw new MissingFieldException(owner.GetType().Name, name);
        }

        public T Field<T>(string name)
        {
            return Field<T>(Game, name);
        }

        public static void SetField(object owner, string name, object value)
        {
            for (Type t = owner.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (f != null)
                {
                    f.SetValue(owner, value);
                    return;
                }
            }
            throw new MissingFieldException(owner.GetType().Name, name);
        }

        /// <summary>Holds a virtual pad's button down for a few frames, then lets it go.</summary>
        public IEnumerable Press(Buttons button, PlayerIndex pad = PlayerIndex.One, int frames = 8)
        {
            GamerServicesComponent.SetVirtualButton(pad, button, true);
            for (int i = 0; i < frames; i++)
                yield return null;
            GamerServicesComponent.SetVirtualButton(pad, button, false);
            for (int i = 0; i < frames; i++)
                yield return null;
        }

        /// <summary>Waits until the condition holds; fails after the given seconds of frames.</summary>
        public IEnumerable Until(Func<bool> condition, string what, float seconds = 10)
        {
            int frames = 0;
            while (!condition())
            {
                if (++frames > seconds * 60)
                    throw new TimeoutException("waited for " + what + "; mode is " + Mode);
                yield return null;
            }
        }

        /// <summary>From the start of the program: past the intro, A at the start screen, scores loaded, main menu.</summary>
        public IEnumerable ToMenu()
        {
            yield return Until(() => Mode == Game1.Mode.Start, "the start screen", 20);
            yield return Press(Buttons.A);
            yield return Until(() => Mode == Game1.Mode.Main_Menu && !Field<HighScores>("highScores").loadMoreScores, "the main menu", 20);
            yield return Wait(10);
        }

        /// <summary>Moves the menu cursor with the pad to the item at row, column and selects it.</summary>
        public IEnumerable PickMenu(int row, int column)
        {
            Menu menu = Field<Menu>("mainMenu");
            while (Field<int>(menu, "selectedrow") != row)
                yield return Press(Buttons.DPadDown);
            while (Field<int>(menu, "selectedcolumn") != column)
                yield return Press(Buttons.DPadRight);
            yield return Press(Buttons.A);
        }

        public IEnumerable Wait(int frames)
        {
            for (int i = 0; i < frames; i++)
                yield return null;
        }
    }
}
