// Stand-in for the phone platform: installs the dispatcher and the Essentials into MAUI, as the phone
// does before it starts the app.
using System.Reflection;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;

namespace NordaVo.Platform
{
    /// <summary>
    /// The platform of this host.
    /// </summary>
    public static class PlatformHost
    {
        /// <summary>
        /// Gets the app's and device's information that the platform gives.
        /// </summary>
        public static StandInAppAndDeviceInfo Info { get; } = new StandInAppAndDeviceInfo();

        /// <summary>
        /// Installs the platform, with the app's files in the folder.
        /// </summary>
        public static void Install(string folder)
        {
            DispatcherProvider.SetCurrent(new StandInDispatcherProvider());
            var fileSystem = new StandInFileSystem(folder);
            var info = Info;
            SetInternal(typeof(FileSystem), "SetCurrent", fileSystem);
            SetInternal(typeof(Preferences), "SetDefault", new StandInStore(Path.Combine(fileSystem.AppDataDirectory, "preferences.json")));
            SetInternal(typeof(SecureStorage), "SetDefault", new StandInStore(Path.Combine(fileSystem.AppDataDirectory, "securestorage.json")));
            SetInternal(typeof(Connectivity), "SetCurrent", new StandInConnectivity());
            SetInternal(typeof(AppInfo), "SetCurrent", info);
            SetInternal(typeof(DeviceInfo), "SetCurrent", info);
        }

        private static void SetInternal(Type essential, string method, object implementation)
        {
            essential.GetMethod(method, BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new[] { implementation });
        }
    }
}
