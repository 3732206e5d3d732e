// Stand-in for the phone platform: the MAUI Essentials the app uses, each handed to MAUI through its
// internal SetDefault or SetCurrent: files in a folder of this host, preferences and secure storage kept
// in that folder, a network that is up, and the app's and device's information.
using System.Collections.Concurrent;
using System.Text.Json;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;

namespace NordaVo.Platform
{
    /// <summary>
    /// The app's data and cache folders, under the host's folder.
    /// </summary>
    public class StandInFileSystem : IFileSystem
    {
        public StandInFileSystem(string folder)
        {
            AppDataDirectory = Directory.CreateDirectory(Path.Combine(folder, "data")).FullName;
            CacheDirectory = Directory.CreateDirectory(Path.Combine(folder, "cache")).FullName;
        }

        public string CacheDirectory { get; }

        public string AppDataDirectory { get; }

        public Task<Stream> OpenAppPackageFileAsync(string filename) => Task.FromResult<Stream>(File.OpenRead(Path.Combine(AppContext.BaseDirectory, filename)));

        public Task<bool> AppPackageFileExistsAsync(string filename) => Task.FromResult(File.Exists(Path.Combine(AppContext.BaseDirectory, filename)));
    }

    /// <summary>
    /// Values kept by key in a JSON file of the app's data folder: the preferences, and the secure storage.
    /// </summary>
    public class StandInStore : IPreferences, ISecureStorage
    {
        private readonly string file;
        private readonly ConcurrentDictionary<string, string> values;

        public StandInStore(string file)
        {
            this.file = file;
            values = File.Exists(file) ? JsonSerializer.Deserialize<ConcurrentDictionary<string, string>>(File.ReadAllText(file)) : new();
        }

        public bool ContainsKey(string key, string sharedName) => values.ContainsKey(Key(key, sharedName));

        public void Remove(string key, string sharedName)
        {
            values.TryRemove(Key(key, sharedName), out _);
            Save();
        }

        public void Clear(string sharedName)
        {
            foreach (string key in values.Keys.Where(k => k.StartsWith($"{sharedName}/")))
            {
                values.TryRemove(key, out _);
            }

            Save();
        }

        public void Set<T>(string key, T value, string sharedName)
        {
            values[Key(key, sharedName)] = JsonSerializer.Serialize(value);
            Save();
        }

        public T Get<T>(string key, T defaultValue, string sharedName)
        {
            return values.TryGetValue(Key(key, sharedName), out string value) ? JsonSerializer.Deserialize<T>(value) : defaultValue;
        }

        public Task<string> GetAsync(string key) => Task.FromResult(Get<string>(key, null, null));

        public Task SetAsync(string key, string value)
        {
            Set(key, value, null);
            return Task.CompletedTask;
        }

        public bool Remove(string key)
        {
            bool removed = values.TryRemove(Key(key, null), out _);
            Save();
            return removed;
        }

        public void RemoveAll() => Clear(null);

        private static string Key(string key, string sharedName) => $"{sharedName}/{key}";

        private void Save()
        {
            lock (values)
            {
                File.WriteAllText(file, JsonSerializer.Serialize(values));
            }
        }
    }

    /// <summary>
    /// A network that is up.
    /// </summary>
    public class StandInConnectivity : IConnectivity
    {
        public IEnumerable<ConnectionProfile> ConnectionProfiles => new[] { ConnectionProfile.Ethernet };

        public NetworkAccess NetworkAccess => NetworkAccess.Internet;

        public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged { add { } remove { } }
    }

    /// <summary>
    /// The app's and the device's information.
    /// </summary>
    public class StandInAppAndDeviceInfo : IAppInfo, IDeviceInfo
    {
        public string PackageName => "com.nordavo.agent";

        public string Name => "NordaVo";

        /// <summary>
        /// Gets or sets the version of the app installed.
        /// </summary>
        public string VersionString { get; set; } = "1.0";

        public Version Version => Version.Parse(VersionString);

        public string BuildString => "1";

        public void ShowSettingsUI()
        {
        }

        public AppTheme RequestedTheme => AppTheme.Light;

        public AppPackagingModel PackagingModel => AppPackagingModel.Packaged;

        public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;

        public string Model => "Stand-in";

        public string Manufacturer => "NordaVo";

        string IDeviceInfo.Name => Environment.MachineName;

        string IDeviceInfo.VersionString => Environment.OSVersion.VersionString;

        Version IDeviceInfo.Version => Environment.OSVersion.Version;

        public DevicePlatform Platform => DevicePlatform.Create("StandIn");

        public DeviceIdiom Idiom => DeviceIdiom.Phone;

        public DeviceType DeviceType => DeviceType.Virtual;
    }
}
