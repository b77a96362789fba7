using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LinkPop
{
    // the slow puff of smoke left by a disarmed bomb or broken concrete
    public class ExplosionSmokeParticleSystem : ParticleSystem
    {
        public ExplosionSmokeParticleSystem(Game game, int howManyEffects)
            : base(game, howManyEffects)
        {
        }

        protected override void InitializeConstants()
        {
            textureFilename = "smoke";

            minInitialSpeed = 40;
            maxInitialSpeed = 100;

            // slows the puff down as it spreads
            minAcceleration = -5;
            maxAcceleration = -20;

            minLifetime = 1.0f;
            maxLifetime = 2.0f;

            minScale = 0.5f;
            maxScale = 1.2f;

            minNumParticles = 8;
            maxNumParticles = 12;

            minRotationSpeed = -MathHelper.PiOver4;
            maxRotationSpeed = MathHelper.PiOver4;

            spriteBlendMode = BlendState.NonPremultiplied;

            DrawOrder = 100;
        }
    }
}
