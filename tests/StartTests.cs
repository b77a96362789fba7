/*
 * Checks that the game starts on its intro and reaches the start screen, and that a frame-rate
 * counter added at run time counts frames.
 */
using System.Collections;
using Xunit;

namespace LinkPop.Tests
{
    public class StartTests
    {
        [Fact]
        public void TheGamePassesTheIntroAndReachesTheStartScreen()
        {
            GameRun.Play(run => Script(run));

            static IEnumerable Script(GameRun run)
            {
                // The mode is read before any step runs, so the game must begin on the intro.
                Assert.Equal(Game1.Mode.Intro_Screen, run.Mode);
                yield return run.Until(() => run.Mode == Game1.Mode.Start, "the start screen", 20);
            }
        }

        [Fact]
        public void AFrameRateCounterAddedToTheGameCountsItsFrames()
        {
            GameRun.Play(run => Script(run));

            static IEnumerable Script(GameRun run)
            {
                FrameRateCounter counter = new FrameRateCounter(run.Game);
                run.Game.Components.Add(counter);
                // Over 150 frames the counter must have measured at least one frame.
                yield return run.Wait(150);
                Assert.True(GameRun.Field<int>(counter, "frameRate") > 0);
            }
        }
    }
}
