/*
 * Pins down game rules by setting up a game state directly and asserting the result in the game's
 * private fields. Each test starts a mode through GameRun, then writes fields such as level,
 * stage, lives or a forced chain so the rule under test is reached without real play. Several
 * tests leave trial mode so the full game's modes and its ending are open. Until conditions with a
 * count bound the waits for stages to finish.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace LinkPop.Tests
{
    /// <summary>Rules that the jobs rest on, where the code once gave a wrong result.</summary>
    public class SlipTests
    {
        [Fact]
        public void InStageAttackEveryColumnRecordsTheColourAtItsLeft()
        {
            GameRun.Play(run => Script(run));

            static IEnumerable Script(GameRun run)
            {
                yield return run.StartLevelOne(0, 1, Game1.Mode.Stage_Attack);
                PuzzleLink game = run.Field<PuzzleLink>("puzzleLink");
                // The level's countdown must end before the grid is settled and read.
                yield return run.Until(() => !GameRun.Field<bool>(game, "isLevelStart"), "the countdown", 20);
                PuzzleBlock[,] grid = GameRun.Field<PuzzleBlock[,]>(game, "grid");
                // Dropping the blocks first settles every column, so the colourAtLeft values
                // compared below are final.
                game.DropDownBlocks(grid, null);
                int checkedRows = 0;
                for (int j = 0; j < 10; j++)
                {
                    if (grid[0, j] != null && grid[1, j] != null)
                    {
                        Assert.Equal(grid[0, j].colour, grid[1, j].colourAtLeft);
                        checkedRows++;
                    }
                }
                // At least one row must have had blocks in both of the first two columns,
                // otherwise the loop checked nothing and the test would pass for no reason.
                Assert.True(checkedRows > 0);
            }
        }

        [Fact]
        public void InTwoPlayerPunishmentsAddUpLevelsStayLockedAndPlayerTwoWaitsForTheCountdown()
        {
            GameRun.Play(run => Script(run));

            static IEnumerable Script(GameRun run)
            {
                yield return run.ToMenu();
                // The unlocked-level count is taken before the two-player game, and must match
                // once it has started.
                int unlocked = general.unlockedLevels;
                Guide.SimulateTrialMode = false;
                yield return run.PickMenu(1, 2);
                yield return run.Until(() => run.Mode == Game1.Mode.Player_Select, "player select");
                yield return run.Press(Buttons.A);
                yield return run.Until(() => run.Mode == Game1.Mode.Two_Player, "a two player game");
                TwoPlayer game = run.Field<TwoPlayer>("twoPlayer");
                Assert.Equal(unlocked, general.unlockedLevels);

                GamerServicesComponent.SetVirtualButton(PlayerIndex.Two, Buttons.A, true);
                // Pad two's A is held until the game records it. The level is still starting at
                // that point, and grid2 has gained no connector, so the press did not act during
                // the countdown.
                yield return run.Until(() => GameRun.Field<Buttons>(game, "lastButtonPressed") == Buttons.A, "player two's press");
                Assert.True(GameRun.Field<bool>(game, "isLevelStart"));
                GamerServicesComponent.SetVirtualButton(PlayerIndex.Two, Buttons.A, false);
                Assert.DoesNotContain(game.grid2.Cast<PuzzleBlock>(), b => b != null && b.isConnector);

                // a chain of 8 from each side: 7 lines, as 3, 3 and 1
                typeof(PuzzleLink).GetField("punishToTheForceOf", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(game, 8);
                game.multiplierPlayerTwo = 8;
                // One frame lets the game turn both forces into punishment lists, one per side.
                yield return run.Wait(1);
                Assert.Equal(new[] { 3, 3, 1 }, game.punishments2);
                Assert.Equal(new[] { 3, 3, 1 }, game.punishments);
            }
        }

        [Fact]
        public void EndlessReachingLevelSevenGoesToTheEnding()
        {
            GameRun.Play(run => Script(run));

            static IEnumerable Script(GameRun run)
            {
                yield return run.ToMenu();
                Guide.SimulateTrialMode = false;
                yield return run.PickMenu(1, 1);
                yield return run.Until(() => run.Mode == Game1.Mode.Endless, "endless");
                // Lines served are set directly, and the game alone must then move from Endless to
                // the ending.
                run.Field<Endless>("endless").linesServed = 720;
                yield return run.Until(() => run.Mode == Game1.Mode.Ending, "the ending");
            }
        }

        [Fact]
        public void BombAttacksLastStageOfItsLastLevelGoesToTheEnding()
        {
            GameRun.Play(run => Script(run));

            static IEnumerable Script(GameRun run)
            {
                yield return run.StartLevelOne(0, 2, Game1.Mode.Bomb_Attack);
                Guide.SimulateTrialMode = false;
                BombAttack game = run.Field<BombAttack>("bombAttack");
                // Level, stage and completion are set directly, and the next A must then lead to
                // the ending.
                game.level = 6;
                game.stage = 4;
                game.isLevelComplete = true;
                yield return run.Until(() => game.isLevelFullyComplete, "the stage to finish", 30);
                yield return run.Press(Buttons.A);
                yield return run.Until(() => run.Mode == Game1.Mode.Ending, "the ending");
            }
        }

        [Fact]
        public void BombAttacksThirdStageIsNotTheLevelsLastAndRestartWaitsAfterGameOver()
        {
            GameRun.Play(run => Script(run));

            static IEnumerable Script(GameRun run)
            {
                yield return run.StartLevelOne(0, 2, Game1.Mode.Bomb_Attack);
                BombAttack game = run.Field<BombAttack>("bombAttack");
                // The background must first fade below 62, so the later reading of 200 to 201
                // reflects the stage end, not the level start.
                yield return run.Until(() => GameRun.Field<int>(game, "bgOpacity") < 62, "the background to fade", 30);
                game.stage = 3;
                game.isLevelComplete = true;
                yield return run.Until(() => game.isLevelFullyComplete, "the stage to finish", 30);
                yield return run.Wait(120);
                // only the last stage of a level fades the board out fully
                Assert.InRange(GameRun.Field<int>(game, "bgOpacity"), 200, 201);

                yield return run.Press(Buttons.A);
                // Setting lives to 0 through reflection forces game over without play.
                GameRun.SetField(game, "lives", 0);
                yield return run.Until(() => game.isGameOver, "game over");
                // A press straight after game over must not restart; the game stays over until 2.2
                // seconds past gameOverTime have elapsed, after which A clears it.
                yield return run.Press(Buttons.A, PlayerIndex.One, 3);
                Assert.True(game.isGameOver);
                yield return run.Until(() => System.DateTime.Now > game.gameOverTime.AddSeconds(2.2), "the restart wait", 30);
                yield return run.Press(Buttons.A);
                Assert.False(game.isGameOver);
            }
        }

        [Fact]
        public void HighScoreUpScrollsOneRowAPress()
        {
            GameRun.Play(run => Script(run));

            static IEnumerable Script(GameRun run)
            {
                yield return run.ToMenu();
                HighScores scores = run.Field<HighScores>("highScores");
                for (int i = 0; i < 5; i++)
                    scores.addScore(i, System.DateTime.Now, Game1.Mode.Stage_Attack);
                yield return run.PickMenu(2, 0);
                yield return run.Until(() => run.Mode == Game1.Mode.High_Score, "the high scores");
                // held for 0.4 seconds, under the 0.7 after which a held press repeats
                GamerServicesComponent.SetVirtualButton(PlayerIndex.One, Buttons.DPadUp, true);
                yield return run.Until(() => GameRun.Field<float>(scores, "mButtonHeldElapsed") > 0.4f, "a held Up");
                GamerServicesComponent.SetVirtualButton(PlayerIndex.One, Buttons.DPadUp, false);
                Assert.Equal(1, GameRun.Field<int>(scores, "posInTable"));
            }
        }

        [Fact]
        public void EachInstructionSelectButtonShowsTheModeItOpens()
        {
            GameRun.Play(run => Script(run));

            static IEnumerable Script(GameRun run)
            {
                yield return run.ToMenu();
                InstructionSelect select = run.Field<InstructionSelect>("instructionSelect");
                string[] buttons = GameRun.Field<List<Texture2D>>(select, "menuGraphics").Select(t => t.Name).ToArray();
                Assert.Equal(new[] { "stageButton", "lineButton", "bombButton", "diceButton", "endlessButton" }, buttons);
                // Only the first five menu items are compared, in the same order as the button
                // textures, so each button's texture matches the mode it opens.
                Assert.Equal(new[] { "Stage Attack", "Line Attack", "Bomb Attack", "Dice Attack", "Endless Attack" }, GameRun.Field<List<string>>(select, "menuItems").Take(5));
            }
        }
    }
}
