/*
 * Sets up a particle system for explosion bursts. It fixes the ranges for speed, lifetime, scale,
 * particle count and spin, draws with additive blending, and gives each new particle a braking
 * acceleration worked out from its own velocity and lifetime.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace LinkPop
{
    public class ExplosionParticleSystem : ParticleSystem
    {

        public ExplosionParticleSystem(Game game, int howManyEffects)
            : base(game, howManyEffects)
        {
        }

        protected override void InitializeConstants()
        {
            textureFilename = "explosion";

            minInitialSpeed = 40;
            maxInitialSpeed = 500;

            minAcceleration = 0.000f;
            maxAcceleration = 0.000f;

            minLifetime = 0.5f;
            maxLifetime = 1f;

            minScale = 0.3f;
            maxScale = 1.0f;

            minNumParticles = 20;
            maxNumParticles = 25;

            minRotationSpeed = -MathHelper.PiOver4;
            maxRotationSpeed = MathHelper.PiOver4;

            spriteBlendMode = BlendState.Additive;
             
            DrawOrder = 200;
        }

        protected override void InitializeParticle(Particle p, Vector2 where)
        {
            base.InitializeParticle(p, where);    

            // Points acceleration against the velocity, sized so that over the particle's whole
            // lifetime it cancels the starting velocity. For example, a speed of 500 with a
            // lifetime of 1 gives 500 of braking. This replaces the zero acceleration range set
            // above.
            p.Acceleration = -p.Velocity / p.Lifetime;
        }
    }
}
