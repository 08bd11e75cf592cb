/*
 * Drives the running game through a shared fixture to check the level and waypoint editors, the
 * NavGrid and Level helpers, render queues and the camera. The editor tests move and click the
 * real mouse with xdotool and hold keys until a condition on game state holds, all inside
 * InEditor, which starts a round and swaps in empty lists and a temporary current directory. The
 * direct-call tests run inside WithOwnLists, which loads the models and then isolates the lists
 * the same way for the length of one G.Get call. Every swap is undone in a finally block so later
 * tests see the game's own state again.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using NightOfDoom2.Gamespace;
using NightOfDoom2.Graphics;
using Xunit;

namespace NightOfDoom2.Tests
{
    /// <summary>
    /// xUnit runs tests of one collection one after another, which these need because they all
    /// change the same static game state through the one shared fixture.
    /// </summary>
    [Collection("Game")]
    public class EditorTests
    {
        readonly GameFixture G;

        public EditorTests(GameFixture game)
        {
            G = game;
        }

        static Player P1 => GameCore.PlayerList[0];

        /// <summary>
        /// Passes when the straight-line distance is at most within, 0.01 units by default, and
        /// prints both vectors on failure.
        /// </summary>
        static void Near(Vector3 expected, Vector3 actual, float within = 0.01f)
        {
            Assert.True(Vector3.Distance(expected, actual) <= within, $"expected {expected}, got {actual}");
        }

        /// <summary>
        /// Blocks until xdotool exits so the input it sends has been issued before the next step
        /// starts.
        /// </summary>
        static void Xdo(string args) => Process.Start("xdotool", args).WaitForExit();

        /// <summary>
        /// Presses the given xdotool button, where 1 is left and 3 is right, at a pixel of the
        /// game's client area and holds it until done is true. The release in finally runs even
        /// when the wait fails, so no button is left down for the next test.
        /// </summary>
        void Click(Vector2 at, int button, Func<bool> done)
        {
            // ClientBounds gives the window's place on the screen, which turns the client-relative
            // pixel into the screen position xdotool needs.
            Rectangle window = G.Get(() => G.Game.Window.ClientBounds);
            Xdo($"mousemove {window.X + (int)at.X} {window.Y + (int)at.Y}");
            // Waits until the game itself reports the pointer at the pixel, so the press cannot
            // land where the pointer was before.
            G.WaitFor(() => Mouse.GetState().Position == at.ToPoint(), 60);
            Xdo($"mousedown {button}");
            try { G.WaitFor(done, 300); }
            finally { Xdo($"mouseup {button}"); G.Frames(2); }
        }

        void Hold(Keys key, Func<bool> done) => Input.HoldUntil(G, down => Input.Key(key, down), done);

        /// <summary>
        /// Depth 0 gives the point on the near plane and depth 1 the point on the far plane under
        /// the pixel, using player one's camera and an identity world.
        /// </summary>
        Vector3 Unproject(Vector2 pixel, float depth) =>
            Game1.defaultViewport.Unproject(new Vector3(pixel, depth), P1.Cam.projection, P1.Cam.view, Matrix.Identity);

        /// <summary>
        /// Casts a ray from the near point through the far point onto the plane y = 0. The pixel
        /// must look down at that plane: a ray that misses it gives null and .Value throws.
        /// </summary>
        Vector3 GroundAt(Vector2 pixel) => G.Get(() =>
        {
            Ray ray = new Ray(Unproject(pixel, 0), Vector3.Normalize(Unproject(pixel, 1) - Unproject(pixel, 0)));
            return ray.Position + ray.Direction * ray.Intersects(new Plane(Vector3.Up, 0)).Value;
        });

        static Action Isolate()
        {
            // Keeps the references to the current lists, so whatever a test adds goes into the new
            // lists and the old ones come back as they were.
            var lists = (Level.ModelList, NavGrid.WaypointList);
            string old = Environment.CurrentDirectory;
            string dir = Directory.CreateTempSubdirectory("nod2-editor").FullName;
            Environment.CurrentDirectory = dir;
            Level.ModelList = new List<StaticModel>();
            NavGrid.WaypointList = new List<Waypoint>();
            // The returned action restores the directory and then deletes the temporary one with
            // its files, puts the saved lists back and sets Level.Collisions to true whatever it
            // was before, since an editor test turns it off.
            return () =>
            {
                Environment.CurrentDirectory = old;
                Directory.Delete(dir, true);
                (Level.ModelList, NavGrid.WaypointList) = lists;
                Level.Collisions = true;
            };
        }

        /// <summary>
        /// Player one in the level editor of a new round, with empty level and waypoint lists and
        /// a temporary current directory.
        /// </summary>
        void InEditor(Action test)
        {
            G.StartRound();
            // Isolate runs in the same call that turns zombies off, and its undo action is handed
            // back for the finally block.
            Action undo = G.Get(() => { GameCore.NoZombies = true; return Isolate(); });
            try
            {
                // Input is sent only once player one's ControlLock has come back to zero.
                G.WaitFor(() => P1.ControlLock == 0);
                test();
            }
            finally
            {
                // Releases Shift first, because a test that fails between pressing and releasing
                // it would otherwise leave it held for the next test.
                Input.Key(Keys.LeftShift, false);
                G.Do(() =>
                {
                    undo();
                    // Undoes what the waypoint test changes: the waypoint layer and the camera's
                    // up vector, which that layer turns to look straight down.
                    GameCore.NoZombies = P1.WaypointLayer = false;
                    P1.Cam.CameraUp = Vector3.Up;
                    // The entire clear also removes level model requests, which outlive the
                    // per-frame clear, so AddedLevelDraw is reset together with it, as the render
                    // queue test below does.
                    RenderEntity3d_Manager.ClearEntireRenderList();
                    Level.AddedLevelDraw = false;
                });
            }
        }

        /// <summary>
        /// Loads the models first, then runs f on isolated lists and returns its result, undoing
        /// the isolation even when f throws.
        /// </summary>
        T WithOwnLists<T>(Func<T> f)
        {
            G.Do(() => Game1.LoadModels());
            return G.Get(() =>
            {
                Action undo = Isolate();
                try { return f(); }
                finally { undo(); }
            });
        }

        /// <summary>
        /// Read anew on each use, so after Isolate it is the first model of whichever list is
        /// current.
        /// </summary>
        static StaticModel M0 => Level.ModelList[0];

        /// <summary>
        /// The game's project folder, where `dotnet run --project src` runs it (RunWorkingDirectory).
        /// </summary>
        static string Shipped([CallerFilePath] string here = "") => Path.Combine(Path.GetDirectoryName(here), "..", "src");

        [Fact]
        public void LevelEditorPlacesAModelThenSelectsMovesTurnsScalesUnsolidsAndDeletesIt()
        {
            InEditor(() =>
            {
                // P switches to placing, and PageUp steps the item to 1, which the asserts below
                // show places model 16.
                Hold(Keys.P, () => P1.PlaceItem);
                Hold(Keys.PageUp, () => P1.PlaceItemId == 1);
                Vector2 at = new Vector2(640, 600);
                Vector3 ground = GroundAt(at);
                Click(at, 1, () => Level.ModelList.Count == 1);
                var placed = G.Get(() => (M0.ModelID, M0.Position));
                Assert.Equal(16, placed.ModelID);
                // A placed model sits 8 units above the ground point under the cursor.
                Near(ground + new Vector3(0, 8, 0), placed.Position);

                Hold(Keys.O, () => P1.SelectItem);
                // Projects a point 10 units above the model back to the screen so the select click
                // hits the model.
                Vector3 centre = G.Get(() => Game1.defaultViewport.Project(placed.Position + new Vector3(0, 10, 0), P1.Cam.projection, P1.Cam.view, Matrix.Identity));
                Click(new Vector2(centre.X, centre.Y), 1, () => P1.SelectedItem == 0);
                // With Shift held, W moves the selected model along +Z and Left and Right turn it
                // about Y; once Shift is released, PageUp scales it instead.
                Input.Key(Keys.LeftShift, true);
                Hold(Keys.W, () => M0.Position.Z > placed.Position.Z + 1f);
                Hold(Keys.Left, () => M0.YRot > 0.02f);
                Hold(Keys.Right, () => M0.YRot < 0f);
                Input.Key(Keys.LeftShift, false);
                Hold(Keys.PageUp, () => M0.Scale > 1f);
                // With a model selected, C clears its Solid flag.
                Hold(Keys.C, () => !M0.Solid);
                // Moving with W must leave X where it was.
                Assert.Equal(placed.Position.X, G.Get(() => M0.Position.X), 0.01f);

                Hold(Keys.Delete, () => Level.ModelList.Count == 0);
                // Deleting the selected model also clears the selection to -1.
                Assert.Equal(-1, G.Get(() => P1.SelectedItem));
            });
        }

        [Fact]
        public void LevelEditorAddsBoundingBricksTurnsCollisionsOffAndSavesAndLoadsLevelTxt()
        {
            InEditor(() =>
            {
                Hold(Keys.I, () => P1.BoundingBoxMode);
                Vector2 at = new Vector2(600, 620);
                Vector3 ground = GroundAt(at);
                Click(at, 1, () => Level.ModelList.Count == 1);
                var brick = G.Get(() => (M0.ModelID, M0.Position));
                Assert.Equal(98, brick.ModelID);
                Near(ground + new Vector3(0, 8, 0), brick.Position);

                // With no model selected, C turns level collisions off. Isolate's undo turns them
                // back on.
                Hold(Keys.C, () => !Level.Collisions);
                Hold(Keys.F1, () => File.Exists("Level.txt"));
                // F1 writes Level.txt into the temporary directory with one line per model, here
                // only the brick, beginning with its ID and a bar.
                Assert.StartsWith("98|", File.ReadAllLines("Level.txt").Single());
                // F2 reads the files that ship where the start command runs the game.
                Environment.CurrentDirectory = Shipped();
                Hold(Keys.F2, () => Level.ModelList.Count == 6);
                var loaded = G.Get(() => (Level.ModelList.Select(m => m.ModelID).ToArray(), Level.ModelList[1].Position, NavGrid.WaypointList.Count));
                // Loading appends to the list, so the brick stays first and the five shipped
                // models follow it, along with the 49 shipped waypoints.
                Assert.Equal(new[] { 98, 18, 29, 35, 52, 48 }, loaded.Item1);
                Assert.Equal(49, loaded.Count);
                Near(new Vector3(300, 0, 200), loaded.Position);
            });
        }

        [Fact]
        public void WaypointEditorLooksDownAddsLinksDeletesSavesAndLoadsWaypoints()
        {
            InEditor(() =>
            {
                // F4 moves the camera to the waypoint height, looking straight down.
                Hold(Keys.F4, () => P1.WaypointLayer);
                G.Frames(2);
                var view = G.Get(() => (P1.Cam.CameraPosition.Y, P1.Cam.CameraForward, P1.WaypointY));
                Assert.Equal(view.WaypointY, view.Y);
                Near(Vector3.Down, view.CameraForward);

                Vector2 a = new Vector2(840, 460), b = new Vector2(1100, 300);
                // Waypoints are placed 25 units above the ground under the cursor.
                Vector3 up = new Vector3(0, 25, 0), wayA = GroundAt(a) + up, wayB = GroundAt(b) + up;
                Click(a, 1, () => NavGrid.WaypointList.Count == 1);
                Click(b, 1, () => NavGrid.WaypointList.Count == 2);
                // The first right-click selects a, and the second on b links the two both ways and
                // clears the selection.
                Click(a, 3, () => P1.SelectedWaypoint == 0);
                Click(b, 3, () => P1.SelectedWaypoint == -1);
                var grid = G.Get(() => NavGrid.WaypointList.Select(w => (w.Position, string.Join(",", w.Links))).ToArray());
                Near(wayA, grid[0].Position);
                Near(wayB, grid[1].Position);
                Assert.Equal(("1", "0"), (grid[0].Item2, grid[1].Item2));

                Hold(Keys.F1, () => File.Exists("NavGrid.txt"));
                Click(a, 3, () => P1.SelectedWaypoint == 0);
                Hold(Keys.Delete, () => NavGrid.WaypointList.Count == 1);
                Near(wayB, G.Get(() => NavGrid.WaypointList.Single().Position));
                // Loading appends the two saved waypoints after b, which is left from the delete,
                // giving three.
                Hold(Keys.F2, () => NavGrid.WaypointList.Count == 3);
                var loaded = G.Get(() => NavGrid.WaypointList.Skip(1).Select(w => (w.Position, string.Join(",", w.Links))).ToArray());
                Near(wayA, loaded[0].Position);
                Near(wayB, loaded[1].Position);
                // The loaded pair keeps the indices written in the file, 1 and 0, without adding
                // the one waypoint already in the list.
                Assert.Equal(("1", "0"), (loaded[0].Item2, loaded[1].Item2));
                // Deleting the first waypoint drops the links to it and moves the later ones down.
                Click(b, 3, () => P1.SelectedWaypoint == 0);
                Hold(Keys.Delete, () => NavGrid.WaypointList.Count == 2);
                // Worked through: the list is b, a′ linked to 1, b′ linked to 0. Removing index 0
                // drops b′'s only link and shifts a′'s link from 1 to 0, giving "0" and "".
                Assert.Equal(new[] { "0", "" }, G.Get(() => NavGrid.WaypointList.Select(w => string.Join(",", w.Links)).ToArray()));
            });
        }

        [Fact]
        public void FindNearestWaypointIsMinusOneWhenEmptyOrBeyondRangeElseTheNearest()
        {
            int[] found = WithOwnLists(() =>
            {
                List<int> r = new List<int> { NavGrid.FindNearestWaypoint(Vector3.Zero) };
                NavGrid.AddWaypoint(new Vector3(3200, 0, 0));
                r.Add(NavGrid.FindNearestWaypoint(Vector3.Zero));
                NavGrid.AddWaypoint(new Vector3(0, 0, 3100));
                r.Add(NavGrid.FindNearestWaypoint(Vector3.Zero));
                NavGrid.AddWaypoint(new Vector3(50, 0, 0));
                r.Add(NavGrid.FindNearestWaypoint(new Vector3(10, 0, 0)));
                return r.ToArray();
            });
            // Gives -1 for an empty list and for a waypoint 3200 away, but index 1 for one 3100
            // away, so the search range lies between those two distances. From (10,0,0) the
            // waypoint at 50 is 40 away and wins as index 2.
            Assert.Equal(new[] { -1, -1, 1, 2 }, found);
        }

        [Fact]
        public void MoveTowardsReleasesTheStartAndClaimsTheFreeLinkNearestTheTargetUntilNoneIsLeft()
        {
            var r = WithOwnLists(() =>
            {
                foreach (Vector3 p in new[] { Vector3.Zero, new Vector3(100, 0, 0), new Vector3(0, 0, 100), new Vector3(-100, 0, 0), new Vector3(190, 0, 0) })
                    NavGrid.AddWaypoint(p);
                for (int i = 1; i <= 3; i++)
                    NavGrid.LinkWaypoints(0, i);
                // Marks the start waypoint as claimed, which MoveTowards is expected to release.
                NavGrid.WaypointList[0].Mutex = true;
                // Each call starts again from waypoint 0 toward (200,0,10). Link 1 is about 100.5
                // away from the target, link 2 about 219.3 and link 3 about 300.2, so they are
                // claimed in that order. The fourth call finds no free link and gives -1.
                int[] steps = Enumerable.Range(0, 4).Select(_ => NavGrid.MoveTowards(0, new Vector3(200, 0, 10))).ToArray();
                return (steps, NavGrid.WaypointList.Select(w => w.Mutex).ToArray());
            });
            Assert.Equal(new[] { 1, 2, 3, -1 }, r.steps);
            // Waypoint 4 lies nearest the target but is never linked to 0, so it stays unclaimed.
            Assert.Equal(new[] { false, true, true, true, false }, r.Item2);
        }

        [Fact]
        public void LinkWaypointsLinksBothWaysButIgnoresNegativeAndEqualIndices()
        {
            var r = WithOwnLists(() =>
            {
                NavGrid.AddWaypoint(Vector3.Zero);
                NavGrid.AddWaypoint(Vector3.One);
                NavGrid.LinkWaypoints(0, -1);
                NavGrid.LinkWaypoints(-1, 1);
                NavGrid.LinkWaypoints(1, 1);
                // A negative index on either side, or a waypoint linked to itself, adds no link at
                // all.
                bool none = NavGrid.WaypointList.All(w => w.Links.Count == 0);
                NavGrid.LinkWaypoints(1, 0);
                return (none, NavGrid.WaypointList.Select(w => w.Links.Single()).ToArray());
            });
            Assert.True(r.none);
            Assert.Equal(new[] { 1, 0 }, r.Item2);
        }

        [Fact]
        public void NavGridTxtKeepsPositionsInHundredthsAndTheLinks()
        {
            var loaded = WithOwnLists(() =>
            {
                NavGrid.AddWaypoint(new Vector3(12.345f, -0.5f, 7f));
                NavGrid.AddWaypoint(new Vector3(-3.999f, 25f, 600f));
                NavGrid.AddWaypoint(new Vector3(1f, 2f, 3f));
                NavGrid.LinkWaypoints(0, 1);
                NavGrid.LinkWaypoints(0, 2);
                NavGrid.SaveNavGrid();
                NavGrid.WaypointList.Clear();
                NavGrid.LoadNavGrid();
                return NavGrid.WaypointList.Select(w => (w.Position, string.Join(",", w.Links))).ToArray();
            });
            // Links are written and read back both ways: waypoint 0 keeps 1 and 2, and each of
            // those keeps 0.
            Assert.Equal(new[] { "1,2", "0", "0" }, loaded.Select(w => w.Item2));
            // Positions are cut to hundredths toward zero rather than rounded: 12.345 becomes
            // 12.34 and -3.999 becomes -3.99, not -4.
            Near(new Vector3(12.34f, -0.5f, 7f), loaded[0].Position, 0.0001f);
            Near(new Vector3(-3.99f, 25f, 600f), loaded[1].Position, 0.0001f);
        }

        [Fact]
        public void LevelTxtKeepsEveryFieldInHundredthsAndGivesTheModelItsBox()
        {
            var r = WithOwnLists(() =>
            {
                Level.AddModel(20, new Vector3(12.345f, -3.5f, 100.009f));
                (M0.XRot, M0.YRot, M0.ZRot, M0.Scale, M0.Solid) = (0.125f, -1.5f, 3.14159f, 1.256f, false);
                NavGrid.AddWaypoint(Vector3.One);
                NavGrid.SaveNavGrid();
                Level.SaveLevel();
                Level.ModelList.Clear();
                Level.LoadLevel();
                return (Level.ModelList.Single(), RenderEntity3d_Manager.ModelList[20].BoundingBox);
            });
            StaticModel m = r.Item1;
            // Scale 1.256 is stored as 1.25, and the Solid flag survives the round trip.
            Assert.Equal((20, 1.25f, false), (m.ModelID, m.Scale, m.Solid));
            Near(new Vector3(12.34f, -3.5f, 100f), m.Position, 0.0001f);
            // Rotations are cut the same way: 0.125 becomes 0.12 and 3.14159 becomes 3.14.
            Near(new Vector3(0.12f, -1.5f, 3.14f), new Vector3(m.XRot, m.YRot, m.ZRot), 0.0001f);
            // A loaded model takes the bounding box of its model ID as its collision box, and the
            // translated box is that box moved by the model's position.
            Assert.Equal(r.BoundingBox, m.Collision);
            Assert.Equal(r.BoundingBox.Max + m.Position, m.TranslatedCollision.Max);
        }

        [Fact]
        public void TheContentLevelAndWaypointsAreLoadedWithTheModels()
        {
            G.Do(() => Game1.LoadModels());
            // LoadModels also fills the level list and the waypoint grid from the shipped content,
            // which this test reads directly.
            var level = G.Get(() => Level.ModelList.Select(m => (m.ModelID, m.Position, m.Solid && m.Scale == 1f, m.Collision, RenderEntity3d_Manager.ModelList[m.ModelID].BoundingBox)).ToArray());
            Assert.Equal(new[] { 18, 29, 35, 52, 48 }, level.Select(m => m.ModelID));
            Near(new Vector3(300, 0, 200), level[0].Position);
            // Each shipped model is solid, has scale 1 and has a collision box of nonzero height
            // equal to its model's box.
            Assert.All(level, m => Assert.True(m.Item3 && m.Collision == m.BoundingBox && m.Collision.Max.Y > m.Collision.Min.Y, m.ToString()));

            var grid = G.Get(() => NavGrid.WaypointList.Select(w => (w.Position, string.Join(",", w.Links))).ToArray());
            Assert.Equal(49, grid.Length);
            Near(new Vector3(-600, 25, -600), grid[0].Position);
            Assert.Equal(("1,7", "23,25,17,31"), (grid[0].Item2, grid[24].Item2));
        }

        [Fact]
        public void SphereCollidingStopsOnlyTheVelocityIntoANearbySolidModelWhileCollisionsAreOn()
        {
            // Each case runs on its own fresh lists: a brick at (1000,0,1000), and a sphere of
            // radius 5 at x 984 moving 3 along x and 0.5 along z.
            Vector3 Move(bool solid, bool collisions) => WithOwnLists(() =>
            {
                Level.AddModel(98, new Vector3(1000, 0, 1000));
                M0.Solid = solid;
                Level.Collisions = collisions;
                BoundingSphere sphere = new BoundingSphere(new Vector3(984, 10, 1000), 5);
                Vector3 velocity = new Vector3(3, 0, 0.5f);
                Level.SphereColliding(ref sphere, ref velocity, out bool _, false);
                return velocity;
            });
            // Only the x part, which points into the brick, is stopped, and only when the brick is
            // solid and collisions are on. Either flag being off leaves the velocity unchanged.
            Assert.Equal(new Vector3(0, 0, 0.5f), Move(true, true));
            Assert.Equal(new Vector3(3, 0, 0.5f), Move(false, true));
            Assert.Equal(new Vector3(3, 0, 0.5f), Move(true, false));
        }

        [Fact]
        public void TheGroundStopsAFallingSphereAtItsRadiusAndRaysFindItOnlyWithinTheirLength()
        {
            var r = WithOwnLists(() =>
            {
                BoundingSphere sphere = new BoundingSphere(new Vector3(100, 20, 100), 5);
                Vector3 velocity = new Vector3(0, -30, 0);
                // No models are in the list, so only the ground at y = 0 acts: the sphere falling
                // 30 from y 20 comes to rest at y 5, its radius, with no vertical speed.
                Level.SphereColliding(ref sphere, ref velocity, out bool _, false);
                Ray down = new Ray(new Vector3(100, 50, 100), Vector3.Down);
                // The ray starts 50 above the ground, so a length of 60 reaches it at (100,0,100),
                // while a length of 40 falls short and gives Vector3.Zero.
                return (sphere.Center, velocity.Y, Level.GetIntersectingPolyUnits(down, 60), Level.GetIntersectingPolyUnits(down, 40));
            });
            Near(new Vector3(100, 5, 100), r.Center);
            Assert.Equal(0f, r.Y, 0.001f);
            Near(new Vector3(100, 0, 100), r.Item3);
            Assert.Equal(Vector3.Zero, r.Item4);
        }

        [Fact]
        public void SpritesAreQueuedPerViewAndTextForEveryViewUnlessGivenAPlayer()
        {
            var r = G.Get(() =>
            {
                // An off-screen position that the game would not use picks these entries out from
                // anything else queued.
                Vector2 at = new Vector2(-321, -654);
                SpriteManager.RenderSprite(2, 7, at);
                ScreenTextManager.RenderText("every view", at, Color.Red);
                ScreenTextManager.RenderText("view three", at, Color.Red, 3);
                // RenderList's first index is the view number minus one, so a sprite queued for
                // view 2 is found in row 1 and not in row 0.
                bool Queued(int view) => Enumerable.Range(0, SpriteManager.RenderList.GetLength(1))
                    .Any(e => SpriteManager.RenderList[view - 1, e].Active && SpriteManager.RenderList[view - 1, e].Position == at);
                int ViewOf(string text) => ScreenTextManager.TextList.Single(t => t.Active && t.TextContent == text && t.Position == at).player;
                return (Queued(1), Queued(2), ViewOf("every view"), ViewOf("view three"));
            });
            // Text with no player argument is stored with player 0, meaning every view; text given
            // view 3 keeps 3.
            Assert.Equal((false, true, 0, 3), r);
        }

        [Fact]
        public void ALevelModelRequestOutlivesTheFrameClearButNotTheEntireClear()
        {
            var r = G.Get(() =>
            {
                // Positions far outside the level pick out the two test entries in the shared
                // render list.
                Vector3 level = new Vector3(-7777, 1, 1), plain = new Vector3(-7777, 2, 2);
                bool Active(Vector3 at) => RenderEntity3d_Manager.RenderList.Any(e => e.Active && e.Position == at);
                RenderEntity3d_Manager.RenderLevelModel(98, level, Matrix.Identity);
                RenderEntity3d_Manager.RenderModel(98, plain, Matrix.Identity);
                RenderEntity3d_Manager.ClearRenderList();
                var afterFrame = (Active(level), Active(plain));
                RenderEntity3d_Manager.ClearEntireRenderList();
                Level.AddedLevelDraw = false;
                return (afterFrame, Active(level));
            });
            // The per-frame clear keeps the level model but drops the plain one; the entire clear
            // drops the level model too.
            Assert.Equal(((true, false), false), r);
        }

        [Fact]
        public void AThirdPersonPlayerModelIsDrawnInOtherViewsAndAFirstPersonOneOnlyInItsOwn()
        {
            bool[] drawn = G.Get(() =>
            {
                GraphicsDevice device = G.Game.GraphicsDevice;
                Camera cam = new Camera();
                // The camera sits far below the level looking along +Z, with model 98 placed 40
                // ahead and 10 below, so any lit pixel can only come from the test model.
                Vector3 eye = new Vector3(0, -5000, 0), at = eye + new Vector3(0, -10, 40);
                cam.CreateLookAt(eye, eye + Vector3.Backward);
                Color[] pixels = new Color[64 * 64];
                using (RenderTarget2D target = new RenderTarget2D(device, 64, 64, false, SurfaceFormat.Color, DepthFormat.Depth24))
                {
                    bool Drawn(bool thirdPerson, int view)
                    {
                        // The model is queued for player 2. The asserts show that with thirdPerson
                        // set it is drawn in view 1 but not in view 2, and without it only in view
                        // 2.
                        RenderEntity3d_Manager.RenderCullresistPlayerModel(98, at, Matrix.Identity, 2, thirdPerson);
                        device.SetRenderTarget(target);
                        device.Clear(Color.Black);
                        RenderEntity3d_Manager.Draw(device, new GameTime(), cam, view);
                        device.SetRenderTarget(null);
                        target.GetData(pixels);
                        // Turns off this call's entry, so the next call's First finds its own new
                        // entry and the old one adds no pixels to the next image.
                        RenderEntity3d_Manager.RenderList.First(e => e.Active && e.Position == at).Active = false;
                        return pixels.Any(p => p.R + p.G + p.B > 0);
                    }
                    return new[] { Drawn(true, 2), Drawn(true, 1), Drawn(false, 2), Drawn(false, 1) };
                }
            });
            // The expected results follow the call order: third person in views 2 and 1, then
            // first person in views 2 and 1.
            Assert.Equal(new[] { false, true, true, false }, drawn);
        }

        [Fact]
        public void CreateLookAtSetsForwardRightAndAFrustumThatSeesAheadOnly()
        {
            // Uses only the Camera class, without the fixture.
            Camera cam = new Camera();
            cam.CreateLookAt(new Vector3(10, 5, 0), new Vector3(10, 5, 50));
            // Looking from z 0 toward z 50 gives forward (0,0,1), which is Vector3.Backward, and
            // right (-1,0,0), which is Vector3.Left.
            Near(Vector3.Backward, cam.CameraForward, 0.0001f);
            Near(Vector3.Left, cam.CameraRight, 0.0001f);
            Assert.Equal(ContainmentType.Contains, cam.Frustum.Contains(new Vector3(10, 5, 200)));
            // A point 200 ahead lies inside the frustum, and the point 200 behind lies wholly
            // outside it.
            Assert.Equal(ContainmentType.Disjoint, cam.Frustum.Contains(new Vector3(10, 5, -200)));
        }
    }
}
