/*
 * Runs one enemy, either a random zombie variant or the tougher scarecrow, from spawn to death.
 * Update does nothing while inactive. Otherwise it handles death first, then picks a living
 * target, steers straight at it when close or along NavGrid waypoints when far, counts down an
 * attack windup and finally moves. Movement has two phases: when MoveBlend passes 1, a
 * collision-resolved step sets PosStart and TargetPos, and later Updates interpolate Position
 * between them. Waypoints claimed through their Mutex flag are released on switching to direct
 * chase, in NadeGib or at death, and the drawn model is repositioned every Update.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Input;

using XNAnimation;
using XNAnimation.Controllers;
using XNAnimation.Effects;

using NightOfDoom2.Graphics;

namespace NightOfDoom2.Gamespace
{
    class Zombie
    {
        /// <summary>
        /// Physics position of the enemy: Level.SphereColliding moves its centre during a step, and
        /// the interpolation then overwrites it with the drawn Position.
        /// </summary>
        public BoundingSphere Collision = new BoundingSphere(new Vector3(0.0f, 50.0f, 0.0f), 25.0f);
        
        public int Health = 100;
        public Vector3 Position = new Vector3(0.0f, 0.0f, 0.0f);
        public Vector3 PosStart = new Vector3(0.0f, 0.0f, 0.0f);
        public Vector3 TargetPos = new Vector3(0.0f, 0.0f, 0.0f);
        public bool OnGround;
        /// <summary>
        /// Starts above 1 so the first Update computes a movement step at once instead of
        /// interpolating between zero vectors.
        /// </summary>
        public float MoveBlend = 10.0f;
        public Vector3 Forward = new Vector3(0, 0, -1);

        public bool Active;

        public int ModelID = -1;

        /// <summary>
        /// Absolute game time before which no new attack may begin; zero lets the first attack
        /// start immediately.
        /// </summary>
        public TimeSpan AttackCooldown = new TimeSpan(0,0,0);
        
        public int TargetPlayer = -1;
        /// <summary>
        /// -1 means idle; a positive value counts Updates down to the moment damage lands.
        /// </summary>
        public int Attack = -1;

        
        /// <summary>
        /// Index into NavGrid.WaypointList, or -1 when not travelling by waypoint.
        /// </summary>
        public int WaypointTarget = -1;

        public bool Stubby;

        //scarecrow
        public bool ScareCrow;

        public int Unstuckcheck;

        public int Zombieid;

        public float WaypointBlend;

        public Vector3 OldForward;

        /// <summary>
        /// Owner of the latest bullet hit, passed to AddScore on death; spawning resets it to 0.
        /// </summary>
        public int LastHit;

        public void SpawnScarecrow(Vector3 iPosition, Matrix Rotation)
        {
            Random Rand = new Random();
            // Each component is in [0, 1) and the vector is not normalised, so the starting facing
            // always points into the +X/+Z quadrant. Update overwrites it once a target exists.
            Forward = new Vector3((float)Rand.NextDouble(), 0f, (float)Rand.NextDouble());

            Position = iPosition;
            Collision.Center = iPosition;
            ModelID = AnimatedModelManager.CreateModel(34, Position, Forward);

            Zombieid = 6;

            // Difficulty 1 gives 1000 health, any other value 1500.
            if (GameCore.Difficulty == 1)
            {
                Health = 1000;
            }
            else
            {
                Health = 1500;
            }
            Active = true;
            ScareCrow = true;
            AudioCore.PlaySound(27);

            LastHit = 0;
        }

        public void Spawn(Vector3 iPosition, Matrix Rotation)
        {
            Random Rand = new Random();
            Forward = new Vector3((float)Rand.NextDouble(), 0f, (float)Rand.NextDouble());

            Position = iPosition;
            Collision.Center = iPosition;
            // Rand.Next(6) yields 0 to 5, so the id is 4, 9, 14, 19, 24 or 29. For example, 5
            // gives 29, the only id marked Stubby.
            Zombieid = 4 + (Rand.Next(6) * 5);
            if (Zombieid == 29)
            {
                Stubby = true;
            }
            ModelID = AnimatedModelManager.CreateModel(Zombieid, Position, Forward);
            Active = true;

            LastHit = 0;
        }

        public void NadeGib(Vector3 NadePos)
        {
            // Releases the claimed waypoint so other enemies can take it.
            if (WaypointTarget != -1)
                NavGrid.WaypointList[WaypointTarget].Mutex = false;

            Vector3 Dir = Position - NadePos;
            Dir.Normalize();
            // Each case's piece range is shifted by 7; for id 4 the range passed is 99 to 111. Ids
            // outside the six zombie values spawn no pieces.
            int Offset = 7;

            if (ScareCrow)
            {
                GameCore.GibScarecrow(Position, Dir);
            }
            else
            {
                switch (Zombieid)
                {
                    case 4:
                        GameCore.GibRange(92 + Offset, 104 + Offset, Position, Dir);
                        break;
                    case 9:
                        GameCore.GibRange(121 + Offset, 134 + Offset, Position, Dir);
                        break;
                    case 14:
                        GameCore.GibRange(135 + Offset, 146 + Offset, Position, Dir);
                        break;
                    case 19:
                        GameCore.GibRange(147 + Offset, 159 + Offset, Position, Dir);
                        break;
                    case 24:
                        GameCore.GibRange(160 + Offset, 172 + Offset, Position, Dir);
                        break;
                    case 29:
                        GameCore.GibRange(173 + Offset, 181 + Offset, Position, Dir);
                        break;
                }
            }
        }

        public void BulletHit(int Owner)
        {
            Random Rand = new Random();
            // Rand.Next(2) is 0 or 1, so the hit reaction is relative animation 3 or 4.
            AnimatedModelManager.StartAnimation(ModelID, 3 + Rand.Next(2));
            LastHit = Owner;
        }

        public void Update(GameTime Time)
        {
            if (Active)
            {
                // Clearing Active makes this death path run exactly once: the claimed waypoint is
                // released, the model is removed, an item is dropped and score goes to the last
                // hitter.
                if (Health < 1)
                {
                    if (WaypointTarget != -1)
                        NavGrid.WaypointList[WaypointTarget].Mutex = false;

                    AnimatedModelManager.DestroyModel(ModelID);

                    GameCore.DropItem(Position);

                    Active = false;

                    GameCore.AddScore(LastHit);
                }
                else
                {
                    Vector3 Impulse = new Vector3(0f, 0f, 0f);
                    //see who we are trying to kill
                    if (TargetPlayer == -1)
                    {
                        // New targets are chosen only while GameCore.EndGame is zero.
                        if (GameCore.EndGame == TimeSpan.FromSeconds(0))
                        {
                            //find a player to attack
                            Random Rand = new Random((int)Position.X);
                            // The generator is seeded from the truncated X position. Only picks of
                            // dead players count as attempts, so after ten misses TargetPlayer
                            // stays -1 and the search repeats next Update.
                            int nAttempt = 0;
                            while (TargetPlayer == -1 && nAttempt < 10)//do this a maximum of 10 times
                            {
                                int newTarget = Rand.Next(Game1.ActivePlayers);
                                if (GameCore.PlayerList[newTarget].Health > 0)
                                {
                                    TargetPlayer = newTarget;
                                }
                                else
                                    nAttempt++;
                            }
                        }
                    }
                    else//get somewhat close
                    {
                        // This local hides the TargetPos field, which holds the end of the current
                        // movement step.
                        Vector3 TargetPos = GameCore.PlayerList[TargetPlayer].Position;
                        Forward = (TargetPos - Position);
                        Forward.Y = 0;
                        Forward.Normalize();

                        float TargetDist = (GameCore.PlayerList[TargetPlayer].Position - Position).Length();
                        // The scarecrow always chases directly and never uses waypoints; zombies
                        // do so only within 150 units.
                        if (TargetDist < 150 || ScareCrow)//see player
                        {
                            //add direct movenent
                            if (TargetDist >= 60)
                            {
                                // Direct movement stops at 60 units, inside the 70-unit attack
                                // range, so the enemy stands still while attacking.
                                Impulse += Forward * 0.5f;
                                //cancel mutex
                                if (WaypointTarget != -1)
                                    NavGrid.WaypointList[WaypointTarget].Mutex = false;

                                // Switching to direct chase drops the waypoint route; below 60
                                // units any current waypoint is kept.
                                WaypointTarget = -1;
                            }
                            
                        }
                        else //dont see player, start using navigation
                        {
                            if (WaypointTarget == -1)//we dont have a waypoint, find one
                            {
                                // Choosing or advancing a waypoint adds no impulse, so those
                                // Updates contribute no movement of their own.
                                WaypointTarget = NavGrid.FindNearestWaypoint(Position);
                                OldForward = Forward;
                            }
                            else//head torwards existing waypoint
                            {
                                if ((NavGrid.WaypointList[WaypointTarget].Position - Position).Length() < 20f)//are we near waypoint
                                {
                                    // Within 20 units, the next waypoint is chosen toward the
                                    // target player's current position.
                                    WaypointTarget = (NavGrid.MoveTowards(WaypointTarget, GameCore.PlayerList[TargetPlayer].Position));
                                }
                                else//no, head towards it
                                {
                                    // Unlike direct chase, Y is kept here, so the impulse can
                                    // climb or descend toward the waypoint; Forward.Y is cleared
                                    // only for drawing.
                                    Vector3 WaypointPos = NavGrid.WaypointList[WaypointTarget].Position;
                                    Forward = (WaypointPos - Position);
                                    Forward.Normalize();
                                    Impulse += Forward * 0.5f;
                                }
                                
                            }
                        }

                        if (TargetDist < 70)
                        {
                            // Cooldowns are 4000 ms on difficulty 1, otherwise 1500 ms, and always
                            // 3000 ms for the scarecrow. Example: an attack at 10 s on difficulty
                            // 1 allows the next one only after 14 s.
                            if (Time.TotalGameTime > AttackCooldown)
                            {
                                if (!ScareCrow)
                                {
                                    AudioCore.PlayZombieNoise();

                                    if (GameCore.Difficulty == 1)
                                    {
                                        AttackCooldown = Time.TotalGameTime + TimeSpan.FromMilliseconds(4000);
                                    }
                                    else
                                    {
                                            AttackCooldown = Time.TotalGameTime + TimeSpan.FromMilliseconds(1500);//for difficulty
                                    }
                                    // The counter starts at 25 and is decremented in this same
                                    // Update, so it reaches 0 on the 25th Update. Damage then
                                    // applies whatever the distance is by that time.
                                    Attack = 25;
                                    Random Rand = new Random();

                                    AnimatedModelManager.StartAnimation(ModelID, 1 + Rand.Next(2));
                                }
                                else
                                {
                                    AttackCooldown = Time.TotalGameTime + TimeSpan.FromMilliseconds(3000 );
                                    Attack = 25;
                                    Random Rand = new Random();

                                    AnimatedModelManager.StartAnimation(ModelID, 1 + Rand.Next(2));
                                    AudioCore.PlaySound(27);
                                }
                            }
                        }

                        // The idle value -1 is neither decremented nor treated as a hit.
                        if (Attack > 0)
                        {
                            Attack--;
                        }
                        if (Attack == 0)
                        {
                            if (!ScareCrow)
                            {
                                GameCore.PlayerList[TargetPlayer].Health -= GameCore.ZombieDamage;
                                GameCore.PlayerList[TargetPlayer].Attacked = 25;
                                Attack = -1;
                            }
                            else
                            {
                                // The scarecrow deals triple damage and knocks the player back. Y
                                // is set to 1 after normalising, so the push always rises. For a
                                // player due east at the same height, Dir becomes (1, 1, 0) and
                                // the impulse (3, 3, 0).
                                GameCore.PlayerList[TargetPlayer].Health -= GameCore.ZombieDamage * 3;
                                GameCore.PlayerList[TargetPlayer].Attacked = 25;
                                Vector3 Dir = GameCore.PlayerList[TargetPlayer].Position - Position;
                                Dir.Normalize();
                                Dir.Y = 1f;
                                GameCore.PlayerList[TargetPlayer].Impulse = Dir * 3f;
                                GameCore.PlayerList[TargetPlayer].Knockback = 1000;
                                Attack = -1;
                            }
                        }
                        // Dropping a dead target makes the next Update search again. An unfinished
                        // windup pauses and later lands on whichever player is chosen next.
                        if (GameCore.PlayerList[TargetPlayer].Health <= 0)
                        {
                            TargetPlayer = -1;
                        }
                    }

                    // Starts a new movement step: Impulse is scaled into a displacement and
                    // resolved against the level, and the resulting centre is stored in TargetPos.
                    if (MoveBlend > 1f)
                    {
                        PosStart = Collision.Center;

                        if (WaypointTarget > -1)
                        {
                            // Waypoint travel scales by 35 on difficulty 1 and 70 otherwise, so
                            // 0.5 × 70 gives a 35-unit step. No gravity is added on this route.
                            if (GameCore.Difficulty == 1)
                                Impulse *= 35;
                            else
                                Impulse *= 70;
                            Level.SphereColliding(ref Collision, ref Impulse, out OnGround, true);
                            TargetPos = Collision.Center;
                        }
                        else
                        {
                            // Airborne enemies on direct chase get -0.15 downward before scaling,
                            // a 10.5-unit drop per step.
                            if (!OnGround)
                            {
                                if (ScareCrow)
                                {
                                    Impulse += new Vector3(0f, -0.15f, 0f);
                                }
                                else
                                {
                                    Impulse += new Vector3(0f, -0.15f, 0f);
                                }
                            }
                            Impulse *= 70;
                            Level.SphereColliding(ref Collision, ref Impulse, out OnGround, ScareCrow);
                            TargetPos = Collision.Center;
                        }
                        
                        // Resetting to 0 starts interpolation from PosStart on the following
                        // Updates.
                        MoveBlend = 0f;
                    }
                    else
                    {
                        // Zombies add 0.025 per Update and the scarecrow 0.045, so a step is
                        // spread over about 41 or 23 Updates before MoveBlend exceeds 1 again.
                        Position = Vector3.Lerp(PosStart, TargetPos, MoveBlend);

                        Collision.Center = Position;

                        if (ScareCrow)
                        {
                            MoveBlend += 0.045f;
                        }
                        else
                            MoveBlend += 0.025f;

                    }

                
                    // Y is cleared so the drawn facing stays level, and the model receives the
                    // negated Forward.
                    Forward.Y = 0;
                    // Stubby models are drawn 24 units below Position, all others 26.
                    if (Stubby)
                        AnimatedModelManager.UpdateModel(ModelID, Position -(Vector3.Up * 24), -Forward);
                    else
                        AnimatedModelManager.UpdateModel(ModelID, Position - (Vector3.Up * 26), -Forward);
                }
            }
        }
    }
}
