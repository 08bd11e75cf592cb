/*
 * Drives the menu through the shared game. Each test sets MenuCore and Game1 fields on the game's
 * thread with G.Do, feeds keys or virtual pad buttons through Input, lets a counted number of
 * frames run, and reads the outcome back with G.Get. All tests share one running game, so most set
 * menustate, ControllingPlayer and ControlCooldown themselves rather than relying on an earlier
 * screen. Tests that start a round or change options put Game1.CurrentGameState back to Menu, or
 * restore the option, before they end.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using NightOfDoom2.Gamespace;
using NightOfDoom2.Graphics;
using NightOfDoom2.Menu;
using Xunit;

namespace NightOfDoom2.Tests
{
    /// <summary>
    /// Joining the "Game" collection hands this class the single GameFixture that GameCollection
    /// declares, so it shares the running game instead of starting another one.
    /// </summary>
    [Collection("Game")]
    public class MenuTests
    {
        /// <summary>
        /// Every Get and Do on G runs between frames on the game's thread, so the static game state
        /// read and written here is never touched by an update at the same moment.
        /// </summary>
        readonly GameFixture G;

        public MenuTests(GameFixture game)
        {
            G = game;
        }

        [Fact]
        public void StartShowsTheSplashForTwoHundredFramesThenPlayerSelect()
        {
            // Setting Splash to 200 restarts the splash count. The wait below allows 260 frames
            // for menustate 1, which leaves 60 frames beyond the 200 in the test's name.
            G.Do(() => { MenuCore.menustate = 0; MenuCore.Splash = 200; });
            // GraphicsDevice is read inside Get so that it is touched only on the thread that runs
            // the game.
            Assert.Equal(new Point(1280, 720), G.Get(() => new Point(G.Game.GraphicsDevice.PresentationParameters.BackBufferWidth, G.Game.GraphicsDevice.PresentationParameters.BackBufferHeight)));
            G.Frames(2);
            Assert.True(G.Get(() => MenuCore.menustate == 0 && Queued.SpritesIn(1, 0) > 0));
            G.WaitFor(() => MenuCore.menustate == 1, 260);
            // One more frame lets the game queue what it shows in state 1 before the text and
            // sprite check.
            G.Frames(1);
            Assert.True(G.Get(() => Queued.TextShown("^Press A to Start$") && Queued.SpritesIn(1, 4) > 0));
        }

        /// <summary>
        /// The main menu with pad One controlling and no cooldown.
        /// </summary>
        void AtMainMenu()
        {
            // Connecting pad One attaches it if needed and waits until MonoGame reports it
            // connected. The menu fields below are set in a single Do, so no update ever sees them
            // half set.
            Input.ConnectPad(G, PlayerIndex.One);
            G.Do(() =>
            {
                Game1.CurrentGameState = Game1.GameState.Menu;
                MenuCore.menustate = 2;
                MenuCore.ControllingPlayer = PlayerIndex.One;
                // With the cooldown at 0, the very next input moves the menu. Tests that make a
                // second move wait for the cooldown to fall back to 0 first.
                MenuCore.ControlCooldown = 0;
                MenuCore.currentselection = 0;
            });
        }

        [Fact]
        public void StartOnASignedInPadPicksItAndOpensTheMainMenu()
        {
            // ConnectPad attaches every pad up to the one asked for, so pads One and Two both
            // exist. Pad One stays in control, and the test expects Start on pad Two to hand
            // control to Two and open menustate 2.
            Input.ConnectPad(G, PlayerIndex.Two);
            G.Do(() => { Game1.CurrentGameState = Game1.GameState.Menu; MenuCore.menustate = 1; MenuCore.ControllingPlayer = PlayerIndex.One; });
            Input.PressButton(G, PlayerIndex.Two, Input.Start);
            Assert.Equal(2, G.Get(() => MenuCore.menustate));
            Assert.Equal(PlayerIndex.Two, G.Get(() => MenuCore.ControllingPlayer));
        }

        [Fact]
        public void MainMenuMovesWithWrapAroundAndShowsTheTrialBackground()
        {
            AtMainMenu();
            // From selection 0, Up is expected to wrap around to 4, the last of the entries 0 to 4
            // that Select uses.
            Input.Press(G, Keys.Up);
            Assert.Equal(4, G.Get(() => MenuCore.currentselection));
            // The cooldown is cleared by hand so that the stick move below counts at once.
            G.Do(() => MenuCore.ControlCooldown = 0);
            // 32767 is a full deflection on the left stick's Y axis. The test expects three frames
            // of it to take the selection from 4 on to 0, wrapping the other way. Putting the axis
            // back to 0 centres the stick again.
            Input.Axis(G, PlayerIndex.One, Input.LeftY, 32767);
            G.Frames(3);
            Input.Axis(G, PlayerIndex.One, Input.LeftY, 0);
            Assert.Equal(0, G.Get(() => MenuCore.currentselection));
            // On the main menu the test expects background sprite 36 to be queued and sprite 4,
            // shown on the screen after the splash, to be gone.
            Assert.True(G.Get(() => Queued.SpritesIn(1, 36) > 0 && Queued.SpritesIn(1, 4) == 0));
        }

        [Fact]
        public void PadsJoinAndLeaveThenEnterLoadsAndAStartsTheRoundWithTheJoinedPads()
        {
            // Connecting pad Three attaches pads One, Two and Three. Clearing PlayerOrder below
            // makes the joins start from an empty list.
            Input.ConnectPad(G, PlayerIndex.Three);
            G.Do(() =>
            {
                Game1.CurrentGameState = Game1.GameState.Menu;
                MenuCore.menustate = 3;
                MenuCore.Edit = false;
                MenuCore.ControllingPlayer = PlayerIndex.One;
                MenuCore.ControlCooldown = 0;
                MenuCore.PlayerOrder.Clear();
            });
            // A on One, Three and Two joins them in that order, then B on Two makes it leave. That
            // leaves One followed by Three.
            Input.PressButton(G, PlayerIndex.One, Input.A);
            Input.PressButton(G, PlayerIndex.Three, Input.A);
            Input.PressButton(G, PlayerIndex.Two, Input.A);
            Input.PressButton(G, PlayerIndex.Two, Input.B);
            Assert.Equal(new[] { PlayerIndex.One, PlayerIndex.Three }, G.Get(() => MenuCore.PlayerOrder.ToArray()));
            // Enter is expected to open menustate 4. The test then waits up to 6000 frames for
            // Game1.ContentLoaded.
            Input.Press(G, Keys.Enter);
            Assert.Equal(4, G.Get(() => MenuCore.menustate));
            G.WaitFor(() => Game1.ContentLoaded, 6000);
            // A pressed while the cooldown is still running would be ignored, as the last test in
            // this class checks, so the test waits for it to reach 0.
            G.WaitFor(() => MenuCore.ControlCooldown == 0);
            Input.PressButton(G, PlayerIndex.One, Input.A);
            Assert.Equal(Game1.GameState.Game, G.Get(() => Game1.CurrentGameState));
            // Two active players whose numbers are 1 and 3 show that the round takes the joined
            // pads and keeps pad Three as player number 3.
            Assert.Equal(2, G.Get(() => Game1.ActivePlayers));
            Assert.Equal(new[] { 1, 3 }, G.Get(() => Gamespace.GameCore.PlayerList.Select(p => p.PlayerNumber).ToArray()));
            G.Frames(120);
        }

        /// <summary>
        /// Opens a main-menu entry by setting the selection directly and pressing Enter. In these
        /// tests 1 opens options (state 6), 2 credits (7), 3 high scores (5) and 4 quit.
        /// </summary>
        void Select(int entry)
        {
            AtMainMenu();
            G.Do(() => MenuCore.currentselection = entry);
            Input.Press(G, Keys.Enter);
        }

        [Fact]
        public void OptionsCycleDifficultyAndFlipViewInvertThenEscapeGoesBack()
        {
            // Difficulty 2 shows as Normal. The three Enter presses below cycle it through 3, then
            // 1, then back to 2, so the game keeps the value it had.
            G.Do(() => { GameCore.Difficulty = 2; GameCore.ViewInvert = false; MenuCore.OptionSelect = 0; });
            Select(1);
            Assert.Equal(6, G.Get(() => MenuCore.menustate));
            G.WaitFor(() => MenuCore.ControlCooldown == 0);
            // The kill-count pattern is built inside the same Get, so SaveData.ZombiesKilled is
            // read on the game's thread together with the queued text.
            Assert.True(G.Get(() => Queued.TextShown("^Normal$") && Queued.TextShown("^Total Zombies Killed:" + SaveData.ZombiesKilled + "$")));
            foreach (int difficulty in new[] { 3, 1, 2 })
            {
                Input.Press(G, Keys.Enter);
                Assert.Equal(difficulty, G.Get(() => GameCore.Difficulty));
                G.WaitFor(() => MenuCore.ControlCooldown == 0);
            }
            // Down moves to the second option, and Enter then flips ViewInvert and its label.
            Input.Press(G, Keys.Down);
            G.WaitFor(() => MenuCore.ControlCooldown == 0);
            Input.Press(G, Keys.Enter);
            Assert.True(G.Get(() => GameCore.ViewInvert && Queued.TextShown("^Inverted$")));
            G.WaitFor(() => MenuCore.ControlCooldown == 0);
            Input.Press(G, Keys.Escape);
            Assert.Equal(2, G.Get(() => MenuCore.menustate));
            // ViewInvert is put back to false so later rounds in the shared game are not inverted.
            G.Do(() => GameCore.ViewInvert = false);
        }

        [Fact]
        public void HighScoresShowTheNineRowsAndEscapeGoesBack()
        {
            Select(3);
            Assert.Equal(5, G.Get(() => MenuCore.menustate));
            // Counts only active texts at x 440 and x 780: nine rows in two columns make 18.
            Assert.Equal(18, G.Get(() => ScreenTextManager.TextList.Count(t => t.Active && (t.Position.X == 440 || t.Position.X == 780))));
            G.WaitFor(() => MenuCore.ControlCooldown == 0);
            Input.Press(G, Keys.Escape);
            Assert.Equal(2, G.Get(() => MenuCore.menustate));
        }

        [Fact]
        public void CreditsOpenFromTheThirdEntryAndBGoesBack()
        {
            Select(2);
            // Sprite 35 queued alongside menustate 7 is what the test takes as the credits screen.
            Assert.True(G.Get(() => MenuCore.menustate == 7 && Queued.SpritesIn(1, 35) > 0));
            G.WaitFor(() => MenuCore.ControlCooldown == 0);
            Input.PressButton(G, PlayerIndex.One, Input.B);
            Assert.Equal(2, G.Get(() => MenuCore.menustate));
        }

        [Fact]
        public void QuitEntryAsksTheGameToExit()
        {
            // Quit is tried only once Loadextras is set or ContentLoaded is not.
            G.WaitFor(() => Game1.Loadextras || !Game1.ContentLoaded);
            bool quit = false;
            // The hook runs at the end of every update. It records that FlagQuit was set and
            // clears it again in the same update.
            G.EachFrame = () => { if (Game1.FlagQuit) { quit = true; Game1.FlagQuit = false; } };
            try
            {
                Select(4);
                Assert.True(G.Get(() => quit));
            }
            finally
            {
                // Cleared in finally so the hook cannot outlive this test, even when an assert
                // fails.
                G.EachFrame = null;
            }
        }

        [Fact]
        public void PurchaseWithXChangesNothingForAnUnpaidLocalProfile()
        {
            AtMainMenu();
            // The test expects X to change nothing: menustate stays 2, Guide.IsTrialMode stays
            // true and sprite 36 is still queued.
            Input.PressButton(G, PlayerIndex.One, Input.X);
            Assert.True(G.Get(() => MenuCore.menustate == 2 && Guide.IsTrialMode && Queued.SpritesIn(1, 36) > 0));
        }

        [Fact]
        public void TrialModeStartsNoStorageReportsNoScoreAndMarksTheRound()
        {
            AtMainMenu();
            // LoadStorage's current value is kept and restored afterwards. Clearing it and running
            // two frames checks that the trial main menu does not set it again.
            bool started = G.Get(() => MenuCore.LoadStorage);
            G.Do(() => { MenuCore.LoadStorage = false; SaveData.Highscorelist = Enumerable.Range(0, 9).Select(i => new HighScore()).ToArray(); SaveData.ZombiesKilled = 0; });
            G.Frames(2);
            Assert.False(G.Get(() => MenuCore.LoadStorage));
            G.Do(() => MenuCore.LoadStorage = started);
            // In trial mode this report is expected to leave the kill total at 0 and every one of
            // the nine blank scores at 0.
            G.Do(() => MenuCore.ReportScore(10, "Player1"));
            Assert.True(G.Get(() => SaveData.ZombiesKilled == 0 && SaveData.Highscorelist.All(h => h.Score == 0)));
            // With no pads given, GameCore.Init picks pad One. TrailGame is then expected to mark
            // the round.
            G.StartRound();
            Assert.True(G.Get(() => GameCore.TrailGame));
            G.Do(() => Game1.CurrentGameState = Game1.GameState.Menu);
        }

        /// <summary>
        /// Paid, as only a test may make the billing stand-in: the main menu starts the storage.
        /// </summary>
        void Paid(Action test)
        {
            // With SimulateTrialMode false, Guide reports a paid game while the test runs. The
            // finally block turns it back on, so every other test still sees trial mode.
            Guide.SimulateTrialMode = false;
            try
            {
                AtMainMenu();
                // Kills and the nine scores are reset, and three frames later the paid main menu
                // is expected to have set LoadStorage.
                G.Do(() => { SaveData.ZombiesKilled = 0; SaveData.Highscorelist = Enumerable.Range(0, 9).Select(i => new HighScore()).ToArray(); });
                G.Frames(3);
                Assert.True(G.Get(() => MenuCore.LoadStorage));
                test();
            }
            finally
            {
                Guide.SimulateTrialMode = true;
                // Returns to the menu even if the test left a round running.
                G.Do(() => Game1.CurrentGameState = Game1.GameState.Menu);
            }
        }

        [Fact]
        public void APaidRoundReportsEachPlayersScoreUnderItsGamertagWhenItEnds()
        {
            Paid(() =>
            {
                // No zombies, scores of 7 and 3, and all health at 0. The round is expected to end
                // and return to the menu within 400 frames.
                G.StartRound(PlayerIndex.One, PlayerIndex.Two);
                G.Do(() =>
                {
                    GameCore.NoZombies = true;
                    GameCore.PlayerList[0].Score = 7;
                    GameCore.PlayerList[1].Score = 3;
                    foreach (Player p in GameCore.PlayerList) p.Health = 0;
                });
                G.WaitFor(() => Game1.CurrentGameState == Game1.GameState.Menu, 400);
                // 10 is 7 plus 3: each player's score adds to the running kill total.
                Assert.Equal(10, G.Get(() => SaveData.ZombiesKilled));
                // The reported scores are expected in order, 7 then 3, under the names Player1 and
                // Player2, followed by the first blank entry, which reads BLANK:0.
                Assert.Equal(new[] { "Player1:7", "Player2:3", "BLANK:0" }, G.Get(() => SaveData.Highscorelist.Take(3).Select(h => h.Player + ":" + h.Score).ToArray()));
            });
        }

        [Fact]
        public void ReportedScoresAreSavedAndReadBackAtTheNextStart()
        {
            Paid(() =>
            {
                // The scores are reported, the in-memory data is wiped, and storage is started
                // again before the save is read back. The 50 kills and the order 30 before 20 can
                // therefore only come from what was saved.
                G.Do(() => { MenuCore.ReportScore(20, "Player1"); MenuCore.ReportScore(30, "Player2"); });
                G.Do(() => { SaveData.ZombiesKilled = 0; SaveData.Highscorelist = Enumerable.Range(0, 9).Select(i => new HighScore()).ToArray(); });
                G.Do(() => SaveGameManager.StartStorage(G.Game, G.Game.Components));
                Assert.True(G.Get(() => SaveGameManager.manager.GetSavedData()));
                Assert.Equal(50, G.Get(() => SaveData.ZombiesKilled));
                Assert.Equal(new[] { "Player2:30", "Player1:20", "BLANK:0" }, G.Get(() => SaveData.Highscorelist.Take(3).Select(h => h.Player + ":" + h.Score).ToArray()));
            });
        }

        [Fact]
        public void ReportScoreInsertsAboveTheFirstLowerScoreAndDropsTheLast()
        {
            Paid(() =>
            {
                G.Do(() =>
                {
                    // The scores become 90, 80, …, 10. 45 goes in above 40, the first lower score,
                    // and pushes 10 off the end. 40 then goes in above 30, which is the first
                    // strictly lower score, so it lands after the existing 40 at index 7 and
                    // pushes 20 off.
                    for (int i = 0; i < 9; i++) SaveData.Highscorelist[i].Score = 90 - i * 10;
                    MenuCore.ReportScore(45, "new");
                    MenuCore.ReportScore(40, "equal");
                });
                Assert.Equal(new[] { 90, 80, 70, 60, 50, 45, 40, 40, 30 }, G.Get(() => SaveData.Highscorelist.Select(h => h.Score).ToArray()));
                Assert.Equal("equal", G.Get(() => SaveData.Highscorelist[7].Player));
            });
        }

        [Fact]
        public void AddPlayerJoinsAPadOnceAndTheControllingPadCannotLeave()
        {
            // Pads One and Two are attached. The two frames after each button change let the held
            // button show in the pad state before AddPlayer runs.
            Input.ConnectPad(G, PlayerIndex.Two);
            Input.Button(G, PlayerIndex.Two, Input.A, true);
            G.Frames(2);
            // AddPlayer is called twice while A is held on Two, and Two is expected to join only
            // once.
            G.Do(() => { MenuCore.PlayerOrder.Clear(); MenuCore.ControllingPlayer = PlayerIndex.Two; MenuCore.AddPlayer(PlayerIndex.Two); MenuCore.AddPlayer(PlayerIndex.Two); });
            Input.Button(G, PlayerIndex.Two, Input.A, false);
            Input.Button(G, PlayerIndex.Two, Input.B, true);
            G.Frames(2);
            // B is held on Two, but Two is the controlling pad, so it is expected to stay in the
            // list.
            G.Do(() => MenuCore.AddPlayer(PlayerIndex.Two));
            Input.Button(G, PlayerIndex.Two, Input.B, false);
            Assert.Equal(new[] { PlayerIndex.Two }, G.Get(() => MenuCore.PlayerOrder.ToArray()));
        }

        [Fact]
        public void TheLoadedScreenWaitsForItsCooldownBeforeStartingTheRound()
        {
            // StartRound loads the models and waits for the extras before the menu is forced into
            // menustate 4 below.
            G.StartRound();
            AtMainMenu();
            // The cooldown is 20 frames and A is held throughout. After 10 frames the game must
            // still be in the menu, and within 30 more frames it must have started the round.
            G.Do(() => { MenuCore.PlayerOrder.Clear(); MenuCore.menustate = 4; MenuCore.ControlCooldown = 20; });
            Input.Button(G, PlayerIndex.One, Input.A, true);
            G.Frames(10);
            Assert.Equal(Game1.GameState.Menu, G.Get(() => Game1.CurrentGameState));
            G.WaitFor(() => Game1.CurrentGameState == Game1.GameState.Game, 30);
            Input.Button(G, PlayerIndex.One, Input.A, false);
            // Only pad One is expected in PlayerOrder after the held A started the round.
            Assert.Equal(new[] { PlayerIndex.One }, G.Get(() => MenuCore.PlayerOrder.ToArray()));
            G.Do(() => Game1.CurrentGameState = Game1.GameState.Menu);
        }
    }
}
