/*
 * Simulates one thrown grenade as a sphere that moves under simple gravity, tumbles about one
 * randomly chosen axis, and explodes when a ray along its path meets level geometry. Spawn sets
 * the starting state and update advances one step, so Spawn must run before update is called each
 * frame. On impact the grenade spawns particles, plays sound 5, and damages every zombie in
 * GameCore.ZombieList within 200 units, crediting kills to the throwing player.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using NightOfDoom2.Graphics;
using Ziggyware;
using NightOfDoom2.Gamespace;

namespace NightOfDoom2.Gamespace
{
    class Grenade
    {
        Vector3 Velocity;
        BoundingSphere Sphere;
        /// <summary>
        /// Counts updates until the next level ray test; it is reset to 5, so a test runs on every
        /// sixth update.
        /// </summary>
        int Raycheck;
        float XRot;
        float YRot;
        float ZRot;
        /// <summary>
        /// Per-update spin rates; after Spawn only one of the three is non-zero.
        /// </summary>
        float XDelta;
        float YDelta;
        float ZDelta;
        public bool Active = true;
        /// <summary>
        /// Player number passed to BulletHit when the blast kills a zombie.
        /// </summary>
        int Owner;

        public static Random TempRand = new Random();

        public void Spawn(Vector3 Position, Vector3 Forward, int Playernumber)
        {
            Sphere.Center = Position;
            Sphere.Radius = 1f;
            // Launch velocity is 3.5 times Forward plus 0.3 upward; with a unit Forward pointing
            // straight up, Y is 3.8, so the clamp to 5 only applies for longer Forward vectors.
            Velocity = (Forward * 3.5f) + new Vector3(0, .3f, 0);
            if (Velocity.Y > 5)
            {
                Velocity.Y = 5;
            }
            Raycheck = 5;
            Owner = Playernumber;

            // Each delta lies in (-1, 1]. The largest signed value is kept and the others are
            // zeroed, so X=0.4, Y=-0.7, Z=0.1 leaves only XDelta=0.4. Ties go to the earlier
            // branch, and one branch always matches.
            XDelta = (float)(1 - (TempRand.NextDouble() * 2));
            YDelta = (float)(1 - (TempRand.NextDouble() * 2));
            ZDelta = (float)(1 - (TempRand.NextDouble() * 2));
            if (XDelta >= YDelta && XDelta >= ZDelta)
            {
                YDelta = 0;
                ZDelta = 0;
            }
            else if (YDelta >= XDelta && YDelta >= ZDelta)
            {
                XDelta = 0;
                ZDelta = 0;
            }
            else if (ZDelta >= XDelta && ZDelta >= YDelta)
            {
                XDelta = 0;
                YDelta = 0;
            }
        }

        public void update()
        {
            if (Active)
            {
                //Move
                Sphere.Center += Velocity;
                // Gravity removes 0.04 from Y speed each update; falling below Y -100 retires the
                // grenade without an explosion.
                Velocity.Y -= .04f;
                if (Sphere.Center.Y < -100)
                {
                    Active = false;
                }
                //Turn
                XRot += (XDelta / 10);
                // Dividing the kept delta by 10 gives at most 0.1 radians of spin per update.
                YRot += (YDelta / 10);
                ZRot += (ZDelta / 10);
                // Do Magical Will I hit something raycheckification
                if (Raycheck > 0)
                {
                    Raycheck--;
                }
                else
                {
                    // The ray runs from the centre along Velocity and counts a hit within 50
                    // units; GetIntersectingPolyUnits returns Vector3.Zero when nothing is hit.
                    Ray TempRay = new Ray(Sphere.Center, Velocity);
                    if ((Level.GetIntersectingPolyUnits(TempRay, 50)) != Vector3.Zero)
                    {
                        ParticleManger.NadeParticleEffect(Sphere.Center);
                        Active = false;
                        AudioCore.PlaySound(5);
                        for (int i = 0; i < GameCore.ZombieList.Count; i++)
                        {
                            // Every zombie within 200 units loses 100 health; only those brought
                            // to 0 or below are credited to Owner and gibbed away from the blast
                            // centre.
                            if ((GameCore.ZombieList[i].Position - Sphere.Center).Length() < 200)
                            {
                                GameCore.ZombieList[i].Health -= 100;
                                if (GameCore.ZombieList[i].Health <= 0)
                                {
                                    GameCore.ZombieList[i].BulletHit(Owner);
                                    GameCore.ZombieList[i].NadeGib(Sphere.Center);
                                }
                            }
                        }
                    }
                    Raycheck = 5;
                }
                // Drawn with yaw YRot, pitch XRot and roll ZRot; this still runs on the update in
                // which the grenade exploded.
                RenderEntity3d_Manager.RenderModel(10, Sphere.Center, Matrix.CreateFromYawPitchRoll(YRot, XRot, ZRot));
            }
        }
    }
}
