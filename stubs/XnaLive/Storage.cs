// Stands in for XNA 4's Microsoft.Xna.Framework.Storage: the one device is the user's local data
// folder, and each container is the folder <local data>/<game name>/<container name>. The Begin
// calls complete at once and call their callback before returning.
using System;
using System.IO;
using System.Reflection;
using System.Threading;

namespace Microsoft.Xna.Framework.Storage
{
    public sealed class StorageDevice
    {
        public bool IsConnected
        {
            // This is always true here. XNA gives false once the device is removed.
            get { return true; }
        }

        public static IAsyncResult BeginShowSelector(PlayerIndex player, AsyncCallback callback, object state)
        {
            return CompletedResult.Complete(new StorageDevice(), callback, state);
        }

        public static StorageDevice EndShowSelector(IAsyncResult result)
        {
            return (StorageDevice)((CompletedResult)result).Value;
        }

        public IAsyncResult BeginOpenContainer(string displayName, AsyncCallback callback, object state)
        {
            string game = Assembly.GetEntryAssembly()?.GetName().Name ?? "Game";
            string path = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create),
                game, displayName);
            Directory.CreateDirectory(path);
            return CompletedResult.Complete(new StorageContainer(path), callback, state);
        }

        public StorageContainer EndOpenContainer(IAsyncResult result)
        {
            return (StorageContainer)((CompletedResult)result).Value;
        }
    }

    public sealed class StorageContainer : IDisposable
    {
        readonly string folder;

        internal StorageContainer(string folder)
        {
            this.folder = folder;
        }

        public bool FileExists(string file)
        {
            return File.Exists(Path.Combine(folder, file));
        }

        public Stream OpenFile(string file, FileMode fileMode, FileAccess fileAccess)
        {
            return File.Open(Path.Combine(folder, file), fileMode, fileAccess);
        }

        public Stream CreateFile(string file)
        {
            return File.Create(Path.Combine(folder, file));
        }

        /// <summary>
        /// Dispose does nothing here, so the container stays usable afterwards. XNA's container
        /// throws ObjectDisposedException once disposed.
        /// </summary>
        public void Dispose()
        {
        }
    }

    sealed class CompletedResult : IAsyncResult
    {
        readonly ManualResetEvent done = new ManualResetEvent(true);

        public object Value { get; private set; }
        public object AsyncState { get; private set; }
        public WaitHandle AsyncWaitHandle { get { return done; } }
        public bool CompletedSynchronously { get { return true; } }
        public bool IsCompleted { get { return true; } }

        public static IAsyncResult Complete(object value, AsyncCallback callback, object state)
        {
            CompletedResult result = new CompletedResult { Value = value, AsyncState = state };
            if (callback != null)
                callback(result);
            return result;
        }
    }
}
