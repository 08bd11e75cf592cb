/*
 * Integration tests that drive the running game through a shared GameFixture: work on game state
 * goes through G.Do or G.Get, time advances with G.Frames or G.WaitFor, and pad and keyboard input
 * is injected through Input helpers. Most tests begin with Round, which starts a round and then
 * resets the static GameCore state, because every test reads and writes the same static GameCore
 * lists and flags. Spawned builds zombies for direct placement. Local helpers hold an input until
 * a condition turns true, so a press is only released once the game has reacted to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using NightOfDoom2.Gamespace;
using NightOfDoom2.Graphics;
using NightOfDoom2.Menu;
using Xunit;
using Ziggyware.Utility;

namespace NightOfDoom2.Tests
{
    /// <summary>
    /// xUnit runs tests of one collection one after another, which these tests need because they
    /// all mutate the same static GameCore.
    /// </summary>
    [Collection("Game")]
    public class RoundTests
    {
        readonly GameFixture G;

        public RoundTests(GameFixture game) { G = game; }

        /// <summary>
        /// Read anew on each use, so it follows whichever PlayerList the latest round built; use it
        /// only inside G.Do or G.Get.
        /// </summary>
        static Player P1 => GameCore.PlayerList[0];

        // No random spawns, controls unlocked, nothing left from spawns while the extras load.
        void Round(params PlayerIndex[] pads)
        {
            G.StartRound(pads);
            G.Do(() =>
            {
                (GameCore.NoZombies, GameCore.Difficulty, GameCore.FriendlyFire) = (true, 2, false);
                GameCore.ZombieList.Clear();
                GameCore.ItemList.Clear();
                GameCore.NadeList.Clear();
                foreach (Player p in GameCore.PlayerList)
                    (p.ControlLock, p.Health) = (0, 100);
            });
        }

        /// <summary>
        /// The zombie is not added to ZombieList; callers add it when the game loop must see it, or
        /// call Update on it directly.
        /// </summary>
        static Zombie Spawned(Vector3 at, int health = 100)
        {
            Zombie z = new Zombie();
            z.Spawn(at, Matrix.Identity);
            z.Health = health;
            return z;
        }

        /// <summary>
        /// A held trigger sets the axis to short.MaxValue and a released one to short.MinValue.
        /// </summary>
        void Trigger(int axis, bool held) => Input.Axis(G, PlayerIndex.One, axis, held ? short.MaxValue : short.MinValue);

        /// <summary>
        /// Calls hold until done returns true, passing 120 as the bound to Input.HoldUntil.
        /// </summary>
        void Until(Action<bool> hold, Func<bool> done) => Input.HoldUntil(G, hold, done, 120);

        [Fact]
        public void PadFiresSixRoundsAndReloadsSwitchesWeaponsWithAmmoThrowsAGrenadeAndWWalksIntoAnItem()
        {
            Round(PlayerIndex.One);
            G.Frames(60);
            // Placed 200 ahead on Z with 1000 health, so six hits cannot kill it and its remaining
            // health counts the hits.
            Zombie target = G.Get(() => Spawned(P1.Position + new Vector3(0, 0, 200), 1000));
            G.Do(() => GameCore.ZombieList.Add(target));
            List<int> rounds = new List<int> { G.Get(() => P1.HandgunRounds) };
            // Records HandgunRounds only when it changes, so the list is the sequence of distinct
            // counts; eight entries mean six shots down to 0 and a reload back to 6.
            G.EachFrame = () => { if (rounds.Count == 0 || rounds[^1] != P1.HandgunRounds) rounds.Add(P1.HandgunRounds); };
            Trigger(Input.RightTrigger, true);
            G.WaitFor(() => rounds.Count == 8, 400);
            Trigger(Input.RightTrigger, false);
            G.EachFrame = null;
            Assert.Equal(new[] { 6, 5, 4, 3, 2, 1, 0, 6 }, rounds);
            // Each handgun hit must take 34: 1000 - 6 * 34 = 796.
            Assert.Equal(1000 - 6 * 34, G.Get(() => target.Health));

            // Holds the button until the WeaponChange timestamp moves, then waits 12 frames before
            // reading the weapon that is now current.
            Weapon Shoulder(int button)
            {
                TimeSpan last = G.Get(() => P1.WeaponChange);
                Until(down => Input.Button(G, PlayerIndex.One, button, down), () => P1.WeaponChange != last);
                G.Frames(12);
                return G.Get(() => P1.CurrentWeapon);
            }
            // With no shotgun ammo the right shoulder leaves the handgun selected; after 10 shells
            // are given, the same button selects the shotgun.
            Assert.Equal(Weapon.Handgun, Shoulder(Input.RightShoulder));
            G.Do(() => P1.ShotgunAmmo = 10);
            Assert.Equal(Weapon.Shotgun, Shoulder(Input.RightShoulder));
            Assert.Equal(Weapon.Handgun, Shoulder(Input.LeftShoulder));

            // GrenadeCount reading 0 after a single throw shows the player had exactly one
            // grenade.
            Until(down => Trigger(Input.LeftTrigger, down), () => GameCore.NadeList.Count == 1);
            Assert.Equal(0, G.Get(() => P1.GrenadeCount));
            G.WaitFor(() => GameCore.NadeList.Count == 0, 300);
            // The blast must take 100 more: 796 - 100 = 696.
            Assert.Equal(1000 - 6 * 34 - 100, G.Get(() => target.Health));

            G.Do(() =>
            {
                P1.Health = 50;
                Vector3 ahead = P1.Collision.Center + new Vector3(0, 20, 60);
                // Steps along X until one drop appears, because DropItem can produce nothing, so
                // an item lands about 60 ahead of the player.
                for (int dx = 0; dx < 20 && GameCore.ItemList.Count == 0; dx++)
                    GameCore.DropItem(ahead + new Vector3(dx, 0, 0));
            });
            float z0 = G.Get(() => P1.Collision.Center.Z);
            Input.Key(Keys.W, true);
            G.WaitFor(() => GameCore.ItemList.Count == 0, 200);
            Input.Key(Keys.W, false);
            // Walking forward must move the player more than 30 on Z, pick the item up so ItemList
            // is empty, and start PickupCooldown.
            Assert.True(G.Get(() => P1.Collision.Center.Z > z0 + 30 && P1.PickupCooldown > 0));
        }

        [Fact]
        public void ZombiesSpawnOnTheWaypointGridChaseAndHurtThePlayerUnderTheTimerAndAScarecrowComesAfterThreeMinutes()
        {
            Round();
            G.Do(() =>
            {
                // Frees every waypoint so spawning is not blocked by reservations left from
                // earlier tests; NoZombies false turns random spawns on.
                foreach (Waypoint w in NavGrid.WaypointList)
                    w.Mutex = false;
                GameCore.NoZombies = false;
            });
            G.WaitFor(() => GameCore.ZombieList.Count > 0, 300);
            Zombie first = G.Get(() => GameCore.ZombieList[0]);
            // The timer text must read 9:xx, and the first zombie must have started exactly on a
            // waypoint position.
            Assert.True(G.Get(() => Queued.TextShown(@"^9:\d\d$") && NavGrid.WaypointList.Any(w => w.Position == first.PosStart)));
            float distance = G.Get(() => Vector3.Distance(first.Position, P1.Position));
            G.WaitFor(() => P1.Health < 100, 3600);
            // After hurting the player, the zombie must have closed at least 50 units of its
            // starting distance.
            Assert.True(G.Get(() => Vector3.Distance(first.Position, P1.Position)) < distance - 50);

            Assert.False(G.Get(() => GameCore.ZombieList.Any(z => z.ScareCrow)));
            // Moving GameStart back three minutes makes elapsed time cross three minutes at once;
            // within two frames a scarecrow must exist and ScareCooldown must exceed six minutes.
            G.Do(() => GameCore.GameStart -= TimeSpan.FromMinutes(3));
            G.Frames(2);
            Assert.True(G.Get(() => GameCore.ZombieList.Any(z => z.ScareCrow) && GameCore.ScareCooldown > TimeSpan.FromMinutes(6)));
        }

        [Fact]
        public void EscapePausesTheMenuTogglesInvertCyclesSensitivityAndResumesWithoutLosingTimeThenStartAndQuitGoToTheMenu()
        {
            Round(PlayerIndex.One);
            G.Frames(10);
            (TimeSpan start, TimeSpan left) = G.Get(() => (GameCore.GameStart, GameCore.TimeLeft));
            Until(down => Input.Key(Keys.Escape, down), () => GameCore.Paused);
            Assert.True(G.Get(() => Queued.TextShown("^Paused$")));

            // A menu press counts as accepted when it sets ControlCooldown.
            bool Accepted() => P1.ControlCooldown > 0;
            // Choose then waits for the cooldown to clear, or for the pause to end, so that the
            // next press is not swallowed.
            void Choose(Keys key, Func<bool> done) { Until(down => Input.Key(key, down), done); G.WaitFor(() => P1.ControlCooldown == 0 || !GameCore.Paused, 60); }
            Choose(Keys.Down, Accepted);
            // Down then Enter toggles ViewInvert on.
            Choose(Keys.Enter, Accepted);
            Assert.True(G.Get(() => P1.ViewInvert));
            Choose(Keys.Down, Accepted);
            // Each Enter on the sensitivity entry steps through 1.3, then 0.7, then back to 1.
            foreach (float expected in new[] { 1.3f, 0.7f, 1f })
            {
                Choose(Keys.Enter, Accepted);
                Assert.Equal(expected, G.Get(() => P1.ViewSensitivity));
            }
            Choose(Keys.Up, Accepted);
            Choose(Keys.Up, Accepted);
            // Two Ups return to the first entry, whose Enter unpauses.
            Choose(Keys.Enter, () => !GameCore.Paused);
            (TimeSpan start2, TimeSpan left2) = G.Get(() => (GameCore.GameStart, GameCore.TimeLeft));
            // GameStart moved forward by more than the paused time while TimeLeft fell by under
            // half a second, so paused time does not count against the round.
            Assert.True(start2 - start > TimeSpan.FromSeconds(2));
            Assert.True(left - left2 < TimeSpan.FromSeconds(0.5));

            // Start cannot pause again until Pausecooldown has run out.
            G.WaitFor(() => GameCore.Pausecooldown == 0, 200);
            Until(down => Input.Button(G, PlayerIndex.One, Input.Start, down), () => GameCore.Paused);
            G.WaitFor(() => P1.ControlCooldown == 0, 60);
            Choose(Keys.Up, Accepted);
            // One Up from the first entry, then Enter, must take the game back to the menu.
            Choose(Keys.Enter, () => Game1.CurrentGameState == Game1.GameState.Menu);
        }

        [Fact]
        public void BloomIsVisibleOnlyInUnpausedPlay()
        {
            Round();
            BloomComponent bloom = G.Get(() => G.Game.Components.OfType<BloomComponent>().Single());
            // Two frames give the game time to recompute Visible after the change.
            bool VisibleAfter(Action change) { G.Do(change); G.Frames(2); return G.Get(() => bloom.Visible); }
            Assert.True(VisibleAfter(() => { }));
            Assert.False(VisibleAfter(() => GameCore.Paused = true));
            Assert.True(VisibleAfter(() => GameCore.Paused = false));
            // Menu state, with menustate 2, must hide bloom just as pausing does.
            Assert.False(VisibleAfter(() => { MenuCore.menustate = 2; Game1.CurrentGameState = Game1.GameState.Menu; }));
        }

        [Fact]
        public void InitGivesPadOneWhenNoPadsSizesTheGibPoolByItsPadsAndNumbersPlayersByPadAndPosition()
        {
            G.Do(() =>
            {
                Game1.CurrentGameState = Game1.GameState.Menu;
                Game1.ActivePlayers = 2;
                List<PlayerIndex> none = new List<PlayerIndex>();
                // Init writes PlayerIndex.One into the caller's empty list and resets
                // ActivePlayers from 2 to 1.
                GameCore.Init(none);
                Assert.Equal(new[] { PlayerIndex.One }, none);
                Assert.Equal((100, 100, 1), (GameCore.GibCount, GameCore.GibList.Length, Game1.ActivePlayers));

                GameCore.Init(new List<PlayerIndex> { PlayerIndex.Three, PlayerIndex.One });
                // Two pads give 50 gibs against 100 for one, consistent with 100 divided by the
                // pad count.
                Assert.Equal((50, 2), (GameCore.GibCount, Game1.ActivePlayers));
                Assert.Equal(new[] { 1, 2, 3, 4 }, GameCore.Camera.Select(c => c.playernumber));
                // PlayerNumber follows the pad (Three gives 3), while RenderID follows list order,
                // and each player takes the camera at its list position.
                Assert.Equal(new[] { (3, 1, PlayerIndex.Three), (1, 2, PlayerIndex.One) }, GameCore.PlayerList.Select(p => (p.PlayerNumber, p.RenderID, p.MyIndex)));
                Assert.Equal(GameCore.Camera.Take(2), GameCore.PlayerList.Select(p => p.Cam));
            });
        }

        [Fact]
        public void SpawnGapAndDropChanceFollowDifficultyAndElapsedMinutes()
        {
            Round();
            // Reflection reads the non-public LocalGameCore instance field of Game1, because
            // ZombieCooldown belongs to that instance rather than to static state.
            FieldInfo core = typeof(Game1).GetField("LocalGameCore", BindingFlags.NonPublic | BindingFlags.Instance);
            (int, int) At(int difficulty, double minutes)
            {
                // Shifts GameStart by (minutes - 10) plus TimeLeft; if TimeLeft is the ten-minute
                // round less elapsed time, elapsed time becomes exactly the given minutes.
                G.Do(() => (GameCore.Difficulty, GameCore.GameStart) = (difficulty, GameCore.GameStart - TimeSpan.FromMinutes(minutes - 10) - GameCore.TimeLeft));
                G.Frames(1);
                // Rounds the cooldown to the nearest 10 ms so frame timing does not change the
                // result.
                return G.Get(() => ((int)Math.Round(((GameCore)core.GetValue(G.Game)).ZombieCooldown.TotalMilliseconds / 10) * 10, GameCore.DropChance));
            }
            // At difficulty 2 and three minutes, the gap must be 1550 ms and the drop chance 25;
            // difficulty 1 must lengthen the gap and raise the chance.
            Assert.Equal((1550, 25), At(2, 3));
            Assert.Equal((1850, 28), At(1, 3));
            Assert.Equal((500, 5), At(3, 9.5));
        }

        [Fact]
        public void BulletLosesFiveDamagePerZombieHitAndFriendlyFireHurtsAPlayerInLineOnlyWhenOn()
        {
            Round();
            G.Do(() =>
            {
                // Four zombies at x 100 to 400 on the bullet's path; a 12-damage shot leaves 88,
                // 93, 98 and 100, so damage falls by 5 per zombie and the fourth is unhurt.
                Zombie[] line = Enumerable.Range(1, 4).Select(i => Spawned(new Vector3(i * 100, 50, 0))).ToArray();
                Zombie shield = Spawned(new Vector3(100, 50, 300));
                GameCore.ZombieList.AddRange(line.Append(shield));
                P1.CollisionBox = new BoundingBox(new Vector3(490, 40, 290), new Vector3(510, 60, 310));

                GameCore.FireBullet(new Vector3(0, 50, 0), new Vector3(1000, 50, 0), P1.Cam, 12, 1);
                Assert.Equal(new[] { 88, 93, 98, 100 }, line.Select(z => z.Health));

                // The player's box sits at x 500 on this line, beyond the shield at x 100.
                void ThroughShieldAtPlayer() => GameCore.FireBullet(new Vector3(0, 50, 300), new Vector3(1000, 50, 300), P1.Cam, 34, 1);
                ThroughShieldAtPlayer();
                Assert.Equal((66, 100), (shield.Health, P1.Health));
                GameCore.FriendlyFire = true;
                ThroughShieldAtPlayer();
                // The shield goes from 66 to 32, and the player takes 29 / 4 = 7 in integer
                // division, a quarter of the 34 - 5 that passes the shield.
                Assert.Equal((32, 100 - 29 / 4), (shield.Health, P1.Health));
            });
        }

        [Fact]
        public void DropItemDropsNothingAtTheOriginAndKeepsAtMostTenItems()
        {
            Round();
            G.Do(() =>
            {
                // At 100 percent every call should drop, so an empty list after the Vector3.Zero
                // call means that position never drops.
                GameCore.DropChance = 100;
                GameCore.DropItem(Vector3.Zero);
                Assert.Empty(GameCore.ItemList);
                GameCore.DropItem(new Vector3(0, 1, 0));
                Assert.Single(GameCore.ItemList);
                for (int x = 1; x <= 30; x++)
                    GameCore.DropItem(new Vector3(x * 100, 500, 0));
                // Thirty further drops at distinct points leave ten items, the cap.
                Assert.Equal(10, GameCore.ItemList.Count);
            });
        }

        [Fact]
        public void RoundEndsInTheMenuThreeSecondsAfterAllDieAndFiveAfterVictoryAtTenMinutesWithoutTrialScores()
        {
            // Nine entries from 90 down to 10, so a score of 50 would fit into the table.
            HighScore[] table = Enumerable.Range(0, 9).Select(i => new HighScore { Score = 90 - i * 10, Player = "P" + i }).ToArray();
            // Serialises the high-score table and ZombiesKilled so one string comparison shows
            // neither changed.
            string Scores() => string.Join(",", SaveData.Highscorelist.Select(h => h.Score + h.Player)) + ";" + SaveData.ZombiesKilled;
            string saved = null;
            Zombie zombie = null;
            int FramesToMenu(Action end)
            {
                Round(PlayerIndex.One, PlayerIndex.Two);
                int start = G.Get(() =>
                {
                    MenuCore.menustate = 2;
                    SaveData.Highscorelist = table;
                    saved = Scores();
                    foreach (Player p in GameCore.PlayerList)
                        p.Score = 50;
                    end();
                    // The ending runs in the same G.Get that records the frame, so the count
                    // starts at that ending.
                    return G.Frame;
                });
                G.WaitFor(() => Game1.CurrentGameState == Game1.GameState.Menu, 600);
                // Every round end must reset ActivePlayers to 1 and leave the scores unchanged
                // even though each player reached 50.
                Assert.Equal((1, saved), G.Get(() => (Game1.ActivePlayers, Scores())));
                return G.Get(() => G.Frame) - start;
            }

            // All players dead must reach the menu in 175 to 190 frames, about three seconds at
            // sixty frames per second.
            Assert.InRange(FramesToMenu(() => GameCore.PlayerList.ForEach(p => p.Health = 0)), 175, 190);

            int frames = FramesToMenu(() =>
            {
                GameCore.NoZombies = false;
                zombie = Spawned(new Vector3(300, 25, 300));
                GameCore.ZombieList.Add(zombie);
                GameCore.GameStart -= TimeSpan.FromMinutes(10);
            });
            Assert.InRange(frames, 295, 310);
            // Victory must deactivate the live zombie and empty ZombieList.
            Assert.True(G.Get(() => GameCore.Victory && !zombie.Active && GameCore.ZombieList.Count == 0));
        }

        [Fact]
        public void ZombieTargetsTheLivingAttacksAfterAWindupScarecrowHitsTripleWithKnockbackAndDeathFreesItsWaypointAndScoresTheLastHitter()
        {
            Round(PlayerIndex.Two, PlayerIndex.One);
            G.Do(() =>
            {
                // A fixed 16 ms GameTime passed to Update directly, so each call is one
                // frame-sized step.
                GameTime time = new GameTime(TimeSpan.FromMinutes(1), TimeSpan.FromMilliseconds(16));
                Player near = GameCore.PlayerList[1];
                GameCore.PlayerList[0].Health = 0;
                foreach (Zombie z in Enumerable.Range(0, 10).Select(x => Spawned(new Vector3(500 + x * 37, 25, 0))))
                {
                    z.Update(time);
                    // The player at index 0 is dead, so all ten spread-out zombies must pick index
                    // 1, the only living player.
                    Assert.Equal(1, z.TargetPlayer);
                }
                near.Health = 0;
                Zombie lost = Spawned(new Vector3(500, 25, 0));
                lost.Update(time);
                // With nobody alive, TargetPlayer is -1.
                Assert.Equal(-1, lost.TargetPlayer);

                near.Health = 100;
                GameCore.ZombieDamage = 7;
                List<int> health = new List<int>();
                Zombie biter = Spawned(near.Position + new Vector3(50, 0, 0));
                biter.Update(time);
                for (int i = 0; i < 25; i++, health.Add(near.Health))
                    biter.Update(time);
                // A zombie 50 away deals nothing for 24 updates and then 7, the ZombieDamage
                // value, on the 25th: a windup before the bite.
                Assert.Equal(Enumerable.Repeat(100, 24).Append(93), health);

                Zombie scarecrow = new Zombie();
                scarecrow.SpawnScarecrow(near.Position + new Vector3(50, 0, 0), Matrix.Identity);
                for (int i = 0; i < 26; i++)
                    scarecrow.Update(time);
                // The scarecrow takes 21 = 3 * 7 and sets an upward impulse of 3 and a knockback
                // of 1000.
                Assert.Equal((93 - 21, 3f, 1000), (near.Health, near.Impulse.Y, near.Knockback));
                // Negative X pushes the player away from the scarecrow, which stands at +50 on X.
                Assert.True(near.Impulse.X < -2.5f);

                GameCore.DropChance = 100;
                Zombie dead = Spawned(new Vector3(700, 25, 0), 0);
                dead.LastHit = 1;
                NavGrid.WaypointList.ForEach(w => w.Mutex = false);
                // MoveTowards reserves the returned waypoint by setting its Mutex.
                dead.WaypointTarget = NavGrid.MoveTowards(0, Vector3.Zero);
                Assert.True(NavGrid.WaypointList[dead.WaypointTarget].Mutex);
                dead.Update(time);
                Assert.False(dead.Active || NavGrid.WaypointList[dead.WaypointTarget].Mutex);
                // One update of the zero-health zombie must deactivate it, free its waypoint, give
                // the player at index 1 one point for its LastHit of 1, and drop one item at 100
                // percent chance.
                Assert.Equal(new[] { 0, 1 }, GameCore.PlayerList.Select(p => p.Score));
                Assert.Single(GameCore.ItemList);
            });
        }
    }
}
