/*
 * Hosts the game loop. The constructor and Initialize set up the graphics device manager, a
 * BloomComponent and the static managers. LoadContent loads fonts, sprites, particle quads and
 * sounds into numbered slots, then builds the split-screen viewports. Heavier 3D assets are loaded
 * later by static methods; these share the ContentManager kept in staticContent, and the
 * ContentLoaded and Loadextras flags make each set load only once. Each Update empties the
 * per-frame lists, advances animation, particles, rumble and audio, and passes control to the menu
 * or the game core according to CurrentGameState. Draw then renders one to four views, chosen by
 * ActivePlayers, each with its own camera and HUD.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using NightOfDoom2.Gamespace;
using NightOfDoom2.Graphics;
using NightOfDoom2.Menu;
using Ziggyware.Utility;
namespace NightOfDoom2
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        
        /// <summary>
        /// Holds the back-buffer settings made in the constructor. Draw reaches the device through
        /// it to clear the screen and switch viewports.
        /// </summary>
        GraphicsDeviceManager graphics;
        /// <summary>
        /// Shared by every sprite and text draw call in Draw. It is null until LoadContent creates
        /// it, so no sprite can be drawn before then.
        /// </summary>
        public static SpriteBatch spriteBatch;
        /// <summary>
        /// Full-screen viewport captured by SetupViews. The single-player layout draws into it, and
        /// every split viewport starts as a copy of it.
        /// </summary>
        public static Viewport defaultViewport;
        /// <summary>
        /// Added to Components in the constructor, so base.Update and base.Draw run it. Update
        /// switches its Visible flag off in the menu and while the game is paused.
        /// </summary>
        private BloomComponent bloom;

/// <summary>
/// Instance whose Update drives gameplay while CurrentGameState is Game. Other GameCore members are
/// used statically throughout this class.
/// </summary>
GameCore LocalGameCore = new GameCore();
        /// <summary>
        /// Selects which branch of Update runs each frame: the menu logic or the game core.
        /// </summary>
        public enum GameState
        {
            
            Menu,
            Game
        }
        
        /// <summary>
        /// Starts in the menu. Update reads it once per frame, so a change made elsewhere takes
        /// effect on the next frame.
        /// </summary>
        public static GameState CurrentGameState = GameState.Menu;
        /// <summary>
        /// Number of views Draw splits the screen into. Only 1 to 4 have a layout; any other value
        /// leaves the screen cleared to black. Update forces it to 1 while the system guide is
        /// shown.
        /// </summary>
        public static int ActivePlayers = 1;
        /// <summary>
        /// Set by Quit. Update calls Exit on the next frame that finds it true.
        /// </summary>
        public static bool FlagQuit = false;
        /// <summary>
        /// Set at the end of LoadModels so the core scene loads only once. Quit also reads it.
        /// </summary>
        public static bool ContentLoaded = false;
        /// <summary>
        /// Set at the end of LoadExtras so the extra assets load only once. Because it is set last,
        /// a load that throws partway through leaves it false.
        /// </summary>
        public static bool Loadextras = false;
        /// <summary>
        /// Assigned in LoadContent only when not running as PC, so on PC this class leaves it null.
        /// </summary>
        public static Game1 CurrentGame;
        /// <summary>
        /// Copy of Content taken in LoadContent. Every static Load method passes it to the
        /// managers, so none of them may run before LoadContent.
        /// </summary>
        public static ContentManager staticContent;
        /// <summary>
        /// Two full-width, half-height views stacked vertically, filled in by SetupViews for the
        /// two-player layout. The three-player layout also reuses the lower one.
        /// </summary>
        Viewport leftViewport;
        Viewport rightViewport;
        /// <summary>
        /// Quarter-screen views for the three- and four-player layouts, each half the default width
        /// and half its height.
        /// </summary>
        Viewport TopleftViewport;
        Viewport ToprightViewport;
        Viewport BottomleftViewport;
        Viewport BottomrightViewport;

        /// <summary>
        /// A 45-degree perspective with a fixed 4:3 aspect ratio, near plane 1 and far plane 10000.
        /// SetupViews builds it, and it is public and static so other classes can read it.
        /// </summary>
        public static Matrix projectionMatrix;
        /// <summary>
        /// Same field of view and clip planes as projectionMatrix, but with a 2:3 aspect ratio.
        /// </summary>
        Matrix halfprojectionMatrix;

        /// <summary>
        /// Runs before the graphics device exists. It only records a preferred 1280x720 windowed
        /// back buffer, hands the ContentManager to RenderEntity3d_Manager before any content is
        /// loaded, and registers the bloom component.
        /// </summary>
        public Game1()
        {
            // XNA needs the GraphicsDeviceManager created in the constructor, so that the device
            // exists by the time Initialize runs.
            graphics = new GraphicsDeviceManager(this);
            // Every asset path passed to the managers below is resolved relative to this folder.
            Content.RootDirectory = "Content";
            // These sizes are only preferences. SetupViews reads the viewport the device actually
            // gets.
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;
            RenderEntity3d_Manager.Init(Content);
            SpriteManager.Init();
            graphics.IsFullScreen = false;
            // Once in Components, the component is initialized, updated and drawn by the base Game
            // methods.
            bloom = new BloomComponent(this);
            Components.Add(bloom);
        }

        /// <summary>
        /// Builds the split-screen viewports from the device's current viewport, so it must run
        /// after the device is created; LoadContent calls it. With a 1280x720 viewport the halves
        /// are 1280x360 at Y 0 and Y 360, and the quarters are 640x360 at (0,0), (640,0), (0,360)
        /// and (640,360). Integer division rounds down, so a height of 721 gives halves of 360
        /// rows.
        /// </summary>
        public void SetupViews()
        {
            defaultViewport = GraphicsDevice.Viewport;
            // Viewport is a struct, so each assignment copies defaultViewport and the edits below
            // leave the default unchanged.
            leftViewport = defaultViewport;
            rightViewport = defaultViewport;
            leftViewport.Height = leftViewport.Height / 2;
            rightViewport.Height = rightViewport.Height / 2;
            // Places the second view directly below the first.
            rightViewport.Y = leftViewport.Height;
            TopleftViewport = defaultViewport;
            TopleftViewport.Width = TopleftViewport.Width / 2;
            TopleftViewport.Height = TopleftViewport.Height / 2;
            ToprightViewport = defaultViewport;
            ToprightViewport.Width = ToprightViewport.Width / 2;
            ToprightViewport.Height = ToprightViewport.Height / 2;
            ToprightViewport.X = TopleftViewport.Width;
            BottomleftViewport = defaultViewport;
            BottomleftViewport.Width = BottomleftViewport.Width / 2;
            BottomleftViewport.Height = BottomleftViewport.Height / 2;
            BottomleftViewport.Y = TopleftViewport.Height;
            BottomrightViewport = defaultViewport;
            BottomrightViewport.Width = BottomrightViewport.Width / 2;
            BottomrightViewport.Height = BottomrightViewport.Height / 2;
            // The bottom-right quarter needs both offsets, taken from the top-left quarter's size.
            BottomrightViewport.Y = TopleftViewport.Height;
            BottomrightViewport.X = TopleftViewport.Width;
            // The aspect ratio here is a constant, not the viewport's width divided by its height.
            projectionMatrix = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, (4.0f / 3.0f), 1.0f, 10000.0f);
            halfprojectionMatrix = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, (2.0f / 3.0f), 1.0f, 10000.0f);
        }

        /// <summary>
        /// Sets FlagQuit unless the level models are loaded and the extras are not; the condition
        /// reduces to Loadextras || !ContentLoaded. With ContentLoaded true and Loadextras false,
        /// the request is ignored. With both flags false, or with Loadextras true, the flag is set
        /// and Update exits on its next run.
        /// </summary>
        public static void Quit()
        {
            if (Loadextras||!Loadextras&&!ContentLoaded)
            {
                FlagQuit = true;
            }
        }
        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            AnimatedModelManager.Init();
            // Gamer services are registered only on non-PC builds. Update's Guide.IsVisible check
            // sits behind the same ISPC test, and the Guide needs this component.
            if (!GameCore.ISPC)
            {
                Components.Add(new GamerServicesComponent(this));
            }
            // The game core is initialized with an empty PlayerIndex list, before the menu that
            // runs first because CurrentGameState starts as Menu.
            GameCore.Init(new List<PlayerIndex>());
            MenuCore.Init();

            // In XNA this initializes the registered components, including the bloom component and
            // gamer services, and then calls LoadContent. The managers set up above are therefore
            // ready before any content is loaded.
            base.Initialize();
        }

        /// <summary>
        /// Fills AnimatedModelManager slots 4 to 33 in groups of five per zombie type: walk,
        /// attack, attack, hit, hit. Only zombie02 and zombie01 load their own attack and hit
        /// models. zombie03 to zombie06 load just a walk cycle and point their other four slots at
        /// zombie02's models in slots 5 to 8, so those slots hold the same model objects. It reads
        /// staticContent, so it must run after LoadContent.
        /// </summary>
        public static void LoadZombies()
        {
            AnimatedModelManager.LoadModel(4, staticContent, "Models/Char/nod_char_zombie02_walkcycle01");
            AnimatedModelManager.LoadModel(5, staticContent, "Models/Char/nod_char_zombie02_attack01");
            AnimatedModelManager.LoadModel(6, staticContent, "Models/Char/nod_char_zombie02_attack02");
            AnimatedModelManager.LoadModel(7, staticContent, "Models/Char/nod_char_zombie02_hit01");
            AnimatedModelManager.LoadModel(8, staticContent, "Models/Char/nod_char_zombie02_hit02");
            //zombie03
            AnimatedModelManager.LoadModel(9, staticContent, "Models/Char/nod_char_zombie03_walkcycle01");
            // These copies depend on slots 5 to 8 having been loaded above. Moved earlier, they
            // would copy whatever the list held before.
            AnimatedModelManager.ModelList[10] = AnimatedModelManager.ModelList[5];
            AnimatedModelManager.ModelList[11] = AnimatedModelManager.ModelList[6];
            AnimatedModelManager.ModelList[12] = AnimatedModelManager.ModelList[7];
            AnimatedModelManager.ModelList[13] = AnimatedModelManager.ModelList[8];

            //zombie04
            AnimatedModelManager.LoadModel(14, staticContent, "Models/Char/nod_char_zombie04_walkcycle01");
            // Example: zombie04 occupies slots 14 to 18, with its own walk cycle at 14 and
            // zombie02's shared models at 15 to 18.
            AnimatedModelManager.ModelList[15] = AnimatedModelManager.ModelList[5];
            AnimatedModelManager.ModelList[16] = AnimatedModelManager.ModelList[6];
            AnimatedModelManager.ModelList[17] = AnimatedModelManager.ModelList[7];
            AnimatedModelManager.ModelList[18] = AnimatedModelManager.ModelList[8];

            //zombie05
            AnimatedModelManager.LoadModel(19, staticContent, "Models/Char/nod_char_zombie05_walkcycle01");
            AnimatedModelManager.ModelList[20] = AnimatedModelManager.ModelList[5];
            AnimatedModelManager.ModelList[21] = AnimatedModelManager.ModelList[6];
            AnimatedModelManager.ModelList[22] = AnimatedModelManager.ModelList[7];
            AnimatedModelManager.ModelList[23] = AnimatedModelManager.ModelList[8];

            //zombie06
            AnimatedModelManager.LoadModel(24, staticContent, "Models/Char/nod_char_zombie06_walkcycle01");
            AnimatedModelManager.ModelList[25] = AnimatedModelManager.ModelList[5];
            AnimatedModelManager.ModelList[26] = AnimatedModelManager.ModelList[6];
            AnimatedModelManager.ModelList[27] = AnimatedModelManager.ModelList[7];
            AnimatedModelManager.ModelList[28] = AnimatedModelManager.ModelList[8];

            //zombie01
            AnimatedModelManager.LoadModel(29, staticContent, "Models/Char/nod_char_zombie01_walkcycle01");
            // zombie01 sits at slots 29 to 33. The same attack01 asset name is passed for both 30
            // and 31, and the same hit01 name for both 32 and 33.
            AnimatedModelManager.LoadModel(30, staticContent, "Models/Char/nod_char_zombie01_attack01");
            AnimatedModelManager.LoadModel(31, staticContent, "Models/Char/nod_char_zombie01_attack01");
            AnimatedModelManager.LoadModel(32, staticContent, "Models/Char/nod_char_zombie01_hit01");
            AnimatedModelManager.LoadModel(33, staticContent, "Models/Char/nod_char_zombie01_hit01");
        }

        /// <summary>
        /// Fills AnimatedModelManager slots 40 to 49. The blue character gets seven animations in
        /// 40 to 46: idle, run, and five run directions. Red, green and yellow each get only an
        /// idle model, in 47, 48 and 49.
        /// </summary>
        public static void LoadPlayers()
        {
            AnimatedModelManager.LoadModel(40, staticContent, "Models/Players/nod_char_mainblue01_idle");//blue
            AnimatedModelManager.LoadModel(41, staticContent, "Models/Players/nod_char_mainblue01_run");
            AnimatedModelManager.LoadModel(42, staticContent, "Models/Players/nod_char_mainblue01_runback");
            AnimatedModelManager.LoadModel(43, staticContent, "Models/Players/nod_char_mainblue01_runbackleft");
            AnimatedModelManager.LoadModel(44, staticContent, "Models/Players/nod_char_mainblue01_runbackright");
            AnimatedModelManager.LoadModel(45, staticContent, "Models/Players/nod_char_mainblue01_runleft");
            AnimatedModelManager.LoadModel(46, staticContent, "Models/Players/nod_char_mainblue01_runright");

            AnimatedModelManager.LoadModel(47, staticContent, "Models/Players/nod_char_mainred01_idle_01");//red

            AnimatedModelManager.LoadModel(48, staticContent, "Models/Players/nod_char_maingreen01_idle_01");//green

            AnimatedModelManager.LoadModel(49, staticContent, "Models/Players/nod_char_mainyellow01_idle_01");//yellow
        }

        /// <summary>
        /// Loads the static scenery props into RenderEntity3d_Manager indices 15 to 91, with a
        /// final argument of 1.0f for each. A few indices receive the same asset as the index
        /// before them: 41 repeats 40, 49 repeats 48, and 63 repeats 62.
        /// </summary>
        public static void LoadLevelModels()
        {
            RenderEntity3d_Manager.LoadModel(15, staticContent, "Models/nod_prop_altar01", 1.0f);
            RenderEntity3d_Manager.LoadModel(16, staticContent, "Models/nod_prop_altarweeds01", 1.0f);
            RenderEntity3d_Manager.LoadModel(17, staticContent, "Models/nod_prop_axe01", 1.0f);
            RenderEntity3d_Manager.LoadModel(18, staticContent, "Models/nod_prop_boulder01", 1.0f);
            RenderEntity3d_Manager.LoadModel(19, staticContent, "Models/nod_prop_boulder02", 1.0f);
            RenderEntity3d_Manager.LoadModel(20, staticContent, "Models/nod_prop_bush01", 1.0f);
            RenderEntity3d_Manager.LoadModel(21, staticContent, "Models/nod_prop_bushplane01", 1.0f);
            RenderEntity3d_Manager.LoadModel(22, staticContent, "Models/nod_prop_candle01", 1.0f);
            RenderEntity3d_Manager.LoadModel(23, staticContent, "Models/nod_prop_candle02", 1.0f);
            RenderEntity3d_Manager.LoadModel(24, staticContent, "Models/nod_prop_candle03", 1.0f);
            RenderEntity3d_Manager.LoadModel(25, staticContent, "Models/nod_prop_candleholder01", 1.0f);
            RenderEntity3d_Manager.LoadModel(26, staticContent, "Models/nod_prop_candlewax01", 1.0f);
            RenderEntity3d_Manager.LoadModel(27, staticContent, "Models/nod_prop_cobwebs01", 1.0f);
            RenderEntity3d_Manager.LoadModel(28, staticContent, "Models/nod_prop_cobwebs02", 1.0f);
            RenderEntity3d_Manager.LoadModel(29, staticContent, "Models/nod_prop_coffin01", 1.0f);
            RenderEntity3d_Manager.LoadModel(30, staticContent, "Models/nod_prop_dirtmound01", 1.0f);
            RenderEntity3d_Manager.LoadModel(31, staticContent, "Models/nod_prop_fence01", 1.0f);
            RenderEntity3d_Manager.LoadModel(32, staticContent, "Models/nod_prop_fence02", 1.0f);
            RenderEntity3d_Manager.LoadModel(33, staticContent, "Models/nod_prop_fence03", 1.0f);
            RenderEntity3d_Manager.LoadModel(34, staticContent, "Models/nod_prop_fencegate01", 1.0f);
            RenderEntity3d_Manager.LoadModel(35, staticContent, "Models/nod_prop_gnarlytree01", 1.0f);
            RenderEntity3d_Manager.LoadModel(36, staticContent, "Models/nod_prop_gnarlytree02", 1.0f);
            RenderEntity3d_Manager.LoadModel(37, staticContent, "Models/nod_prop_grassweeds01", 1.0f);
            RenderEntity3d_Manager.LoadModel(38, staticContent, "Models/nod_prop_grassweeds02", 1.0f);
            RenderEntity3d_Manager.LoadModel(39, staticContent, "Models/nod_prop_grassweeds03", 1.0f);
            RenderEntity3d_Manager.LoadModel(40, staticContent, "Models/nod_prop_grassweeds04", 1.0f);
            RenderEntity3d_Manager.LoadModel(41, staticContent, "Models/nod_prop_grassweeds04", 1.0f);
            RenderEntity3d_Manager.LoadModel(42, staticContent, "Models/nod_prop_grassweeds05", 1.0f);
            RenderEntity3d_Manager.LoadModel(43, staticContent, "Models/nod_prop_gravecover01", 1.0f);
            RenderEntity3d_Manager.LoadModel(44, staticContent, "Models/nod_prop_gravemound01", 1.0f);
            RenderEntity3d_Manager.LoadModel(45, staticContent, "Models/nod_prop_grounddoor01", 1.0f);
            RenderEntity3d_Manager.LoadModel(46, staticContent, "Models/nod_prop_lakegrass01", 1.0f);
            RenderEntity3d_Manager.LoadModel(47, staticContent, "Models/nod_prop_lakegrass02", 1.0f);
            RenderEntity3d_Manager.LoadModel(48, staticContent, "Models/nod_prop_lamppost01", 1.0f);
            RenderEntity3d_Manager.LoadModel(49, staticContent, "Models/nod_prop_lamppost01", 1.0f); 
            RenderEntity3d_Manager.LoadModel(50, staticContent, "Models/nod_prop_post01", 1.0f);
            RenderEntity3d_Manager.LoadModel(51, staticContent, "Models/nod_prop_post02", 1.0f);
            RenderEntity3d_Manager.LoadModel(52, staticContent, "Models/nod_prop_pumpkin01", 1.0f);
            RenderEntity3d_Manager.LoadModel(53, staticContent, "Models/nod_prop_pumpkin02", 1.0f);
            RenderEntity3d_Manager.LoadModel(54, staticContent, "Models/nod_prop_pumpkin03", 1.0f);
            RenderEntity3d_Manager.LoadModel(55, staticContent, "Models/nod_prop_pumpkin04", 1.0f);
            RenderEntity3d_Manager.LoadModel(56, staticContent, "Models/nod_prop_pumpkin05", 1.0f);
            RenderEntity3d_Manager.LoadModel(57, staticContent, "Models/nod_prop_rock01", 1.0f);
            RenderEntity3d_Manager.LoadModel(58, staticContent, "Models/nod_prop_rock02", 1.0f);
            RenderEntity3d_Manager.LoadModel(59, staticContent, "Models/nod_prop_rock03", 1.0f);
            RenderEntity3d_Manager.LoadModel(60, staticContent, "Models/nod_prop_rock04", 1.0f);
            RenderEntity3d_Manager.LoadModel(61, staticContent, "Models/nod_prop_rockslab01", 1.0f);
            RenderEntity3d_Manager.LoadModel(62, staticContent, "Models/nod_prop_rockwall01", 1.0f);
            RenderEntity3d_Manager.LoadModel(63, staticContent, "Models/nod_prop_rockwall01", 1.0f);
            RenderEntity3d_Manager.LoadModel(64, staticContent, "Models/nod_prop_rockwallend01", 1.0f);
            RenderEntity3d_Manager.LoadModel(65, staticContent, "Models/nod_prop_rope01", 1.0f);
            RenderEntity3d_Manager.LoadModel(66, staticContent, "Models/nod_prop_scaryeyes01", 1.0f);
            RenderEntity3d_Manager.LoadModel(67, staticContent, "Models/nod_prop_shovel01", 1.0f);
            RenderEntity3d_Manager.LoadModel(68, staticContent, "Models/nod_prop_shrooom01", 1.0f);
            RenderEntity3d_Manager.LoadModel(69, staticContent, "Models/nod_prop_shrooom02", 1.0f);
            RenderEntity3d_Manager.LoadModel(70, staticContent, "Models/nod_prop_skull01", 1.0f);
            RenderEntity3d_Manager.LoadModel(71, staticContent, "Models/nod_prop_spellbook01", 1.0f);
            RenderEntity3d_Manager.LoadModel(72, staticContent, "Models/nod_prop_spellbook02", 1.0f);
            RenderEntity3d_Manager.LoadModel(73, staticContent, "Models/nod_prop_spellscroll01", 1.0f);
            RenderEntity3d_Manager.LoadModel(74, staticContent, "Models/nod_prop_tombstone01", 1.0f);
            RenderEntity3d_Manager.LoadModel(75, staticContent, "Models/nod_prop_tombstone02", 1.0f);
            RenderEntity3d_Manager.LoadModel(76, staticContent, "Models/nod_prop_tombstone03", 1.0f);
            RenderEntity3d_Manager.LoadModel(77, staticContent, "Models/nod_prop_tombstone04", 1.0f);
            RenderEntity3d_Manager.LoadModel(78, staticContent, "Models/nod_prop_tombstone05", 1.0f);
            RenderEntity3d_Manager.LoadModel(79, staticContent, "Models/nod_prop_tombstone06", 1.0f);
            RenderEntity3d_Manager.LoadModel(80, staticContent, "Models/nod_prop_tombstone07", 1.0f);
            RenderEntity3d_Manager.LoadModel(81, staticContent, "Models/nod_prop_tombstone08", 1.0f);
            RenderEntity3d_Manager.LoadModel(82, staticContent, "Models/nod_prop_tombstone09", 1.0f);
            RenderEntity3d_Manager.LoadModel(83, staticContent, "Models/nod_prop_tombstone10", 1.0f);
            RenderEntity3d_Manager.LoadModel(84, staticContent, "Models/nod_prop_tombstone11", 1.0f);
            RenderEntity3d_Manager.LoadModel(85, staticContent, "Models/nod_prop_tombstone12", 1.0f);
            RenderEntity3d_Manager.LoadModel(86, staticContent, "Models/nod_prop_tool01", 1.0f);
            RenderEntity3d_Manager.LoadModel(87, staticContent, "Models/nod_prop_torturedevice01", 1.0f);
            RenderEntity3d_Manager.LoadModel(88, staticContent, "Models/nod_prop_woodfence01", 1.0f);
            RenderEntity3d_Manager.LoadModel(89, staticContent, "Models/nod_prop_choppingblock01", 1.0f);
            RenderEntity3d_Manager.LoadModel(90, staticContent, "Models/nod_prop_rockwalltop01", 1.0f);
            RenderEntity3d_Manager.LoadModel(91, staticContent, "Models/nod_prop_rockwall02", 1.0f);
        }

        /// <summary>
        /// Loads body-part models for zombie02, scare01, zombie03 to zombie06 and zombie01 into one
        /// continuous RenderEntity3d_Manager range. LoadExtras calls it.
        /// </summary>
        public static void LoadGibs()
        {
            // Shifts the whole block by seven, so the written indices 92 to 181 land on 99 to 188.
            // Without the shift, the seventh entry would go to 98 and replace the BoundingBrick
            // model loaded in LoadContent. With it, the block ends at 188, just below the trees at
            // 190 and 191 and the buildings at 192 to 196.
            int gibsdelta = 7;
            RenderEntity3d_Manager.LoadModel(92 + gibsdelta, staticContent, "Models/Gibs/zombie02/nod_char_zombie02_gibs01", 1.0f);
            RenderEntity3d_Manager.LoadModel(93 + gibsdelta, staticContent, "Models/Gibs/zombie02/nod_char_zombie02_gibs02", 1.0f);
            RenderEntity3d_Manager.LoadModel(94 + gibsdelta, staticContent, "Models/Gibs/zombie02/nod_char_zombie02_gibs03", 1.0f);
            RenderEntity3d_Manager.LoadModel(95 + gibsdelta, staticContent, "Models/Gibs/zombie02/nod_char_zombie02_gibs04", 1.0f);
            RenderEntity3d_Manager.LoadModel(96 + gibsdelta, staticContent, "Models/Gibs/zombie02/nod_char_zombie02_gibs05", 1.0f);
            RenderEntity3d_Manager.LoadModel(97 + gibsdelta, staticContent, "Models/Gibs/zombie02/nod_char_zombie02_gibs06", 1.0f);
            // The zombie02 list skips from gibs06 to gibs08, but its indices do not skip: its 13
            // models fill 99 to 111.
            RenderEntity3d_Manager.LoadModel(98 + gibsdelta, staticContent,"Models/Gibs/zombie02/nod_char_zombie02_gibs08", 1.0f);
            RenderEntity3d_Manager.LoadModel(99 + gibsdelta, staticContent, "Models/Gibs/zombie02/nod_char_zombie02_gibs09", 1.0f);
            RenderEntity3d_Manager.LoadModel(100 + gibsdelta, staticContent, "Models/Gibs/zombie02/nod_char_zombie02_gibs10", 1.0f);
            RenderEntity3d_Manager.LoadModel(101 + gibsdelta, staticContent, "Models/Gibs/zombie02/nod_char_zombie02_gibs11", 1.0f);
            RenderEntity3d_Manager.LoadModel(102 + gibsdelta, staticContent, "Models/Gibs/zombie02/nod_char_zombie02_gibs12", 1.0f);
            RenderEntity3d_Manager.LoadModel(103 + gibsdelta, staticContent, "Models/Gibs/zombie02/nod_char_zombie02_gibs13", 1.0f);
            RenderEntity3d_Manager.LoadModel(104 + gibsdelta, staticContent, "Models/Gibs/zombie02/nod_char_zombie02_gibs14", 1.0f);
            // scare01 follows at 112 to 127 (written as 105 to 120).
            RenderEntity3d_Manager.LoadModel(105 + gibsdelta, staticContent, "Models/Gibs/scare/nod_char_scare01_gibs01", 1.0f);
            RenderEntity3d_Manager.LoadModel(106 + gibsdelta, staticContent, "Models/Gibs/scare/nod_char_scare01_gibs02", 1.0f);
            RenderEntity3d_Manager.LoadModel(107 + gibsdelta, staticContent, "Models/Gibs/scare/nod_char_scare01_gibs03", 1.0f);
            RenderEntity3d_Manager.LoadModel(108 + gibsdelta, staticContent, "Models/Gibs/scare/nod_char_scare01_gibs04", 1.0f);
            RenderEntity3d_Manager.LoadModel(109 + gibsdelta, staticContent, "Models/Gibs/scare/nod_char_scare01_gibs05", 1.0f);
            RenderEntity3d_Manager.LoadModel(110 + gibsdelta, staticContent, "Models/Gibs/scare/nod_char_scare01_gibs06", 1.0f);
            RenderEntity3d_Manager.LoadModel(111 + gibsdelta, staticContent, "Models/Gibs/scare/nod_char_scare01_gibs07", 1.0f);
            RenderEntity3d_Manager.LoadModel(112 + gibsdelta, staticContent, "Models/Gibs/scare/nod_char_scare01_gibs08", 1.0f);
            RenderEntity3d_Manager.LoadModel(113 + gibsdelta, staticContent, "Models/Gibs/scare/nod_char_scare01_gibs09", 1.0f);
            RenderEntity3d_Manager.LoadModel(114 + gibsdelta, staticContent, "Models/Gibs/scare/nod_char_scare01_gibs10", 1.0f);
            RenderEntity3d_Manager.LoadModel(115 + gibsdelta, staticContent, "Models/Gibs/scare/nod_char_scare01_gibs11", 1.0f);
            RenderEntity3d_Manager.LoadModel(116 + gibsdelta, staticContent, "Models/Gibs/scare/nod_char_scare01_gibs12", 1.0f);
            RenderEntity3d_Manager.LoadModel(117 + gibsdelta, staticContent, "Models/Gibs/scare/nod_char_scare01_gibs13", 1.0f);
            RenderEntity3d_Manager.LoadModel(118 + gibsdelta, staticContent, "Models/Gibs/scare/nod_char_scare01_gibs14", 1.0f);
            RenderEntity3d_Manager.LoadModel(119 + gibsdelta, staticContent, "Models/Gibs/scare/nod_char_scare01_gibs15", 1.0f);
            RenderEntity3d_Manager.LoadModel(120 + gibsdelta, staticContent, "Models/Gibs/scare/nod_char_scare01_gibs16", 1.0f);
            // The remaining sets land at: zombie03 128 to 141, zombie04 142 to 153, zombie05 154
            // to 166, zombie06 167 to 179, and zombie01 180 to 188.
            RenderEntity3d_Manager.LoadModel(121 + gibsdelta, staticContent, "Models/Gibs/zombie03/nod_char_zombie03_gibs01", 1.0f);
            RenderEntity3d_Manager.LoadModel(122 + gibsdelta, staticContent, "Models/Gibs/zombie03/nod_char_zombie03_gibs02", 1.0f);
            RenderEntity3d_Manager.LoadModel(123 + gibsdelta, staticContent, "Models/Gibs/zombie03/nod_char_zombie03_gibs03", 1.0f);
            RenderEntity3d_Manager.LoadModel(124 + gibsdelta, staticContent, "Models/Gibs/zombie03/nod_char_zombie03_gibs04", 1.0f);
            RenderEntity3d_Manager.LoadModel(125 + gibsdelta, staticContent, "Models/Gibs/zombie03/nod_char_zombie03_gibs05", 1.0f);
            RenderEntity3d_Manager.LoadModel(126 + gibsdelta, staticContent, "Models/Gibs/zombie03/nod_char_zombie03_gibs06", 1.0f);
            RenderEntity3d_Manager.LoadModel(127 + gibsdelta, staticContent, "Models/Gibs/zombie03/nod_char_zombie03_gibs07", 1.0f);
            RenderEntity3d_Manager.LoadModel(128 + gibsdelta, staticContent, "Models/Gibs/zombie03/nod_char_zombie03_gibs08", 1.0f);
            RenderEntity3d_Manager.LoadModel(129 + gibsdelta, staticContent, "Models/Gibs/zombie03/nod_char_zombie03_gibs09", 1.0f);
            RenderEntity3d_Manager.LoadModel(130 + gibsdelta, staticContent, "Models/Gibs/zombie03/nod_char_zombie03_gibs10", 1.0f);
            RenderEntity3d_Manager.LoadModel(131 + gibsdelta, staticContent, "Models/Gibs/zombie03/nod_char_zombie03_gibs11", 1.0f);
            RenderEntity3d_Manager.LoadModel(132 + gibsdelta, staticContent, "Models/Gibs/zombie03/nod_char_zombie03_gibs12", 1.0f);
            RenderEntity3d_Manager.LoadModel(133 + gibsdelta, staticContent, "Models/Gibs/zombie03/nod_char_zombie03_gibs13", 1.0f);
            RenderEntity3d_Manager.LoadModel(134 + gibsdelta, staticContent, "Models/Gibs/zombie03/nod_char_zombie03_gibs14", 1.0f);
            RenderEntity3d_Manager.LoadModel(135 + gibsdelta, staticContent, "Models/Gibs/zombie04/nod_char_zombie04_gibs01", 1.0f);
            RenderEntity3d_Manager.LoadModel(136 + gibsdelta, staticContent, "Models/Gibs/zombie04/nod_char_zombie04_gibs02", 1.0f);
            RenderEntity3d_Manager.LoadModel(137 + gibsdelta, staticContent, "Models/Gibs/zombie04/nod_char_zombie04_gibs03", 1.0f);
            RenderEntity3d_Manager.LoadModel(138 + gibsdelta, staticContent, "Models/Gibs/zombie04/nod_char_zombie04_gibs04", 1.0f);
            RenderEntity3d_Manager.LoadModel(139 + gibsdelta, staticContent, "Models/Gibs/zombie04/nod_char_zombie04_gibs05", 1.0f);
            RenderEntity3d_Manager.LoadModel(140 + gibsdelta, staticContent, "Models/Gibs/zombie04/nod_char_zombie04_gibs06", 1.0f);
            RenderEntity3d_Manager.LoadModel(141 + gibsdelta, staticContent, "Models/Gibs/zombie04/nod_char_zombie04_gibs07", 1.0f);
            RenderEntity3d_Manager.LoadModel(142 + gibsdelta, staticContent, "Models/Gibs/zombie04/nod_char_zombie04_gibs08", 1.0f);
            RenderEntity3d_Manager.LoadModel(143 + gibsdelta, staticContent, "Models/Gibs/zombie04/nod_char_zombie04_gibs09", 1.0f);
            RenderEntity3d_Manager.LoadModel(144 + gibsdelta, staticContent, "Models/Gibs/zombie04/nod_char_zombie04_gibs10", 1.0f);
            RenderEntity3d_Manager.LoadModel(145 + gibsdelta, staticContent, "Models/Gibs/zombie04/nod_char_zombie04_gibs11", 1.0f);
            RenderEntity3d_Manager.LoadModel(146 + gibsdelta, staticContent, "Models/Gibs/zombie04/nod_char_zombie04_gibs12", 1.0f);
            RenderEntity3d_Manager.LoadModel(147 + gibsdelta, staticContent, "Models/Gibs/zombie05/nod_char_zombie05_gibs01", 1.0f);
            RenderEntity3d_Manager.LoadModel(148 + gibsdelta, staticContent, "Models/Gibs/zombie05/nod_char_zombie05_gibs02", 1.0f);
            RenderEntity3d_Manager.LoadModel(149 + gibsdelta, staticContent, "Models/Gibs/zombie05/nod_char_zombie05_gibs03", 1.0f);
            RenderEntity3d_Manager.LoadModel(150 + gibsdelta, staticContent, "Models/Gibs/zombie05/nod_char_zombie05_gibs04", 1.0f);
            RenderEntity3d_Manager.LoadModel(151 + gibsdelta, staticContent, "Models/Gibs/zombie05/nod_char_zombie05_gibs05", 1.0f);
            RenderEntity3d_Manager.LoadModel(152 + gibsdelta, staticContent, "Models/Gibs/zombie05/nod_char_zombie05_gibs06", 1.0f);
            RenderEntity3d_Manager.LoadModel(153 + gibsdelta, staticContent, "Models/Gibs/zombie05/nod_char_zombie05_gibs07", 1.0f);
            RenderEntity3d_Manager.LoadModel(154 + gibsdelta, staticContent, "Models/Gibs/zombie05/nod_char_zombie05_gibs08", 1.0f);
            RenderEntity3d_Manager.LoadModel(155 + gibsdelta, staticContent, "Models/Gibs/zombie05/nod_char_zombie05_gibs09", 1.0f);
            RenderEntity3d_Manager.LoadModel(156 + gibsdelta, staticContent, "Models/Gibs/zombie05/nod_char_zombie05_gibs10", 1.0f);
            RenderEntity3d_Manager.LoadModel(157 + gibsdelta, staticContent, "Models/Gibs/zombie05/nod_char_zombie05_gibs11", 1.0f);
            RenderEntity3d_Manager.LoadModel(158 + gibsdelta, staticContent, "Models/Gibs/zombie05/nod_char_zombie05_gibs12", 1.0f);
            RenderEntity3d_Manager.LoadModel(159 + gibsdelta, staticContent, "Models/Gibs/zombie05/nod_char_zombie05_gibs13", 1.0f);
            RenderEntity3d_Manager.LoadModel(160 + gibsdelta, staticContent, "Models/Gibs/zombie06/nod_char_zombie06_gibs01", 1.0f);
            RenderEntity3d_Manager.LoadModel(161 + gibsdelta, staticContent, "Models/Gibs/zombie06/nod_char_zombie06_gibs02", 1.0f);
            RenderEntity3d_Manager.LoadModel(162 + gibsdelta, staticContent, "Models/Gibs/zombie06/nod_char_zombie06_gibs03", 1.0f);
            RenderEntity3d_Manager.LoadModel(163 + gibsdelta, staticContent, "Models/Gibs/zombie06/nod_char_zombie06_gibs04", 1.0f);
            RenderEntity3d_Manager.LoadModel(164 + gibsdelta, staticContent, "Models/Gibs/zombie06/nod_char_zombie06_gibs05", 1.0f);
            RenderEntity3d_Manager.LoadModel(165 + gibsdelta, staticContent, "Models/Gibs/zombie06/nod_char_zombie06_gibs06", 1.0f);
            RenderEntity3d_Manager.LoadModel(166 + gibsdelta, staticContent, "Models/Gibs/zombie06/nod_char_zombie06_gibs07", 1.0f);
            RenderEntity3d_Manager.LoadModel(167 + gibsdelta, staticContent, "Models/Gibs/zombie06/nod_char_zombie06_gibs08", 1.0f);
            RenderEntity3d_Manager.LoadModel(168 + gibsdelta, staticContent, "Models/Gibs/zombie06/nod_char_zombie06_gibs09", 1.0f);
            RenderEntity3d_Manager.LoadModel(169 + gibsdelta, staticContent, "Models/Gibs/zombie06/nod_char_zombie06_gibs10", 1.0f);
            RenderEntity3d_Manager.LoadModel(170 + gibsdelta, staticContent, "Models/Gibs/zombie06/nod_char_zombie06_gibs11", 1.0f);
            RenderEntity3d_Manager.LoadModel(171 + gibsdelta, staticContent, "Models/Gibs/zombie06/nod_char_zombie06_gibs12", 1.0f);
            RenderEntity3d_Manager.LoadModel(172 + gibsdelta, staticContent, "Models/Gibs/zombie06/nod_char_zombie06_gibs13", 1.0f);
            RenderEntity3d_Manager.LoadModel(173 + gibsdelta, staticContent, "Models/Gibs/zombie01/nod_char_zombie01_gibs01", 1.0f);
            RenderEntity3d_Manager.LoadModel(174 + gibsdelta, staticContent, "Models/Gibs/zombie01/nod_char_zombie01_gibs02", 1.0f);
            RenderEntity3d_Manager.LoadModel(175 + gibsdelta, staticContent, "Models/Gibs/zombie01/nod_char_zombie01_gibs03", 1.0f);
            RenderEntity3d_Manager.LoadModel(176 + gibsdelta, staticContent, "Models/Gibs/zombie01/nod_char_zombie01_gibs04", 1.0f);
            RenderEntity3d_Manager.LoadModel(177 + gibsdelta, staticContent, "Models/Gibs/zombie01/nod_char_zombie01_gibs05", 1.0f);
            RenderEntity3d_Manager.LoadModel(178 + gibsdelta, staticContent, "Models/Gibs/zombie01/nod_char_zombie01_gibs06", 1.0f);
            RenderEntity3d_Manager.LoadModel(179 + gibsdelta, staticContent, "Models/Gibs/zombie01/nod_char_zombie01_gibs07", 1.0f);
            RenderEntity3d_Manager.LoadModel(180 + gibsdelta, staticContent, "Models/Gibs/zombie01/nod_char_zombie01_gibs08", 1.0f);
            RenderEntity3d_Manager.LoadModel(181 + gibsdelta, staticContent, "Models/Gibs/zombie01/nod_char_zombie01_gibs09", 1.0f);
        }

        /// <summary>
        /// Loads the remaining content once, guarded by Loadextras: weapon models, outer wall
        /// pieces, the four pickup animations, the larger buildings, all gibs and the scare01
        /// animations. It uses staticContent, so LoadContent must have run first. It does not check
        /// ContentLoaded, so it can run before or after LoadModels.
        /// </summary>
        public static void LoadExtras()
        {
            if (!Loadextras)
            {
                RenderEntity3d_Manager.LoadModel(7, staticContent, "Models/nod_weap_shotgun01", 1.0f);
                RenderEntity3d_Manager.LoadModel(8, staticContent, "Models/nod_weap_revolver01_nobone", 1.0f);
                RenderEntity3d_Manager.LoadModel(9, staticContent, "Models/nod_weap_machinegun01", 1.0f);
                RenderEntity3d_Manager.LoadModel(10, staticContent, "Models/nod_weap_grenade01", 1.0f);
                // The outer walls take indices 2, 4, 5, 6 and 14. Around them, LoadModels uses 0,
                // 1 and 3 for fog, ground plane and skybox, and the weapons here take 7 to 10.
                RenderEntity3d_Manager.LoadModel(2, staticContent, "Models/nod_outerwall_01", 1.0f);
                RenderEntity3d_Manager.LoadModel(4, staticContent, "Models/nod_outerwall_02", 1.0f);
                RenderEntity3d_Manager.LoadModel(5, staticContent, "Models/nod_outerwall_03", 1.0f);
                RenderEntity3d_Manager.LoadModel(6, staticContent, "Models/nod_outerwall_04", 1.0f);
                RenderEntity3d_Manager.LoadModel(14, staticContent, "Models/nod_outerwall_05", 1.0f);
                // Pickups use AnimatedModelManager slots 0 to 3, below the first zombie slot at 4.
                AnimatedModelManager.LoadModel(0, staticContent, "Models/nod_pickup_health");
                AnimatedModelManager.LoadModel(1, staticContent, "Models/nod_pickup_grenades");
                AnimatedModelManager.LoadModel(2, staticContent, "Models/nod_pickup_machinegun");
                AnimatedModelManager.LoadModel(3, staticContent, "Models/nod_pickup_shotgun");

                // The buildings continue the RenderEntity3d_Manager range just after the trees
                // that LoadModels places at 190 and 191.
                RenderEntity3d_Manager.LoadModel(192, staticContent, "Models/nod_prop_mausoleum01", 1.0f);
                RenderEntity3d_Manager.LoadModel(193, staticContent, "Models/nod_prop_mausoleum02", 1.0f);
                RenderEntity3d_Manager.LoadModel(194, staticContent, "Models/nod_prop_mausoleum03a", 1.0f);
                RenderEntity3d_Manager.LoadModel(195, staticContent, "Models/nod_prop_shed01", 1.0f);
                RenderEntity3d_Manager.LoadModel(196, staticContent, "Models/nod_prop_shed02", 1.0f);
                LoadGibs();
                
                // scare01 takes slots 34 to 38 in the same walk, attack, attack, hit, hit order as
                // the zombies. The attack and hit asset names are each passed twice.
                AnimatedModelManager.LoadModel(34, staticContent, "Models/Char/nod_char_scare01_walkcycle01");
                AnimatedModelManager.LoadModel(35, staticContent, "Models/Char/nod_char_scare01_attack01");
                AnimatedModelManager.LoadModel(36, staticContent, "Models/Char/nod_char_scare01_attack01");
                AnimatedModelManager.LoadModel(37, staticContent, "Models/Char/nod_char_scare01_hit01");
                AnimatedModelManager.LoadModel(38, staticContent, "Models/Char/nod_char_scare01_hit01");
                // Set only after every load above has returned.
                Loadextras = true;
            }
        }

        /// <summary>
        /// Loads the core scene once, guarded by ContentLoaded: zombie and player animations,
        /// ground plane, skybox, fog, two trees, the props and the level layout. The layout comes
        /// from Level.LoadLevel() on PC and from Level.XMLLoadLevel() otherwise. Either way, the
        /// collision mesh is loaded afterwards and passed to the Level.LoadLevel overload that
        /// takes a Model.
        /// </summary>
        public static void LoadModels()
        {
            if (!ContentLoaded)
            {
                LoadZombies();
                LoadPlayers();
                RenderEntity3d_Manager.LoadModel(1, staticContent, "Models/nod_terr_groundplaneA", 1.0f);
                RenderEntity3d_Manager.LoadModel(3, staticContent, "Models/nod_terr_skybox", 1.0f);
                RenderEntity3d_Manager.LoadModel(0, staticContent, "Models/fog", 1.0f);
                // The same two tree assets are also loaded at 35 and 36 by LoadLevelModels; here
                // they get separate indices, 190 and 191.
                RenderEntity3d_Manager.LoadModel(190, staticContent, "Models/nod_prop_gnarlytree01", 1.0f);
                RenderEntity3d_Manager.LoadModel(191, staticContent, "Models/nod_prop_gnarlytree02", 1.0f);
                // All props are loaded before the level layout is read below.
                LoadLevelModels();
                if (GameCore.ISPC)
                {
                    Level.LoadLevel();
                }
                else
                {
                    Level.XMLLoadLevel();
                }
                // Loaded directly from staticContent rather than through a manager, so it gets no
                // index; only Level receives it.
                Model collisionModel = staticContent.Load<Model>("Models/nod_terr_groundplaneA_COL");
                Level.LoadLevel(collisionModel);
                // Set last, so a throw anywhere above leaves the guard open for another attempt.
                ContentLoaded = true;
            }
        }
        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // Must come first. Every static Load method reads staticContent and would receive a
            // null ContentManager if called before this line.
            staticContent = Content;
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(GraphicsDevice);

            // load models
            RenderEntity3d_Manager.LoadModel(98, Content, "Models/BoundingBrick", 1.0f);
            // load text
            ScreenTextManager.LoadFont(Content, "fontsheet01");

            //load sprites
            SpriteManager.LoadSprite(0, Content, "Textures/Splash");
            // Each index from 0 to 36 is the key for its texture in SpriteManager, so renumbering
            // one changes which texture that key draws.
            SpriteManager.LoadSprite(1, Content, "Textures/select_cursor");
            SpriteManager.LoadSprite(2, Content, "Textures/healthbar");
            SpriteManager.LoadSprite(3, Content, "Textures/bullet");
            SpriteManager.LoadSprite(4, Content, "Textures/menu");
            SpriteManager.LoadSprite(5, Content, "Textures/zombiehead_counter");
            SpriteManager.LoadSprite(6, Content, "Textures/healthbar_background");
            SpriteManager.LoadSprite(7, Content, "Textures/redcross");
            SpriteManager.LoadSprite(8, Content, "Textures/grenadeIcon");
            SpriteManager.LoadSprite(9, Content, "Textures/AmmoClip");
            SpriteManager.LoadSprite(10, Content, "Textures/blood");
            SpriteManager.LoadSprite(11, Content, "Textures/Crosshair");
            SpriteManager.LoadSprite(12, Content, "Textures/black");
            SpriteManager.LoadSprite(13, Content, "Textures/paused");
            SpriteManager.LoadSprite(14, Content, "Textures/Victory");
            SpriteManager.LoadSprite(15, Content, "Textures/healthpickup");
            SpriteManager.LoadSprite(16, Content, "Textures/grenadepickup");
            SpriteManager.LoadSprite(17, Content, "Textures/shotgunpickup");
            SpriteManager.LoadSprite(18, Content, "Textures/machinegunpickup");
            SpriteManager.LoadSprite(19, Content, "Textures/resume");
            SpriteManager.LoadSprite(20, Content, "Textures/quittomenu");
            SpriteManager.LoadSprite(21, Content, "Textures/viewinvert");
            SpriteManager.LoadSprite(22, Content, "Textures/viewsensitivity");
            SpriteManager.LoadSprite(23, Content, "Textures/on");
            SpriteManager.LoadSprite(24, Content, "Textures/off");
            SpriteManager.LoadSprite(25, Content, "Textures/1");
            SpriteManager.LoadSprite(26, Content, "Textures/2");
            SpriteManager.LoadSprite(27, Content, "Textures/3");
            SpriteManager.LoadSprite(28, Content, "Textures/loading1");
            SpriteManager.LoadSprite(29, Content, "Textures/highscore");
            SpriteManager.LoadSprite(30, Content, "Textures/youdied");
            SpriteManager.LoadSprite(31, Content, "Textures/options");
            SpriteManager.LoadSprite(32, Content, "Textures/loading1done");
            SpriteManager.LoadSprite(33, Content, "Textures/playerready");
            SpriteManager.LoadSprite(34, Content, "Textures/checkmark");
            SpriteManager.LoadSprite(35, Content, "Textures/credit_text_01");
            SpriteManager.LoadSprite(36, Content, "Textures/splasscreen01trial");
            
            
            

            // Quads need the graphics device as well as the content manager, and the device is not
            // available until this point.
            Quadmanger.LoadContentQuad(0, Content, graphics.GraphicsDevice, "Textures/Smoke");
            Quadmanger.LoadContentQuad(1, Content, graphics.GraphicsDevice, "Textures/ExplodeFire");
            Quadmanger.LoadContentQuad(2, Content, graphics.GraphicsDevice, "Textures/laser");
            Quadmanger.LoadContentQuad(3, Content, graphics.GraphicsDevice, "Textures/bloodburst");
            Quadmanger.LoadContentQuad(4, Content, graphics.GraphicsDevice, "Textures/healthbar");

            // Runs here because LoadContent is the first point where GraphicsDevice.Viewport is
            // available. Draw relies on the viewports it fills.
            SetupViews();

            ParticleManger.Setup();
            AudioCore.LoadSounds(Content);

            // On non-PC builds, the game instance and its component collection are published
            // through the static CurrentGame and SGCC fields. On PC, this method leaves both
            // unassigned.
            if (!GameCore.ISPC)
            {
                CurrentGame = this;
                SGCC = Components;
            }
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        
        int UpdateAnimation;

        /// <summary>
        /// Alias of this game's Components, set in LoadContent on non-PC builds so static code can
        /// reach the component collection.
        /// </summary>
        public static GameComponentCollection SGCC;

        /// <summary>
        /// Order each frame: honour a pending quit, handle the system guide, empty the per-frame
        /// lists, advance the shared systems, run the menu or game logic, update audio, then update
        /// the components.
        /// </summary>
        protected override void Update(GameTime gameTime)
        {
            if (FlagQuit)
            {
                // Exit does not return early, so the rest of this frame's update still runs.
                Exit();
            }

            if (!GameCore.ISPC)
            {
                // While the guide is open, the player count is forced to 1, so Draw uses the
                // single full-screen layout. The previous count is restored on the first frame
                // after the guide closes.
                if (Microsoft.Xna.Framework.GamerServices.Guide.IsVisible)
                {
                    //Guide.IsVisible is kind of like a flag that lets you know that it is being shown on screen or not
                    ActivePlayers = 1;
                    VisableGuide = true;
                }
                else if (VisableGuide == true)
                {
                    //had to get it to change back to player count when the guide's flag goes back to false
                    ActivePlayers = OldActivePlayers;
                    VisableGuide = false;
                }
                else
                {
                    // Records the count on each frame the guide is hidden, so the restored value
                    // is the one from the frame before it opened. Example: with 3 players,
                    // OldActivePlayers holds 3; the guide opens and ActivePlayers becomes 1; when
                    // it closes, ActivePlayers returns to 3.
                    OldActivePlayers = ActivePlayers;
                }
            }
            // The render, sprite, text and quad lists are emptied before the menu or game update
            // runs, so entries from the previous frame do not carry over into this frame's Draw.
            RenderEntity3d_Manager.ClearRenderList();
            SpriteManager.ClearRenderSpriteList();
            ScreenTextManager.ClearText();
            Quadmanger.ClearQuadList();
            // Animations advance on every other frame. From 0 the update runs and the counter
            // becomes 1. The next frame counts it down to 0 without updating, and the frame after
            // that runs the update again.
            if (UpdateAnimation == 0)
            {
                AnimatedModelManager.Update(gameTime);
                UpdateAnimation = 1;
            }
            else
            {
                UpdateAnimation--;
            }
            ParticleManger.Update();
            RumbleCore.update();
            switch (CurrentGameState)
            {
                case GameState.Menu:
                    // Bloom is off in the menu. In game it follows the pause state, so pausing
                    // turns it off.
                    bloom.Visible = false;
                    MenuCore.Update(gameTime);
                    break;

                case GameState.Game:
                    LocalGameCore.Update(gameTime);
                    bloom.Visible = !GameCore.Paused;
                    
                    break;
            }
            AudioCore.Update();
            // Updates the registered components, including the bloom component and, on non-PC
            // builds, gamer services.
            base.Update(gameTime);
        }

        /// <summary>
        /// True while the guide was visible on the previous frame, which lets Update detect the
        /// frame on which it closes.
        /// </summary>
        bool VisableGuide;
        int cooldown;
        /// <summary>
        /// Player count saved while the guide is hidden and restored after it closes.
        /// </summary>
        int OldActivePlayers;
        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            // Clears the back buffer before any viewport is set. Each layout below then picks its
            // viewports and draws one view per player.
            graphics.GraphicsDevice.Clear(Color.Black);

            // The layouts for 2 to 4 players pick each camera through PlayerList[i].RenderID - 1,
            // so RenderID counts from 1: a player with RenderID 2 is drawn with Camera[1]. The
            // single-player layout uses Camera[0] directly. Each manager is also given the view
            // number, 1 to 4.
            switch (ActivePlayers)
            {
                // One full-screen view, with 1.0 passed for every sprite and text factor.
                case 1:
                    graphics.GraphicsDevice.Viewport = defaultViewport;
                    graphics.GraphicsDevice.Clear(Color.Black);
                    ScreenTextManager.Draw(spriteBatch, 1.0f, 1.0f, 1);
                    RenderEntity3d_Manager.Draw(graphics.GraphicsDevice, gameTime, GameCore.Camera[0], 1);
                    AnimatedModelManager.Draw(graphics.GraphicsDevice, gameTime, GameCore.Camera[0], 1);

                    // Start the Quadhandler and draw texts.
                    Quadmanger.Draw(GameCore.Camera[0], graphics.GraphicsDevice, gameTime);

                    // Sprites and text are drawn after the 3D passes, so the HUD sits on top of
                    // the scene.
                    SpriteManager.Draw(1, spriteBatch, 1.0f, 1.0f, 1.0f);
                    ScreenTextManager.Draw(spriteBatch, 1.0f, 1.0f, 1);
                    break;
                // Two players: the first draws into the top half and the second into the bottom
                // half, using the cameras of PlayerList[0] and PlayerList[1].
                case 2:
                    graphics.GraphicsDevice.Viewport = leftViewport;
                    graphics.GraphicsDevice.Clear(Color.Black);
                    ScreenTextManager.Draw(spriteBatch, 1.0f, 1.0f, 1);
                    RenderEntity3d_Manager.Draw(graphics.GraphicsDevice, gameTime, GameCore.Camera[GameCore.PlayerList[0].RenderID - 1], 1);
                    AnimatedModelManager.Draw(graphics.GraphicsDevice, gameTime, GameCore.Camera[GameCore.PlayerList[0].RenderID - 1], 1);
                    // Start the Quadhandler and draw texts.
                    Quadmanger.Draw(GameCore.Camera[GameCore.PlayerList[0].RenderID - 1], graphics.GraphicsDevice, gameTime);
                    SpriteManager.Draw(1, spriteBatch, 1.0f, 0.5f, 0.5f);
                    ScreenTextManager.Draw(spriteBatch, 1.0f, 0.5f, 1);

                    graphics.GraphicsDevice.Viewport = rightViewport;
                    RenderEntity3d_Manager.Draw(graphics.GraphicsDevice, gameTime, GameCore.Camera[GameCore.PlayerList[1].RenderID - 1], 2);
                    AnimatedModelManager.Draw(graphics.GraphicsDevice, gameTime, GameCore.Camera[GameCore.PlayerList[1].RenderID - 1], 2);

                    Quadmanger.Draw(GameCore.Camera[GameCore.PlayerList[1].RenderID - 1], graphics.GraphicsDevice, gameTime);
                    SpriteManager.Draw(2, spriteBatch, 1.0f, 0.5f, 0.5f);
                    ScreenTextManager.Draw(spriteBatch, 1.0f, 0.5f, 2);
                    break;

                // Three players: the first two take the top quarters, and the third uses
                // rightViewport, the full-width bottom half. Its sprite and text calls therefore
                // use the same factors as the bottom view of the two-player layout.
                case 3:
                    graphics.GraphicsDevice.Viewport = TopleftViewport;
                    graphics.GraphicsDevice.Clear(Color.Black);
                    ScreenTextManager.Draw(spriteBatch, 1.0f, 1.0f, 1);
                    RenderEntity3d_Manager.Draw(graphics.GraphicsDevice, gameTime, GameCore.Camera[GameCore.PlayerList[0].RenderID - 1], 1);
                    AnimatedModelManager.Draw(graphics.GraphicsDevice, gameTime, GameCore.Camera[GameCore.PlayerList[0].RenderID - 1], 1);

                    // Start the Quadhandler and draw texts.
                    Quadmanger.Draw(GameCore.Camera[GameCore.PlayerList[0].RenderID - 1], graphics.GraphicsDevice, gameTime);
                    SpriteManager.Draw(1, spriteBatch, 0.5f, 0.5f, 0.5f);
                    ScreenTextManager.Draw(spriteBatch, 0.5f, 0.5f, 1);

                    graphics.GraphicsDevice.Viewport = ToprightViewport;
                    RenderEntity3d_Manager.Draw(graphics.GraphicsDevice, gameTime, GameCore.Camera[GameCore.PlayerList[1].RenderID - 1], 2);
                    AnimatedModelManager.Draw(graphics.GraphicsDevice, gameTime, GameCore.Camera[GameCore.PlayerList[1].RenderID - 1], 2);

                    Quadmanger.Draw(GameCore.Camera[GameCore.PlayerList[1].RenderID - 1], graphics.GraphicsDevice, gameTime);
                    SpriteManager.Draw(2, spriteBatch, 0.5f, 0.5f, 0.5f);
                    ScreenTextManager.Draw(spriteBatch, 0.5f, 0.5f, 2);

                    graphics.GraphicsDevice.Viewport = rightViewport;
                    RenderEntity3d_Manager.Draw(graphics.GraphicsDevice, gameTime, GameCore.Camera[GameCore.PlayerList[2].RenderID - 1], 3);
                    AnimatedModelManager.Draw(graphics.GraphicsDevice, gameTime, GameCore.Camera[GameCore.PlayerList[2].RenderID - 1], 3);

                    Quadmanger.Draw(GameCore.Camera[GameCore.PlayerList[2].RenderID - 1], graphics.GraphicsDevice, gameTime);
                    SpriteManager.Draw(3, spriteBatch, 1.0f, 0.5f, 0.5f);
                    ScreenTextManager.Draw(spriteBatch, 1.0f, 0.5f, 3);
                    break;
                // Four players, one quarter each in reading order: PlayerList[0] top left, [1] top
                // right, [2] bottom left, [3] bottom right. PlayerList must hold at least four
                // entries here, three or two in the smaller layouts, or the index lookup throws.
                case 4:
                    //top left
                    graphics.GraphicsDevice.Viewport = TopleftViewport;
                    graphics.GraphicsDevice.Clear(Color.Black);
                    ScreenTextManager.Draw(spriteBatch, 1.0f, 1.0f, 1);
                    RenderEntity3d_Manager.Draw(graphics.GraphicsDevice, gameTime, GameCore.Camera[GameCore.PlayerList[0].RenderID - 1], 1);
                    AnimatedModelManager.Draw(graphics.GraphicsDevice, gameTime, GameCore.Camera[GameCore.PlayerList[0].RenderID - 1], 1);

                    // Start the Quadhandler and draw texts.
                    Quadmanger.Draw(GameCore.Camera[GameCore.PlayerList[0].RenderID - 1], graphics.GraphicsDevice, gameTime);
                    SpriteManager.Draw(1, spriteBatch, 0.5f, 0.5f, 0.5f);
                    ScreenTextManager.Draw(spriteBatch, 0.5f, 0.5f, 1);
                    //top right
                    graphics.GraphicsDevice.Viewport = ToprightViewport;
                    RenderEntity3d_Manager.Draw(graphics.GraphicsDevice, gameTime, GameCore.Camera[GameCore.PlayerList[1].RenderID - 1], 2);
                    AnimatedModelManager.Draw(graphics.GraphicsDevice, gameTime, GameCore.Camera[GameCore.PlayerList[1].RenderID - 1], 2);

                    Quadmanger.Draw(GameCore.Camera[GameCore.PlayerList[1].RenderID - 1], graphics.GraphicsDevice, gameTime);
                    SpriteManager.Draw(2, spriteBatch, 0.5f, 0.5f, 0.5f);
                    ScreenTextManager.Draw(spriteBatch, 0.5f, 0.5f, 2);
                    //bottom left
                    graphics.GraphicsDevice.Viewport = BottomleftViewport;
                    RenderEntity3d_Manager.Draw(graphics.GraphicsDevice, gameTime, GameCore.Camera[GameCore.PlayerList[2].RenderID - 1], 3);
                    AnimatedModelManager.Draw(graphics.GraphicsDevice, gameTime, GameCore.Camera[GameCore.PlayerList[2].RenderID - 1], 3);

                    Quadmanger.Draw(GameCore.Camera[GameCore.PlayerList[2].RenderID - 1], graphics.GraphicsDevice, gameTime);
                    SpriteManager.Draw(3, spriteBatch, 0.5f, 0.5f, 0.5f);
                    ScreenTextManager.Draw(spriteBatch, 0.5f, 0.5f, 3);
                    //bottom right
                    graphics.GraphicsDevice.Viewport = BottomrightViewport;
                    RenderEntity3d_Manager.Draw(graphics.GraphicsDevice, gameTime, GameCore.Camera[GameCore.PlayerList[3].RenderID - 1], 4);
                    AnimatedModelManager.Draw(graphics.GraphicsDevice, gameTime, GameCore.Camera[GameCore.PlayerList[3].RenderID - 1], 4);

                    Quadmanger.Draw(GameCore.Camera[GameCore.PlayerList[3].RenderID - 1], graphics.GraphicsDevice, gameTime);
                    SpriteManager.Draw(4, spriteBatch, 0.5f, 0.5f, 0.5f);
                    ScreenTextManager.Draw(spriteBatch, 0.5f, 0.5f, 4);
                    break;   
            }
            // Draws the registered components, including the bloom component, after all player
            // views.
            base.Draw(gameTime);
        }
    }
}
