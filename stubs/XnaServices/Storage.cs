/*
 * Stand-in for XNA's Microsoft.Xna.Framework.Storage, written from the game's calls: the one
 * storage device is this machine's user data, and a title's container is a folder there.
 */
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    public class StorageDevice
    {
        public StorageContainer OpenContainer(string titleName)
        {
            string path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), titleName);
            Directory.CreateDirectory(path);
            return new StorageContainer(path);
        }
    }

    public class StorageContainer : IDisposable
    {
        public string Path;

        public StorageContainer(string path)
        {
            Path = path;
        }

        public void Dispose()
        {
        }
    }
}
