// Replaces EasyStorage, the outside XNA storage library: the storage device is a folder under the
// user's local application data, with one subfolder per container.
using System;
using System.IO;
using Microsoft.Xna.Framework;

namespace EasyStorage
{
    public delegate void FileAction(Stream stream);

    public enum SaveDeviceEventResponse { Nothing }

    public class SaveDeviceEventArgs : EventArgs
    {
        public SaveDeviceEventResponse Response { get; set; }
    }

    /// <summary>
    /// One player's save device. PromptForDevice chooses the folder as a device selector would,
    /// answering on the next Update.
    /// </summary>
    public class PlayerSaveDevice : IGameComponent, IUpdateable
    {
        readonly string root;
        bool prompting;

        public PlayerSaveDevice(PlayerIndex player)
        {
            root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "M3Game", "Player" + ((int)player + 1));
            Enabled = true;
        }

        public event EventHandler DeviceSelected;
        public event EventHandler<SaveDeviceEventArgs> DeviceSelectorCanceled;
        public event EventHandler<SaveDeviceEventArgs> DeviceDisconnected;
        /// <summary>
        /// Enabled and UpdateOrder are set only in the constructor, so these events are never
        /// raised here. XNA's GameComponent raises them from its setters.
        /// </summary>
        public event EventHandler<EventArgs> EnabledChanged;
        public event EventHandler<EventArgs> UpdateOrderChanged;

        public bool HasValidStorageDevice { get; private set; }
        public bool Enabled { get; private set; }
        public int UpdateOrder { get; private set; }

        public void Initialize()
        {
        }

        public void PromptForDevice()
        {
            prompting = true;
        }

        public void Update(GameTime gameTime)
        {
            if (prompting)
            {
                prompting = false;
                try
                {
                    Directory.CreateDirectory(root);
                    HasValidStorageDevice = true;
                    if (DeviceSelected != null)
                        DeviceSelected(this, EventArgs.Empty);
                }
                catch (IOException)
                {
                    if (DeviceSelectorCanceled != null)
                        DeviceSelectorCanceled(this, new SaveDeviceEventArgs());
                }
            }
            else if (HasValidStorageDevice && !Directory.Exists(root))
            {
                // The folder went away: the device is gone.
                HasValidStorageDevice = false;
                if (DeviceDisconnected != null)
                    DeviceDisconnected(this, new SaveDeviceEventArgs());
            }
        }

        string FilePath(string container, string file)
        {
            return Path.Combine(root, container, file);
        }

        public bool Save(string container, string file, FileAction action)
        {
            try
            {
                Directory.CreateDirectory(Path.Combine(root, container));
                using (FileStream stream = File.Create(FilePath(container, file)))
                    action(stream);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// False when the file is missing or the action throws.
        /// </summary>
        public bool Load(string container, string file, FileAction action)
        {
            if (!FileExists(container, file))
                return false;
            try
            {
                using (FileStream stream = File.OpenRead(FilePath(container, file)))
                    action(stream);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool FileExists(string container, string file)
        {
            return File.Exists(FilePath(container, file));
        }

        public void Delete(string container, string file)
        {
            File.Delete(FilePath(container, file));
        }

        public void DisposeContainer()
        {
            HasValidStorageDevice = false;
        }
    }
}
