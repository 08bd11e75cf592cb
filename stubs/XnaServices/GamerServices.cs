/*
 * Stand-in for XNA's Microsoft.Xna.Framework.GamerServices (sign-in, marketplace, trial), written
 * from the game's calls. There is no Live service and no billing here: the game is unpaid, so
 * Guide.IsTrialMode is true, nobody is signed in to Live and the marketplace changes nothing. Each
 * connected pad has a signed-in local profile so that the menus can be used.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game)
        {
        }
    }

    public static class Guide
    {
        /// <summary>
        /// No guide is ever shown.
        /// </summary>
        public static bool IsVisible
        {
            get { return false; }
        }

        /// <summary>
        /// As in XNA, a switch for trying the trial path while debugging; nothing here buys the
        /// game, so it stays on.
        /// </summary>
        public static bool SimulateTrialMode = true;

        public static bool IsTrialMode
        {
            get { return SimulateTrialMode; }
        }

        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
        }

        public static void ShowMarketplace(PlayerIndex player)
        {
        }

        /// <summary>
        /// The selector completes at once with the one storage device.
        /// </summary>
        public static IAsyncResult BeginShowStorageDeviceSelector(AsyncCallback callback, object state)
        {
            Task<StorageDevice> result = Task.FromResult(new StorageDevice());
            if (callback != null)
            {
                callback(result);
            }
            return result;
        }

        public static StorageDevice EndShowStorageDeviceSelector(IAsyncResult result)
        {
            return ((Task<StorageDevice>)result).Result;
        }
    }

    public class GamerPrivileges
    {
        public bool AllowPurchaseContent = true;
    }

    public class SignedInGamer
    {
        public string Gamertag;
        public bool IsSignedInToLive = false;
        public GamerPrivileges Privileges = new GamerPrivileges();
    }

    public class SignedInGamerCollection
    {
        SignedInGamer[] Gamers = new SignedInGamer[4];

        public int Count
        {
            get
            {
                int count = 0;
                for (int i = 0; i < 4; i++)
                {
                    if (this[(PlayerIndex)i] != null) { count++; }
                }
                return count;
            }
        }

        /// <summary>
        /// The local profile of a connected pad, or null for a pad that is not connected.
        /// </summary>
        public SignedInGamer this[PlayerIndex index]
        {
            get
            {
                if (!GamePad.GetState(index).IsConnected)
                {
                    return null;
                }
                if (Gamers[(int)index] == null)
                {
                    Gamers[(int)index] = new SignedInGamer();
                    Gamers[(int)index].Gamertag = "Player" + ((int)index + 1);
                }
                return Gamers[(int)index];
            }
        }
    }

    public static class Gamer
    {
        public static SignedInGamerCollection SignedInGamers = new SignedInGamerCollection();
    }
}
