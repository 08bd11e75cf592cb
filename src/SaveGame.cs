/*
 * Sets up storage on console and holds the kill tally and high score table as shared static data.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;

namespace NightOfDoom2
{
    public class StorageDeviceEventArgs : EventArgs
    {
        public StorageDeviceSelectorEventResponse EventResponse { get; set; }

    }
    public class StorageDevicePromptEventArgs : EventArgs
    {
        public bool PromptForDevice { get; set; }
    }
    class SaveGameManager
    {
        public static StorageDeviceManager manager;
        /// <summary>
        /// On PC nothing happens. Otherwise a StorageDeviceManager is created, added to the game's
        /// components so it gets updated, and asked to prompt for a device.
        /// </summary>
        public static void StartStorage(Microsoft.Xna.Framework.Game InputGame, GameComponentCollection Components)
        {
           if (Gamespace.GameCore.ISPC == false){
                manager = new StorageDeviceManager(InputGame);
                manager.Enabled = true;
                Components.Add(manager);
                manager.PromptForDevice();
           }
        }


    }
    public class SaveData
    {
        static public long ZombiesKilled = 0;
        /// <summary>
        /// Nine slots, all null until filled. A new HighScore starts at score 0 with player BLANK.
        /// </summary>
        static public HighScore[] Highscorelist = new HighScore[9];
    }
    
    public class HighScore
    {
        public int Score = 0;
        public string Player = "BLANK";
    }
}
