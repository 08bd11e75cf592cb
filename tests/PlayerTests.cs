/*
 * Checks players in running rounds and on their own: split-screen views, trigger fire with rumble,
 * sounds, pickups, weapon switching, reloading and the pause menu. Round tests start a round
 * through the fixture and set NoZombies where they need a quiet round. Some record a value every
 * frame through EachFrame and clear the hook before they assert. Rule tests build a fresh Player
 * with Init inside one Get and read its fields back, so the running round is left alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using NightOfDoom2.Gamespace;
using NightOfDoom2.Graphics;
using Xunit;

namespace NightOfDoom2.Tests
{
    [Collection("Game")]
    public class PlayerTests
    {
        readonly GameFixture G;

        public PlayerTests(GameFixture game)
        {
            G = game;
        }

        /// <summary>
        /// Copies the back buffer once after Take is set, then clears Take so the test can wait for
        /// the copy. Its DrawOrder of int.MaxValue places its Draw after the other drawable
        /// components.
        /// </summary>
        class Screen : DrawableGameComponent
        {
            public Color[] Shot;
            public bool Take;
            public Screen(Game game) : base(game) { DrawOrder = int.MaxValue; }
            public override void Draw(GameTime gameTime)
            {
                if (!Take)
                    return;
                // The array holds one Color per pixel, width times height, as GetBackBufferData
                // needs.
                Shot = new Color[GraphicsDevice.PresentationParameters.BackBufferWidth * GraphicsDevice.PresentationParameters.BackBufferHeight];
                GraphicsDevice.GetBackBufferData(Shot);
                Take = false;
            }

            public bool[] QuartersShowingAPicture()
            {
                // The quarters are numbered 0 top left, 1 top right, 2 bottom left and 3 bottom
                // right. A pixel counts as lit when any channel is above 8. For example, with w
                // 1280 and h 720, pixel 400*1280+700 has row 400 ≥ 360 and column 700 ≥ 640, so it
                // lights quarter 3.
                int w = GraphicsDevice.PresentationParameters.BackBufferWidth, h = Shot.Length / w;
                bool[] lit = new bool[4];
                for (int i = 0; i < Shot.Length; i++)
                    if (Shot[i].R > 8 || Shot[i].G > 8 || Shot[i].B > 8)
                        lit[(i / w < h / 2 ? 0 : 2) + (i % w < w / 2 ? 0 : 1)] = true;
                return lit;
            }
        }

        [Fact]
        public void EachSplitScreenPlayerHasItsOwnCameraHudAndPartOfTheScreen()
        {
            // The component is built here but added on the game's thread, and it is removed in
            // finally even if an assert fails.
            Screen screen = new Screen(G.Game);
            G.Do(() => G.Game.Components.Add(screen));
            Dictionary<int, bool[]> shown = new Dictionary<int, bool[]>();
            try
            {
                for (int n = 2; n <= 4; n++)
                {
                    G.StartRound(Enumerable.Range(0, n).Select(i => (PlayerIndex)i).ToArray());
                    // Each player's score is set to 100 plus its RenderID, so each HUD score text
                    // shows which view it belongs to.
                    G.Do(() => GameCore.PlayerList.ForEach(p => p.Score = 100 + p.RenderID));
                    // Waits until no player has a ControlLock left, then two more frames before
                    // the checks.
                    G.WaitFor(() => GameCore.PlayerList.All(p => p.ControlLock == 0), 200);
                    G.Frames(2);
                    // A player counts only if its Cam is the camera in GameCore.Camera slot
                    // RenderID − 1. n distinct cameras and n distinct positions mean every view
                    // has its own camera.
                    Assert.Equal(n, G.Get(() => GameCore.PlayerList.Where(p => GameCore.Camera[p.RenderID - 1] == p.Cam).Select(p => p.Cam).Distinct().Count()));
                    Assert.Equal(n, G.Get(() => GameCore.PlayerList.Select(p => p.Cam.CameraPosition).Distinct().Count()));
                    // Exactly one sprite 11 is expected in each view 1 to n and none in the
                    // others. Views past n must queue nothing at all, and for n = 4 that range is
                    // empty, so the sum is 0.
                    Assert.Equal(Enumerable.Range(1, 4).Select(v => v <= n ? 1 : 0), G.Get(() => Enumerable.Range(1, 4).Select(v => Queued.SpritesIn(v, 11)).ToArray()));
                    Assert.Equal(0, G.Get(() => Enumerable.Range(n + 1, 4 - n).Sum(v => Queued.SpritesIn(v))));
                    // The expected HUD texts are "101" for player 1 through "10n" for player n,
                    // one per player, ordered by player.
                    Assert.Equal(Enumerable.Range(1, n).Select(v => ((100 + v).ToString(), v)),
                        G.Get(() => ScreenTextManager.TextList.Where(t => t.Active && t.player != 0).Select(t => (t.TextContent, t.player)).OrderBy(t => t.player).ToArray()));
                    G.Do(() => screen.Take = true);
                    G.WaitFor(() => !screen.Take, 10);
                    shown[n] = G.Get(() => screen.QuartersShowingAPicture());
                }
            }
            finally
            {
                G.Do(() => G.Game.Components.Remove(screen));
            }
            // For 2, 3 and 4 players alike, every quarter of the screen is expected to show
            // something.
            Assert.All(shown, s => Assert.Equal(new[] { true, true, true, true }, s.Value));
        }

        static int Rumble(string pad)
        {
            // Reads the private static field named by the pad plus "Rumble", so "Player1" reads
            // Player1Rumble. If the field does not exist, GetField returns null and the call
            // throws.
            return (int)typeof(RumbleCore).GetField(pad + "Rumble", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        }

        [Fact]
        public void TheRightTriggerFiresAndRumblesThatPadForTheWeaponsDurationOnly()
        {
            G.StartRound(PlayerIndex.One, PlayerIndex.Two);
            G.Do(() => GameCore.NoZombies = true);
            G.WaitFor(() => GameCore.PlayerList[0].ControlLock == 0, 200);
            List<(int Rounds, int One, int Two)> log = new List<(int, int, int)>();
            // Logs player 1's handgun rounds and both pads' rumble every frame from here on.
            G.EachFrame = () => log.Add((GameCore.PlayerList[0].HandgunRounds, Rumble("Player1"), Rumble("Player2")));
            // 32767 pulls the trigger fully, and short.MinValue releases it again, as ConnectPad
            // sets it up.
            Input.Axis(G, PlayerIndex.One, Input.RightTrigger, 32767);
            G.WaitFor(() => GameCore.PlayerList[0].HandgunRounds < 6, 30);
            Input.Axis(G, PlayerIndex.One, Input.RightTrigger, short.MinValue);
            G.Frames(14);
            G.EachFrame = null;
            var frames = G.Get(() => log.ToArray());
            // shot is the first logged frame with 5 rounds. From there pad One's rumble is
            // expected to read 10, 9, …, 1, 0, 0, 0 over 13 frames. The last frame still shows 5
            // rounds, so the pull fired exactly once, and pad Two never rumbles.
            int shot = Array.FindIndex(frames, f => f.Rounds == 5);
            Assert.Equal(Enumerable.Range(0, 13).Select(k => Math.Max(0, 10 - k)), frames.Skip(shot).Take(13).Select(f => f.One));
            Assert.Equal(5, frames.Last().Rounds);
            Assert.All(frames, f => Assert.Equal(0, f.Two));
        }

        [Fact]
        public void AnAmbientTrackStartsWhenNothingPlaysAndShotsAndPickupsAddTheirSounds()
        {
            G.StartRound(PlayerIndex.One);
            G.Do(() =>
            {
                GameCore.NoZombies = true;
                // Stops and drops every sound in the list, so one frame later the only entry is
                // the track the game starts by itself, at volume 0.7.
                AudioCore.Dump.ForEach(s => s.Stop());
                AudioCore.Dump.Clear();
            });
            G.Frames(1);
            Assert.Equal(new[] { 0.7f }, G.Get(() => AudioCore.Dump.Select(s => s.Volume).ToArray()));
            Assert.Equal(new[] { 0.4f, 0.4f }, G.Get(() =>
            {
                Player p = GameCore.PlayerList[0];
                int before = AudioCore.Dump.Count;
                // A last fire time of zero and a game time one hour in mean the time since the
                // last shot cannot hold this shot back. Only the sounds added after before are
                // returned: the shot and the pickup, each at 0.4.
                p.HandgunFire = TimeSpan.Zero;
                p.FireWeapon(new GameTime(TimeSpan.FromHours(1), TimeSpan.Zero));
                p.PickupItem(ItemId.NadeAmmo);
                return AudioCore.Dump.Skip(before).Select(s => s.Volume).ToArray();
            }));
        }

        Player After(Action<Player> setup, Action<Player> act)
        {
            return G.Get(() =>
            {
                // A fresh Player is built and Init run, then setup and act, all in one Get on the
                // game's thread.
                Player p = new Player();
                p.Init();
                setup(p);
                act(p);
                return p;
            });
        }

        Player PickedUp(ItemId item, Action<Player> setup)
        {
            return After(setup, p => p.PickupItem(item));
        }

        [Fact]
        public void PickupsAddUpToTheirCapsAndAmmoTakesTheHandgunPlayerToTheNewWeapon()
        {
            // The expected gains and caps are: MedKit +20 up to 100, NadeAmmo +2 up to 5,
            // ShotgunAmmo +10 up to 20, MachineGunAmmo +80 up to 400.
            Assert.Equal(70, PickedUp(ItemId.MedKit, p => p.Health = 50).Health);
            Assert.Equal(100, PickedUp(ItemId.MedKit, p => p.Health = 85).Health);
            Assert.Equal(4, PickedUp(ItemId.NadeAmmo, p => p.GrenadeCount = 2).GrenadeCount);
            Assert.Equal(5, PickedUp(ItemId.NadeAmmo, p => p.GrenadeCount = 4).GrenadeCount);
            Assert.Equal(15, PickedUp(ItemId.ShotgunAmmo, p => p.ShotgunAmmo = 5).ShotgunAmmo);
            Assert.Equal(20, PickedUp(ItemId.ShotgunAmmo, p => p.ShotgunAmmo = 15).ShotgunAmmo);
            Assert.Equal(380, PickedUp(ItemId.MachineGunAmmo, p => p.MachinegunAmmo = 300).MachinegunAmmo);
            Assert.Equal(400, PickedUp(ItemId.MachineGunAmmo, p => p.MachinegunAmmo = 350).MachinegunAmmo);
            // A new player is expected to move from the handgun to the weapon whose ammo it picks
            // up, but a player already holding the shotgun keeps it when machine gun ammo is
            // picked up.
            Assert.Equal(Weapon.Shotgun, PickedUp(ItemId.ShotgunAmmo, p => { }).CurrentWeapon);
            Assert.Equal(Weapon.Machinegun, PickedUp(ItemId.MachineGunAmmo, p => { }).CurrentWeapon);
            Assert.Equal(Weapon.Shotgun, PickedUp(ItemId.MachineGunAmmo, p => p.CurrentWeapon = Weapon.Shotgun).CurrentWeapon);
        }

        Weapon Switched(Weapon from, bool up, int shotgun, int machinegun)
        {
            return After(p =>
            {
                p.CurrentWeapon = from;
                // shotgun and machinegun are total shots: at most 1 goes into Rounds and the rest
                // becomes spare ammo. So 2 gives 1 round plus 1 spare, and 1 gives 1 round plus 0
                // spare.
                p.ShotgunRounds = Math.Min(shotgun, 1);
                p.ShotgunAmmo = shotgun - p.ShotgunRounds;
                p.MachinegunRounds = Math.Min(machinegun, 1);
                p.MachinegunAmmo = machinegun - p.MachinegunRounds;
            }, p => p.SwitchWeapon(up)).CurrentWeapon;
        }

        [Fact]
        public void SwitchingGoesToTheNextWeaponWithMoreThanOneShotLeft()
        {
            // A weapon with a single shot is passed over. Going up from the handgun with a shotgun
            // total of 1 skips to the machine gun, and with both at 1 the player stays on the
            // handgun.
            Assert.Equal(Weapon.Shotgun, Switched(Weapon.Handgun, true, 2, 2));
            Assert.Equal(Weapon.Machinegun, Switched(Weapon.Handgun, true, 1, 2));
            Assert.Equal(Weapon.Handgun, Switched(Weapon.Handgun, true, 1, 1));
            Assert.Equal(Weapon.Machinegun, Switched(Weapon.Shotgun, true, 2, 2));
            Assert.Equal(Weapon.Shotgun, Switched(Weapon.Machinegun, false, 2, 2));
            Assert.Equal(Weapon.Handgun, Switched(Weapon.Machinegun, false, 1, 2));
            Assert.Equal(Weapon.Handgun, Switched(Weapon.Shotgun, false, 2, 2));
        }

        (int Rounds, int Ammo) Reloaded(Weapon weapon, int ammo)
        {
            // All rounds are emptied and the fire times zeroed, then FireWeapon runs at 10 s. The
            // pair returned is rounds then spare ammo, and the handgun branch reports 0 spare.
            Player p = After(p =>
            {
                p.CurrentWeapon = weapon;
                p.HandgunRounds = p.ShotgunRounds = p.MachinegunRounds = 0;
                p.ShotgunAmmo = p.MachinegunAmmo = ammo;
                p.HandgunFire = p.ShotgunFire = p.MachinegunFire = TimeSpan.Zero;
            }, p => p.FireWeapon(new GameTime(TimeSpan.FromSeconds(10), TimeSpan.FromMilliseconds(16))));
            switch (weapon)
            {
                case Weapon.Shotgun: return (p.ShotgunRounds, p.ShotgunAmmo);
                case Weapon.Machinegun: return (p.MachinegunRounds, p.MachinegunAmmo);
                default: return (p.HandgunRounds, 0);
            }
        }

        [Fact]
        public void FiringEmptyReloadsWithoutFiringAndTakesAFullLoadFromTheSpareAmmoOnlyWhenThereIsOne()
        {
            // The handgun refills to 6 from nothing. The shotgun needs 2 spare for a load: with 1
            // it stays at 0 rounds and 1 spare, while with 3 it reaches 2 rounds with 1 left. The
            // machine gun works the same way with 20. Full rounds afterwards also show that the
            // call reloaded without firing.
            Assert.Equal((6, 0), Reloaded(Weapon.Handgun, 0));
            Assert.Equal((0, 1), Reloaded(Weapon.Shotgun, 1));
            Assert.Equal((2, 0), Reloaded(Weapon.Shotgun, 2));
            Assert.Equal((2, 1), Reloaded(Weapon.Shotgun, 3));
            Assert.Equal((0, 19), Reloaded(Weapon.Machinegun, 19));
            Assert.Equal((20, 0), Reloaded(Weapon.Machinegun, 20));
            Assert.Equal((20, 1), Reloaded(Weapon.Machinegun, 21));
        }

        [Fact]
        public void PauseMenuWrapsBothWaysAndWaitsTwentyFramesBetweenMoves()
        {
            G.StartRound(PlayerIndex.One);
            G.Do(() =>
            {
                GameCore.NoZombies = true;
                GameCore.Paused = true;
                // Starts the paused player at entry 0 with no cooldown, so the held Up moves it at
                // once.
                GameCore.PlayerList[0].PauseMenuSelection = 0;
                GameCore.PlayerList[0].ControlCooldown = 0;
            });
            List<int> log = new List<int>();
            G.EachFrame = () => log.Add(GameCore.PlayerList[0].PauseMenuSelection);
            Input.Key(Keys.Up, true);
            G.WaitFor(() => GameCore.PlayerList[0].PauseMenuSelection == 2, 60);
            Input.Key(Keys.Up, false);
            G.EachFrame = null;
            // Frames before the first move are dropped. Up is expected to wrap from 0 to 3, then
            // go to 2. 21 frames at 3 are the frame of the move plus the 20 frames waited before
            // the next one.
            Assert.Equal(new[] { 3, 2 }, G.Get(() => log.SkipWhile(s => s == 0).Distinct().ToArray()));
            Assert.Equal(21, G.Get(() => log.Count(s => s == 3)));
            G.Do(() => { GameCore.PlayerList[0].PauseMenuSelection = 3; GameCore.PlayerList[0].ControlCooldown = 0; });
            // A full stick on LeftY from entry 3 is expected to wrap around to 0.
            Input.Axis(G, PlayerIndex.One, Input.LeftY, 32767);
            G.WaitFor(() => GameCore.PlayerList[0].PauseMenuSelection != 3, 10);
            Input.Axis(G, PlayerIndex.One, Input.LeftY, 0);
            Assert.Equal(0, G.Get(() => GameCore.PlayerList[0].PauseMenuSelection));
        }
    }
}
