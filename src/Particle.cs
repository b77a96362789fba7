using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;

namespace LinkPop
{
    #region particles

    // Simple particle structure. This describes where a particle is, how fast it is moving, its
    // age, etc.

    public class Particle
    {
        /// <summary>
        /// Current position of the particle.
        /// </summary>
        public Vector2 Position;

        /// <summary>
        /// Current velocity of the particle.
        /// </summary>
        public Vector2 Velocity;

        /// <summary>
        /// Current acceleration of the partilce.
        /// </summary>
        public Vector2 Acceleration;

        // the length of time the particle is alive for
        private float lifetime;
        /// <summary>
        /// Lifetime and TimeSinceStart share the unit of the dt passed to Update; Active holds only
        /// while TimeSinceStart is below Lifetime, so a Lifetime of zero or less is never active.
        /// </summary>
        public float Lifetime { get { return lifetime; } set { lifetime = value; } }

        // time since the particle was created
        private float timeSinceStart;
        public float TimeSinceStart { get { return timeSinceStart; } set { timeSinceStart = value; } }

        // scale of the particle
        private float scale;
        public float Scale { get { return scale; } set { scale = value; } }

        // is the particle still alive
        public bool Active { get { return TimeSinceStart < Lifetime; } }

        private float rotation;
        public float Rotation { get { return rotation; } set { rotation = value; } }

        // rotation speed
        private float rotationSpeed;
        public float RotationSpeed { get { return rotationSpeed; } set { rotationSpeed = value; } }

        // initialize spawned particle
        public void Initialize(Vector2 position, Vector2 velocity, Vector2 acceleration, float lifetime, float scale, float rotationSpeed)
        {
            Position = position;
            Velocity = velocity;
            Acceleration = acceleration;
            Lifetime = lifetime;
            Scale = scale;
            RotationSpeed = rotationSpeed;
            // Resetting the age lets a spent particle be reused; it turns Active again at once if
            // Lifetime is positive.
            TimeSinceStart = 0.0f;

            // Each spawn starts at a random angle across one full turn, so particles from one
            // burst don't all face the same way.
            Rotation = Game1.RandomBetween(0.0f, MathHelper.TwoPi);
        }

        // update all of its properties for this frame
        public void Update(float dt)
        {
            // Velocity is stepped before position, so this frame's acceleration already affects
            // this frame's move. Update never checks Active; callers skip expired particles
            // themselves.
            Velocity += Acceleration * dt;
            Position += Velocity * dt;
            Rotation += RotationSpeed * dt;
            TimeSinceStart += dt;
        }
    }

    #endregion

}
