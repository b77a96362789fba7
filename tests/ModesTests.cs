/*
 * Drives Line attack, Dice attack and Vs CPU through GameRun.Play scripts, each run in its own
 * child process, so static state such as Guide.SimulateTrialMode and the general fields starts
 * fresh for every test. A script reaches its mode through the menus with virtual pad presses. It
 * then uses reflection to read and overwrite the running game's boards, counters and private
 * fields, and waits frame by frame for the game to react. Each script must finish before the game
 * exits.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace LinkPop.Tests
{
    /// <summary>
    /// Line attack, Dice attack and Vs CPU, each entered through the menus as a player would.
    /// </summary>
    public class ModesTests
    {
        /// <summary>
        /// Reads a non-public instance property and casts it to int; a wrong name makes GetProperty
        /// return null and the call throw.
        /// </summary>
        static int Prop(object owner, string name)
        {
            return (int)owner.GetType().GetProperty(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        /// <summary>
        /// Waits up to Until's default of 10 seconds (600 frames) for isLevelStart to clear, so
        /// later input is not sent during READY, GO.
        /// </summary>
        static IEnumerable Countdown(GameRun run, PuzzleLink game)
        {
            return run.Until(() => !GameRun.Field<bool>(game, "isLevelStart"), "READY, GO");
        }

        /// <summary>
        /// Every empty cell with i in 0–8 and j in 0–9 gets the same block instance; cells with j =
        /// 10 keep what they hold.
        /// </summary>
        static void FillToTop(PuzzleLink game, PuzzleBlock block)
        {
            for (int i = 0; i < 9; i++)
                for (int j = 0; j < 10; j++)
                    if (game.grid[i, j] == null)
                        game.grid[i, j] = block;
        }

        [Fact]
        public void LineAttackCompletesWhenTheClearLinePassesTheBlocksAndEndsOffTheTop()
        {
            // Default arguments give a new temporary storage folder, so no saved progress or
            // unlocks carry over from another test.
            GameRun.Play(run => Script(run));

            IEnumerable Script(GameRun run)
            {
                yield return run.StartLevelOne(0, 0, Game1.Mode.Line_Attack);
                LineAttack game = run.Field<LineAttack>("lineAttack");
                Assert.Equal(10, Prop(game, "clearLineAt"));
                yield return Countdown(run, game);

                // lines added by hand carry no clear blocks, and the line is still off screen
                while (game.linesServed < 8)
                {
                    // The count is captured each pass, so every Hold waits for exactly one more
                    // line before releasing X.
                    int served = game.linesServed;
                    yield return run.Hold(Buttons.X, () => game.linesServed > served, "a line added");
                }
                foreach (PuzzleBlock b in game.grid)
                    Assert.True(b == null || b.colour != Color.White);
                Assert.False(game.isLevelComplete);

                // one row of blocks: one line past the clear line is not above it, two are
                for (int i = 0; i < 9; i++)
                    for (int j = 1; j < 11; j++)
                        game.grid[i, j] = null;
                // Only the j = 0 row is left, and the clear line is at 10: 11 lines served is one
                // past it and must not complete the level, while 12 is two past it and must.
                game.linesServed = 11;
                // Ten frames give the game time to complete wrongly before the assert.
                yield return run.Wait(10);
                Assert.False(game.isLevelComplete);
                game.linesServed = 12;
                yield return run.Until(() => game.isLevelFullyComplete, "level complete");
                Assert.Equal(Game1.Mode.Line_Attack, run.Mode);

                // finishing stage 3 starts level 2, unlocked, with the line further down
                game.stage = 3;
                // With stage forced to 3, confirming the finished level moves on to level 2, stage
                // 1, rather than to another stage.
                yield return run.Hold(Buttons.A, () => game.level == 2, "the next level");
                Assert.Equal(1, game.stage);
                Assert.Equal(15, Prop(game, "clearLineAt"));
                Assert.Equal(2, general.unlockedLineLevels);
                yield return Countdown(run, game);

                // blocks pushed off the top end the game
                FillToTop(game, game.grid[0, 0]);
                // The block from grid[0, 0] fills the board, so the next added line pushes blocks
                // off the top.
                yield return run.Hold(Buttons.X, () => game.isGameOver, "game over");
                Assert.Equal(Game1.Mode.Line_Attack, run.Mode);
            }
        }

        [Fact]
        public void DiceAttackWinsChipsCompletesAtItsTargetAndEndsOnBankruptcy()
        {
            GameRun.Play(run => Script(run));

            IEnumerable Script(GameRun run)
            {
                // Cleared before the menus are reached, so the game runs as the full version from
                // the start.
                Guide.SimulateTrialMode = false;
                yield return run.StartLevelOne(1, 0, Game1.Mode.Dice_Attack);
                NumberAttack game = run.Field<NumberAttack>("numberAttack");
                Assert.Equal(50, Prop(game, "chipsTarget"));
                yield return Countdown(run, game);

                // the lines carry dice
                yield return run.Hold(Buttons.X, () => game.linesServed == 5, "a line added");
                // Waiting for exact counts means each Hold ends on one added line, even though a
                // held X repeats.
                yield return run.Hold(Buttons.X, () => game.linesServed == 6, "a line added");
                List<PuzzleBlock> dice = new List<PuzzleBlock>();
                PuzzleBlock other = null;
                // Sorts the dice into a list and keeps the last non-dice block seen as the filler
                // for the link.
                foreach (PuzzleBlock b in game.grid)
                {
                    if (b != null && b.numberBlock) dice.Add(b);
                    else if (b != null) other = b;
                }
                Assert.True(dice.Count >= 2);

                // a 3 and a 4 linked across another block make 7, worth 25 chips
                for (int i = 0; i < 9; i++)
                    for (int j = 0; j < 11; j++)
                        game.grid[i, j] = null;
                dice[0].number = 3;
                dice[1].number = 4;
                // The two dice sit at i = 0 and i = 2 of row 0, with the plain block between them
                // at i = 1.
                game.grid[0, 0] = dice[0];
                game.grid[1, 0] = other;
                game.grid[2, 0] = dice[1];
                GameRun.SetField(game, "playerPosition", 0);
                // The cursor starts at 0 and moves one step right before each later press, so A
                // fires at positions 0, 1 and 2. The diceChips check lets the last press end once
                // the link scores, even if no connector shows at grid[c, 1].
                for (int c = 0; c < 3; c++)
                {
                    if (c > 0)
                        yield return run.Hold(Buttons.DPadRight, () => GameRun.Field<int>(game, "playerPosition") == c, "the cursor moved");
                    yield return run.Hold(Buttons.A, () => game.grid[c, 1] != null || game.diceChips != 0, "a connector fired");
                }
                // 3 + 4 = 7 pays 25 chips; the dice are recorded in link order and one chip object
                // is made per chip.
                Assert.Equal(25, game.diceChips);
                Assert.Equal(new[] { 3, 4 }, game.dice.ToArray());
                Assert.Equal(25, game.chips.Count);
                yield return run.Until(() => game.chips.Count < 25, "chips dropped once off the screen");

                // a row pushed off the top costs 10 chips instead of the game
                FillToTop(game, other);
                // With 25 chips, a row pushed off must cost 10 and leave 15, not end the game.
                yield return run.Hold(Buttons.X, () => game.diceChips != 25, "a row pushed off");
                Assert.Equal(15, game.diceChips);
                Assert.False(game.isGameOver);

                // the target completes the stage, and the next starts from no chips
                game.diceChips = 50;
                yield return run.Until(() => game.isLevelFullyComplete, "stage complete");
                yield return run.Hold(Buttons.A, () => game.stage == 2, "the next stage");
                Assert.Equal(75, Prop(game, "chipsTarget"));
                Assert.Equal(0, game.diceChips);
                yield return Countdown(run, game);

                // below zero is bankrupt
                FillToTop(game, game.grid[0, 0]);
                yield return run.Hold(Buttons.X, () => game.isGameOver, "bankrupt");
                Assert.Equal(-10, game.diceChips);
                Assert.Equal("Bankrupt", game.GameOverText);
                Assert.Equal(Game1.Mode.Dice_Attack, run.Mode);
            }
        }

        [Fact]
        public void TheComputerLinksOnItsBoardAndPunishesThePlayer()
        {
            GameRun.Play(run => Script(run));

            IEnumerable Script(GameRun run)
            {
                yield return run.ToMenu();
                Guide.SimulateTrialMode = false;
                yield return run.PickMenu(1, 2);
                yield return run.Until(() => run.Mode == Game1.Mode.Player_Select, "player select");
                yield return run.Wait(30);
                while (GameRun.Field<ChoiceMenu>(run.Field<PlayerSelect>("playerSelect"), "choices").selectedItem != 1)
                    yield return run.Press(Buttons.DPadDown, PlayerIndex.One, 12);
                // Presses here are held for 12 frames rather than the default 8. Choice 1 starts
                // the Vs CPU game.
                yield return run.Press(Buttons.A, PlayerIndex.One, 12);
                yield return run.Until(() => run.Mode == Game1.Mode.Vs_CPU, "vs cpu");
                VsCPU game = run.Field<VsCPU>("vsCpu");
                // Pad One, used for every press, must be the pad recorded as player 1.
                Assert.Equal(general.controllerInUse, general.player1);

                // the computer waits out READY, GO
                while (GameRun.Field<bool>(game, "isLevelStart"))
                {
                    // While READY, GO shows, the computer's cursor stays at 0 and it holds no
                    // connector.
                    Assert.Equal(0, GameRun.Field<int>(game, "playerPosition2"));
                    Assert.Null(GameRun.Field<Color?>(game, "currentConnectorColour2"));
                    yield return null;
                }

                // then links blocks on its own board
                yield return run.Until(() => game.scoreTotalPlayerTwo > 0, "the computer's first link", 20);

                // a link whose fall makes a combo punishes board 1: red on column 0, and green,
                // red, green on column 1; linking the reds drops green onto green
                yield return run.Until(() => !game.waitingToDrop, "board 2 settled");
                List<PuzzleBlock> red = new List<PuzzleBlock>(), green = new List<PuzzleBlock>();
                foreach (PuzzleBlock b in game.grid2)
                {
                    if (b != null && b.colour == Color.Red) red.Add(b);
                    if (b != null && b.colour == Color.Green) green.Add(b);
                }
                // Board 2 must already hold at least two reds and two greens, so that real blocks
                // can be placed on a new empty board.
                Assert.True(red.Count >= 2 && green.Count >= 2);
                game.blockAddAt = 1000;
                game.grid2 = new PuzzleBlock[9, 11];
                game.grid2[0, 0] = red[0];
                game.grid2[1, 0] = green[0];
                game.grid2[1, 1] = red[1];
                game.grid2[1, 2] = green[1];
                // Emptying these fields keeps the computer from acting on a move worked out for
                // the replaced board.
                GameRun.SetField(game, "plan", new List<int>());
                GameRun.SetField(game, "currentConnectorColour2", null);
                // The queue length is taken first, so only a new punishment counts; the wait gives
                // up after 5 seconds.
                int queued = game.punishments.Count;
                yield return run.Until(() => game.punishments.Count > queued, "a punishment for board 1", 5);
                // Cells [0, 0] and [1, 0] empty means the reds were linked and the dropped green
                // then cleared with the green below it.
                Assert.Null(game.grid2[0, 0]);
                Assert.Null(game.grid2[1, 0]);

                // Game1 leaves through the pause menu's quit
                yield return run.Hold(Buttons.Start, () => game.pause.show, "the pause menu");
                yield return run.Press(Buttons.DPadRight);
                yield return run.Press(Buttons.A);
                yield return run.Until(() => run.Mode == Game1.Mode.Main_Menu, "the main menu");
            }
        }
    }
}
