/*
 * Runs the round state for the split-screen zombie mode through static lists of cameras, players,
 * zombies, grenades and items plus a fixed gib pool, which every method here reads and writes.
 * Init must run before the first Update of a round. It clears the lists, builds the gib pool and
 * cameras, and creates one player per controller. Update then runs once per frame, handling pause
 * time, the ten-minute timer, difficulty scaling, defeat and victory, zombie spawning and the
 * per-frame upkeep of zombies, grenades, gibs and items. FireBullet, ThrowGrenade, Gib and
 * DropItem are called from elsewhere and only add to or change these shared lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace NightOfDoom2.Gamespace
{
    class GameCore
    {
        /// <summary>
        /// Init fills this with four cameras whatever the player count, numbered 1 to 4, and player
        /// i is given Camera[i].
        /// </summary>
        public static List<Graphics.Camera> Camera = new List<Graphics.Camera>();
        public static List<Player> PlayerList = new List<Player>();
        public static List<Zombie> ZombieList = new List<Zombie>();
        public static List<Grenade> NadeList = new List<Grenade>();
        public static List<Item> ItemList = new List<Item>();
        /// <summary>
        /// Size of the gib pool. Init recomputes it as 100 divided by the active player count, so
        /// Update and Gib loop to this value rather than a fixed 100.
        /// </summary>
        public static int GibCount = 100;
        public static Gib[] GibList = new Gib[GibCount];
        /// <summary>
        /// TotalGameTime at which the round's clock started. Zero means it has not been captured
        /// yet, and Update stores the first frame's time. Paused time is added to it on resume so
        /// that elapsed time skips pauses.
        /// </summary>
        public static TimeSpan GameStart = new TimeSpan(0, 0, 0);

        /// <summary>
        /// When true, Update neither spawns nor updates zombies, and the timer running out does not
        /// set Victory.
        /// </summary>
        public static bool NoZombies = false;
        public static int MAXZOMBIES = 50;
        public static bool ISPC = false;

        /// <summary>
        /// Game time after which Update leaves for the menu. Zero means no end is scheduled, so the
        /// first frame of defeat or victory sets it and later frames keep it.
        /// </summary>
        public static TimeSpan EndGame = new TimeSpan(0, 0, 0);
        public static bool Victory = false;

        public static int ZombieDamage = 2;

        public static List<Vector3> Spawnpoints = new List<Vector3>();

        public static int DropChance = 20;

        /// <summary>
        /// Elapsed round time after which the next ambient sound plays. Update pushes it forward by
        /// a random 0 to 59 seconds each time one plays.
        /// </summary>
        public static TimeSpan RandomSpookyNoise = new TimeSpan(0, 0, 10);
        /// <summary>
        /// Minimum gap between ordinary zombie spawns, recomputed every frame from difficulty and
        /// elapsed time.
        /// </summary>
        public TimeSpan ZombieCooldown = new TimeSpan(0, 0, 0, 3, 0);

        public static bool Paused = false;
        /// <summary>
        /// Counted down by one per unpaused frame. The Guide overlay sets it to 200.
        /// </summary>
        public static int Pausecooldown = 0;
        /// <summary>
        /// Game time of the last zombie spawn, compared with ZombieCooldown to pace spawning.
        /// </summary>
        public TimeSpan LastZombie = new TimeSpan(0, 0, 2);
        /// <summary>
        /// Pause time accumulated since the last resume. It is folded into GameStart and reset to
        /// zero on the first unpaused frame.
        /// </summary>
        public static TimeSpan TimePaused = TimeSpan.FromSeconds(0f);
        public static TimeSpan TimeLeft = TimeSpan.FromMinutes(10d);
        /// <summary>
        /// Elapsed time at which the next scarecrow appears. Each spawn moves it three minutes past
        /// the current elapsed time.
        /// </summary>
        public static TimeSpan ScareCooldown = TimeSpan.FromMinutes(3d);


        public static int PlayerPausing = 0;

        /// <summary>
        /// Set once the background LoadExtras thread has been started. Nothing shown here clears
        /// it, so this code starts the thread at most once per process.
        /// </summary>
        public static bool LoadingExtras = false;


        public static bool FriendlyFire = false;

        public static int Difficulty = 2; 

        public static bool ViewInvert = false;

        public static bool TrailGame = false;

        /// <summary>
        /// Maps controllers One to Four to 1 to 4 and any other value to 0. The result becomes each
        /// player's PlayerNumber, which AddScore matches against.
        /// </summary>
        public static int IndexToInt(Microsoft.Xna.Framework.PlayerIndex index)
        {
            if (index == Microsoft.Xna.Framework.PlayerIndex.One)
            {
                return 1;
            }
            if (index == Microsoft.Xna.Framework.PlayerIndex.Two)
            {
                return 2;
            }
            if (index == Microsoft.Xna.Framework.PlayerIndex.Three)
            {
                return 3;
            }
            if (index == Microsoft.Xna.Framework.PlayerIndex.Four)
            {
                return 4;
            }
            return 0;
        }
        /// <summary>
        /// Resets every shared list and round value for a new round, and must run before Update. An
        /// empty list passed in is given PlayerIndex.One, which changes the caller's list.
        /// </summary>
        public static void Init(List<Microsoft.Xna.Framework.PlayerIndex> PlayerIndexs)
        {
            TrailGame = false;
            // Trial mode is only queried off PC, through the GamerServices Guide, so on PC the
            // round is never treated as a trial.
            if (!ISPC)
            {
                if (Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode)
                {
                    TrailGame = true;
                }
            }
            Graphics.AnimatedModelManager.Clear();
            PlayerList.Clear();
            ZombieList.Clear();
            NadeList.Clear();
            ItemList.Clear(); 
            Camera.Clear();
            // Uses the number of pads in the round (none gives pad One further down). With 2 players
            // the pool holds 100 / 2 = 50 gibs, and with 4 it holds 25.
            GibCount = 100 / Math.Max(PlayerIndexs.Count, 1);
            GibList = new Gib[GibCount];
            // Every slot gets an inactive Gib so that Gib and Update can test Active without null
            // checks.
            for (int i = 0; i < GibCount; i++)
            {
                GibList[i] = new Gib();
                GibList[i].Active = false;
            }
            for (int i = 0; i < 4; i++)
            {
                Camera.Add(new Graphics.Camera());
                Camera[i].playernumber = i + 1;
            }
            if (PlayerIndexs.Count == 0)
            {
                PlayerIndexs.Add(Microsoft.Xna.Framework.PlayerIndex.One);
            }
            // From here on, ActivePlayers equals the number of controllers in play, 1 to 4.
            Game1.ActivePlayers = PlayerIndexs.Count;
            for (int i = 0; i < Game1.ActivePlayers; i++)
            {
                PlayerList.Add(new Player());
                // PlayerNumber follows the controller while RenderID follows the list position. A
                // single player on controller Two therefore gets PlayerNumber 2 but RenderID 1 and
                // Camera[0].
                PlayerList[i].PlayerNumber = IndexToInt(PlayerIndexs[i]);
                PlayerList[i].Cam = Camera[i];
                // Player.Init runs before RenderID and ViewInvert are assigned on the next lines.
                PlayerList[i].Init();
                PlayerList[i].RenderID = i + 1;
                PlayerList[i].ViewInvert = ViewInvert;
            }
            // Zeroing EndGame and GameStart makes Update capture a fresh start time and drops any
            // pending move to the menu from the previous round.
            EndGame = new TimeSpan(0, 0, 0);
            GameStart = new TimeSpan(0, 0, 0);
            DropChance = 20;
            ZombieDamage = 3;
            Victory = false;
            ScareCooldown = TimeSpan.FromMinutes(3d);
            Graphics.RenderEntity3d_Manager.ClearEntireRenderList();
            Level.AddedLevelDraw = false;
        }
        /// <summary>
        /// Update calls this instead of the normal frame while paused: players get their paused
        /// update and the pause menu labels are drawn. In split-screen each row moves down a
        /// further 20 units, so Quit To Menu sits at Y 402 with one player and 482 with two or
        /// more.
        /// </summary>
        public void PauseHandle()
        {
            for (int i = 0; i < PlayerList.Count; i++)
            {
                PlayerList[i].UpdatePaused();
            }
            int offset = 0;
            if (Game1.ActivePlayers > 1)
            {
                offset = 20;
            }
            Graphics.ScreenTextManager.RenderText("Paused", new Vector2(200, 100), Color.White);
            Graphics.ScreenTextManager.RenderText("Resume Game", new Vector2(200, 210 + offset), Color.White);
            Graphics.ScreenTextManager.RenderText("View Invert", new Vector2(200, 274 + offset * 2), Color.White);
            Graphics.ScreenTextManager.RenderText("Sensitivity", new Vector2(200, 338 + offset * 3), Color.White);
            Graphics.ScreenTextManager.RenderText("Quit To Menu", new Vector2(200, 402 + offset * 4), Color.White);
        }
        /// <summary>
        /// Runs one frame of the round. Pause handling comes first and returns early, so while
        /// paused nothing below runs and the round clock is frozen.
        /// </summary>
        public void Update(Microsoft.Xna.Framework.GameTime Time)
        {
            if (!GameCore.ISPC)
            {
                // Exceptions from the Guide query are ignored so that a failing check does not
                // stop the frame.
                try
                {
                    if (Microsoft.Xna.Framework.GamerServices.Guide.IsVisible)
                    {
                        Paused = true;
                        Pausecooldown = 200;
                    }
                }
                catch
                {

                }
            }
            // Starts Game1.LoadExtras on a separate thread the first time a round updates, so
            // loading runs alongside play.
            if (!LoadingExtras)
            {
                LoadingExtras = true;
                System.Threading.Thread thisThread = new System.Threading.Thread(Game1.LoadExtras);
                thisThread.Start();
            }
            // Runs on the first frame after Init, because Init zeroes GameStart.
            if (GameStart == TimeSpan.FromSeconds(0d))
            {
                GameStart = Time.TotalGameTime;
            }
            if (GameCore.Paused)
            {
                GameCore.TimePaused += Time.ElapsedGameTime;
                PauseHandle();
                return;
            }
            // On the first frame after a pause, moving GameStart later by the paused span keeps
            // Elapsed unchanged. For example, a 30-second pause shifts GameStart by 30 seconds.
            if (GameCore.TimePaused != TimeSpan.FromSeconds(0d))
            {
                GameCore.GameStart += GameCore.TimePaused;
                GameCore.TimePaused = TimeSpan.FromSeconds(0d);
            }
            if (Pausecooldown > 0)
            {
                Pausecooldown--;
            }
            TimeSpan Elapsed = Time.TotalGameTime - GameCore.GameStart;
            // Plays one of sounds 15 to 19. The threshold grows by Next(60), so an increment of 0
            // lets another sound play on the very next frame.
            if (Elapsed > RandomSpookyNoise)
            {
                Random random = new Random();
                AudioCore.PlaySound(15 + random.Next(5));
                RandomSpookyNoise += TimeSpan.FromSeconds(random.Next(60));
            }
            // Elapsed already excludes pauses, so a round lasts ten minutes of unpaused play.
            TimeLeft = TimeSpan.FromMinutes(10d) - Elapsed;
            if ((TimeLeft <= TimeSpan.FromSeconds(0d)) && !NoZombies)
            {
                Victory = true;
            }
            // Seconds is the 0 to 59 component and is padded to two digits, so 4 minutes 7 seconds
            // shows as 4:07.
            string TimeLeftDisplay = TimeLeft.Seconds.ToString();
            if (TimeLeftDisplay.Length < 2)
            {
                TimeLeftDisplay = "0" + TimeLeftDisplay;
            }
            if (!Victory)
            {
                // In split-screen the timer moves up 10 units per player, to Y 510 with two
                // players and 490 with four.
                if (Game1.ActivePlayers > 1)
                {
                    Graphics.ScreenTextManager.RenderText(TimeLeft.Minutes.ToString() + ":" + TimeLeftDisplay, new Vector2(960f, 530 - Game1.ActivePlayers * 10), Color.White);
                }
                else
                {
                    Graphics.ScreenTextManager.RenderText(TimeLeft.Minutes.ToString() + ":" + TimeLeftDisplay, new Vector2(960f, 570), Color.White);
                }
            }




            // Difficulty values other than 1, 2 and 3 leave ZombieCooldown and DropChance as they
            // were. At difficulty 1 the gap shrinks from 2300 ms to 800 ms over ten minutes, at 2
            // from 2000 ms to 500 ms, and at 3 it stays at 500 ms. DropChance starts at 30 -
            // (int)(-1) = 31 and falls with elapsed minutes times difficulty; at difficulty 2
            // after 3 minutes it is 30 - 5 = 25.
            switch (Difficulty)
            {
                case 1:
                    ZombieCooldown = TimeSpan.FromMilliseconds(2300d - (Elapsed.TotalMinutes * 150.0));
                    DropChance = 30 - (int)(Elapsed.TotalMinutes * Difficulty - 1d);
                    break;

                case 2:
                    ZombieCooldown = TimeSpan.FromMilliseconds(2000d - (Elapsed.TotalMinutes * 150.0));
                    DropChance = 30 - (int)(Elapsed.TotalMinutes * Difficulty - 1d);
                    break;

                case 3:
                    ZombieCooldown = TimeSpan.FromMilliseconds(500);
                    DropChance = 30 - (int)(Elapsed.TotalMinutes * Difficulty - 1d);
                    break;
            }
            // Keeps the drop chance at 5 or above. At difficulty 3 the formula alone would fall
            // below 5 after about 8.7 minutes.
            DropChance = Math.Max(5, DropChance);


            Level.DrawModelList();

            // Stays true only when no player has health above zero, which starts the defeat
            // countdown. Every player is still updated in this loop.
            bool AllPlayersDead = true;
            for (int i = 0; i < GameCore.PlayerList.Count; i++)
            {
                if (GameCore.PlayerList[i].Health > 0)
                {
                    AllPlayersDead = false;                
                }
                GameCore.PlayerList[i].Update(Time);
            }
            if (AllPlayersDead)
            {
                // The first frame of defeat schedules the return to the menu three seconds ahead,
                // and later frames keep that time.
                if (EndGame == TimeSpan.FromMilliseconds(0d))
                {
                    EndGame = Time.TotalGameTime + TimeSpan.FromSeconds(3d);
                }
                if (Time.TotalGameTime > EndGame)
                {
                    // Trial rounds skip score reporting entirely but still return to the menu.
                    if (!TrailGame)
                    {
                        if (!ISPC)
                        {
                            for (int i = 0; i < GameCore.PlayerList.Count; i++)
                            {
                                try
                                {
                                    // Reports under the gamertag of the signed-in gamer at the
                                    // player's MyIndex. Any exception there falls back to MyIndex
                                    // as text.
                                    Menu.MenuCore.ReportScore(GameCore.PlayerList[i].Score, Microsoft.Xna.Framework.GamerServices.Gamer.SignedInGamers[GameCore.PlayerList[i].MyIndex].Gamertag);

                                }
                                catch
                                {
                                    Menu.MenuCore.ReportScore(GameCore.PlayerList[i].Score, GameCore.PlayerList[i].MyIndex.ToString());
                                }
                            }

                        }
                        else
                        {
                            for (int i = 0; i < GameCore.PlayerList.Count; i++)
                            {
                                Menu.MenuCore.ReportScore(GameCore.PlayerList[i].Score, GameCore.PlayerList[i].MyIndex.ToString());

                            }
                        }



                    }
                    // Both exit paths reset ActivePlayers to 1 before returning to the menu, and
                    // Init sets it again from the controllers for the next round.
                    Game1.ActivePlayers = 1;
                    Game1.CurrentGameState = Game1.GameState.Menu;

                }
            }
            // Victory stays set until the next Init, so this block runs every frame until the
            // five-second delay ends.
            if (Victory)
            {
                if (Game1.ActivePlayers == 1)
                {
                    Graphics.ScreenTextManager.RenderText("You killed " + PlayerList[0].Score.ToString() + " Zombies!", new Vector2(300, 275f), Color.White);
                }
                else
                {
                    // Picks the highest score. Only a strictly higher score replaces the leader,
                    // so ties go to the earlier player and all-zero scores name the first player.
                    int winner = 0;
                    int winningscore = 0;
                    for (int i = 0; i < GameCore.PlayerList.Count; i++)
                    {
                        if (GameCore.PlayerList[i].Score > winningscore)
                        {
                            winningscore = GameCore.PlayerList[i].Score;
                            winner = i;
                        }
                    }

                    string p = "";
                    if (!ISPC)
                    {
                        try
                        {
                            p = Microsoft.Xna.Framework.GamerServices.Gamer.SignedInGamers[GameCore.PlayerList[winner].MyIndex].Gamertag;
                        }
                        catch
                        {

                            p = "Player " + GameCore.PlayerList[winner].MyIndex;
                        }
                    }
                    else
                    {
                        p = "Player " + GameCore.PlayerList[winner].MyIndex;
                    }
                    Graphics.ScreenTextManager.RenderText(p + " won!", new Vector2(210, 275f), Color.White);
                }
                // Sprite 14 is drawn for each player still alive, passing list position plus one,
                // which matches that player's RenderID.
                for (int i = 0; i < PlayerList.Count; i++)
                {
                    if (PlayerList[i].Health > 0)
                    {
                        Graphics.SpriteManager.RenderSprite(i + 1, 14, new Vector2(90, 200));
                    }
                }
                // On every frame of victory, each zombie's health is set to -1 and NadeGib is
                // called with a point 100 units below it.
                for (int i = 0; i < ZombieList.Count; i++)
                {
                    ZombieList[i].Health = -1;
                    ZombieList[i].NadeGib(ZombieList[i].Position + new Vector3(0f, -100f, 0f));
                }
                // Victory's delay is five seconds, but if defeat already set EndGame on an earlier
                // frame, that earlier time is kept.
                if (EndGame == TimeSpan.FromMilliseconds(0d))
                {
                    EndGame = Time.TotalGameTime + TimeSpan.FromSeconds(5d);
                }
                if (Time.TotalGameTime > EndGame)
                {
                    if (!TrailGame)
                    {
                        if (!ISPC)
                        {
                            for (int i = 0; i < GameCore.PlayerList.Count; i++)
                            {
                                try
                                {
                                    Menu.MenuCore.ReportScore(GameCore.PlayerList[i].Score, Microsoft.Xna.Framework.GamerServices.Gamer.SignedInGamers[GameCore.PlayerList[i].MyIndex].Gamertag);

                                }
                                catch
                                {
                                    Menu.MenuCore.ReportScore(GameCore.PlayerList[i].Score, GameCore.PlayerList[i].MyIndex.ToString());
                                }
                            }

                        }
                        else
                        {
                            for (int i = 0; i < GameCore.PlayerList.Count; i++)
                            {
                                Menu.MenuCore.ReportScore(GameCore.PlayerList[i].Score, GameCore.PlayerList[i].MyIndex.ToString());

                            }
                        }



                    }
                    Game1.ActivePlayers = 1;
                    Game1.CurrentGameState = Game1.GameState.Menu;
                }
            }
            if (!NoZombies)
            {
                // Spawns a scarecrow every three minutes of elapsed time at the ground point below
                // the origin, found by casting a ray down from (0, 10, 0) up to 10000 units and
                // raising the hit by 50 units. Resetting LastZombie makes the next ordinary spawn
                // wait a full cooldown.
                if (Elapsed > ScareCooldown)
                {
                    ScareCooldown = Elapsed + TimeSpan.FromMinutes(3d);
                    Zombie Z = new Zombie();
                    Vector3 VoidPos = new Vector3(0f, 10f, 0f);
                    Ray ray = new Ray(VoidPos, Vector3.Down);
                    Vector3 P = Level.GetIntersectingPolyUnits(ray, 10000f) + new Vector3(0f, 50f, 0f);
                    Z.SpawnScarecrow(P, Matrix.Identity);
                    LastZombie = Time.TotalGameTime;
                    ZombieList.Add(Z);
                }

                // An ordinary spawn needs the cooldown to have passed, fewer than MAXZOMBIES
                // alive, no victory, and at least one waypoint for FindNearestWaypoint.
                if ((((Time.TotalGameTime > (LastZombie + ZombieCooldown)) && (ZombieList.Count < MAXZOMBIES)) && !Victory) && NavGrid.WaypointList.Count > 0)
                {
                    Zombie Z = new Zombie();
                    Random Rand = new Random();

                    // Difficulty 1 doubles the spawn distance from 400 to 800 units.
                    int Dis = 1;
                    if (Difficulty == 1)
                    {
                        Dis = 2;
                    }

                    // Each horizontal component is drawn from -199 to 200 and the vector is then
                    // normalized, so only its direction counts and the length comes from Dis.
                    Vector3 Pos = new Vector3(200 - Rand.Next(400), 0f, 200 - Rand.Next(400));
                    Pos.Normalize();
                    Pos = Pos * (400 * Dis);


                    // The zombie appears at the waypoint nearest a point that far from a randomly
                    // chosen player, which keeps spawns on the navigation grid.
                    int Index = NavGrid.FindNearestWaypoint(PlayerList[Rand.Next(PlayerList.Count)].Position + Pos);
                    Vector3 SpawnPoint = NavGrid.WaypointList[Index].Position;
                    Z.Spawn(SpawnPoint, Matrix.Identity);
                    LastZombie = Time.TotalGameTime;
                    ZombieList.Add(Z);
                }
                // Stepping i back after RemoveAt keeps the element that slid into slot i from
                // being skipped.
                for (int i = 0; i < ZombieList.Count; i++)
                {
                    ZombieList[i].Update(Time);
                    if (!ZombieList[i].Active)
                    {
                        ZombieList.RemoveAt(i);
                        i--;
                    }
                }
            }
            // A grenade that goes inactive during its update stays in the list until the next
            // frame, when this check removes it.
            for (int i = 0; i < NadeList.Count; i++)
            {
                if (!NadeList[i].Active)
                {
                    NadeList.RemoveAt(i);
                    i--;
                }
                else
                {
                    NadeList[i].update();
                }
            }
            // Only the first GibCount slots exist, and inactive slots are left for Gib to reuse.
            for (int i = 0; i < GibCount; i++)
            {
                if (GibList[i].Active)
                {
                    GibList[i].update();
                }
            }
            // Life counts down by one per frame. Expired items are deactivated, and both they and
            // items already inactive get Pickup before removal, with i stepped back so no item is
            // skipped.
            for (int i = 0; i < ItemList.Count; i++)
            {
                ItemList[i].Life--;
                if (ItemList[i].Life < 0)
                {
                    ItemList[i].Active = false;
                    ItemList[i].Pickup();
                    ItemList.RemoveAt(i);
                    i--;
                }
                else if (!ItemList[i].Active)
                {
                    ItemList[i].Pickup();
                    ItemList.RemoveAt(i);
                    i--;
                }
            }
        }
        /// <summary>
        /// Damages zombies along a ray from Position toward Target. Zombies are tested in list
        /// order, not by distance, and each hit on a living zombie costs the bullet 5 damage. So 12
        /// damage deals 12, 7 and 2 to the first three zombies hit and then stops.
        /// </summary>
        public static void FireBullet(Vector3 Position, Vector3 Target, Graphics.Camera Cam, int damage, int Owner)
        {
            Graphics.ParticleManger.BulletLaser(Position, Target);
            Vector3 Direction = Target - Position;
            Direction.Normalize();
            Ray Bullet = new Ray(Position, Direction);
            for (int i = 0; i < ZombieList.Count; i++)
            {
                if (damage > 0)
                {
                    if (ZombieList[i].Active)
                    {
                        float? result = Bullet.Intersects(ZombieList[i].Collision);
                        if (result != null && ZombieList[i].Health > 0)
                        {
                            ZombieList[i].Health -= damage;
                            ZombieList[i].BulletHit(Owner);
                            damage -= 5;

                            Graphics.ParticleManger.ExplodeParticleEffect(ZombieList[i].Position, Direction);

                            // A zombie killed by this hit gets NadeGib with the shooter's
                            // position.
                            if (ZombieList[i].Health <= 0)
                            {
                                ZombieList[i].NadeGib(Position);
                            }
                        }
                    }
                }
            }
            // With friendly fire on, each player whose box the ray crosses takes the damage left
            // after zombie hits, integer-divided by 4. So 12 left deals 3, and anything below 4
            // deals 0.
            if (FriendlyFire)
            {
                for (int i = 0; i < PlayerList.Count; i++)
                {
                    float? result = Bullet.Intersects(PlayerList[i].CollisionBox);
                    if (result != null)
                    {
                        PlayerList[i].Health -= damage / 4;
                        PlayerList[i].Attacked = 25;
                    }

                }
            }
        }
        /// <summary>
        /// Spawns a grenade and adds it to NadeList, where Update advances it each frame until it
        /// is inactive.
        /// </summary>
        public static void ThrowGrenade(Vector3 Position, Vector3 Forward, int Playernumber)
        {
            Grenade grenade = new Grenade();
            grenade.Spawn(Position, Forward, Playernumber);
            NadeList.Add(grenade);
        }
        /// <summary>
        /// Adds one point to every player whose PlayerNumber matches. This is the controller-based
        /// number from IndexToInt, not the list position.
        /// </summary>
        public static void AddScore(int Playernumber)
        {
            for (int i = 0; i < PlayerList.Count; i++)
            {
                if (PlayerList[i].PlayerNumber == Playernumber)
                {
                    PlayerList[i].Score++;
                }
            }
        }
        /// <summary>
        /// Throws 16 gibs using model IDs 105 to 120. Seeding with the integer X position means two
        /// scarecrows at the same X scatter identically. Each direction adds X and Z of -1, 0 or 1
        /// and Y of 0 or 1 to twice Forward.
        /// </summary>
        public static void GibScarecrow(Vector3 Position, Vector3 Forward)
        {
            Graphics.ParticleManger.BloodParticleEffect(Position);
            Random random = new Random((int)Position.X);
            Vector3 dir = new Vector3(1 - random.Next(3), random.Next(2), 1 - random.Next(3));
            for (int i = 0; i < 16; i++)
            {
                Gib(Position + new Vector3(0f, 10f, 0f), Forward * 2f + dir, 105 + i);
                dir = new Vector3(1 - random.Next(3), random.Next(2), 1 - random.Next(3));

            }
        }
        /// <summary>
        /// Spawns end - start gibs with model IDs from start up to end - 1, spread the same way as
        /// in GibScarecrow. An end at or below start spawns none.
        /// </summary>
        public static void GibRange(int start, int end, Vector3 Position, Vector3 Forward)
        {
            Graphics.ParticleManger.BloodParticleEffect(Position);
            Random random = new Random((int)Position.X);
            Vector3 dir = new Vector3(1 - random.Next(3), random.Next(2), 1 - random.Next(3));
            for (int i = 0; i < (end - start); i++)
            {
                Gib(Position + new Vector3(0f, 10f, 0f), Forward * 2f + dir, start + i);
                dir = new Vector3(1 - random.Next(3), random.Next(2), 1 - random.Next(3));

            }
        }
        /// <summary>
        /// Spawns a fixed set of 15 gibs with set model IDs, some repeated, at small heights above
        /// Position. zoff stays 0, so the IDs are as written.
        /// </summary>
        public static void GibZombie(Vector3 Position, Vector3 Forward, int Zombieid)
        {
            int zoff = 0;
            Graphics.ParticleManger.BloodParticleEffect(Position);
            Random random = new Random((int)Position.X);
            Vector3 dir = new Vector3(1 - random.Next(3), random.Next(2), 1 - random.Next(3));
            Gib(Position + new Vector3(0f, 10f, 0f), Forward * 2f + dir, 94 + zoff);
            dir = new Vector3(1 - random.Next(3), random.Next(2), 1 - random.Next(3));

            Gib(Position + new Vector3(0f, 10f, 0f), Forward * 2f + dir, 99 + zoff);
            dir = new Vector3(1 - random.Next(3), random.Next(2), 1 - random.Next(3));

            Gib(Position + new Vector3(0f, 5f, 0f), Forward * 2f + dir, 93 + zoff);
            dir = new Vector3(1 - random.Next(3), random.Next(2), 1 - random.Next(3));

            Gib(Position + new Vector3(0f, 2f, 0f), Forward * 2f + dir, 92 + zoff);
            dir = new Vector3(1 - random.Next(3), random.Next(2), 1 - random.Next(3));

            Gib(Position + new Vector3(0f, 2f, 0f), Forward * 2f + dir, 96 + zoff);
            dir = new Vector3(1 - random.Next(3), random.Next(2), 1 - random.Next(3));

            Gib(Position + new Vector3(0f, 2f, 0f), Forward * 2f + dir, 96 + zoff);
            dir = new Vector3(1 - random.Next(3), random.Next(2), 1 - random.Next(3));

            Gib(Position + new Vector3(0f, 5f, 0f), Forward * 2f + dir, 100 + zoff);
            dir = new Vector3(1 - random.Next(3), random.Next(2), 1 - random.Next(3));

            Gib(Position + new Vector3(0f, 5f, 0f), Forward * 2f + dir, 100 + zoff);
            dir = new Vector3(1 - random.Next(3), random.Next(2), 1 - random.Next(3));

            Gib(Position + new Vector3(0f, 1f, 0f), Forward * 2f + dir, 101 + zoff);
            dir = new Vector3(1 - random.Next(3), random.Next(2), 1 - random.Next(3));

            Gib(Position + new Vector3(0f, 1f, 0f), Forward * 2f + dir, 95 + zoff);
            dir = new Vector3(1 - random.Next(3), random.Next(2), 1 - random.Next(3));


            Gib(Position + new Vector3(0f, 5f, 0f), Forward * 2f + dir, 97 + zoff);
            dir = new Vector3(1 - random.Next(3), random.Next(2), 1 - random.Next(3));

            Gib(Position + new Vector3(0f, 5f, 0f), Forward * 2f + dir, 98);
            dir = new Vector3(1 - random.Next(3), random.Next(2), 1 - random.Next(3));

            Gib(Position + new Vector3(0f, 5f, 0f), Forward * 2f + dir, 104);
            dir = new Vector3(1 - random.Next(3), random.Next(2), 1 - random.Next(3));

            Gib(Position + new Vector3(0f, 5f, 0f), Forward * 2f + dir, 104);
            dir = new Vector3(1 - random.Next(3), random.Next(2), 1 - random.Next(3));

            Gib(Position + new Vector3(0f, 5f, 0f), Forward * 2f + dir, 104);
            dir = new Vector3(1 - random.Next(3), random.Next(2), 1 - random.Next(3));

        }
        /// <summary>
        /// Takes the first inactive slot in the pool; when all GibCount slots are active, the gib
        /// is not spawned. Forward is normalized here, so callers may pass any length.
        /// </summary>
        public static void Gib(Vector3 Position, Vector3 Forward, int ModelID)
        {
            Forward.Normalize();
            bool NotSpawned = false;
            for (int i = 0; i < GibCount; i++)
            {
                if ((!NotSpawned) && (!GibList[i].Active))
                {
                    GibList[i].Spawn(Position, Forward, ModelID);
                    NotSpawned = true;
                }
            }
        }
        /// <summary>
        /// A zero position is treated as no position and drops nothing.
        /// </summary>
        public static void DropItem(Vector3 Position)
        {
            if (Position == Vector3.Zero)
            {
                return;
            }
            // At most ten items are on the ground at once.
            if (ItemList.Count < 10)
            {
                // Seeded by the integer X position, so the roll and the item type are the same for
                // any drop at the same X. Next(100) must exceed 100 - DropChance; at 20 that means
                // 81 to 99, or 19 chances in 100.
                Random random = new Random((int)Position.X);
                if (random.Next(100) > 100 - DropChance)
                {
                    Item item = new Item();
                    item.Active = true;

                    switch (random.Next(4))
                    {
                        case 0:
                            item.Id = ItemId.MedKit;
                            break;
                        case 1:
                            item.Id = ItemId.NadeAmmo;
                            break;
                        case 2:
                            item.Id = ItemId.ShotgunAmmo;
                            break;
                        case 3:
                            item.Id = ItemId.MachineGunAmmo;
                            break;
                    }
                    // The item, its 20-unit collision sphere and its spawn point all sit 20 units
                    // below the given position.
                    item.Position = Position - new Vector3(0, 20, 0);
                    item.Collision = new BoundingSphere(Position - new Vector3(0, 20, 0), 20f);
                    item.Spawn(Position - new Vector3(0, 20, 0));
                    ItemList.Add(item);
                }
            }
        }
    }

}
