/*
    Stand-in for XNA 3.1's Microsoft.Xna.Framework.GamerServices and Microsoft.Xna.Framework.Storage,
    which MonoGame does not have: only what CHiScoreState calls. The storage device is the local disk;
    a container is the folder LocalApplicationData/SavedGames/<title>.
*/
using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Xna.Framework.Storage;

namespace Microsoft.Xna.Framework.Net
{
    // nothing from XNA's networking is used
}

namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        // the device is chosen at once: there is only the local disk
        public static IAsyncResult BeginShowStorageDeviceSelector(PlayerIndex player, AsyncCallback callback, object state)
        {
            Task<StorageDevice> result = Task.FromResult(new StorageDevice());
            if (callback != null)
                callback(result);
            return result;
        }

        public static StorageDevice EndShowStorageDeviceSelector(IAsyncResult result)
        {
            return ((Task<StorageDevice>)result).Result;
        }
    }
}

namespace Microsoft.Xna.Framework.Storage
{
    public class StorageDevice
    {
        public bool IsConnected
        {
            get { return true; }
        }

        public StorageContainer OpenContainer(string titleName)
        {
            string path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "SavedGames", titleName);
            Directory.CreateDirectory(path);
            return new StorageContainer(path);
        }
    }

    public class StorageContainer : IDisposable
    {
        private string m_szPath;

        public StorageContainer(string path)
        {
            m_szPath = path;
        }

        public string Path
        {
            get { return m_szPath; }
        }

        public void Dispose()
        {
        }
    }
}
