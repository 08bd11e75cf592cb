/*
 * Runs the particle effects: each effect starts a few particles from a fixed pool, and Update,
 * once a frame, moves, fades and ages the live ones and hands them to Quadmanger as billboards.
 * A particle is a quad of one of Quadmanger's textures (0 smoke, 1 fire, 2 laser, 3 blood); a
 * laser is a long thin quad along its line. DebugLaser and CheapLaser draw a line for one frame.
 */
using System;
using Microsoft.Xna.Framework;

namespace NightOfDoom2.Graphics
{
    class Particle
    {
        public bool Active;
        public int TextureID;
        public Vector3 Position;
        public Vector3 Velocity;
        public Vector3 Axis;
        public float Width;
        public float Height;
        public float Alpha;
        public float Fade;
        public int Life;
    }

    class ParticleManger
    {
        private static int MAXPARTICLES = 500;
        public static Particle[] ParticleList = new Particle[MAXPARTICLES];
        static Random Rand = new Random();

        public static void Setup()
        {
            for (int e = 0; e < MAXPARTICLES; e++)
                ParticleList[e] = new Particle();
        }

        static void Spawn(int TextureID, Vector3 Position, Vector3 Velocity, Vector3 Axis, float Width, float Height, int Life)
        {
            for (int e = 0; e < MAXPARTICLES; e++)
            {
                if (ParticleList[e].Active == false)
                {
                    ParticleList[e].TextureID = TextureID;
                    ParticleList[e].Position = Position;
                    ParticleList[e].Velocity = Velocity;
                    ParticleList[e].Axis = Axis;
                    ParticleList[e].Width = Width;
                    ParticleList[e].Height = Height;
                    ParticleList[e].Alpha = 1f;
                    ParticleList[e].Fade = 1f / Life;
                    ParticleList[e].Life = Life;
                    ParticleList[e].Active = true;
                    return;
                }
            }
        }

        /// <summary>
        /// A burst of Count particles of one texture, flying out from Position along Direction
        /// with a random spread of Spread in every axis.
        /// </summary>
        static void Burst(int TextureID, int Count, Vector3 Position, Vector3 Direction, float Spread, float Size, int Life)
        {
            for (int i = 0; i < Count; i++)
            {
                Vector3 random = new Vector3((float)Rand.NextDouble() - 0.5f, (float)Rand.NextDouble() - 0.5f, (float)Rand.NextDouble() - 0.5f);
                Spawn(TextureID, Position, Direction + random * Spread, Vector3.Up, Size, Size, Life);
            }
        }

        public static void Update()
        {
            for (int e = 0; e < MAXPARTICLES; e++)
            {
                Particle particle = ParticleList[e];
                if (!particle.Active)
                    continue;
                particle.Position += particle.Velocity;
                particle.Alpha -= particle.Fade;
                particle.Life--;
                if (particle.Life <= 0)
                    particle.Active = false;
                else
                    Quadmanger.RenderBillboard(particle.TextureID, particle.Position, particle.Axis, particle.Width, particle.Height, particle.Alpha);
            }
        }

        /// <summary>
        /// The bullet's tracer from From to To, fading over a few frames.
        /// </summary>
        public static void BulletLaser(Vector3 From, Vector3 To)
        {
            Spawn(2, (From + To) / 2, Vector3.Zero, To - From, 0.5f, (To - From).Length(), 6);
        }

        public static void ExplodeParticleEffect(Vector3 Position, Vector3 Direction)
        {
            Burst(3, 6, Position, Direction, 2f, 6f, 20);
        }

        public static void BloodParticleEffect(Vector3 Position)
        {
            Burst(3, 16, Position + new Vector3(0f, 20f, 0f), Vector3.Zero, 4f, 10f, 30);
        }

        public static void NadeParticleEffect(Vector3 Position)
        {
            Burst(1, 20, Position, Vector3.Zero, 6f, 30f, 25);
            Burst(0, 12, Position, Vector3.Up, 2f, 40f, 60);
        }

        public static void MuzzleEffect(Vector3 Position, Vector3 Forward)
        {
            Spawn(1, Position, Forward * 0.5f, Vector3.Up, 3f, 3f, 3);
        }

        public static void DebugLaser(Vector3 From, Vector3 To)
        {
            Quadmanger.RenderBillboard(2, (From + To) / 2, To - From, 0.5f, (To - From).Length(), 1f);
        }

        public static void CheapLaser(Vector3 From, Vector3 To)
        {
            DebugLaser(From, To);
        }
    }
}
