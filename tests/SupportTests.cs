/*
 * Checks the pause menu, sound and particle support classes through the puzzle games that use
 * them. Each test starts level one of a mode, reaches into the game's private pause menu, sound
 * cues or particle system, and asserts the state after a set number of frames.
 */
using System.Collections;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace LinkPop.Tests
{
    /// <summary>The rules of the game's own support classes, through the games that use them.</summary>
    public class SupportTests
    {
        [Fact]
        public void ThePauseMenuShowsTheItemsMessageAndMusicTurnedOffThereStaysOffWhenTheNextStageStartsItsMusic()
        {
            GameRun.Play(run => Script(run));

            static IEnumerable Script(GameRun run)
            {
                yield return run.StartLevelOne(0, 1, Game1.Mode.Stage_Attack);
                PuzzleLink game = run.Field<PuzzleLink>("puzzleLink");
                yield return run.Press(Buttons.Start);
                // More than 200 white pixels in this strip means the selected item's message was
                // drawn.
                Assert.True(run.WhitePixels(new Rectangle(420, 645, 420, 35)) > 200, "the selected item's message is drawn");
                yield return run.PickPause(game, PauseMenu.action.Music);
                // Picking Music in the pause menu turns off the shared audio flag.
                Assert.False(general.audioEnabled);
                yield return run.PickIn(GameRun.Field<PauseMenu>(game, "pause"), PauseMenu.action.Return_To_Game);
                game.isLevelComplete = true;
                yield return run.Until(() => game.isLevelFullyComplete, "the stage to finish", 30);
                yield return run.Press(Buttons.A);
                // A after the finished stage moves on to stage 2, which starts its own music.
                Assert.Equal(2, game.stage);
                Sound.Cue music = GameRun.Field<Sound>(game, "sound").getCue(5);
                // The cue read at index 5 is silent, so turning the music off in the pause menu
                // still holds after the new stage begins.
                Assert.Equal(0f, GameRun.Field<SoundEffectInstance>(music, "instance").Volume);
            }
        }

        [Fact]
        public void AnExplodingBombCostsALifeAndItsParticlesExpireAfterTheirLifetime()
        {
            GameRun.Play(run => Script(run));

            static IEnumerable Script(GameRun run)
            {
                yield return run.StartLevelOne(0, 2, Game1.Mode.Bomb_Attack);
                BombAttack game = run.Field<BombAttack>("bombAttack");
                PuzzleBlock block = GameRun.Field<PuzzleBlock[,]>(game, "grid")[4, 0];
                int lives = GameRun.Field<int>(game, "lives");
                block.bomb = true;
                // A negative time left makes the bomb already past its fuse, so it goes off within
                // the two frames waited.
                block.timeTillExplosion = -1;
                yield return run.Wait(2);
                Particle[] particles = GameRun.Field<Particle[]>(GameRun.Field<ParticleSystem>(game, "explosion"), "particles");
                Assert.Equal(lives - 1, GameRun.Field<int>(game, "lives"));
                Assert.Contains(particles, p => p.Active);
                yield return run.Wait(60);
                // Sixty frames later, every particle from the blast has expired.
                Assert.DoesNotContain(particles, p => p.Active);
            }
        }
    }
}
