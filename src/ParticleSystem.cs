using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace LinkPop
{
    // Base of the particle effects. A derived class sets the constants below in
    // InitializeConstants; AddParticles starts one effect at a point, Update moves the live
    // particles and Draw draws them into Game1's begun sprite batch. The owner calls Update and
    // Draw itself, so everything is set up in the constructor.
    public abstract class ParticleSystem : DrawableGameComponent
    {
        // the most effects that can be on screen at once
        private int howManyEffects;

        private Particle[] particles;
        // particles not in use, ready to be started again
        private Queue<Particle> freeParticles;

        private Texture2D texture;
        // the texture's centre, which particles turn around
        private Vector2 origin;

        #region constants set by the derived class
        protected string textureFilename;

        protected int minNumParticles;
        protected int maxNumParticles;

        // pixels per second, in a random direction
        protected float minInitialSpeed;
        protected float maxInitialSpeed;

        // pixels per second per second, along the starting direction
        protected float minAcceleration;
        protected float maxAcceleration;

        // radians per second
        protected float minRotationSpeed;
        protected float maxRotationSpeed;

        // seconds
        protected float minLifetime;
        protected float maxLifetime;

        protected float minScale;
        protected float maxScale;

        protected BlendState spriteBlendMode;
        #endregion

        protected ParticleSystem(Game game, int howManyEffects)
            : base(game)
        {
            this.howManyEffects = howManyEffects;

            InitializeConstants();

            particles = new Particle[howManyEffects * maxNumParticles];
            freeParticles = new Queue<Particle>(particles.Length);
            for (int i = 0; i < particles.Length; i++)
            {
                particles[i] = new Particle();
                freeParticles.Enqueue(particles[i]);
            }

            texture = game.Content.Load<Texture2D>(textureFilename);
            origin = new Vector2(texture.Width / 2, texture.Height / 2);
        }

        protected abstract void InitializeConstants();

        // starts one effect at where, using as many free particles as there are
        public void AddParticles(Vector2 where)
        {
            int numParticles = Game1.Random.Next(minNumParticles, maxNumParticles);

            for (int i = 0; i < numParticles && freeParticles.Count > 0; i++)
            {
                Particle p = freeParticles.Dequeue();
                InitializeParticle(p, where);
            }
        }

        // sends the particle from where in a random direction
        protected virtual void InitializeParticle(Particle p, Vector2 where)
        {
            float angle = Game1.RandomBetween(0, MathHelper.TwoPi);
            Vector2 direction = new Vector2((float)System.Math.Cos(angle), (float)System.Math.Sin(angle));

            float velocity = Game1.RandomBetween(minInitialSpeed, maxInitialSpeed);
            float acceleration = Game1.RandomBetween(minAcceleration, maxAcceleration);
            float lifetime = Game1.RandomBetween(minLifetime, maxLifetime);
            float scale = Game1.RandomBetween(minScale, maxScale);
            float rotationSpeed = Game1.RandomBetween(minRotationSpeed, maxRotationSpeed);

            p.Initialize(where, velocity * direction, acceleration * direction, lifetime, scale, rotationSpeed);
        }

        // moves the live particles and frees those whose lifetime is over
        public override void Update(GameTime gameTime)
        {
            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;

            foreach (Particle p in particles)
            {
                if (p.Active)
                {
                    p.Update(dt);
                    if (!p.Active)
                    {
                        freeParticles.Enqueue(p);
                    }
                }
            }

            base.Update(gameTime);
        }

        // Draws into Game1.sBatch, which is begun in immediate mode, so the blend state set on the
        // device here applies to these sprites only.
        public override void Draw(GameTime gameTime)
        {
            BlendState previous = GraphicsDevice.BlendState;
            GraphicsDevice.BlendState = spriteBlendMode;

            foreach (Particle p in particles)
            {
                if (!p.Active)
                    continue;

                // fade in and out over the lifetime, and grow a little
                float normalizedLifetime = p.TimeSinceStart / p.Lifetime;
                float alpha = 4 * normalizedLifetime * (1 - normalizedLifetime);
                Color color = new Color(1f, 1f, 1f, alpha);
                float scale = p.Scale * (.75f + .25f * normalizedLifetime);

                Game1.sBatch.Draw(texture, p.Position, null, color, p.Rotation, origin, scale, SpriteEffects.None, 0.0f);
            }

            GraphicsDevice.BlendState = previous;

            base.Draw(gameTime);
        }
    }
}
