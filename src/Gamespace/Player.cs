/*
 * Runs one of up to four local players: Init assigns a gamepad and spawn offset, then Update runs
 * once per frame and drives everything else. In play, Update rebuilds the animated body if needed,
 * applies knockback, death and gravity, and picks up overlapping items. It then draws the weapon
 * and HUD and reads keyboard and gamepad input into Velocity and Forward. Movement comes in
 * bursts: on one frame the built-up velocity is scaled and run through level collision, and on the
 * following frames Position eases toward the collided sphere center. Ammo, timers, debounce stamps
 * and editor selection sit in public fields shared by all methods, and UpdatePaused draws and
 * handles the pause menu.
 */
#region

using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using NightOfDoom2.Graphics;
using NightOfDoom2.Menu;

#endregion

namespace NightOfDoom2.Gamespace
{
    /// <summary>
    /// Every field is public and mutable, and the methods read and write them directly. Counters
    /// such as ControlLock, PickupCooldown, Knockback, MoveTick and ControlCooldown count Update
    /// calls rather than elapsed time. The weapon fire, Reload and WeaponChange fields hold
    /// absolute TotalGameTime stamps.
    /// </summary>
    internal class Player
    {
        /// <summary>
        /// Index of this player's animated body in AnimatedModelManager. -1 means none yet, and
        /// Update creates one on the next frame it runs in play mode.
        /// </summary>
        public int ModelID = -1;
        /// <summary>
        /// Hit points. Update treats zero or below as death, PickupItem caps medkits at 100, and
        /// RenderHud draws one bar sprite per point.
        /// </summary>
        public int Health = 100;
        public Vector3 Position = new Vector3(0.0f, 0.0f, 0.0f);
        /// <summary>
        /// Look direction. Yaw rotates it about the Y axis, but pitch edits only its Y component
        /// directly, so it is not kept unit length; walking and the body model use copies with Y
        /// zeroed.
        /// </summary>
        public Vector3 Forward = new Vector3(0.0f, 0.0f, 1.0f);
        /// <summary>
        /// Per-frame movement. It is cleared at the start of each play-mode Update and rebuilt from
        /// knockback, gravity and input before collision.
        /// </summary>
        public Vector3 Velocity = new Vector3(0.0f, 0.0f, 0.0f);
        /// <summary>
        /// Shared zero vector, used to collapse the camera offset on death and to clear billboard
        /// translations in RenderWeapon.
        /// </summary>
        public Vector3 Zero = new Vector3(0.0f, 0.0f, 0.0f);
        /// <summary>
        /// Identifier passed to every sprite, text and model render call and stored on the body
        /// model; RenderHud also compares it against 3 to pick a layout.
        /// </summary>
        public int RenderID;
        public int Score;
        /// <summary>
        /// Expected to be 1 to 4. It selects the gamepad, spawn offset and body model set, and only
        /// player 1 gets keyboard and mouse handling in PcControls.
        /// </summary>
        public int PlayerNumber;
        /// <summary>
        /// Multiplies mouse yaw and stick turning. The pause menu cycles it through 0.7, 1 and 1.3
        /// with exact float comparisons, which match because this class only assigns those
        /// literals.
        /// </summary>
        public float ViewSensitivity = 1f;
        public Camera Cam;
        /// <summary>
        /// Flips the sign of pitch input from both the mouse and the right stick.
        /// </summary>
        public bool ViewInvert;
        /// <summary>
        /// Gamepad read by XboxControls, UpdatePaused and rumble. Init sets it from PlayerNumber;
        /// otherwise it stays at the default PlayerIndex.One.
        /// </summary>
        public PlayerIndex MyIndex;

        /// <summary>
        /// Body sphere of radius 5 starting 50 units above the origin. Init shifts it per player,
        /// level collision moves it, and its center is the point Position eases toward.
        /// </summary>
        public BoundingSphere Collision = new BoundingSphere(new Vector3(0.0f, 50f, 0.0f), 5f);

        //ViewCamera
        public Vector3 CameraOffset = new Vector3(0f, 20f, 0);
        /// <summary>
        /// Written by Level.SphereColliding. While it is false and the player is alive, Update adds
        /// 0.6 of downward velocity each frame.
        /// </summary>
        public bool OnGround;

        //Weapons
        public Weapon CurrentWeapon;
        /// <summary>
        /// Loaded rounds per weapon. Reserve ammo is held separately in the Ammo fields and moves
        /// into these on reload, except for the handgun, which refills without using any reserve.
        /// </summary>
        public int HandgunRounds = 6;
        public int ShotgunRounds = 2;
        public int MachinegunRounds = 20;
        public int ShotgunAmmo = 0;
        public int MachinegunAmmo = 0;
        /// <summary>
        /// Grenades held. Update only collects grenade pickups below 5, and PickupItem caps the
        /// count at 5.
        /// </summary>
        public int GrenadeCount = 1;
        /// <summary>
        /// Magazine sizes used by reloads. The shotgun and machinegun only reload when the reserve
        /// holds at least one full magazine.
        /// </summary>
        public int HandgunCapacity = 6;
        public int ShotgunCapacity = 2;
        public int MachinegunCapacity = 20;
        /// <summary>
        /// Minimum gap between shots for each weapon, added to TotalGameTime after a shot or
        /// reload.
        /// </summary>
        public TimeSpan HandgunCooldown = new TimeSpan(0, 0, 0, 0, 500);
        public TimeSpan ShotgunCooldown = new TimeSpan(0, 0, 0, 0, 500);
        public TimeSpan MachinegunCooldown = new TimeSpan(0, 0, 0, 0, 100);
        /// <summary>
        /// Game times before which the matching weapon will not fire; FireWeapon compares them
        /// against TotalGameTime.
        /// </summary>
        public TimeSpan HandgunFire = new TimeSpan(0);
        public TimeSpan ShotgunFire = new TimeSpan(0);
        public TimeSpan MachinegunFire = new TimeSpan(0);
        /// <summary>
        /// Game time until which RenderWeapon draws the held weapon in its reload pose.
        /// </summary>
        public TimeSpan Reload = new TimeSpan(0);
        /// <summary>
        /// Shared debounce stamp. Weapon switches, grenades and editor keys act only when it is
        /// earlier than TotalGameTime, and each pushes it 200 to 2000 ms ahead.
        /// </summary>
        public TimeSpan WeaponChange = new TimeSpan(0);
        /// <summary>
        /// Pushes the held weapon back along the camera forward. Each shot sets it to 1 or 3, and
        /// RenderHud lowers it by 0.09 per call.
        /// </summary>
        public float Recoil = 0;
        /// <summary>
        /// Update calls to wait before input, pickups and HUD run. It drops by one per Update and
        /// is refilled to 100 by Init and on every frame while dead.
        /// </summary>
        public int ControlLock = 100;

        //GameState
        public int Attacked;
        /// <summary>
        /// Update calls left to show the PickupMessage sprite. PickupItem sets it to 100 and Update
        /// counts it down.
        /// </summary>
        public int PickupCooldown;
        public int PickupMessage;
        /// <summary>
        /// Frames of knockback left. While positive, Update adds Impulse to Velocity and lowers
        /// Impulse.Y by 0.05 each frame.
        /// </summary>
        public int Knockback;
        public int Jump;
        public Vector3 Impulse = Vector3.Zero;
        public BoundingBox CollisionBox = new BoundingBox();

        //Level Editor
        public bool PlaceItem;
        public bool SelectItem;
        /// <summary>
        /// Placement offset, kept between 0 and 82 by PageUp and PageDown; the placed model id is
        /// 15 plus this value.
        /// </summary>
        public int PlaceItemId;
        /// <summary>
        /// Last mouse position for mouse look. Both zero means nothing is captured yet, so the
        /// first frame only records the cursor.
        /// </summary>
        public int XPos;
        public int YPos;
        public bool BoundingBoxMode = false;
        /// <summary>
        /// Index into Level.ModelList of the model being edited, or -1. While it is not -1, Update
        /// skips movement and collision entirely.
        /// </summary>
        public int SelectedItem = -1;
        /// <summary>
        /// When true, Update runs only WaypointUpdate. PcControls sets it with F4, and nothing in
        /// this class clears it.
        /// </summary>
        public bool WaypointLayer;
        /// <summary>
        /// Frames left in the current eased move. Collision runs only on frames where it is zero.
        /// </summary>
        public int MoveTick = 0;
        /// <summary>
        /// Ease endpoints: Start is Position when the move begins, and End is the collided sphere
        /// center plus CameraOffset.
        /// </summary>
        public Vector3 Start;
        public Vector3 End;
        /// <summary>
        /// Fixed height of the waypoint editor camera, changed by R and F.
        /// </summary>
        public int WaypointY = 200;
        /// <summary>
        /// Waypoint index chosen by the first right click in the waypoint editor, or -1.
        /// </summary>
        public int SelectedWaypoint = -1;

        //Hud
        public Vector2 HudCrosshair = new Vector2(608, 328);
        /// <summary>
        /// Screen positions in pixels for the score text and head sprite. Score1 and ScoreHead1
        /// serve a single player, and the others serve several players.
        /// </summary>
        public Vector2 Score1 = new Vector2(440, 618);
        public Vector2 ScoreHead2 = new Vector2(345, 614);
        public Vector2 ScoreHead1 = new Vector2(375, 614);
        public Vector2 Score2 = new Vector2(400, 590);
        public Vector2 Background = new Vector2(118, 627);

        //Pause
        public int PauseMenuSelection;
        /// <summary>
        /// Calls to wait before the pause menu accepts the next input; each accepted input sets it
        /// to 20.
        /// </summary>
        public int ControlCooldown;

        /// <summary>
        /// Prepares the player for a round. It must run after PlayerNumber is set and before the
        /// first Update, since it picks the gamepad and moves the spawn point. The offset is added
        /// to the current center, so it expects Collision to still hold its starting center.
        /// Health, GrenadeCount and Score are left as they are.
        /// </summary>
        public void Init()
        {
            // Players 1 and 2 start 40 units to either side on X, and players 3 and 4 on Z, which
            // keeps the radius-5 spheres apart. Any other number keeps PlayerIndex.One and the
            // default center.
            switch (PlayerNumber)
            {
                    
                case 1:
                    MyIndex = PlayerIndex.One;
                    Collision.Center += new Vector3(40, 0, 0);
                    break;
                case 2: 
                    MyIndex = PlayerIndex.Two;
                    Collision.Center += new Vector3(-40, 0, 0);
                    break;
                case 3: 
                    MyIndex = PlayerIndex.Three;
                    Collision.Center += new Vector3(0, 0, 40);
                    break;
                case 4:
                    MyIndex = PlayerIndex.Four;
                    Collision.Center += new Vector3(0, 0, -40);
                    break;
            }
            
            // The handgun starts full while the other weapons and reserves are emptied, so
            // SwitchWeapon cannot leave the handgun until a pickup adds ammo.
            HandgunRounds = HandgunCapacity;
            ShotgunRounds = 0;
            MachinegunRounds = 0;
            ShotgunAmmo = 0;
            MachinegunAmmo = 0;
            // Locks input for 100 Update calls after spawning.
            ControlLock = 100;
            CameraOffset = new Vector3(0f, 20f, 0);
        }

        /// <summary>
        /// Per-frame step. In play mode it first makes sure the body model exists and rebuilds
        /// Velocity from knockback, death and gravity. It then either counts down ControlLock or
        /// runs pickups, rendering and both input handlers, and finally aims the camera. The
        /// movement block after that is skipped while the editor is placing or holding a model.
        /// </summary>
        public void Update(GameTime Time)
        {

            // The waypoint editor takes over the whole frame and skips physics, HUD and movement.
            if (WaypointLayer)
            {
                WaypointUpdate(Time);
                return;
            }
          
         

            {
                // The body model is created lazily, with a model set chosen by PlayerNumber; any
                // other number uses set 0. ModelID keeps its value afterwards, including after
                // DestroyModel on death.
                if (ModelID == -1)
                {
                    int ModelSet = 0;
                    switch (PlayerNumber)
                    {
                        case 1:
                            ModelSet = 40;
                            break;
                        case 2:
                            ModelSet = 48;
                            break;
                        case 3:
                            ModelSet = 47;
                            break;
                        case 4:
                            ModelSet = 49;
                            break;
                    }
                    ModelID = AnimatedModelManager.CreateModel(ModelSet, Position, Forward);
                    // The body model is tagged with RenderID, not PlayerNumber.
                    AnimatedModelManager.RenderList[ModelID].PlayerNumber = RenderID;
                }
                // Velocity is rebuilt from scratch each frame, so only input from a frame where
                // MoveTick is zero ever reaches collision.
                Velocity.X = 0;
                Velocity.Y = 0;
                Velocity.Z = 0;

                // Knockback adds the decaying impulse each frame. The stop test groups as
                // (OnGround and Knockback below 900) or (Impulse.Y below 0 and alive), since &&
                // binds tighter than ||, so a live player stops as soon as the impulse turns
                // downward.
                if (Knockback > 0)
                {
                    Knockback--;
                    Velocity += Impulse;
                    Impulse.Y -= 0.05f;

                    //Player has landed
                    if (OnGround && Knockback < 900 || Impulse.Y < 0 && Health > 0)
                    {
                        Knockback = 0;
                    }
                }

                // On each frame with Health at zero or below, two sprites are drawn and the camera
                // drops to the sphere center. ControlLock is also refilled, so input never
                // resumes, and the body model is destroyed.
                if (Health <= 0)
                {
                    SpriteManager.RenderSprite(RenderID, 30, new Vector2(390, 330));
                    SpriteManager.RenderSprite(RenderID, 10, Vector2.Zero);
                    CameraOffset = Zero;
                    ControlLock = 100;
                    AnimatedModelManager.DestroyModel(ModelID);
                }
                // Gravity of 0.6 per frame is added before the later scaling; dead players get
                // none.
                if (!OnGround && Health > 0)
                {
                    Velocity += new Vector3(0.0f, -0.6f, 0.0f);
                }
                // Input, pickups, weapon drawing and HUD drawing all wait until ControlLock has
                // counted down to zero.
                if (ControlLock == 0)
                {
                    if (Attacked > 0)
                    {
                        // Sprite 10 is drawn once for every two frames above 10. For example,
                        // Attacked 15 draws at i = 10, 12 and 14, three times, while 10 or less
                        // draws nothing but still counts down.
                        for (int i = 10; i < Attacked; i += 2)
                        {
                            SpriteManager.RenderSprite(RenderID, 10, Vector2.Zero);
                        }
                        Attacked--;
                    }
                    if (PickupCooldown > 0)
                    {
                        if (Game1.ActivePlayers == 2 || (Game1.ActivePlayers == 3 && PlayerNumber == 3))
                        {
                            SpriteManager.RenderSprite(RenderID, PickupMessage, new Vector2(560, 560));
                        }
                        else
                        {
                            SpriteManager.RenderSprite(RenderID, PickupMessage, new Vector2(560, 560));
                        }
                        PickupCooldown--;

                    }

                    // An item is collected only while the player is below that item's cap:
                    // machinegun reserve 400, grenades 5, health 100, shotgun reserve 20.
                    // Otherwise it stays active, and item kinds not listed are never collected
                    // here.
                    for (int i = 0; i < GameCore.ItemList.Count; i++)
                    {
                        if ((GameCore.ItemList[i].Active == true) &&
                            (Collision.Intersects(GameCore.ItemList[i].Collision)))
                        {
                            if (MachinegunAmmo < 400 && GameCore.ItemList[i].Id == ItemId.MachineGunAmmo ||
                                GrenadeCount < 5 && GameCore.ItemList[i].Id == ItemId.NadeAmmo ||
                                Health < 100 && GameCore.ItemList[i].Id == ItemId.MedKit ||
                                ShotgunAmmo < 20 && GameCore.ItemList[i].Id == ItemId.ShotgunAmmo)
                            {
                                PickupItem(GameCore.ItemList[i].Id);
                                GameCore.ItemList[i].Active = false;
                            }
                        }
                    }

                    // Drawing runs before input, so the weapon and HUD show the previous frame's
                    // Forward and ammo.
                    RenderWeapon(Time);
                    RenderHud();
                    // Both handlers run every frame. PcControls acts only for player 1 and
                    // XboxControls for every player's gamepad, and the velocities they add are
                    // summed.
                    PcControls(Time);
                    XboxControls(Time);
                }
                else
                {
                    ControlLock--;
                }
                

                // The camera is aimed from the current eased Position along Forward, which need
                // not be unit length.
                Cam.CreateLookAt(Position, Position + Forward);
            }
            // Movement alternates between one collision frame and several easing frames. With two
            // players, velocity is scaled by 1.5 + 2 = 3.5, Y is clamped at -2, collision runs,
            // and MoveTick becomes 2. The next two frames ease with amounts 1 - 2/4 = 0.5 and 1 -
            // 1/4 = 0.75, then collision runs again from wherever Position got to.
            if (PlaceItem == false && SelectedItem == -1)
            {
                if (MoveTick == 0)
                {

                    //Run collision code stuff
                    Velocity *= 1.5f + Game1.ActivePlayers;
                    // The clamp applies after scaling, so falling speed per collision step never
                    // exceeds 2, whatever the player count.
                    if (Velocity.Y < -2f)
                    {
                        Velocity.Y = -2f;
                    }

                    // The sphere is moved by the level collision call. Its center afterwards,
                    // raised by CameraOffset, is what Position eases toward.
                    Level.SphereColliding(ref Collision, ref Velocity, out OnGround, false);

                    //Set where Camera will be translated to
                    Start = Position;
                    End = Collision.Center + CameraOffset;
                    //Tick count to do the move
                    MoveTick = Game1.ActivePlayers;
                }
                else
                {
                    // Each tick steps by 1/(2 + ActivePlayers), so the ease never reaches End;
                    // with one player it stops at 1 - 1/3, about 0.67.
                    float Vel = 1f;
                    Vel /= (2 + Game1.ActivePlayers);
                    Position = Vector3.SmoothStep(Start, End, 1 - MoveTick * Vel);
                    MoveTick--;
                    // Falling below -100 puts the sphere back at (40, 50, 0), and Position follows
                    // from the next collision frame.
                    if (Position.Y < -100)
                    {
                        Collision.Center = new Vector3(40, 50, 0);
                    }
                }
            }
        }
        /// <summary>
        /// Top-down editor for the navigation grid. WASD move the camera and R and F its height, by
        /// one unit per frame. Left click adds a waypoint on the clicked level surface, right click
        /// picks two waypoints to link, Delete removes the picked one, F1 saves and F2 loads.
        /// Clicks and the file keys share the WeaponChange stamp as a 200 ms debounce.
        /// </summary>
        public void WaypointUpdate(GameTime Time)
        {
            // Sprite 1 is drawn at the mouse cursor every frame.
            SpriteManager.RenderSprite(1, 1, new Vector2(Mouse.GetState().X, Mouse.GetState().Y));
            // Height is forced every frame, so R and F take effect only through WaypointY.
            Position.Y = WaypointY;

            if (Keyboard.GetState().IsKeyDown(Keys.W))
            {
                Position.Z -= 1;
            }
            if (Keyboard.GetState().IsKeyDown(Keys.S))
            {
                Position.Z += 1;
            }
            if (Keyboard.GetState().IsKeyDown(Keys.A))
            {
                Position.X -= 1;
            }
            if (Keyboard.GetState().IsKeyDown(Keys.D))
            {
                Position.X += 1;
            }
            if (Keyboard.GetState().IsKeyDown(Keys.R))
            {
                WaypointY += 1;
            }
            if (Keyboard.GetState().IsKeyDown(Keys.F))
            {
                WaypointY -= 1;
            }
            // Delete has no debounce, but clearing SelectedWaypoint stops it from repeating on the
            // next frame.
            if (Keyboard.GetState().IsKeyDown(Keys.Delete) && SelectedWaypoint != -1)
            {
                NavGrid.RemoveWaypoint(SelectedWaypoint);
                SelectedWaypoint = -1;
            }
            if (Keyboard.GetState().IsKeyDown(Keys.F1) && WeaponChange < Time.TotalGameTime)
            {
                NavGrid.SaveNavGrid();
                WeaponChange = Time.TotalGameTime + TimeSpan.FromMilliseconds(200);
            }
            if (Keyboard.GetState().IsKeyDown(Keys.F2) && WeaponChange < Time.TotalGameTime)
            {
                NavGrid.LoadNavGrid();
                WeaponChange = Time.TotalGameTime + TimeSpan.FromMilliseconds(200);
            }
            // Unprojecting the cursor at depths 0 and 1 gives points on the near and far planes,
            // and the ray runs from the near point toward the far one. A Vector3.Zero result from
            // the level test is treated as no hit, and a new waypoint goes 25 units above the hit.
            if ((Mouse.GetState().LeftButton == ButtonState.Pressed) && WeaponChange < Time.TotalGameTime)
            {
                WeaponChange = Time.TotalGameTime + TimeSpan.FromMilliseconds(200);
                Vector3 v1 = Game1.defaultViewport.Unproject(new Vector3(Mouse.GetState().X, Mouse.GetState().Y, 0),
                                       Cam.projection, Cam.GetViewMatrix(), Matrix.Identity);
                Vector3 v2 = Game1.defaultViewport.Unproject(new Vector3(Mouse.GetState().X, Mouse.GetState().Y, 1),
                                       Cam.projection, Cam.GetViewMatrix(), Matrix.Identity);

                Vector3 nearPlaneDirection = Vector3.Normalize(v2 - v1);
                Ray Raynie = new Ray(v1, nearPlaneDirection);
                

                if (Level.GetIntersectingPolyUnits(Raynie, 100000) != Vector3.Zero)
                {
                    NavGrid.AddWaypoint(Level.GetIntersectingPolyUnits(Raynie, 100000) + new Vector3(0f, 25f, 0f));
                }
            }
            ScreenTextManager.RenderText(SelectedWaypoint.ToString(), new Vector2(100, 100), Color.White);
            if ((Mouse.GetState().RightButton == ButtonState.Pressed) && WeaponChange < Time.TotalGameTime)
            {
                WeaponChange = Time.TotalGameTime + TimeSpan.FromMilliseconds(200);
                Vector3 v1 = Game1.defaultViewport.Unproject(new Vector3(Mouse.GetState().X, Mouse.GetState().Y, 0),
                                       Cam.projection, Cam.GetViewMatrix(), Matrix.Identity);
                Vector3 v2 = Game1.defaultViewport.Unproject(new Vector3(Mouse.GetState().X, Mouse.GetState().Y, 1),
                                       Cam.projection, Cam.GetViewMatrix(), Matrix.Identity);

                Vector3 nearPlaneDirection = Vector3.Normalize(v2 - v1);
                Ray Raynie = new Ray(v1, nearPlaneDirection);
                // Finds the first waypoint within 30 units of the hit point. Waypoint stays -1
                // when none is that close, and that value is then stored or passed on as it is.
                Vector3 WaypointLocation = Level.GetIntersectingPolyUnits(Raynie, 100000);
                if (WaypointLocation != Vector3.Zero)
                {
                    int Waypoint = -1;
                    for (int i = 0; i < NavGrid.WaypointList.Count && Waypoint == -1; i++)
                    {
                        if ((NavGrid.WaypointList[i].Position - WaypointLocation).Length() < 30)
                        {
                            Waypoint = i;
                        }

                    }
                    // The first right click remembers a waypoint; the second links the two and
                    // clears the selection.
                    if (SelectedWaypoint == -1)
                    {
                        SelectedWaypoint = Waypoint;
                    }
                    else
                    {
                        NavGrid.LinkWaypoints(SelectedWaypoint, Waypoint);
                        SelectedWaypoint = -1;
                    }
                }
            }
            // The camera looks straight down from Position with -Z as its up, so W, which lowers
            // Z, moves toward the top of the screen.
            Cam.CameraUp = new Vector3(0, 0, -1);
            Cam.CreateLookAt(Position, Position - new Vector3(0f, 20f, 0));
            NavGrid.RenderNavGrid();
        }
        /// <summary>
        /// Keyboard and mouse handling for player 1 only. Holding LeftShift turns the movement and
        /// arrow keys into edits of the selected model. When GameCore.NoZombies is set, the
        /// remaining keys drive the level editor; otherwise the mouse looks, fires and throws, and
        /// R and F switch weapons. Editor status text and left-click placement run in both cases.
        /// </summary>
        public void PcControls(GameTime Time)
        {
            int animationstate = 0;
            if (PlayerNumber == 1)
            {
                bool FreeCam = false;
                if (Keyboard.GetState().IsKeyDown(Keys.LeftShift))
                {
                    FreeCam = true;
                }
                // Movement uses Cam.CameraForward with Y removed and renormalized, so looking up
                // or down does not slow walking. Subtracting forward times -0.9 adds 0.9 along it.
                if (Keyboard.GetState().IsKeyDown(Keys.W))
                {
                    Vector3 vectorP1Forward = Cam.CameraForward;
                    vectorP1Forward.Y = 0;
                    vectorP1Forward.Normalize();
                    if (FreeCam == false)
                    {
                        Velocity -= vectorP1Forward * -0.9f;
                    }
                    else
                    {
                        if (SelectedItem != -1)
                        {
                            Level.ModelList[SelectedItem].Position += vectorP1Forward * 0.4f;
                        }

                    }
                    // Animation codes are 1 for forward and 2 for back. A and D give 5 and 6
                    // alone, become 3 and 4 together with S, and keep 1 together with W.
                    animationstate = 1;
                }
                if (Keyboard.GetState().IsKeyDown(Keys.S))
                {
                    Vector3 vectorP1Forward = Cam.CameraForward;
                    vectorP1Forward.Y = 0;
                    vectorP1Forward.Normalize();
                    if (FreeCam == false)
                    {
                        Velocity -= vectorP1Forward * 0.9f;
                    }
                    else
                    {
                        if (SelectedItem != -1)
                        {
                            Level.ModelList[SelectedItem].Position += vectorP1Forward * -0.4f;
                        }

                    }
                    animationstate = 2;
                }
                if (Keyboard.GetState().IsKeyDown(Keys.A))
                {
                    Vector3 v1 = Cam.CameraRight;
                    v1.Y = 0;
                    v1.Normalize();
                    if (FreeCam == false)
                    {
                        Velocity -= v1 * 0.9f;
                    }
                    else
                    {
                        if (SelectedItem != -1)
                        {
                            Level.ModelList[SelectedItem].Position += v1 * -0.4f;
                        }
                    }

                    if (animationstate == 2)
                    {
                        animationstate = 3;
                    }

                    if (animationstate != 3 && animationstate != 1)
                    {
                        animationstate = 5;
                    }
                }
                if (Keyboard.GetState().IsKeyDown(Keys.D))
                {
                    Vector3 v1 = Cam.CameraRight;
                    v1.Y = 0;
                    v1.Normalize();
                    if (FreeCam == false)
                    {
                        Velocity -= v1 * -0.9f;
                    }
                    else
                    {
                        if (SelectedItem != -1)
                        {
                            Level.ModelList[SelectedItem].Position += v1 * 0.4f;
                        }

                    }

                    if (animationstate == 2)
                    {
                        animationstate = 4;
                    }

                    if (animationstate != 4 && animationstate != 1)
                    {
                        animationstate = 6;
                    }
                }
                // Animation changes only while a movement key is down, so standing still keeps the
                // previous animation.
                if (animationstate != 0)
                {
                    SetAnimation(animationstate);
                }
                // Up and Down pitch by changing Forward.Y by 0.01 per frame, without the -1 to 1
                // limit the gamepad uses. Left and Right turn by 0.01 radians per frame about Y.
                if (Keyboard.GetState().IsKeyDown(Keys.Up))
                {
                    if (FreeCam == false)
                    {
                        Forward.Y += 0.01f;
                    }
                    else
                    {
                        if (SelectedItem != -1)
                        {
                            Level.ModelList[SelectedItem].XRot += 0.01f;
                        }
                        
                    }
                        
                }
                if (Keyboard.GetState().IsKeyDown(Keys.Down))
                {
                    if (FreeCam == false)
                    {
                        Forward.Y -= 0.01f;
                    }
                    else
                    {
                        if (SelectedItem != -1)
                        {
                            Level.ModelList[SelectedItem].XRot -= 0.01f;
                        }
                    }
                        
                }
                if (Keyboard.GetState().IsKeyDown(Keys.Left))
                {
                    if (FreeCam == false)
                    {
                        Forward = Vector3.Transform(Forward, Matrix.CreateRotationY(0.01f));
                    }
                    else
                    {
                        if (SelectedItem != -1)
                        {
                            Level.ModelList[SelectedItem].YRot += 0.01f;
                        }
                    }
                        
                }
                if (Keyboard.GetState().IsKeyDown(Keys.Right))
                {
                    if (FreeCam == false)
                    {
                        Forward = Vector3.Transform(Forward, Matrix.CreateRotationY(-0.01f));
                    }
                    else
                    {
                        if (SelectedItem != -1)
                        {
                            Level.ModelList[SelectedItem].YRot -= 0.01f;
                        }
                    }
                        
                }

                // F2 reloads the level in both play and editor mode, with a 200 ms debounce.
                if (Keyboard.GetState().IsKeyDown(Keys.F2) && WeaponChange < Time.TotalGameTime)
                {
                    Level.LoadLevel();
                    WeaponChange = Time.TotalGameTime + TimeSpan.FromMilliseconds(200);
                }
                // Editor mode turns the level draw flag off and shows the cursor sprite. Here R
                // and F move along CameraUp instead of switching weapons.
                if (GameCore.NoZombies)
                {
                    Level.AddedLevelDraw = false;
                    SpriteManager.RenderSprite(1, 1, new Vector2(Mouse.GetState().X, Mouse.GetState().Y));
                
                    if (Keyboard.GetState().IsKeyDown(Keys.R))
                    {
                        Vector3 v1 = Cam.CameraUp;

                        v1.Normalize();

                        if (FreeCam == false)
                        {
                            Velocity -= v1 * -0.9f;
                        }
                    else
                    {
                        if (SelectedItem != -1)
                        {
                            Level.ModelList[SelectedItem].Position += v1 * 0.4f;
                        }

                    }
                    }

                // F4 moves this player to a fixed point 100 units up and into the waypoint editor;
                // from then on Update calls only WaypointUpdate.
                if (Keyboard.GetState().IsKeyDown(Keys.F4))
                {
                    Position = new Vector3(0, 100, 0);
                    WaypointLayer = true;
                }

                    if (Keyboard.GetState().IsKeyDown(Keys.F))
                    {
                        Vector3 v1 = Cam.CameraUp;

                        v1.Normalize();

                        if (FreeCam == false)
                        {
                            Velocity -= v1 * 0.9f;
                        }
                    else
                    {
                        if (SelectedItem != -1)
                        {
                            Level.ModelList[SelectedItem].Position += v1 * -0.4f;
                        }

                    }
                    }

                    // Delete checks the debounce stamp but does not set it; clearing SelectedItem
                    // is what stops a second removal. After RemoveAt, the indices of later models
                    // shift down by one.
                    if (Keyboard.GetState().IsKeyDown(Keys.Delete) && WeaponChange < Time.TotalGameTime && SelectedItem != -1)
                    {
                        Level.ModelList.RemoveAt(SelectedItem);
                        SelectedItem = -1;
                    }

                    if (Keyboard.GetState().IsKeyDown(Keys.P) && WeaponChange < Time.TotalGameTime)
                    {
                        PlaceItem = true;
                        SelectItem = false;
                        BoundingBoxMode = false;
                    }

                    if (Keyboard.GetState().IsKeyDown(Keys.I) && WeaponChange < Time.TotalGameTime)
                    {
                        PlaceItem = false;
                        SelectItem = false;
                        BoundingBoxMode = true;
                    }

                    // With nothing selected, PageUp and PageDown step PlaceItemId within 0 to 82,
                    // once per 200 ms. With a model selected, they change its scale by 0.01 every
                    // frame with no debounce.
                    if (Keyboard.GetState().IsKeyDown(Keys.PageUp) && WeaponChange < Time.TotalGameTime)
                    {
                        if (SelectedItem == -1)
                        {
                            if (PlaceItemId < 82)
                            {
                                PlaceItemId++;
                                WeaponChange = Time.TotalGameTime + TimeSpan.FromMilliseconds(200);
                            }
                        }
                    else
                    {
                        Level.ModelList[SelectedItem].Scale += 0.01f;
                    }
                    }

                    if (Keyboard.GetState().IsKeyDown(Keys.F1) && WeaponChange < Time.TotalGameTime)
                    {
                        Level.SaveLevel();
                        WeaponChange = Time.TotalGameTime + TimeSpan.FromMilliseconds(200);
                    }

                    if (Keyboard.GetState().IsKeyDown(Keys.PageDown) && WeaponChange < Time.TotalGameTime)
                    {
                        if (SelectedItem == -1)
                        {
                            if (PlaceItemId > 0)
                            {
                                PlaceItemId--;
                                WeaponChange = Time.TotalGameTime + TimeSpan.FromMilliseconds(200);
                            }
                        }
                    else
                    {
                        Level.ModelList[SelectedItem].Scale -= 0.01f;
                    }
                    }

                    // C toggles collision for the whole level, shown below as NoClip text, or the
                    // Solid flag of the selected model.
                    if (Keyboard.GetState().IsKeyDown(Keys.C) && WeaponChange < Time.TotalGameTime)
                    {
                        if (SelectedItem == -1)
                        {
                            Level.Collisions = !Level.Collisions;
                            WeaponChange = Time.TotalGameTime + TimeSpan.FromMilliseconds(200);

                        }
                    else
                    {
                        Level.ModelList[SelectedItem].Solid = !Level.ModelList[SelectedItem].Solid;
                        WeaponChange = Time.TotalGameTime + TimeSpan.FromMilliseconds(200);
                    }
                    }

                    if (Keyboard.GetState().IsKeyDown(Keys.O) && WeaponChange < Time.TotalGameTime)
                    {
                        PlaceItem = false;
                        SelectItem = true;
                        BoundingBoxMode = false;
                    }
                }
                else
                {
                    // Mouse look uses the offset from the last recorded cursor, divided by 200, as
                    // radians. For example, moving 40 pixels right gives a yaw of -0.2 rad at
                    // sensitivity 1, and pitch is not scaled by sensitivity. The cursor is then
                    // put back at (500, 500), so the next frame measures from there.
                    if (XPos == 0 && YPos == 0)
                    {
                        XPos = Mouse.GetState().X;
                        YPos = Mouse.GetState().Y;
                    }
                    else
                    {
                        float YawInRadians = (XPos - Mouse.GetState().X);
                        float PitchInRadians = (YPos - Mouse.GetState().Y);
                        YawInRadians /= 200;
                        PitchInRadians /= 200;
                        YawInRadians *= ViewSensitivity;

                        Forward = Vector3.Transform(Forward, Matrix.CreateRotationY(YawInRadians));
                        if (ViewInvert)
                        {
                            Forward.Y -= PitchInRadians;
                        }
                        else
                        {
                            Forward.Y += PitchInRadians;
                        }
                        Mouse.SetPosition(500, 500);
                        XPos = Mouse.GetState().X;
                        YPos = Mouse.GetState().Y;
                    }

                    // Holding the left button calls FireWeapon every frame, and the weapon's own
                    // timers limit the rate.
                    if (Mouse.GetState().LeftButton == ButtonState.Pressed)
                    {
                        FireWeapon(Time);
                    }
                    // Grenades leave from 1.1 units to the left along CameraRight and block
                    // switching and throwing for 1000 ms.
                    if (Mouse.GetState().RightButton == ButtonState.Pressed && WeaponChange < Time.TotalGameTime && GrenadeCount > 0)
                    {
                        GameCore.ThrowGrenade(Position - (Cam.CameraRight * 1.1f), Forward, PlayerNumber);
                        WeaponChange = Time.TotalGameTime + TimeSpan.FromMilliseconds(1000);
                        GrenadeCount--;
                        AudioCore.PlaySound(4);
                    }

                    // R and F step weapons up and down, at most once per second while held.
                    if (Keyboard.GetState().IsKeyDown(Keys.R) && WeaponChange < Time.TotalGameTime)
                    {
                        SwitchWeapon(true);
                        WeaponChange = Time.TotalGameTime + TimeSpan.FromMilliseconds(1000);
                    }
                    if (Keyboard.GetState().IsKeyDown(Keys.F) && WeaponChange < Time.TotalGameTime)
                    {
                        SwitchWeapon(false);
                        WeaponChange = Time.TotalGameTime + TimeSpan.FromMilliseconds(1000);
                    }
                }
                if (PlaceItem == true)
                {
                    ScreenTextManager.RenderText("Placing new item: " + PlaceItemId, new Vector2(20, 100), Color.White);
                }
                if (SelectItem == true)
                {
                    ScreenTextManager.RenderText("Selecting item", new Vector2(20, 120), Color.White);
                }
                // The bounding-box text shares the y = 120 line with the selection text.
                if (BoundingBoxMode == true)
                {
                    ScreenTextManager.RenderText("Adding BoundingBox", new Vector2(20, 120), Color.White);
                }
                if (!Level.Collisions)
                {
                    ScreenTextManager.RenderText("NoClip mode on", new Vector2(20, 80), Color.White);
                }
                // A selected model is highlighted by drawing its translated collision box, and its
                // index, position, rotation, scale and Solid flag are printed.
                if (SelectedItem != -1)
                {
                    Level.ModelList[SelectedItem].boundingbox = false;
                    Level.DrawBoundingBox(Level.ModelList[SelectedItem].TranslatedCollision);
                    ScreenTextManager.RenderText("ItemID: " + SelectedItem.ToString(), new Vector2(700, 100),
                                                 Color.White);
                    ScreenTextManager.RenderText("Position: " + Level.ModelList[SelectedItem].Position.ToString(),
                                                 new Vector2(700, 130), Color.White);
                    ScreenTextManager.RenderText(
                        "Rotation: " + Level.ModelList[SelectedItem].XRot.ToString() + "," +
                        Level.ModelList[SelectedItem].YRot.ToString() + "," +
                        Level.ModelList[SelectedItem].ZRot.ToString(), new Vector2(700, 160),
                        Color.White);
                    ScreenTextManager.RenderText("Scale: " + Level.ModelList[SelectedItem].Scale.ToString(),
                                                 new Vector2(700, 190), Color.White);
                    ScreenTextManager.RenderText("Solid: " + Level.ModelList[SelectedItem].Solid.ToString(),
                                                 new Vector2(700, 220), Color.White);
                }
                // A debounced left click casts a ray through the cursor and does nothing unless an
                // editor flag is set. Placement adds model 15 + PlaceItemId 8 units above the hit,
                // selection picks a model and leaves select mode, and bounding-box mode adds model
                // 98.
                if (Mouse.GetState().LeftButton == ButtonState.Pressed && WeaponChange < Time.TotalGameTime)
                {
                    Vector3 v1 = Game1.defaultViewport.Unproject(new Vector3(Mouse.GetState().X, Mouse.GetState().Y, 0),
                                         Cam.projection, Cam.GetViewMatrix(), Matrix.Identity);
                    Vector3 v2 = Game1.defaultViewport.Unproject(new Vector3(Mouse.GetState().X, Mouse.GetState().Y, 1),
                                           Cam.projection, Cam.GetViewMatrix(), Matrix.Identity);

                    Vector3 nearPlaneDirection = Vector3.Normalize(v2 - v1);
                    Ray Raynie = new Ray(v1, nearPlaneDirection);
                    if (PlaceItem == true &&
                        Level.GetIntersectingPolyUnits(Raynie, 100000) != Vector3.Zero)
                    {
                        Level.AddModel(15 + PlaceItemId,
                                       Level.GetIntersectingPolyUnits(Raynie, 100000) + new Vector3(0, 8f, 0));
                        WeaponChange = Time.TotalGameTime + TimeSpan.FromMilliseconds(200);
                    }
                    if (SelectItem == true)
                    {
                        SelectedItem = Level.SelectItem(Raynie, 100000);
                        SelectItem = false;
                    }
                    if (BoundingBoxMode == true &&
                        Level.GetIntersectingPolyUnits(Raynie, 100000) != Vector3.Zero)
                    {
                        Level.AddModel(98, Level.GetIntersectingPolyUnits(Raynie, 100000) + new Vector3(0, 8f, 0));
                        WeaponChange = Time.TotalGameTime + TimeSpan.FromMilliseconds(200);
                    }
                }
            }
        }

        /// <summary>
        /// Gamepad handling for this player's controller. It runs for every player after
        /// PcControls, so stick and keyboard velocities add. Sticks use a 0.2 dead zone, except
        /// vertical look at 0.3, and movement scales with stick deflection up to 1 per frame before
        /// Update's scaling.
        /// </summary>
        public void XboxControls(GameTime Time)
        {
            int animationstate = 0;
            GamePadState gamePadState = GamePad.GetState(MyIndex);

            // Start, or Escape on the keyboard for any player, pauses the game once Pausecooldown
            // is zero and records who paused. With Escape held, whichever player's Update runs
            // first becomes PlayerPausing, because Paused is then true for the rest.
            if(gamePadState.Buttons.Start == ButtonState.Pressed || Keyboard.GetState().IsKeyDown(Keys.Escape))
            {
                if (GameCore.Paused == false && GameCore.Pausecooldown == 0)
                {
                    GameCore.Paused = true;
                    GameCore.Pausecooldown = 200;
                    GameCore.PlayerPausing = PlayerNumber;
                }
            }
            // Pushing the stick down gives a negative Y, so adding forward times Y moves backward
            // with no sign flip.
            if (GamePad.GetState(MyIndex).ThumbSticks.Left.Y < -0.2f)
            {
                Vector3 vectorP1Forward = Cam.CameraForward;
                vectorP1Forward.Y = 0;
                vectorP1Forward.Normalize();
                Velocity += vectorP1Forward * GamePad.GetState(MyIndex).ThumbSticks.Left.Y;
                animationstate = 2;
            }
            if (GamePad.GetState(MyIndex).ThumbSticks.Left.Y > 0.2f)
            {
                Vector3 vectorP1Forward = Cam.CameraForward;
                vectorP1Forward.Y = 0;
                vectorP1Forward.Normalize();
                Velocity += vectorP1Forward * GamePad.GetState(MyIndex).ThumbSticks.Left.Y;
                animationstate = 1;
            }
            if (GamePad.GetState(MyIndex).ThumbSticks.Left.X < -0.2f)
            {
                Vector3 v1 = Cam.CameraRight;
                v1.Y = 0;
                v1.Normalize();
                Velocity += v1 * GamePad.GetState(MyIndex).ThumbSticks.Left.X;
                if (animationstate == 2)
                {
                    animationstate = 3;
                }

                if (animationstate != 3 && animationstate != 1)
                {
                    animationstate = 5;
                }
            }
            if (GamePad.GetState(MyIndex).ThumbSticks.Left.X > 0.2f)
            {
                Vector3 v1 = Cam.CameraRight;
                v1.Y = 0;
                v1.Normalize();
                Velocity += v1 * GamePad.GetState(MyIndex).ThumbSticks.Left.X;
                if (animationstate == 2)
                {
                    animationstate = 4;
                }

                if (animationstate != 4 && animationstate != 1)
                {
                    animationstate = 6;
                }
            }
            // On PC the animation is left to PcControls. Elsewhere it is set every frame,
            // including code 0 when the stick is idle.
            if (!GameCore.ISPC)
            {
                SetAnimation(animationstate);
            }
            if (GamePad.GetState(MyIndex).ThumbSticks.Right.X > 0.2f || GamePad.GetState(MyIndex).ThumbSticks.Right.X < -0.2f)
            {
                // Turning reaches 0.02 radians per frame at full deflection, with the same sign as
                // the Right arrow key.
                Forward = Vector3.Transform(Forward, Matrix.CreateRotationY((-0.02f * GamePad.GetState(MyIndex).ThumbSticks.Right.X) * ViewSensitivity));
            }
            if (GamePad.GetState(MyIndex).ThumbSticks.Right.Y > 0.3f || GamePad.GetState(MyIndex).ThumbSticks.Right.Y < -0.3f)
            {
                float PowY = GamePad.GetState(MyIndex).ThumbSticks.Right.Y * 0.015f * ViewSensitivity;
                if(ViewInvert)
                PowY = -PowY;

                // A pitch change is dropped if it would take Forward.Y to 1 or beyond in either
                // direction. For example, at 0.99 a step of 0.015 is refused, so the view stops
                // just short of vertical.
                if (Forward.Y + PowY < 1f && Forward.Y + PowY > -1f)
                {
                    Forward.Y += PowY;
                }
            }
            if (GamePad.GetState(MyIndex).Triggers.Right > 0.2f)
            {
                FireWeapon(Time);
            }
            // Trigger grenades use a 2000 ms debounce, twice that of the mouse throw.
            if (GamePad.GetState(MyIndex).Triggers.Left > 0.2f && WeaponChange < Time.TotalGameTime && GrenadeCount > 0)
            {
                GameCore.ThrowGrenade(Position - Cam.CameraRight * 1.1f, Forward, PlayerNumber);
                WeaponChange = Time.TotalGameTime + TimeSpan.FromMilliseconds(2000);
                GrenadeCount--;
                AudioCore.PlaySound(4);
            }

            // Shoulder buttons switch weapons with a 200 ms debounce, shorter than R and F on the
            // keyboard.
            if (GamePad.GetState(MyIndex).Buttons.RightShoulder == ButtonState.Pressed && WeaponChange < Time.TotalGameTime)
            {
                WeaponChange = Time.TotalGameTime + TimeSpan.FromMilliseconds(200);
                SwitchWeapon(true);
            }
            if (GamePad.GetState(MyIndex).Buttons.LeftShoulder == ButtonState.Pressed && WeaponChange < Time.TotalGameTime)
            {
                WeaponChange = Time.TotalGameTime + TimeSpan.FromMilliseconds(200);
                SwitchWeapon(false);
            }
        }
        /// <summary>
        /// Steps through handgun, shotgun and machinegun, skipping any weapon whose loaded plus
        /// reserve ammo is 1 or less; for example, a shotgun with 1 round and no reserve is
        /// skipped. Up from the machinegun and down from the handgun do nothing, and down from the
        /// shotgun always reaches the handgun. Each switch writes a fixed one-second TimeSpan into
        /// the new weapon's fire stamp, which FireWeapon compares against TotalGameTime.
        /// </summary>
        public void SwitchWeapon(bool Up)
        {
            if (Up)
            {
                switch (CurrentWeapon)
                {
                    case Weapon.Handgun:
                        if (ShotgunAmmo + ShotgunRounds > 1)
                        {
                            CurrentWeapon = Weapon.Shotgun;
                            ShotgunFire = TimeSpan.FromMilliseconds(1000);
                        }
                        else if (MachinegunAmmo + MachinegunRounds > 1)
                        {
                            CurrentWeapon = Weapon.Machinegun;
                            MachinegunFire = TimeSpan.FromMilliseconds(1000);
                        }
                        break;
                    case Weapon.Shotgun:
                        if (MachinegunAmmo + MachinegunRounds > 1)
                        {
                            CurrentWeapon = Weapon.Machinegun;
                            MachinegunFire = TimeSpan.FromMilliseconds(1000);
                        }
                        break;
                }
            }
            else
            {

                switch (CurrentWeapon)
                {
                    case Weapon.Shotgun:
                        CurrentWeapon = Weapon.Handgun;
                        HandgunFire = TimeSpan.FromMilliseconds(1000);
                        break;
                    case Weapon.Machinegun:
                        if (ShotgunAmmo + ShotgunRounds > 1)
                        {
                            CurrentWeapon = Weapon.Shotgun;
                            ShotgunFire = TimeSpan.FromMilliseconds(1000);
                        }
                        else
                        {
                            CurrentWeapon = Weapon.Handgun;
                            HandgunFire = TimeSpan.FromMilliseconds(1000);
                        }


                        break;
                }
            }
        }

        /// <summary>
        /// Draws the body and two copies of the current weapon. The body sits 25 units below
        /// Position, turned with the flattened Forward. The first weapon copy follows bone 21 of
        /// the body's animation and is drawn with the last argument true. The second copy is placed
        /// in camera space ahead of the view, pushed back by Recoil, and drawn with false.
        /// </summary>
        public void RenderWeapon(GameTime Time)
        {
            Vector3 FlatForward = Forward;
            FlatForward.Y = 0;
            AnimatedModelManager.UpdateModel(ModelID, Position + new Vector3(0f, -25f, 0), FlatForward);
            Matrix view;
            Vector3 Translate;
            switch (CurrentWeapon)
            {
                case Weapon.Handgun:

                    // CreateBillboard turns the model to face a point 50 units ahead on the flat
                    // forward. Clearing the translation leaves a pure rotation, which both rotates
                    // the bone offset and orients the model.
                    view = Matrix.CreateBillboard(Collision.Center, Collision.Center + (FlatForward * 50),
                        Vector3.Up, FlatForward);

                    view.Translation = Zero;

                    Matrix HandGunBone = AnimatedModelManager.RenderList[ModelID].animationController.GetBoneAbsoluteTransform(21);
                    Translate = HandGunBone.Translation;
                    Translate = Vector3.Transform(Translate, view);
                    // The horizontal placement uses the bone offset scaled by 1.4, shifted right
                    // and slightly back. The height is then overwritten as Position.Y minus the
                    // bone's rotated Y minus 4.5; the other weapons use 7 and 9.
                    Vector3 where = Position + Translate * 1.4f + (Cam.CameraRight * 2.7f) -
                        (FlatForward);
                    where.Y = Position.Y - Translate.Y - 4.5f;
                    RenderEntity3d_Manager.RenderCullresistPlayerModel(8, where, view, RenderID, true);
                    // While reloading, the view copy faces a point 10 units below the aim point;
                    // its position is the same in both branches.
                    if (Reload > Time.TotalGameTime)
                    {
                        view = Matrix.CreateBillboard(Collision.Center, (Collision.Center + (Forward * 50)) - new Vector3(0, 10, 0),
                            Vector3.Up, Forward);

                        view.Translation = Zero;
                        // The view copy sits 6.8 forward, 3.8 right and 1.8 down along the camera
                        // axes, less Recoil along forward; the shotgun and machinegun use their
                        // own numbers.
                        RenderEntity3d_Manager.RenderCullresistPlayerModel(8, Position + (Cam.CameraForward * 6.8f) +
                           (Cam.CameraRight * 3.8f) - (Cam.CameraUp * 1.8f) - (Cam.CameraForward * Recoil), view, RenderID, false);
                    }
                    else
                    {
                        view = Matrix.CreateBillboard(Collision.Center, Collision.Center + (Forward * 50),
                           Vector3.Up, Forward);

                        view.Translation = Zero;
                        RenderEntity3d_Manager.RenderCullresistPlayerModel(8, Position + (Cam.CameraForward * 6.8f) +
                           (Cam.CameraRight * 3.8f) - (Cam.CameraUp * 1.8f) - (Cam.CameraForward * Recoil), view, RenderID, false);
                    }
                    break;
                case Weapon.Shotgun:
                    view = Matrix.CreateBillboard(Collision.Center, Collision.Center + (FlatForward * 50), 
                        Vector3.Up, FlatForward);

                    view.Translation = Zero;

                    Matrix ShotGunBone = AnimatedModelManager.RenderList[ModelID].animationController.GetBoneAbsoluteTransform(21);
                    Translate = ShotGunBone.Translation;
                    Translate = Vector3.Transform(Translate, view);
                    Vector3 where2 = Position + Translate * 1.4f + (Cam.CameraRight * 2.3f) -
                        (FlatForward * 6.5f) - (Cam.CameraUp * 4f);
                    where2.Y = Position.Y - Translate.Y - 7f;
                    RenderEntity3d_Manager.RenderCullresistPlayerModel(7, where2, view, RenderID, true);

                    if (Reload > Time.TotalGameTime)
                    {
                        view = Matrix.CreateBillboard(Collision.Center, (Collision.Center + (Forward * 50)) - new Vector3(0,10,0), 
                            Vector3.Up, Forward);

                        view.Translation = Zero;
                        RenderEntity3d_Manager.RenderCullresistPlayerModel(7, Position + (Cam.CameraForward * 0.8f) +
                           (Cam.CameraRight * 3.8f) - (Cam.CameraUp * 4.8f) - (Cam.CameraForward * Recoil), view, RenderID, false);
                    }
                    else
                    {
                        view = Matrix.CreateBillboard(Collision.Center, Collision.Center + (Forward * 50),
                           Vector3.Up, Forward);

                        view.Translation = Zero;
                        RenderEntity3d_Manager.RenderCullresistPlayerModel(7, Position + (Cam.CameraForward * 0.8f) +
                           (Cam.CameraRight * 3.8f) - (Cam.CameraUp * 4.8f) - (Cam.CameraForward * Recoil), view, RenderID, false);
                    }
                    break;
                case Weapon.Machinegun:
                    view = Matrix.CreateBillboard(Collision.Center, Collision.Center + (FlatForward * 50), 
                        Vector3.Up, FlatForward);

                    view.Translation = Zero;

                    Matrix MGunBone = AnimatedModelManager.RenderList[ModelID].animationController.GetBoneAbsoluteTransform(21);
                    Translate = MGunBone.Translation;
                    Translate = Vector3.Transform(Translate, view);
                    Vector3 where3 = Position + (Translate) * 1.4f + (Cam.CameraRight) * 2.7f -
                       (FlatForward * 3.5f);
                    where3.Y = Position.Y - Translate.Y - 9f;
                    RenderEntity3d_Manager.RenderCullresistPlayerModel(9, where3, view, RenderID, true);
                    if (Reload > Time.TotalGameTime)
                    {
                        view = Matrix.CreateBillboard(Collision.Center, Collision.Center + (Forward * 50) - new Vector3(0,10,0),
                            Vector3.Up, Forward);
                        
                        view.Translation = Zero;

                        RenderEntity3d_Manager.RenderCullresistPlayerModel(9, Position + (Cam.CameraForward * 6.7f) +
                           (Cam.CameraRight * 6.1f) - (Cam.CameraUp * 7.2f) - (Cam.CameraForward * Recoil), view, RenderID, false);
                    }
                    else
                    {
                        view = Matrix.CreateBillboard(Collision.Center, Collision.Center + (Forward * 50),
                           Vector3.Up, Forward);
                        
                        view.Translation = Zero;

                        RenderEntity3d_Manager.RenderCullresistPlayerModel(9, Position + (Cam.CameraForward * 6.7f) +
                           (Cam.CameraRight * 6.1f) - (Cam.CameraUp * 7.2f) - (Cam.CameraForward * Recoil), view, RenderID, false);
                    }
                    break;
            }
        }

        /// <summary>
        /// Draws this player's HUD through RenderID, choosing layouts by ActivePlayers. It also
        /// decays Recoil, and since Update calls it only when ControlLock is zero, recoil recovers
        /// only on those frames.
        /// </summary>
        public void RenderHud()
        {
            {
                SpriteManager.RenderSprite(RenderID, 11, HudCrosshair);
                if (Game1.ActivePlayers == 1)
                {
                    ScreenTextManager.RenderText(Score.ToString(), Score1, Color.White, RenderID);
                    SpriteManager.RenderSprite(RenderID, 5, ScoreHead1);
                }
                else
                {
                    SpriteManager.RenderSprite(RenderID, 5, ScoreHead2);
                    ScreenTextManager.RenderText(Score.ToString(), Score2, Color.White, RenderID);
                }
                // One grenade icon per grenade from x = 128, 40 px apart for a single player and
                // 30 px apart otherwise.
                for (int z = 0; z < GrenadeCount; z++)
                {
                    if (Game1.ActivePlayers == 1)
                    {
                        SpriteManager.RenderSprite(RenderID, 8, new Vector2(128 + z * 40, 570));
                    }
                    else
                    {
                        SpriteManager.RenderSprite(RenderID, 8, new Vector2(128 + z * 30, 570));
                    }
                }
                // For example, a handgun shot sets Recoil to 1, which is lowered on 12 calls
                // before it stops being positive; the shotgun's 3 takes 34.
                if (Recoil > 0)
                {
                    Recoil -= 0.09f;
                }
                SpriteManager.RenderSprite(RenderID, 6, Background);
                if (Game1.ActivePlayers == 1)
                {
                    SpriteManager.RenderSprite(RenderID, 7, new Vector2(93, 628));
                }
                // The narrow layout applies with two players, or with three when RenderID is 3;
                // elsewhere each health point is 2 px wide. Full health then draws 100 sprites
                // from x = 128 to 326.
                if (Game1.ActivePlayers == 2 || (Game1.ActivePlayers == 3 && RenderID == 3))
                {
                    for (int i = 0; i < Health; i++)
                    {
                        SpriteManager.RenderSprite(RenderID, 2, new Vector2(124 + i, 630));
                    }
                }
                else
                {
                    for (int i = 0; i < Health; i++)
                    {
                        SpriteManager.RenderSprite(RenderID, 2, new Vector2(128 + i * 2, 630));
                    }
                }
                switch (CurrentWeapon)
                {
                    case Weapon.Handgun:
                        // Loaded rounds are drawn right to left from x = 1050, 8 px apart in the
                        // narrow layout and 16 px otherwise.
                        for (int i = 0; i < HandgunRounds; i++)
                        {
                            if (Game1.ActivePlayers == 2 || (Game1.ActivePlayers == 3 && RenderID == 3))
                            {
                                SpriteManager.RenderSprite(RenderID, 3, new Vector2(1050 - i * 8, 620));
                            }
                            else
                            {
                                SpriteManager.RenderSprite(RenderID, 3, new Vector2(1050 - i * 16, 620));
                            }
                        }
                        break;
                    case Weapon.Shotgun:
                        for (int i = 0; i < ShotgunRounds; i++)
                        {
                            if (Game1.ActivePlayers == 2 || (Game1.ActivePlayers == 3 && RenderID == 3))
                            {
                                SpriteManager.RenderSprite(RenderID, 3, new Vector2(1050 - i * 8, 620));
                            }
                            else
                            {
                                SpriteManager.RenderSprite(RenderID, 3, new Vector2(1050 - i * 16, 620));
                            }
                        }
                        // Reserve shells get one icon per two, 16 px apart, so 20 shells give 10
                        // icons from x = 1050 to 1194.
                        for (int i = 0; i < ShotgunAmmo; i += 2)
                        {
                            SpriteManager.RenderSprite(RenderID, 9, new Vector2(1050 + i * 8, 580));
                        }
                        break;
                    case Weapon.Machinegun:
                        for (int i = 0; i < MachinegunRounds; i++)
                        {
                            if (Game1.ActivePlayers == 2 || (Game1.ActivePlayers == 3 && RenderID == 3))
                            {
                                SpriteManager.RenderSprite(RenderID, 3, new Vector2(1050 - i * 8, 620));
                            }
                            else
                            {
                                SpriteManager.RenderSprite(RenderID, 3, new Vector2(1050 - i * 16, 620));
                            }
                        }
                        // Reserve machinegun ammo gets one icon per 20, also 16 px apart, with no
                        // narrow layout; 400 rounds give 20 icons up to x = 1354.
                        for (int i = 0; i < MachinegunAmmo; i += 20)
                        {
                            SpriteManager.RenderSprite(RenderID, 9, new Vector2(1050 + i * 0.8f, 580));
                        }
                        break;
                }
            }
        }
        /// <summary>
        /// Fires or reloads the current weapon once its fire stamp has passed. A shot starts from a
        /// muzzle point built from the camera axes and aims far along Forward. An empty magazine
        /// instead tries a reload, which sets Reload and delays the next shot by the cooldown plus
        /// 100 or 300 ms. Callers may call it on every frame the trigger is held.
        /// </summary>
        public void FireWeapon(GameTime Time)
        {
            switch (CurrentWeapon)
            {
                case Weapon.Handgun:
                    // Each handgun shot passes 34 to FireBullet and aims at Position + Forward *
                    // 10000, at most once per 500 ms.
                    if (HandgunFire < Time.TotalGameTime)
                    {
                        if (HandgunRounds > 0)
                        {
                            ParticleManger.MuzzleEffect(Position + (Cam.CameraForward * 14) +
                                (Cam.CameraRight * 1.8f) - (Cam.CameraUp), Forward);
                            GameCore.FireBullet(Position + (Cam.CameraForward * 14) +
                                (Cam.CameraRight * 1.8f) - (Cam.CameraUp), Position + (Forward * 10000), Cam, 34, PlayerNumber);
                            HandgunFire = Time.TotalGameTime + HandgunCooldown;
                            HandgunRounds--;
                            Recoil = 1f;
                            RumbleCore.Rumble(MyIndex, 10, 0.5f, 0.5f);
                            AudioCore.PlaySound(3);
                        }
                        else
                        {
                            // The handgun reload uses no reserve and always refills to
                            // HandgunCapacity. The second HandgunFire assignment replaces the
                            // first, giving 600 ms before the next shot.
                            HandgunFire = Time.TotalGameTime + HandgunCooldown;
                            Reload = Time.TotalGameTime + HandgunCooldown;
                            HandgunFire = Time.TotalGameTime + HandgunCooldown + TimeSpan.FromMilliseconds(100);
                            HandgunRounds = HandgunCapacity;
                            AudioCore.PlaySound(2);
                        }
                    }
                    break;
                case Weapon.Shotgun:
                    if (ShotgunFire < Time.TotalGameTime)
                    {
                        if (ShotgunRounds > 0)
                        {
                            ParticleManger.MuzzleEffect(Position + (Cam.CameraForward * 16) +
                                (Cam.CameraRight * 1.8f) - (Cam.CameraUp), Forward);
                            Random Ran = new Random();
                            // Five pellets each aim at a point 50000 along Forward, shifted on
                            // every axis by a random offset from -4999 to 5000, since Next(10000)
                            // returns 0 to 9999. That spread is roughly a tenth of the aim
                            // distance when Forward is near unit length.
                            for (int i = 0; i < 5; i++)
                            {
                                GameCore.FireBullet(Position + (Cam.CameraForward * 16) +
                                    (Cam.CameraRight * 1.8f) - (Cam.CameraUp), (Position + (Forward * 50000)) +
                                    new Vector3(5000 - Ran.Next(10000), 5000 - Ran.Next(10000), 5000 - Ran.Next(10000)), Cam, 25, PlayerNumber);
                            }
                            ShotgunFire = Time.TotalGameTime + ShotgunCooldown;
                            ShotgunRounds--;
                            Recoil = 3f;
                            RumbleCore.Rumble(MyIndex, 14, 1.0f, 1.0f);
                            AudioCore.PlaySound(5);
                            AudioCore.PlaySound(3);
                        }
                        else
                        {
                            // A shotgun reload needs a full magazine in reserve. With fewer than
                            // ShotgunCapacity shells, each attempt only pushes the fire stamp 500
                            // ms ahead and the gun stays empty.
                            ShotgunFire = Time.TotalGameTime + ShotgunCooldown;
                            if (ShotgunAmmo >= ShotgunCapacity)
                            {
                                Reload = Time.TotalGameTime + ShotgunCooldown;
                                ShotgunFire = Time.TotalGameTime + ShotgunCooldown + TimeSpan.FromMilliseconds(100);
                                ShotgunRounds = ShotgunCapacity;
                                ShotgunAmmo -= ShotgunCapacity;
                                AudioCore.PlaySound(2);
                            }
                        }
                    }
                    break;
                case Weapon.Machinegun:
                    if (MachinegunFire < Time.TotalGameTime)
                    {
                        if (MachinegunRounds > 0)
                        {
                            ParticleManger.MuzzleEffect(Position + (Cam.CameraForward * 14) +
                                (Cam.CameraRight * 2.8f) - (Cam.CameraUp), Forward);
                            Random Ran = new Random();
                            // A single bullet with a random offset of -2999 to 3000 per axis at
                            // 50000 along Forward, a tighter spread than the shotgun.
                            GameCore.FireBullet(Position + (Cam.CameraForward * 14) +
                                (Cam.CameraRight * 2.8f) - (Cam.CameraUp), (Position + (Forward * 50000)) +
                                new Vector3(3000 - Ran.Next(6000), 3000 - Ran.Next(6000), 3000 - Ran.Next(6000)), Cam, 25, PlayerNumber);
                            MachinegunFire = Time.TotalGameTime + MachinegunCooldown;
                            MachinegunRounds--;
                            Recoil = 1f;
                            RumbleCore.Rumble(MyIndex, 5, 0.4f, 0.4f);
                            AudioCore.PlaySound(1);
                        }
                        else
                        {
                            MachinegunFire = Time.TotalGameTime + MachinegunCooldown;
                            // Same rule as the shotgun. For example, a reserve of 25 reloads to 20
                            // and leaves 5, so the next empty magazine cannot reload until more
                            // ammo is picked up.
                            if (MachinegunAmmo >= MachinegunCapacity)
                            {
                                Reload = Time.TotalGameTime + MachinegunCooldown;
                                MachinegunFire = Time.TotalGameTime + MachinegunCooldown + TimeSpan.FromMilliseconds(300);
                                MachinegunRounds = MachinegunCapacity;
                                MachinegunAmmo -= MachinegunCapacity;
                                AudioCore.PlaySound(2);
                            }
                        }
                    }
                    break;
            }
        }
        /// <summary>
        /// Pause menu for this player, with four entries: resume, invert look, sensitivity and quit
        /// to menu. Spacing depends on ActivePlayers. Input comes from this player's gamepad or the
        /// keyboard, and each accepted input blocks the next for 20 calls.
        /// </summary>
        public void UpdatePaused()
        {
            SpriteManager.RenderSprite(RenderID, 13, Vector2.Zero);
            if (Game1.ActivePlayers > 1)
            {
                SpriteManager.RenderSprite(RenderID, 1,
                                           new Vector2(140, 260 + (PauseMenuSelection * 84)));
                if (ViewInvert)
                {
                    SpriteManager.RenderSprite(RenderID, 23, new Vector2(871, 340));
                }
                else
                {
                    SpriteManager.RenderSprite(RenderID, 24, new Vector2(870, 340));
                }
                // Only the sprite matching the current sensitivity is drawn; a value other than
                // 0.7, 1 or 1.3 shows none.
                if (ViewSensitivity == 0.7f)
                {
                    SpriteManager.RenderSprite(RenderID, 25, new Vector2(870, 420));
                }
                if (ViewSensitivity == 1f)
                {
                    SpriteManager.RenderSprite(RenderID, 26, new Vector2(870, 420));
                }
                if (ViewSensitivity == 1.3f)
                {
                    SpriteManager.RenderSprite(RenderID, 27, new Vector2(870, 420));
                }
            }
            else
            {
                SpriteManager.RenderSprite(RenderID, 1,
                                           new Vector2(140, 220 + (PauseMenuSelection * 64)));
                if (ViewInvert)
                {
                    SpriteManager.RenderSprite(RenderID, 23, new Vector2(800, 273));
                }
                else
                {
                    SpriteManager.RenderSprite(RenderID, 24, new Vector2(800, 275));
                }
                if (ViewSensitivity == 0.7f)
                {
                    SpriteManager.RenderSprite(RenderID, 25, new Vector2(870, 340));
                }
                if (ViewSensitivity == 1f)
                {
                    SpriteManager.RenderSprite(RenderID, 26, new Vector2(870, 340));
                }
                if (ViewSensitivity == 1.3f)
                {
                    SpriteManager.RenderSprite(RenderID, 27, new Vector2(870, 340));
                }
            }
            if (ControlCooldown == 0)
            {
                if (GamePad.GetState(MyIndex).ThumbSticks.Left.Y > 0.2 ||
                    Keyboard.GetState().IsKeyDown(Keys.Up))
                {
                    // The selection wraps: up from 0 goes to 3, and down from 3 goes to 0.
                    if (PauseMenuSelection < 1)
                    {
                        PauseMenuSelection = 3;
                        ControlCooldown = 20;
                    }
                    else
                    {
                        PauseMenuSelection--;
                        ControlCooldown = 20;
                    }
                }
                if (GamePad.GetState(MyIndex).ThumbSticks.Left.Y < -0.2 ||
                    Keyboard.GetState().IsKeyDown(Keys.Down))
                {
                    if (PauseMenuSelection > 2)
                    {
                        PauseMenuSelection = 0;
                        ControlCooldown = 20;
                    }
                    else
                    {
                        PauseMenuSelection++;
                        ControlCooldown = 20;
                    }
                }
                if (Keyboard.GetState().IsKeyDown(Keys.Enter) ||
                    GamePad.GetState(MyIndex).Buttons.A == ButtonState.Pressed)
                {
                    ControlCooldown = 20;
                    // Resume sets a 100 pause cooldown. Quit also clears TimePaused, gives
                    // MenuCore a 50 cooldown, sets ActivePlayers to 1 and switches the game state
                    // to the menu.
                    switch (PauseMenuSelection)
                    {
                        case 0:
                            GameCore.Paused = false;
                            GameCore.Pausecooldown = 100;
                            break;
                        case 1:
                            ViewInvert = !ViewInvert;
                            break;
                        case 2:
                            // Cycles 0.7 to 1 to 1.3 and back to 0.7; any other value stays
                            // unchanged.
                            if (ViewSensitivity == 0.7f)
                                ViewSensitivity = 1;
                            else if (ViewSensitivity == 1f)
                                ViewSensitivity = 1.3f;
                            else if (ViewSensitivity == 1.3f)
                                ViewSensitivity = 0.7f;                                    
                            break;
                        case 3:
                            GameCore.Paused = false;
                            GameCore.TimePaused = TimeSpan.FromSeconds(0);
                            GameCore.Pausecooldown = 100;
                            MenuCore.ControlCooldown = 50;
                            Game1.ActivePlayers = 1;
                            Game1.CurrentGameState = Game1.GameState.Menu;
                            break;
                    }
                }
            }
            else
            {
                ControlCooldown--;
            }
        }

        /// <summary>
        /// Applies an item with caps and shows its message for 100 calls. A medkit at 85 health
        /// gives 100 and at 50 gives 70. Grenades at 3 or 4 give 5, shotgun reserve 12 gives 20 and
        /// 9 gives 19, and machinegun reserve 350 gives 400. Ammo picked up while holding the
        /// handgun switches up, trying the shotgun first.
        /// </summary>
        public void PickupItem(ItemId Item)
        {
            AudioCore.PlaySound(2);
            switch (Item)
            {
                case ItemId.MedKit:
                    if (Health >= 80)
                    {
                        Health = 100;
                    }
                    else
                    {
                        Health += 20;
                    }
                    PickupMessage = 15;
                    PickupCooldown = 100;
                    break;
                case ItemId.NadeAmmo:
                    if (GrenadeCount < 4)
                    {
                        GrenadeCount += 2;
                    }
                    else
                    {
                        GrenadeCount = 5;
                    }
                    PickupMessage = 16;
                    PickupCooldown = 100;
                    break;
                case ItemId.ShotgunAmmo:
                    if (ShotgunAmmo + 10 < 20)
                    {
                        ShotgunAmmo += 10;
                    }
                    else
                    {
                        ShotgunAmmo = 20;
                    }
                    PickupMessage = 17;
                    PickupCooldown = 100;
                    if (CurrentWeapon == Weapon.Handgun)
                    {
                        SwitchWeapon(true);
                    }
                    break;
                case ItemId.MachineGunAmmo:
                    if (MachinegunAmmo + 80 < 400)
                    {
                        MachinegunAmmo += 80;
                    }
                    else
                    {
                        MachinegunAmmo = 400;
                    }
                    PickupMessage = 18;
                    PickupCooldown = 100;
                    if (CurrentWeapon == Weapon.Handgun)
                    {
                        SwitchWeapon(true);
                    }
                    break;
            }
        }

        /// <summary>
        /// Passes the movement code from the input handlers on to this player's body model.
        /// </summary>
        public void SetAnimation(int Movement)
        {
            AnimatedModelManager.SetAnimation(ModelID, Movement);
        }
    }
}
