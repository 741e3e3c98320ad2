// Replaces the Mercury particle engine, an outside XNA library: one burst effect whose settings
// come from its content file.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectMercury
{
    public class Particle
    {
        public Vector2 Position;
        public Vector2 Velocity;
        public float Age;
    }

    /// <summary>
    /// Each Trigger releases ReleaseQuantity particles at a point; Update moves them by their
    /// velocity and gravity, ages them and drops those past Lifetime.
    /// </summary>
    public class ParticleEffect
    {
        public string TextureName;
        public int ReleaseQuantity;
        /// <summary>Pixels per second.</summary>
        public float Speed;
        /// <summary>Radians of the cone the particles leave in, centred on straight up.</summary>
        public float Spread;
        /// <summary>Seconds.</summary>
        public float Lifetime;
        /// <summary>Pixels per second per second, downwards.</summary>
        public float Gravity;
        /// <summary>Whether the particles fade out over their lifetime.</summary>
        public bool Fade;

        public Texture2D Texture { get; private set; }

        readonly List<Particle> particles = new List<Particle>();
        readonly Random random = new Random();

        public List<Particle> Particles
        {
            get { return particles; }
        }

        public int ActiveParticlesCount
        {
            get { return particles.Count; }
        }

        public void LoadContent(ContentManager content)
        {
            Texture = content.Load<Texture2D>(TextureName);
        }

        /// <summary>
        /// Clears the live particles.
        /// </summary>
        public void Initialise()
        {
            particles.Clear();
        }

        /// <summary>
        /// The same settings and texture, with no particles of its own.
        /// </summary>
        public ParticleEffect DeepCopy()
        {
            return new ParticleEffect { TextureName = TextureName, ReleaseQuantity = ReleaseQuantity, Speed = Speed, Spread = Spread, Lifetime = Lifetime, Gravity = Gravity, Fade = Fade, Texture = Texture };
        }

        public void Trigger(Vector2 position)
        {
            for (int i = 0; i < ReleaseQuantity; i++)
            {
                float angle = -MathHelper.PiOver2 + ((float)random.NextDouble() - 0.5f) * Spread;
                float speed = Speed * (0.5f + 0.5f * (float)random.NextDouble());
                particles.Add(new Particle { Position = position, Velocity = new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)) * speed });
            }
        }

        public void Update(float seconds)
        {
            for (int i = particles.Count - 1; i >= 0; i--)
            {
                Particle p = particles[i];
                p.Age += seconds;
                if (p.Age >= Lifetime)
                {
                    particles.RemoveAt(i);
                    continue;
                }
                p.Velocity.Y += Gravity * seconds;
                p.Position += p.Velocity * seconds;
            }
        }

        /// <summary>
        /// 1 for a new particle, falling to 0 at the end of its life when Fade is set.
        /// </summary>
        public float Opacity(Particle p)
        {
            return Fade ? 1f - p.Age / Lifetime : 1f;
        }
    }

    /// <summary>
    /// Reads an effect's settings from its content file, in the order they are declared.
    /// </summary>
    public class ParticleEffectReader : ContentTypeReader<ParticleEffect>
    {
        protected override ParticleEffect Read(ContentReader input, ParticleEffect existingInstance)
        {
            return new ParticleEffect
            {
                TextureName = input.ReadString(),
                ReleaseQuantity = input.ReadInt32(),
                Speed = input.ReadSingle(),
                Spread = input.ReadSingle(),
                Lifetime = input.ReadSingle(),
                Gravity = input.ReadSingle(),
                Fade = input.ReadBoolean()
            };
        }
    }
}
