using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using NightOfDoom2.Graphics;
using NightOfDoom2.Menu;
using Xunit;

namespace NightOfDoom2.Tests
{
    [Collection("Game")]
    public class MenuTests
    {
        readonly GameFixture G;

        public MenuTests(GameFixture game)
        {
            G = game;
        }

        static bool TextShown(string text)
        {
            return ScreenTextManager.TextList.Any(t => t.Active && t.TextContent == text);
        }

        static bool SpriteShown(int player, int sprite)
        {
            for (int e = 0; e < SpriteManager.RenderList.GetLength(1); e++)
                if (SpriteManager.RenderList[player - 1, e].Active && SpriteManager.RenderList[player - 1, e].SpriteID == sprite)
                    return true;
            return false;
        }

        [Fact]
        public void StartShowsTheSplashForTwoHundredFramesThenPlayerSelect()
        {
            G.Do(() => { MenuCore.menustate = 0; MenuCore.Splash = 200; });
            Assert.Equal(new Point(1280, 720), G.Get(() => new Point(G.Game.GraphicsDevice.PresentationParameters.BackBufferWidth, G.Game.GraphicsDevice.PresentationParameters.BackBufferHeight)));
            G.Frames(2);
            Assert.True(G.Get(() => MenuCore.menustate == 0 && SpriteShown(1, 0)));
            G.WaitFor(() => MenuCore.menustate == 1, 260);
            G.Frames(1);
            Assert.True(G.Get(() => TextShown("Press A to Start") && SpriteShown(1, 4)));
        }

        /// <summary>
        /// The main menu with pad One controlling and no cooldown.
        /// </summary>
        void AtMainMenu()
        {
            Input.ConnectPad(G, PlayerIndex.One);
            G.Do(() =>
            {
                Game1.CurrentGameState = Game1.GameState.Menu;
                MenuCore.menustate = 2;
                MenuCore.ControllingPlayer = PlayerIndex.One;
                MenuCore.ControlCooldown = 0;
                MenuCore.currentselection = 0;
            });
        }

        [Fact]
        public void StartOnASignedInPadPicksItAndOpensTheMainMenu()
        {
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
            Input.Press(G, Keys.Up);
            Assert.Equal(4, G.Get(() => MenuCore.currentselection));
            G.Do(() => MenuCore.ControlCooldown = 0);
            Input.Axis(G, PlayerIndex.One, Input.LeftY, 32767);
            G.Frames(3);
            Input.Axis(G, PlayerIndex.One, Input.LeftY, 0);
            Assert.Equal(0, G.Get(() => MenuCore.currentselection));
            Assert.True(G.Get(() => SpriteShown(1, 36) && !SpriteShown(1, 4)));
        }

        [Fact]
        public void PadsJoinAndLeaveThenEnterLoadsAndAStartsTheRoundWithTheJoinedPads()
        {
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
            Input.PressButton(G, PlayerIndex.One, Input.A);
            Input.PressButton(G, PlayerIndex.Three, Input.A);
            Input.PressButton(G, PlayerIndex.Two, Input.A);
            Input.PressButton(G, PlayerIndex.Two, Input.B);
            Assert.Equal(new[] { PlayerIndex.One, PlayerIndex.Three }, G.Get(() => MenuCore.PlayerOrder.ToArray()));
            Input.Press(G, Keys.Enter);
            Assert.Equal(4, G.Get(() => MenuCore.menustate));
            G.WaitFor(() => Game1.ContentLoaded, 6000);
            G.WaitFor(() => MenuCore.ControlCooldown == 0);
            Input.PressButton(G, PlayerIndex.One, Input.A);
            Assert.Equal(Game1.GameState.Game, G.Get(() => Game1.CurrentGameState));
            Assert.Equal(2, G.Get(() => Game1.ActivePlayers));
            Assert.Equal(new[] { 1, 3 }, G.Get(() => Gamespace.GameCore.PlayerList.Select(p => p.PlayerNumber).ToArray()));
            G.Frames(120);
            System.Diagnostics.Process.Start("import", "-window root /tmp/round2.png").WaitForExit();
        }
    }
}
