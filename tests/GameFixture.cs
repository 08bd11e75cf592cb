// Test helpers: one game for all tests, started as Program.Main starts it, and the input the game
// reads (keys and pads through SDL, which MonoGame reads them from).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using NightOfDoom2;
using NightOfDoom2.Gamespace;
using NightOfDoom2.Graphics;
using NightOfDoom2.Menu;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NightOfDoom2.Tests
{
    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }

    /// <summary>
    /// Runs Game1 on a thread of its own, the way Program.Main runs it, in step with the tests: a
    /// component at the end of each update holds the game until the tests' next command, runs
    /// their code on the game's thread between frames, and lets exactly as many frames run as
    /// they ask for.
    /// </summary>
    public class GameFixture : IDisposable
    {
        public Game1 Game;
        public int Frame;
        /// <summary>
        /// Runs on the game's thread at the end of every update while it is set.
        /// </summary>
        public Action EachFrame;
        Exception Failure;
        int Free;
        TaskCompletionSource FramesDone;
        readonly BlockingCollection<Action> Commands = new BlockingCollection<Action>();
        readonly Thread GameThread;

        class Driver : GameComponent
        {
            readonly GameFixture Fixture;
            public Driver(Game game, GameFixture fixture) : base(game) { Fixture = fixture; }
            public override void Update(GameTime gameTime)
            {
                Fixture.Frame++;
                Fixture.EachFrame?.Invoke();
                if (Fixture.Free > 0 && --Fixture.Free > 0)
                    return;
                Fixture.FramesDone?.TrySetResult();
                foreach (Action command in Fixture.Commands.GetConsumingEnumerable())
                {
                    command();
                    if (Fixture.Free > 0)
                    {
                        // The time the game was held doesn't count: no catching up on frames,
                        // which would run them without reading input in between.
                        Game.ResetElapsedTime();
                        return;
                    }
                }
            }
        }

        public GameFixture()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", System.IO.Path.Combine(System.IO.Path.GetTempPath(), "nod2-tests-" + Environment.ProcessId));
            GameThread = new Thread(() =>
            {
                try
                {
                    using (Game1 game = new Game1())
                    {
                        Game = game;
                        game.Components.Add(new Driver(game, this));
                        game.Run();
                    }
                }
                catch (Exception e)
                {
                    Failure = e;
                }
            });
            GameThread.Start();
            Frames(1);
        }

        /// <summary>
        /// Runs f on the game's thread, between frames, and returns its result.
        /// </summary>
        public T Get<T>(Func<T> f)
        {
            TaskCompletionSource<T> done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Commands.Add(() =>
            {
                try { done.SetResult(f()); }
                catch (Exception e) { done.SetException(e); }
            });
            Wait(done.Task);
            return done.Task.Result;
        }

        public void Do(Action a)
        {
            Get(() => { a(); return 0; });
        }

        void Wait(Task task)
        {
            while (!task.Wait(100))
            {
                if (Failure != null || !GameThread.IsAlive)
                    throw new InvalidOperationException("the game stopped", Failure);
            }
        }

        /// <summary>
        /// Lets exactly n frames run.
        /// </summary>
        public void Frames(int n)
        {
            TaskCompletionSource done = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
            Commands.Add(() => { FramesDone = done; Free = n; });
            Wait(done.Task);
        }

        /// <summary>
        /// Runs frame by frame until the condition holds on the game's thread.
        /// </summary>
        public void WaitFor(Func<bool> condition, int maxFrames = 3000)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (Get(condition))
                    return;
                Frames(1);
            }
            Assert.Fail("the condition did not come true in " + maxFrames + " frames");
        }

        /// <summary>
        /// Starts a round for the given pads (none: GameCore.Init gives pad One), loading the
        /// models first as the loading screen does, and waits for the extras that the round
        /// loads on its own thread.
        /// </summary>
        public void StartRound(params PlayerIndex[] pads)
        {
            foreach (PlayerIndex pad in pads)
                Input.ConnectPad(this, pad);
            Do(() =>
            {
                Game1.LoadModels();
                Game1.ActivePlayers = 1;
                GameCore.Paused = false;
                GameCore.Pausecooldown = 0;
                GameCore.Init(new List<PlayerIndex>(pads));
                Game1.CurrentGameState = Game1.GameState.Game;
                GameCore.NoZombies = false;
            });
            Frames(1);
            WaitFor(() => Game1.Loadextras);
        }

        public void Dispose()
        {
            WaitFor(() => (!MenuCore.Loading || Game1.ContentLoaded) && (!GameCore.LoadingExtras || Game1.Loadextras));
            Commands.Add(() => { Game.Exit(); Free = int.MaxValue; });
            GameThread.Join(10000);
        }
    }

    /// <summary>
    /// What the frame has queued for drawing.
    /// </summary>
    public static class Queued
    {
        public static int SpritesIn(int view, int sprite = -1)
        {
            int count = 0;
            for (int e = 0; e < SpriteManager.RenderList.GetLength(1); e++)
                if (SpriteManager.RenderList[view - 1, e].Active && (sprite == -1 || SpriteManager.RenderList[view - 1, e].SpriteID == sprite))
                    count++;
            return count;
        }

        public static bool TextShown(string pattern)
        {
            return ScreenTextManager.TextList.Any(t => t.Active && Regex.IsMatch(t.TextContent, pattern));
        }
    }

    /// <summary>
    /// Keys and virtual pads pushed into SDL, the library MonoGame reads input from.
    /// </summary>
    public static unsafe class Input
    {
        static readonly IntPtr Sdl = NativeLibrary.Load("libSDL2-2.0.so.0", typeof(Game).Assembly, null);
        static readonly delegate* unmanaged<byte*, int> PushEvent = (delegate* unmanaged<byte*, int>)NativeLibrary.GetExport(Sdl, "SDL_PushEvent");
        static readonly delegate* unmanaged<int, int, int, int, int> AttachVirtual = (delegate* unmanaged<int, int, int, int, int>)NativeLibrary.GetExport(Sdl, "SDL_JoystickAttachVirtual");
        static readonly delegate* unmanaged<int, IntPtr> JoystickOpen = (delegate* unmanaged<int, IntPtr>)NativeLibrary.GetExport(Sdl, "SDL_JoystickOpen");
        static readonly delegate* unmanaged<IntPtr, int, byte, int> SetButton = (delegate* unmanaged<IntPtr, int, byte, int>)NativeLibrary.GetExport(Sdl, "SDL_JoystickSetVirtualButton");
        static readonly delegate* unmanaged<IntPtr, int, short, int> SetAxis = (delegate* unmanaged<IntPtr, int, short, int>)NativeLibrary.GetExport(Sdl, "SDL_JoystickSetVirtualAxis");
        static readonly IntPtr[] Pads = new IntPtr[4];

        public const int A = 0, B = 1, X = 2, Start = 6, LeftShoulder = 9, RightShoulder = 10;
        public const int LeftY = 1, RightX = 2, LeftTrigger = 4, RightTrigger = 5;

        static int SdlKey(Keys key)
        {
            if (key >= Keys.A && key <= Keys.Z) return 'a' + (key - Keys.A);
            if (key >= Keys.F1 && key <= Keys.F12) return 0x4000003A + (key - Keys.F1);
            switch (key)
            {
                case Keys.Enter: return 13;
                case Keys.Escape: return 27;
                case Keys.Delete: return 127;
                case Keys.Up: return 0x40000052;
                case Keys.Down: return 0x40000051;
                case Keys.Left: return 0x40000050;
                case Keys.Right: return 0x4000004F;
                case Keys.PageUp: return 0x4000004B;
                case Keys.PageDown: return 0x4000004E;
                case Keys.LeftShift: return 0x400000E1;
            }
            throw new ArgumentException(key.ToString());
        }

        public static void Key(Keys key, bool down)
        {
            byte* ev = stackalloc byte[56];
            new Span<byte>(ev, 56).Clear();
            *(uint*)ev = down ? 0x300u : 0x301u;
            ev[12] = (byte)(down ? 1 : 0);
            *(int*)(ev + 20) = SdlKey(key);
            PushEvent(ev);
        }

        /// <summary>
        /// Holds the key down for a few frames, then lets it go.
        /// </summary>
        public static void Press(GameFixture game, Keys key, int frames = 3)
        {
            Key(key, true);
            game.Frames(frames);
            Key(key, false);
            game.Frames(2);
        }

        /// <summary>
        /// Holds a key or button (hold(true)) until the game has done what it should, then lets go.
        /// </summary>
        public static void HoldUntil(GameFixture game, Action<bool> hold, Func<bool> done, int maxFrames = 300)
        {
            hold(true);
            try { game.WaitFor(done, maxFrames); }
            finally { hold(false); game.Frames(2); }
        }

        /// <summary>
        /// Attaches virtual pads, SDL game controllers, until index is connected.
        /// </summary>
        public static void ConnectPad(GameFixture game, PlayerIndex index)
        {
            for (int i = 0; i <= (int)index; i++)
            {
                if (Pads[i] == IntPtr.Zero)
                {
                    int device = game.Get(() => AttachVirtual(1, 6, 15, 0));
                    Pads[i] = game.Get(() => JoystickOpen(device));
                    // SDL spreads a trigger's whole axis over 0..1, so a released trigger is the
                    // axis minimum.
                    Axis(game, (PlayerIndex)i, LeftTrigger, short.MinValue);
                    Axis(game, (PlayerIndex)i, RightTrigger, short.MinValue);
                }
            }
            game.WaitFor(() => GamePad.GetState(index).IsConnected, 300);
        }

        public static void Button(GameFixture game, PlayerIndex index, int button, bool down)
        {
            game.Do(() => SetButton(Pads[(int)index], button, (byte)(down ? 1 : 0)));
        }

        public static void Axis(GameFixture game, PlayerIndex index, int axis, short value)
        {
            game.Do(() => SetAxis(Pads[(int)index], axis, value));
        }

        public static void PressButton(GameFixture game, PlayerIndex index, int button, int frames = 3)
        {
            Button(game, index, button, true);
            game.Frames(frames);
            Button(game, index, button, false);
            game.Frames(2);
        }
    }
}
