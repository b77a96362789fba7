// Stand-in for the Xbox 360's storage devices (hard drive, memory unit), which do not exist on this
// platform: the device is a folder on this machine, named by the environment variable
// LINKPOP_STORAGE, or "LinkPop" under the user's local application data when it is not set.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    public class StorageDevice
    {
        /// <summary>A folder is always there.</summary>
        public bool IsConnected
        {
            get { return true; }
        }

        /// <summary>Opens (creating it if needed) the game's folder on the device.</summary>
        public StorageContainer OpenContainer(string titleName)
        {
            string root = Environment.GetEnvironmentVariable("LINKPOP_STORAGE");
            if (string.IsNullOrEmpty(root))
                root = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "LinkPop");
            return new StorageContainer(Directory.CreateDirectory(System.IO.Path.Combine(root, titleName)).FullName);
        }
    }

    /// <summary>Files are written straight into the folder, so there is nothing to commit on Dispose.</summary>
    public class StorageContainer : IDisposable
    {
        public StorageContainer(string path)
        {
            Path = path;
        }

        public string Path { get; private set; }

        public void Dispose()
        {
        }
    }
}
