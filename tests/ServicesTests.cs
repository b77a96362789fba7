/*
 * Checks sign-in, saved storage and the Guide's purchase screen as reached from the game's start.
 * The high-score test passes one temporary directory to two separate runs, so the second run can
 * only see the score through what the first run stored there. The other tests start from a given
 * pad or leave through the purchase screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace LinkPop.Tests
{
    /// <summary>Sign-in, storage and the Guide's dialogs, as the game reaches them from its start.</summary>
    public class ServicesTests
    {
        [Fact]
        public void AScoreMadeInOneRunIsInTheTableAfterARestart()
        {
            // A fresh temporary directory keeps the saved table apart from other runs.
            string storage = Directory.CreateTempSubdirectory("linkpop").FullName;
            GameRun.Play(run => PlayAndQuit(run), storage);
            GameRun.Play(run => LookAtTheTable(run), storage);

            static IEnumerable PlayAndQuit(GameRun run)
            {
                yield return run.StartLevelOne(0, 1, Game1.Mode.Stage_Attack);
                yield return run.Wait(30);
                yield return run.PickPause(run.Field<PuzzleLink>("puzzleLink"), PauseMenu.action.Quit_To_Menu);
                yield return run.Until(() => run.Mode == Game1.Mode.Main_Menu, "the menu");
                // The run stays on the menu for 60 more frames after quitting before it ends.
                yield return run.Wait(60);
            }

            static IEnumerable LookAtTheTable(GameRun run)
            {
                yield return run.ToMenu();
                List<Score> scores = GameRun.Field<List<Score>>(run.Field<HighScores>("highScores"), "scores");
                // the tables' own seeded entries are dated year 1
                Assert.Contains(scores, s => s.tag == Environment.UserName && s.time.Year == DateTime.Now.Year);
            }
        }

        [Fact]
        public void APressOnPadTwoAtTheStartScreenSignsInAndStaysOnTheMainMenu()
        {
            GameRun.Play(run => Script(run));

            static IEnumerable Script(GameRun run)
            {
                // Pad two makes the start-screen press, so the game must adopt pad two as the
                // controller in use.
                yield return run.ToMenu(PlayerIndex.Two);
                yield return run.Wait(60);
                Assert.Equal(Game1.Mode.Main_Menu, run.Mode);
                Assert.Equal(PlayerIndex.Two, general.controllerInUse);
            }
        }

        [Fact]
        public void QuitFromTheMenuInTrialShowsThePurchaseScreenAndLeavingItClosesTheGame()
        {
            // Play is told the game ends itself, since backing out of this purchase screen closes
            // the game.
            GameRun.Play(run => Script(run), gameEndsItself: true);

            static IEnumerable Script(GameRun run)
            {
                yield return run.ToMenu();
                yield return run.PickMenu(2, 3);
                yield return run.Until(() => run.Mode == Game1.Mode.Purchase, "the purchase screen");
                // The purchase screen records Quit as the mode it was opened from, which is why B
                // then closes the game rather than returning to the menu.
                Assert.Equal(Game1.Mode.Quit, run.Field<PurchaseScreen>("purchase").startMode);
                yield return run.Wait(30);
                yield return run.Press(Buttons.B);
                yield return run.Wait(120);
            }
        }
    }
}
