/*
 * Drives the game through its non-play screens and checks which mode it lands in after each press.
 * Each test hands an iterator script to GameRun.Play, and every yielded step (a press, a held
 * button, a wait or an Until condition) runs before the script resumes. The script reads the
 * game's mode and private fields through GameRun between steps. Some scripts set shared statics
 * such as general.playedTutorial or Guide.SimulateTrialMode first, so the menu leads where the
 * test expects.
 */
using System.Collections;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace LinkPop.Tests
{
    /// <summary>The instruction select, tutorial, purchase screen, player select, credits and ending, reached through Game1.</summary>
    public class ScreenTests
    {
        [Fact]
        public void InTrialEndlessShowsThePurchaseScreenWhichNeitherUnlocksNorStartsIt()
        {
            GameRun.Play(run => Script(run));

            static IEnumerable Script(GameRun run)
            {
                yield return run.ToMenu();
                yield return run.PickMenu(1, 1);
                yield return run.Until(() => run.Mode == Game1.Mode.Purchase, "the purchase screen");
                // Pressing A here must leave both the mode and trial mode unchanged; the 20-frame
                // wait gives a purchase or a mode change time to show before the asserts.
                yield return run.Press(Buttons.A);
                yield return run.Wait(20);
                Assert.Equal(Game1.Mode.Purchase, run.Mode);
                Assert.True(Guide.IsTrialMode);
                yield return run.Press(Buttons.B);
                // B backs out to the menu. The extra 30 frames then confirm the game settles there
                // and is not sent on into the mode that was picked.
                yield return run.Until(() => run.Mode == Game1.Mode.Main_Menu, "the menu");
                yield return run.Wait(30);
                Assert.Equal(Game1.Mode.Main_Menu, run.Mode);
            }
        }

        [Fact]
        public void TheInstructionSelectTakesNoKeyStillHeldFromTheMenuAndAModesTutorialCanBeDeclinedBackToIt()
        {
            GameRun.Play(run => Script(run));

            static IEnumerable Script(GameRun run)
            {
                yield return run.ToMenu();
                // With the tutorial marked as played, picking a mode does not open the tutorial,
                // so this pick lands on the instruction select.
                general.playedTutorial = true;
                yield return run.PickMenu(2, 1);
                yield return run.Until(() => run.Mode == Game1.Mode.Instruction_Select, "the instruction select");
                // Waiting 40 frames before B lets the new screen take input, so B is read as a
                // fresh press there.
                yield return run.Wait(40);
                yield return run.Press(Buttons.B);
                yield return run.Until(() => run.Mode == Game1.Mode.Main_Menu, "the menu");
                yield return run.Wait(30);
                // The keyboard key is pressed until the instruction select is open again; the
                // following 40-frame wait and assert show that the key, still held on arrival,
                // picked nothing there.
                yield return run.PressKey(Keys.Z, 8, () => run.Mode == Game1.Mode.Instruction_Select);
                yield return run.Wait(40);
                Assert.Equal(Game1.Mode.Instruction_Select, run.Mode);
                yield return run.Press(Buttons.A);
                yield return run.Until(() => run.Mode == Game1.Mode.Tutorial, "the tutorial");
                yield return run.Wait(30);
                // no to the general lessons, then no to the mode's
                Tutorial tutorial = run.Field<Tutorial>("tutorial");
                // Each answer is held until the tutorial's private state shows it took: first the
                // second option selected, then the follow-up question about the mode's own
                // lessons.
                yield return run.Hold(Buttons.DPadRight, () => GameRun.Field<int>(tutorial, "selectedMenuItem") == 1, "no selected");
                yield return run.Hold(Buttons.A, () => GameRun.Field<bool>(tutorial, "askingToPlayModeTutorial"), "the mode's question");
                // Answering this second question sends the game back to the instruction select
                // instead of into the tutorial.
                yield return run.Press(Buttons.A);
                yield return run.Until(() => run.Mode == Game1.Mode.Instruction_Select, "the instruction select again");
            }
        }

        [Fact]
        public void HoldingTheKeyboardsContinueKeyMovesTheTutorialOnOneText()
        {
            GameRun.Play(run => Script(run));

            static IEnumerable Script(GameRun run)
            {
                yield return run.ToMenu();
                yield return run.PickMenu(0, 1);
                yield return run.Until(() => run.Mode == Game1.Mode.Level_Select, "level select");
                yield return run.Press(Buttons.A);
                yield return run.Until(() => run.Mode == Game1.Mode.Tutorial, "the tutorial");
                Tutorial tutorial = run.Field<Tutorial>("tutorial");
                // The key is held only until the text index moves past zero; asserting exactly 1
                // shows that a held key advances one text and not one per frame.
                yield return run.PressKey(Keys.A, 5, () => GameRun.Field<int>(tutorial, "currentTexts") > 0);
                Assert.Equal(1, GameRun.Field<int>(tutorial, "currentTexts"));
            }
        }

        [Fact]
        public void TheMenuMusicStopsWhenLevelOneStartsIsHeardAgainAfterTheGameAndStopsWhenAVsCpuMatchStarts()
        {
            GameRun.Play(run => Script(run));

            static IEnumerable Script(GameRun run)
            {
                // Trial mode is turned off and the tutorial marked as played, so A on level select
                // starts level one directly.
                Guide.SimulateTrialMode = false;
                yield return run.ToMenu();
                general.playedTutorial = true;
                yield return run.PickMenu(0, 1);
                yield return run.Until(() => run.Mode == Game1.Mode.Level_Select, "level select");
                Sound music = run.Field<Sound>("soundPlayer");
                // The menu cue is forced to loop and restarted, so it would still be playing at
                // the assert below if starting the level did not stop it.
                LoopTheMenuMusic(music);
                yield return run.Press(Buttons.A);
                yield return run.Until(() => run.Mode == Game1.Mode.Stage_Attack, "level one");
                Assert.False(music.getCue(0).IsPlaying);
                yield return run.Wait(30);
                yield return run.PickPause(run.Field<PuzzleLink>("puzzleLink"), PauseMenu.action.Quit_To_Menu);
                yield return run.Until(() => run.Mode == Game1.Mode.Main_Menu, "the menu");
                yield return run.Wait(5);
                // After quitting to the menu, the cue's instance is back at full volume 1f.
                Assert.Equal(1f, GameRun.Field<SoundEffectInstance>(music.getCue(0), "instance").Volume);

                yield return run.PickMenu(1, 2);
                yield return run.Until(() => run.Mode == Game1.Mode.Player_Select, "player select");
                yield return run.Wait(30);
                // The cue is looped and restarted again, so the Vs CPU check below tests this
                // start and not the earlier stop.
                LoopTheMenuMusic(music);
                // Down is pressed until the player select's choice menu reports item 1, which this
                // test then confirms with A to reach Vs CPU.
                while (GameRun.Field<ChoiceMenu>(run.Field<PlayerSelect>("playerSelect"), "choices").selectedItem != 1)
                    yield return run.Press(Buttons.DPadDown, PlayerIndex.One, 12);
                yield return run.Press(Buttons.A, PlayerIndex.One, 12);
                yield return run.Until(() => run.Mode == Game1.Mode.Vs_CPU, "vs cpu");
                yield return run.Wait(30);
                Assert.False(music.getCue(0).IsPlaying);
            }

            // the placeholder cue is a blip; looped, it plays on as the menu's music does until stopped
            static void LoopTheMenuMusic(Sound music)
            {
                GameRun.Field<SoundEffectInstance>(music.getCue(0), "instance").IsLooped = true;
                music.stopCue(0);
                music.playCue(0);
            }
        }

        [Fact]
        public void TheMenusCreditsItemShowsTheCreditsAndReturns()
        {
            GameRun.Play(run => Script(run));

            static IEnumerable Script(GameRun run)
            {
                yield return run.ToMenu();
                // Trial mode is switched off only after reaching the menu and 5 more frames pass
                // before picking, so the menu sees the full game.
                Guide.SimulateTrialMode = false;
                yield return run.Wait(5);
                yield return run.PickMenu(2, 2);
                yield return run.Until(() => run.Mode == Game1.Mode.Credits, "the credits");
                // The credits run for 60 frames before B, so B lands as a press on the credits
                // screen.
                yield return run.Wait(60);
                yield return run.Press(Buttons.B);
                yield return run.Until(() => run.Mode == Game1.Mode.Main_Menu, "the menu");
            }
        }

        [Fact]
        public void CompletingStageAttacksLastLevelShowsTheEndingThenTheCreditsThenTheHighScores()
        {
            GameRun.Play(run => Script(run));

            static IEnumerable Script(GameRun run)
            {
                Guide.SimulateTrialMode = false;
                yield return run.StartLevelOne(0, 1, Game1.Mode.Stage_Attack);
                PuzzleLink game = run.Field<PuzzleLink>("puzzleLink");
                // Setting level, stage and completion directly skips play and makes the game
                // finish this stage as its last, within the 30 given to Until.
                game.level = 6;
                game.stage = 3;
                game.isLevelComplete = true;
                yield return run.Until(() => game.isLevelFullyComplete, "the level to finish", 30);
                yield return run.Press(Buttons.A);
                yield return run.Until(() => run.Mode == Game1.Mode.Ending, "the ending");
                // The 30-frame waits space the presses so each A lands on the screen just reached,
                // stepping ending, credits and high scores in turn.
                yield return run.Wait(30);
                yield return run.Press(Buttons.A);
                yield return run.Until(() => run.Mode == Game1.Mode.Credits, "the credits");
                yield return run.Wait(30);
                yield return run.Press(Buttons.A);
                yield return run.Until(() => run.Mode == Game1.Mode.High_Score, "the high scores");
            }
        }
    }
}
