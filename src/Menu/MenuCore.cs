/*
 * Runs the front-end menus as a state machine. Update is called once per frame and passes control
 * to one screen method, chosen by menustate; each screen draws itself, reads input and moves to
 * another screen by changing menustate. All screens share ControlCooldown, a frame counter that
 * debounces input so a press that leaves one screen is not read again by the next. The normal path
 * is splash, then controller sign-in (which sets ControllingPlayer), then the main menu. From
 * there, player setup fills PlayerOrder and starts loading models on a background thread, and the
 * loading screen hands PlayerOrder to GameCore.Init once Game1.ContentLoaded is true. ReportScore
 * inserts into the nine-entry high-score table afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using NightOfDoom2.Graphics;
using NightOfDoom2.Gamespace;
namespace NightOfDoom2.Menu
{
	/// <summary>
	/// Deals with Menu Items and Updating. handles the alterations between Menu
	/// Menu 0: Splash Screen
	///		1: Player Select
	///		2: Main Menu
	///		3: Player Setup
	///		4: Loading
	///		5: Highscores
	///		6: Options
	///		7: Credits
	/// </summary>
	class MenuCore
	{
		/// <summary>
		/// Index of the highlighted main-menu entry, 0 to 4; up and down wrap around at both ends.
		/// </summary>
		public static int currentselection = 0;
		/// <summary>
		/// While above zero, the screens ignore input and count it down by one per frame; accepting
		/// input sets it to 20, or to 30 after an options toggle.
		/// </summary>
		public static int ControlCooldown = 0;

		public static void Init()
		{

		}
		/// <summary>
		/// Opens the marketplace only when someone is signed in, the controlling player's slot is
		/// signed in to Live, and that gamer may purchase content; otherwise nothing happens.
		/// </summary>
		public static void Purchase()
		{
			//this->Purchase
			if (Gamer.SignedInGamers.Count > 0)
			{
				if (Gamer.SignedInGamers[ControllingPlayer] != null)
				{
					if (Gamer.SignedInGamers[ControllingPlayer].IsSignedInToLive)
					{
						if (Gamer.SignedInGamers[ControllingPlayer].Privileges.AllowPurchaseContent == true)
						{
							Guide.ShowMarketplace(ControllingPlayer);
						}
					}
				}
			}
		}
		//depricated. No longer used
		public static List<Vector3> CameraPositions = new List<Vector3>();
		public static int CameraTarget = 1;
		public static float Translate = 0.0f;
		public static Vector3 Forward = Vector3.Forward;

		/// <summary>
		/// Set by CheckPlayer; all single-player menu input is read from this pad.
		/// </summary>
		public static PlayerIndex ControllingPlayer = PlayerIndex.One; //Which Controller, force singleplayer

		/// <summary>
		/// Set when the model-loading thread is started and cleared when the match begins; while
		/// set, the main menu will not enter player setup again.
		/// </summary>
		public static bool Loading = false; //Are we loading the game.
		/// <summary>
		/// The unloaded progress bar draws Loadingticker - 530 segments, so at 530 it draws none;
		/// each unit above that adds one segment 0.7 px further right.
		/// </summary>
		public static int Loadingticker = 530; //used to add the loading bar at the bottom

		/// <summary>
		/// Splash duration in frames, counted down by SplashUpdate.
		/// </summary>
		public static int Splash = 200; //duration for the splash screen

		public static bool Edit = false; //are we in Edit mode?

		/// <summary>
		/// used to determine what MenuState we're in. Splash is always 1st, into Main State. From there we branch out into Highscores, Options
		/// or we start the game
		/// </summary>
		public static int menustate = 0;
		/// <summary>
		/// Runs every frame while menustate is 0; once Splash reaches zero it moves to player
		/// select and stops being called.
		/// </summary>
		public static void SplashUpdate()
		{
			SpriteManager.RenderSprite(1, 0, Vector2.Zero);

			Splash--;
			if (Splash <= 0) { menustate++; }

			///Highscores
			SaveData.Highscorelist = new HighScore[9];
			for (int i = 0; i < 9; i++) { SaveData.Highscorelist[i] = new HighScore(); }
		}

		/// <summary>
		/// Select the player
		/// </summary>
		/// <param name="index"></param>
		public static bool CheckPlayer(PlayerIndex index)
		{
			// Only a Start press counts. A signed-in gamer with purchase privilege becomes
			// ControllingPlayer and moves on to the main menu. Otherwise the sign-in guide opens
			// if it isn't already showing. Returns true when the press was handled, so the caller
			// stops testing later pads.
			if (GamePad.GetState(index).IsButtonDown(Buttons.Start))
			{
				if (Gamer.SignedInGamers[index] != null)
				{
					if (Gamer.SignedInGamers[index].Privileges.AllowPurchaseContent == true)
					{
						ControllingPlayer = index;
						menustate++;
						return true;
                    }
                    else
                    {
                        if (Guide.IsVisible == false)
                        {
                            Guide.ShowSignIn(1, true);
                            return true;
                        }
                    }
				}
				else
				{
					if (!Guide.IsVisible)
					{
                        Guide.ShowSignIn(1, true);
						return true;
					}
				}
			}
			return false;
		}
		public static void PlayerSelectUpdate()
		{
			// On PC the sign-in step is skipped and the menu goes straight to the main menu.
			SpriteManager.RenderSprite(1, 4, Vector2.Zero);
			ScreenTextManager.RenderText("Press A to Start", new Vector2(400, 500), Color.White);
			if (GameCore.ISPC)
			{
				//skip selection
				menustate++;
				return;
			}
			// Reset to 20 every frame here, so the main menu ignores input for 20 frames after the
			// Start press that picked the player.
			ControlCooldown = 20;//No Inputs are being sent from slim, we're just using the xbox
			// Pads are tested in order One to Four, and the first one pressing Start on a frame
			// wins.
			if (CheckPlayer(PlayerIndex.One) == true) { return; }
			if (CheckPlayer(PlayerIndex.Two) == true) { return; }
			if (CheckPlayer(PlayerIndex.Three) == true) { return; }
			if (CheckPlayer(PlayerIndex.Four) == true) { return; }
		}
		public static void LoadingUpdate()
		{
			// The second branch draws the partial bar while models load; this branch draws the
			// full bar and waits for A or Enter.
			if (Game1.ContentLoaded == true)
			{
				if (ControlCooldown > 0) {ControlCooldown--;}
				SpriteManager.RenderSprite(1, 32, Vector2.Zero);
				SpriteManager.RenderSprite(1, 6, new Vector2(530, 610));
				// Full bar: i runs 530 to 865, giving 336 segments from x = 534 to 534 + 335 * 0.7
				// = 768.5.
				for(int i = 530; i<866; i++)
					SpriteManager.RenderSprite(1, 2, new Vector2(534 + (i-530)*0.7f, 615));
				if (Keyboard.GetState().IsKeyDown(Keys.Enter) || GamePad.GetState(ControllingPlayer).Buttons.A == ButtonState.Pressed)
				{ 
					// The 20-frame cooldown set when setup was left must run out first, so a
					// button still held from that screen does not start the match at once.
					if (ControlCooldown == 0) 
					{
						// Edit play forces one active player and sets NoZombies after
						// GameCore.Init.
						if (Edit == true)
						{
							Game1.ActivePlayers = 1;
							GameCore.Init(PlayerOrder);
							Game1.CurrentGameState = Game1.GameState.Game;
							GameCore.NoZombies = true;
						}
						else
						{
							GameCore.Init(PlayerOrder);
							Game1.CurrentGameState = Game1.GameState.Game;
							GameCore.NoZombies = false;
						}
						Loading = false;
                        // The menus come back on the main menu, not on the loading screen.
                        menustate = 2;
					}
				}
			}
			else
			{
				SpriteManager.RenderSprite(1, 28, Vector2.Zero);
				SpriteManager.RenderSprite(1, 6, new Vector2(530, 610));
				for (int i = 530; i < Loadingticker; i++)
					SpriteManager.RenderSprite(1, 2, new Vector2(534 + (i - 530) * 0.7f, 615));
			}
		}
		/// <summary>
		/// Player-setup screen, shown while menustate is 3; starting here launches Game1.LoadModels
		/// on a new thread and ends on state 4, loading.
		/// </summary>
		public static void PlayerSetupUpdate()
		{
            // On PC the setup screen is skipped: loading starts at once and menustate ends at 4.
            if (GameCore.ISPC)
            {
                Thread t = new Thread(Game1.LoadModels);
                Loading = true;
                menustate = 3;
                t.Start();
                ControlCooldown = 20;
                menustate++;
                return;
            }
			// Edit mode skips joining and starts loading with one active player.
			if (Edit) { Game1.ActivePlayers = 1; Thread t = new Thread(Game1.LoadModels); Loading = true; menustate = 3; t.Start(); ControlCooldown = 20; menustate++; return; }
			if (ControlCooldown > 0) { ControlCooldown--; }
			SpriteManager.RenderSprite(1, 33, Vector2.Zero);
			if (Keyboard.GetState().IsKeyDown(Keys.Enter) || GamePad.GetState(ControllingPlayer).Buttons.Start == ButtonState.Pressed)
			{
				if (ControlCooldown == 0)
				{
					Thread t = new Thread(Game1.LoadModels);
					Loading = true;
					menustate = 3;
					t.Start();
					ControlCooldown = 20;
					menustate++;
				}
			}
			if (GamePad.GetState(ControllingPlayer).Buttons.B == ButtonState.Pressed)//return to keyboard/gamepad selection
			{
				if (ControlCooldown == 0)
				{
					menustate--;
				}
			}
			// Any pad can join or leave every frame, in order One to Four.
			AddPlayer(PlayerIndex.One);
			AddPlayer(PlayerIndex.Two);
			AddPlayer(PlayerIndex.Three);
			AddPlayer(PlayerIndex.Four);

			// Join markers are drawn for the second, third and fourth joined players at fixed
			// spots; the first player gets none.
			if (PlayerOrder.Count > 1)
			{
				SpriteManager.RenderSprite(1, 34, new Vector2(1048, 246));
			}
			if (PlayerOrder.Count > 2)
			{
				SpriteManager.RenderSprite(1, 34, new Vector2(600, 420));
			}
			if (PlayerOrder.Count > 3)
			{
				SpriteManager.RenderSprite(1, 34, new Vector2(1048, 420));
			}
		}
		/// <summary>
		/// A adds the pad once, and a scan of PlayerOrder skips duplicates. B removes it, but the
		/// controlling player cannot leave. PlayerOrder keeps join order and is passed to
		/// GameCore.Init.
		/// </summary>
		public static void AddPlayer(PlayerIndex Index)
		{
			if (GamePad.GetState(Index).Buttons.A == ButtonState.Pressed)
			{
				bool AlreadyJoined = false;
				for(int i = 0; i<PlayerOrder.Count;i++)
				{
					if (PlayerOrder[i] == Index) { AlreadyJoined = true; }
				}
				if(!AlreadyJoined)
					PlayerOrder.Add(Index);
			}
			if(GamePad.GetState(Index).Buttons.B==ButtonState.Pressed&&Index!=ControllingPlayer)
			{
				for (int i = 0; i < PlayerOrder.Count; i++)
				{
					if (i >= 0)
					{
						if (PlayerOrder[i] == Index)
						{
							PlayerOrder.RemoveAt(i);
							// Steps back so the element shifted into slot i is checked on the next
							// pass.
							i--;
						}
					}
				}
			}
		}
		public static List<PlayerIndex> PlayerOrder = new List<PlayerIndex>();

		/// <summary>
		/// Options cursor: 0 is difficulty, 1 is view invert.
		/// </summary>
		public static int OptionSelect = 0;
		public static void OptionsScreenUpdate()
		{
            SpriteManager.RenderSprite(1, 31, Vector2.Zero);

            ScreenTextManager.RenderText("Difficulty:", new Vector2(200,200), Color.White);
            ScreenTextManager.RenderText("View Invert:", new Vector2(200, 275), Color.White);
            // Cursor y is 195 + 75 * OptionSelect, so 195 or 270, next to each label.
            SpriteManager.RenderSprite(1, 1, new Vector2(140, 195 + OptionSelect * 75));

            // Rough centring: half the text length (integer division) times 31 px. For example,
            // "Total Zombies Killed:0" has 22 characters, giving 11 * 31 = 341 and x = 299.
            ScreenTextManager.RenderText("Total Zombies Killed:" + SaveData.ZombiesKilled.ToString(), new Vector2(640- ("Total Zombies Killed:" + SaveData.ZombiesKilled.ToString()).Length / 2 * 31, 583), Color.White);

			// A difficulty outside 1 to 3 shows no label, and A leaves it unchanged.
			if (GameCore.Difficulty == 1)
			{
				ScreenTextManager.RenderText("Easy", new Vector2(600, 200), Color.White);
			}
			if (GameCore.Difficulty == 2)
			{
				ScreenTextManager.RenderText("Normal", new Vector2(600, 200), Color.White);
			}
			if (GameCore.Difficulty == 3)
			{
				ScreenTextManager.RenderText("Insane", new Vector2(600, 200), Color.White);
			}
			if (GameCore.ViewInvert == true)
			{
				ScreenTextManager.RenderText("Inverted", new Vector2(600, 275), Color.White);
			}
			else
			{
				ScreenTextManager.RenderText("Normal", new Vector2(600, 275), Color.White);
			}
			
			if (ControlCooldown == 0)
			{
				// With two rows, up and down both just toggle the cursor between 0 and 1.
				if (GamePad.GetState(ControllingPlayer).ThumbSticks.Left.Y > 0.2 || Keyboard.GetState().IsKeyDown(Keys.Up)) 
				{
					//scroll up
					if (OptionSelect < 1) { OptionSelect = 1; ControlCooldown = 20; }
					else { OptionSelect--; ControlCooldown = 20; }
				}
				if (GamePad.GetState(ControllingPlayer).ThumbSticks.Left.Y < -0.2 || Keyboard.GetState().IsKeyDown(Keys.Down)) 
				{
					//scroll down
					if (OptionSelect > 0) { OptionSelect = 0; ControlCooldown = 20; }
					else { OptionSelect++; ControlCooldown = 20; }
				}
				// Difficulty cycles 1, 2, 3, 1; view invert flips.
				if(Keyboard.GetState().IsKeyDown(Keys.Enter)||GamePad.GetState(ControllingPlayer).Buttons.A==ButtonState.Pressed)
				{
					//make selection
					switch (OptionSelect)
					{
						case 0:
							{
								if (GameCore.Difficulty == 1) { GameCore.Difficulty = 2; }
								else if (GameCore.Difficulty == 2) { GameCore.Difficulty = 3; }
								else if (GameCore.Difficulty == 3) { GameCore.Difficulty = 1; }
								break;
							}
						case 1:
							{
								//Invert View
								GameCore.ViewInvert = !GameCore.ViewInvert;
								break;
							}
					}
					ControlCooldown = 30;
				}
				// Esc or B returns to the main menu.
				if (Keyboard.GetState().IsKeyDown(Keys.Escape) || GamePad.GetState(ControllingPlayer).Buttons.B== ButtonState.Pressed)
				{
					menustate = 2;
					ControlCooldown = 20;
				}
			}
			else
			{
				ControlCooldown--;
			}
		}
		public static void CreditsUpdate()
		{
			// A, B or Esc all return to the main menu once the cooldown has run out.
			SpriteManager.RenderSprite(1, 35, Vector2.Zero);
			if (ControlCooldown == 0)
			{
				if (Keyboard.GetState().IsKeyDown(Keys.Escape) || GamePad.GetState(ControllingPlayer).Buttons.B == ButtonState.Pressed || GamePad.GetState(ControllingPlayer).Buttons.A == ButtonState.Pressed)
				{
					menustate = 2;
					ControlCooldown = 20;
				}
			}
			else
			{
				ControlCooldown--;
			}
		}
		public static void HighScoreUpdate()
		{
			SpriteManager.RenderSprite(1, 29, Vector2.Zero);
			//Text
			for (int i = 0; i < 9; i++)
			{
				// Rows are 57 px apart from y = 106, so the ninth row sits at 106 + 8 * 57 = 562.
				ScreenTextManager.RenderText(SaveData.Highscorelist[i].Player, new Vector2(440, 106 + (i * 57)), Color.White);
				ScreenTextManager.RenderText("" + SaveData.Highscorelist[i].Score.ToString(), new Vector2(780, 106 + (i * 57)), Color.White);
			}
			if (ControlCooldown == 0)
			{
				if (Keyboard.GetState().IsKeyDown(Keys.Escape) || GamePad.GetState(ControllingPlayer).Buttons.B == ButtonState.Pressed)
				{
					menustate = 2;
					ControlCooldown = 20;
				}
			}
			else
			{
				ControlCooldown--;
			}
		}
		/// <summary>
		/// Draws the cursor beside main-menu entry 0 to 4; any other value draws nothing.
		/// </summary>
		public static void RenderMenuChoice(int Menu)
		{
			switch (Menu)
			{
				case 0:
					{
						SpriteManager.RenderSprite(1, 1, new Vector2(680, 295));
						break;
					}
				case 1:
					{
						SpriteManager.RenderSprite(1, 1, new Vector2(750, 380));
						break;
					}
				case 2:
					{
						SpriteManager.RenderSprite(1, 1, new Vector2(755, 470));
						break;
					}
				case 3:
					{
						SpriteManager.RenderSprite(1, 1, new Vector2(730, 575));
						break;
					}
				case 4:
					{
						SpriteManager.RenderSprite(1, 1, new Vector2(850, 650));
						break;
					}
			}
		}
		/// <summary>
		/// Becomes true once GetSavedData succeeds, after which it is no longer polled.
		/// </summary>
		private static bool HaveDevice = false;
		/// <summary>
		/// Ensures StartStorage runs only once, on console outside trial mode.
		/// </summary>
		public static bool LoadStorage = false;
		/// <summary>
		/// On console, storage starts once and GetSavedData is polled every frame until it returns
		/// true.
		/// </summary>
		public static void MainUpdate(GameTime Time)
		{
			if (!GameCore.ISPC&&LoadStorage == false)
			{
				if (!Guide.IsTrialMode)
				{
					SaveGameManager.StartStorage(Game1.CurrentGame, Game1.SGCC);
					LoadStorage = true;
				}
			}
			if (HaveDevice == false && GameCore.ISPC == false&&Guide.IsTrialMode == false)
			{
				if (SaveGameManager.manager.GetSavedData() == true)
				{
					HaveDevice = true;
				}
			}

			// Trial mode shows its own background unless the guide is open.
			if (!GameCore.ISPC)
			{
				if(!Guide.IsVisible)
				{
					if (Guide.IsTrialMode)
					{
						SpriteManager.RenderSprite(1, 36, Vector2.Zero);
					}
					else
					{
						SpriteManager.RenderSprite(1, 4, Vector2.Zero);
					}
				}
				else
				{
					SpriteManager.RenderSprite(1, 4, Vector2.Zero);
				}
			}
			else
			{
				SpriteManager.RenderSprite(1, 4, Vector2.Zero);
			}
			RenderMenuChoice(currentselection);

			// While the guide is open on console, input is skipped and the cooldown is not counted
			// down.
			if (GameCore.ISPC == false)
			{
				if (Guide.IsVisible == true)
				{
					return;
				}
			}

			//controller navigation
			if (ControlCooldown == 0)
			{
				// Up from 0 wraps to 4, and down from 4 wraps to 0.
				if (GamePad.GetState(ControllingPlayer).ThumbSticks.Left.Y > 0.2 || Keyboard.GetState().IsKeyDown(Keys.Up))
				{
					//scroll up
					if (currentselection < 1) { currentselection = 4; ControlCooldown = 20; }
					else { currentselection--; ControlCooldown = 20; }
				}
				if (GamePad.GetState(ControllingPlayer).ThumbSticks.Left.Y < -0.2 || Keyboard.GetState().IsKeyDown(Keys.Down))
				{
					//scroll down
					if (currentselection > 3) { currentselection = 0; ControlCooldown = 20; }
					else { currentselection++; ControlCooldown = 20; }
				}
				if (GamePad.GetState(ControllingPlayer).Buttons.X == ButtonState.Pressed)
				{
					//Purchase the game!
					Purchase();
				}
				if (Keyboard.GetState().IsKeyDown(Keys.Enter) || GamePad.GetState(ControllingPlayer).Buttons.A == ButtonState.Pressed)
				{
					//make selection
					ControlCooldown = 20;
					switch (currentselection)
					{
						case 0:
							{
								//begin play
								Edit = false;
								// Entering setup again is blocked while a model load is already
								// running.
								if (Loading == false)
								{
									menustate = 3; ControlCooldown = 20;
								}
								break;
							}
						case 1:
							{
								//OptionsMenu
								menustate = 6; 
								break;
							}
						case 2:
							{
								// On PC the third entry starts edit play; on console it opens the
								// credits.
								if (GameCore.ISPC == true)
								{
									//begin play
									Edit = true;
									if (Loading == false)
									{
										menustate = 3; ControlCooldown = 20;
									}
								}
								else
								{
									//credits
									menustate = 7;
								}
								break;
							}
						case 3:
							{
								menustate = 5;//High Score Menu
								break;
							}
						case 4:
							{
								Game1.Quit();//Exit Game
								break;
							}
					}
				}
			}
			else
			{
				ControlCooldown--;
			}
		}

		/// <summary>
		/// Main Update Function. Each frame adds the modifications that the player desires
		/// </summary>
		/// <param name="Time"></param>
		public static void Update(GameTime Time)
		{
			// A menustate outside 0 to 7 runs no screen, so nothing is drawn or read.
			switch (menustate)
			{
				case 0:
					{
						//splash
						SplashUpdate();
						break;
					}
				case 1:
					{
						//player selection
						PlayerSelectUpdate();
						break;
					}
				case 2:
					{
						//Main Menu
						MainUpdate(Time);
						break;
					}
				case 3:
					{
						//player setup
						PlayerSetupUpdate();
						break;
					}
				case 4:
					{
						//Loading
						LoadingUpdate();
						break;
					}
				case 5:
					{
						//HighscoreUpdate
						HighScoreUpdate();
						break;
					}
				case 6:
					{
						OptionsScreenUpdate();
						break;
					}
				case 7:
					{
						CreditsUpdate();
						break;
					}
			}
		}
		/// <summary>
		/// On console in trial mode, nothing is recorded. Otherwise Score is also added to the kill
		/// total.
		/// </summary>
		public static void ReportScore(int Score, string Player)
		{
			if (!GameCore.ISPC)
			{
				if (Guide.IsTrialMode) { return; }
			}
			bool Replaced = false;
			SaveData.ZombiesKilled += Score;
			for (int i = 0; i < 9; i++)
			{
				// The new score takes the first slot with a strictly lower score, and the entries
				// below shift down one, dropping the last. For example, with [50, 40, 30, …],
				// reporting 45 gives [50, 45, 40, 30, …]. An equal score goes below the existing
				// one.
				if (SaveData.Highscorelist[i].Score < Score && Replaced == false)
				{
					Replaced = true;
					int tempscore = SaveData.Highscorelist[i].Score;
					string tempplayer = SaveData.Highscorelist[i].Player;
					SaveData.Highscorelist[i].Score = Score;
					SaveData.Highscorelist[i].Player = Player;
					for (int j = i + 1; j < 9; j++)
					{
						//swap
						int tempscore2 = SaveData.Highscorelist[j].Score;
						string tempplayer2 = SaveData.Highscorelist[j].Player;
						SaveData.Highscorelist[j].Score = tempscore;
						SaveData.Highscorelist[j].Player = tempplayer;
						tempscore = tempscore2;
						tempplayer = tempplayer2;
					}
				}
			}
			// Saved only on console.
			if (GameCore.ISPC == false)
			{
				SaveGameManager.manager.SaveGameData();
			}
		}
	}
}
