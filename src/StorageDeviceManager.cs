/*
 * Finds the storage device and reads and writes the save on it: the kill total and the nine-entry
 * high-score table, as plain text with '|' between fields, the way Level.SaveLevel and
 * NavGrid.SaveNavGrid write theirs.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;

namespace NightOfDoom2
{
    public class StorageDeviceManager : GameComponent
    {
        IAsyncResult DeviceResult;
        StorageDevice Device;

        public StorageDeviceManager(Game game) : base(game)
        {
        }

        public void PromptForDevice()
        {
            DeviceResult = Guide.BeginShowStorageDeviceSelector(null, null);
        }

        /// <summary>
        /// False until the device is there. Then a save, if one exists, is read into SaveData; no
        /// save yet leaves the table as it is.
        /// </summary>
        public bool GetSavedData()
        {
            if (Device == null)
            {
                if (DeviceResult == null || !DeviceResult.IsCompleted)
                {
                    return false;
                }
                Device = Guide.EndShowStorageDeviceSelector(DeviceResult);
            }
            using (StorageContainer container = Device.OpenContainer("NightOfDoom2"))
            {
                string file = Path.Combine(container.Path, "SaveData.txt");
                if (File.Exists(file))
                {
                    // The first line is the kill total, then one "Score|Player" line per entry.
                    string[] lines = File.ReadAllLines(file);
                    SaveData.ZombiesKilled = long.Parse(lines[0]);
                    for (int i = 0; i < 9; i++)
                    {
                        string[] fields = lines[i + 1].Split('|');
                        SaveData.Highscorelist[i] = new HighScore();
                        SaveData.Highscorelist[i].Score = int.Parse(fields[0]);
                        SaveData.Highscorelist[i].Player = fields[1];
                    }
                }
            }
            return true;
        }

        public void SaveGameData()
        {
            using (StorageContainer container = Device.OpenContainer("NightOfDoom2"))
            {
                StreamWriter writer = new StreamWriter(Path.Combine(container.Path, "SaveData.txt"));
                writer.WriteLine(SaveData.ZombiesKilled);
                for (int i = 0; i < 9; i++)
                {
                    writer.WriteLine(SaveData.Highscorelist[i].Score + "|" + SaveData.Highscorelist[i].Player);
                }
                writer.Close();
            }
        }
    }
}
