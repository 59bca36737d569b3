// Stand-in for XNA 4's Microsoft.Xna.Framework.Storage, which MonoGame 3.8 no longer has: only the
// members SaveLoadHelper calls. A container is a folder of real files under the user's local
// application data folder (on Linux $XDG_DATA_HOME, else ~/.local/share).
using System;
using System.IO;
using System.Threading;

namespace Microsoft.Xna.Framework.Storage
{
    /// <summary>
    /// The storage the player picked; on the desktop there is only one, so the selector completes
    /// at once.
    /// </summary>
    public sealed class StorageDevice
    {
        /// <summary>An operation that has already completed, holding its result.</summary>
        private sealed class Done : IAsyncResult
        {
            private readonly ManualResetEvent m_wait = new ManualResetEvent(true);
            public Done(object Result) { AsyncState = Result; }
            public object AsyncState { get; }
            public WaitHandle AsyncWaitHandle { get { return m_wait; } }
            public bool CompletedSynchronously { get { return true; } }
            public bool IsCompleted { get { return true; } }
        }

        public static IAsyncResult BeginShowSelector(AsyncCallback Callback, object State)
        {
            return new Done(new StorageDevice());
        }

        public static StorageDevice EndShowSelector(IAsyncResult Result)
        {
            return (StorageDevice)Result.AsyncState;
        }

        public IAsyncResult BeginOpenContainer(string DisplayName, AsyncCallback Callback, object State)
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData,
                Environment.SpecialFolderOption.Create), DisplayName);
            Directory.CreateDirectory(folder);
            return new Done(new StorageContainer(folder));
        }

        public StorageContainer EndOpenContainer(IAsyncResult Result)
        {
            return (StorageContainer)Result.AsyncState;
        }
    }

    /// <summary>
    /// One save folder. It holds no open handles, so opening it twice or disposing it twice is
    /// harmless.
    /// </summary>
    public sealed class StorageContainer : IDisposable
    {
        private readonly string m_folder;

        public StorageContainer(string Folder)
        {
            m_folder = Folder;
        }

        public bool FileExists(string File)
        {
            return System.IO.File.Exists(Path.Combine(m_folder, File));
        }

        public Stream OpenFile(string File, FileMode Mode)
        {
            return new FileStream(Path.Combine(m_folder, File), Mode);
        }

        public Stream CreateFile(string File)
        {
            return new FileStream(Path.Combine(m_folder, File), FileMode.Create);
        }

        public void DeleteFile(string File)
        {
            System.IO.File.Delete(Path.Combine(m_folder, File));
        }

        public void Dispose()
        {
        }
    }
}
