/*
 * Keeps a rumble countdown for each of the four gamepads. Each call to update, made once per
 * frame, counts every active countdown down by one. Any controller whose countdown has reached
 * zero gets its vibration set to off.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace NightOfDoom2
{
	class RumbleCore
	{
		//Player rumble timers.
		static int Player1Rumble = 0;
		static int Player2Rumble = 0;
		static int Player3Rumble = 0;
		static int Player4Rumble = 0;

		/// <summary>
		/// Call this each frame
		/// </summary>
		public static void update()
		{
			//turn off rumble when needed
			if (Player1Rumble > 0) { Player1Rumble--; }
			if (Player2Rumble > 0) { Player2Rumble--; }
			if (Player3Rumble > 0) { Player3Rumble--; }
			if (Player4Rumble > 0) { Player4Rumble--; }

			// A countdown that is already zero sends a zero vibration again every frame, so any
			// motor left running on that pad is stopped on the next update.
			if (Player1Rumble == 0) { GamePad.SetVibration(PlayerIndex.One, 0, 0); }
			if (Player2Rumble == 0) { GamePad.SetVibration(PlayerIndex.Two, 0, 0); }
			if (Player3Rumble == 0) { GamePad.SetVibration(PlayerIndex.Three, 0, 0); }
			if (Player4Rumble == 0) { GamePad.SetVibration(PlayerIndex.Four, 0, 0); }
		}
		

		/// <summary>
		/// Rumbles the controller for the player
		/// </summary>
		/// <param name="Index"></param>
		/// <param name="duration"></param>
		/// <param name="high"></param>
		/// <param name="low"></param>
		public static void Rumble(PlayerIndex Index, int duration, float high, float low)
		{
			if (Index == PlayerIndex.One) { Player1Rumble = duration; }
			if (Index == PlayerIndex.Two) { Player2Rumble = duration; }
			if (Index == PlayerIndex.Three) { Player3Rumble = duration; }
			if (Index == PlayerIndex.Four) { Player4Rumble = duration; }
			GamePad.SetVibration(Index, low, high);
		}
	}
}
