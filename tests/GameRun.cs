using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Diagnostics;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LinkPop.Tests
{
    /// <summary>
    /// Runs Game1 through MonoGame's own loop, as Program.Main does, and steps a test script once a
    /// drawn frame (the pads are read once a drawn frame, however many updates it takes). A script yields null to wait a frame, or another
    /// enumerable (Press, Until, ToMenu) to run it in place.
    /// </summary>
    public class GameRun
    {
        public Game1 Game;
        public int Frame;
        public string Storage;

        // Set in a child process, which runs only the Play call with this number.
        static int childPlay = -1;
        static int playsSeen;
        static MethodBase playingTest;

        class ChildDone : Exception { }

        /// <summary>
        /// Plays the script in a new Game1 on the given storage folder (a new one if null). Where
        /// the script expects the game to close itself, the game must end before the script does.
        /// Each run is a process of its own, as each start of the program is: MonoGame's sound and
        /// GL contexts do not come back for a second game in one process.
        /// </summary>
        public static void Play(Func<GameRun, IEnumerable> script, string storage = null, bool gameEndsItself = false, int maxFrames = 60 * 120)
        {
            if (childPlay < 0)
            {
                MethodBase test = new StackTrace().GetFrames().Select(f => f.GetMethod()).First(m => m.GetCustomAttribute<FactAttribute>() != null);
                if (test != playingTest)
                    playsSeen = 0;
                playingTest = test;
                ProcessStartInfo start = new ProcessStartInfo("dotnet");
                foreach (string arg in new[] { "exec", typeof(GameRun).Assembly.Location, test.DeclaringType.FullName, test.Name, playsSeen++.ToString() })
                    start.ArgumentList.Add(arg);
                start.Environment["LINKPOP_STORAGE"] = storage ?? Directory.CreateTempSubdirectory("linkpop").FullName;
                start.RedirectStandardError = true;
                using (Process child = Process.Start(start))
                {
                    string errors = child.StandardError.ReadToEnd();
                    child.WaitForExit();
                    Assert.True(child.ExitCode == 0, "exit code " + child.ExitCode + ": " + errors);
                }
                return;
            }
            if (playsSeen++ != childPlay)
                return;
            GameRun run = new GameRun();
            using (run.Game = new Game1())
            {
                Stack<IEnumerator> steps = new Stack<IEnumerator>();
                steps.Push(script(run).GetEnumerator());
                run.Game.Components.Add(new Stepper(run, steps, maxFrames));
                run.Game.Run();
                Assert.True(gameEndsItself == (steps.Count > 0), gameEndsItself ? "the game did not close itself" : "the game ended before the script did");
            }
            throw new ChildDone();
        }

        /// <summary>A child process: runs one test method up to and through its Play call numbered args[2].</summary>
        public static int Main(string[] args)
        {
            childPlay = int.Parse(args[2]);
            Type type = typeof(GameRun).Assembly.GetType(args[0]);
            try
            {
                type.GetMethod(args[1]).Invoke(Activator.CreateInstance(type), null);
            }
            catch (TargetInvocationException e) when (e.InnerException is ChildDone)
            {
            }
            catch (TargetInvocationException e)
            {
                Console.Error.WriteLine(e.InnerException);
                return 1;
            }
            return 0;
        }

        class Stepper : DrawableGameComponent
        {
            GameRun run;
            Stack<IEnumerator> steps;
            int maxFrames;

            public Stepper(GameRun run, Stack<IEnumerator> steps, int maxFrames) : base(run.Game)
            {
                this.run = run;
                this.steps = steps;
                this.maxFrames = maxFrames;
                DrawOrder = int.MaxValue;
            }

            public override void Draw(GameTime gameTime)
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

        /// <summary>
        /// Holds a keyboard key down, through the key list the window keeps, until the game has
        /// acted on it if a condition is given, then for some frames more, then lets it go.
        /// </summary>
        public IEnumerable PressKey(Keys key, int frames = 8, Func<bool> acted = null)
        {
            List<Keys> keys = (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            keys.Add(key);
            if (acted != null)
                yield return Until(acted, "the game to act on " + key);
            yield return Wait(frames);
            keys.Remove(key);
            yield return Wait(8);
        }

        /// <summary>How many near-white pixels the frame just drawn has in the area.</summary>
        public int WhitePixels(Rectangle area)
        {
            Color[] pixels = new Color[area.Width * area.Height];
            Game.GraphicsDevice.GetBackBufferData(area, pixels, 0, pixels.Length);
            return pixels.Count(p => p.R > 230 && p.G > 230 && p.B > 230);
        }

        /// <summary>
        /// Holds a button until the game has acted on it, then lets it go: in play the game repeats
        /// a press held past 0.2 seconds, and some screens read input only now and then.
        /// </summary>
        public IEnumerable Hold(Buttons button, Func<bool> done, string what)
        {
            GamerServicesComponent.SetVirtualButton(PlayerIndex.One, button, true);
            yield return Until(done, what, 3);
            GamerServicesComponent.SetVirtualButton(PlayerIndex.One, button, false);
            yield return Wait(4);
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

        /// <summary>From the start of the program: past the intro, A on the pad at the start screen, scores loaded, main menu.</summary>
        public IEnumerable ToMenu(PlayerIndex pad = PlayerIndex.One)
        {
            yield return Until(() => Mode == Game1.Mode.Start, "the start screen", 20);
            yield return Wait(70);
            yield return Press(Buttons.A, pad);
            yield return Until(() => Mode == Game1.Mode.Main_Menu && !Field<HighScores>("highScores").loadMoreScores, "the main menu", 20);
            yield return Wait(10);
        }

        /// <summary>From the start of the program to level 1 of the mode at row, column of the menu, the tutorial taken as played.</summary>
        public IEnumerable StartLevelOne(int row, int column, Game1.Mode mode)
        {
            yield return ToMenu();
            general.playedTutorial = true;
            yield return PickMenu(row, column);
            yield return Until(() => Mode == Game1.Mode.Level_Select, "level select");
            yield return Press(Buttons.A);
            yield return Until(() => Mode == mode, mode.ToString());
        }

        /// <summary>Moves the menu cursor with the pad to the item at row, column and selects it.</summary>
        public IEnumerable PickMenu(int row, int column)
        {
            Menu menu = Field<Menu>("mainMenu");
            while (Field<int>(menu, "selectedrow") != row)
                yield return Press(Field<int>(menu, "selectedrow") > row ? Buttons.DPadUp : Buttons.DPadDown);
            while (Field<int>(menu, "selectedcolumn") != column)
                yield return Press(Field<int>(menu, "selectedcolumn") > column ? Buttons.DPadLeft : Buttons.DPadRight);
            yield return Press(Buttons.A);
        }

        /// <summary>Opens the pause menu of a running game with Start and picks the item with the wanted action.</summary>
        public IEnumerable PickPause(PuzzleLink game, PauseMenu.action wanted)
        {
            PauseMenu pause = Field<PauseMenu>(game, "pause");
            if (!pause.show)
                yield return Press(Buttons.Start);
            yield return PickIn(pause, wanted);
        }

        /// <summary>Moves right through a pause or game-over menu to the wanted action and picks it.</summary>
        public IEnumerable PickIn(PauseMenu menu, PauseMenu.action wanted)
        {
            while (Field<List<PauseMenu.action>>(menu, "menuAction")[Field<int>(menu, "selectedItem")] != wanted)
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
