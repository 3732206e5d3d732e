// Stand-in for the phone platform: installs the dispatcher and the Essentials into MAUI, as the phone
// does before it starts the app.
using System.Reflection;
using System.Collections.Concurrent;
using System.Collections.Specialized;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Media;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;
using NordaVo.Utilities;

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
        /// Gets the browser, dialler, pickers and screen of the device.
        /// </summary>
        public static StandInDevice Device { get; } = new StandInDevice();

        /// <summary>
        /// Gets what the platform was asked to do and cannot here, in order: "browser url", "dial number", ...
        /// </summary>
        public static ConcurrentBag<string> Actions { get; } = new();

        /// <summary>
        /// Gets the phone's UI thread, on which the app runs and a person acts.
        /// </summary>
        public static StandInUiThread UiThread { get; } = new StandInUiThread();

        /// <summary>
        /// Points the app at the services stand-in at the address, with the key it decrypts with.
        /// </summary>
        public static void UseServices(string address, string encryptionKey)
        {
            address = address.EndsWith('/') ? address : address + "/";
            AppSettings.ServicesAddress = address;
            AppSettings.HostAddresses["login.agents.example"] = address + "signin/";
            AppSettings.HostAddresses["svcs.agentportal.example/la/agentservices"] = address + "portal/";
            AppSettings.HostAddresses["agentblog.example"] = address + "blog/";
            AppSettings.HostAddresses["www.portal.example"] = address + "portalsite/";
            AppSettings.HostAddresses["videos.agents.example"] = address + "videos/";
            AppSettings.HostAddresses["forms.example"] = address + "forms/";
            AppSettings.HostAddresses["www.insurer.example"] = address + "insurer/";
            AppSettings.EncryptionKey = encryptionKey;
        }

        /// <summary>
        /// Starts the app as the phone does, on its UI thread: builds it, then opens its window.
        /// </summary>
        public static Window Start() => UiThread.Invoke(() =>
        {
            MauiApp mauiApp = MauiProgram.CreateMauiApp();
            var application = mauiApp.Services.GetRequiredService<IApplication>();
            var context = new MauiContext(mauiApp.Services);
            var window = (Window)application.CreateWindow(new ActivationState(context));
            var windowHandler = new StandInWindowHandler();
            windowHandler.SetMauiContext(context);
            window.Handler = windowHandler;
            ((Application)application).PageAppearing += (sender, page) => ShowPage(page, context);
            return window;
        });

        /// <summary>
        /// Installs the platform, with the app's files in the folder.
        /// </summary>
        public static void Install(string folder)
        {
            DispatcherProvider.SetCurrent(new StandInDispatcherProvider(UiThread));
            var fileSystem = new StandInFileSystem(folder);
            var info = Info;
            SetInternal(typeof(FileSystem), "SetCurrent", fileSystem);
            SetInternal(typeof(Preferences), "SetDefault", new StandInStore(Path.Combine(fileSystem.AppDataDirectory, "preferences.json")));
            SetInternal(typeof(SecureStorage), "SetDefault", new StandInStore(Path.Combine(fileSystem.AppDataDirectory, "securestorage.json")));
            SetInternal(typeof(Connectivity), "SetCurrent", new StandInConnectivity());
            SetInternal(typeof(AppInfo), "SetCurrent", info);
            SetInternal(typeof(DeviceInfo), "SetCurrent", info);
            SetInternal(typeof(DeviceDisplay), "SetCurrent", Device);
            SetInternal(typeof(Browser), "SetDefault", Device);
            SetInternal(typeof(Launcher), "SetDefault", Device);
            SetInternal(typeof(Email), "SetDefault", Device);
            SetInternal(typeof(PhoneDialer), "SetDefault", Device);
            SetInternal(typeof(Clipboard), "SetDefault", Device);
            SetInternal(typeof(MediaPicker), "SetDefault", Device);
            SetInternal(typeof(FilePicker), "SetDefault", Device);
            StandInMaui.Install();
            DependencyService.Register<IFontNamedSizeService, StandInFontNamedSizeService>();
            typeof(MainThread).GetMethod("SetCustomImplementation", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { (Func<bool>)(() => UiThread.IsCurrent), (Action<Action>)(action => UiThread.Post(_ => action(), null)) });
            MauiProgram.PlatformServices = services => services
                .AddSingleton<IPlatformUtilities, StandInPlatformUtilities>()
                .AddSingleton<IGoogleAnalytics, StandInGoogleAnalytics>()
                .AddSingleton<IAppPermissionService, StandInAppPermissionService>();
        }

        /// <summary>
        /// Gives each web view of a page that appears its handler, and each carousel the item it shows, as the
        /// phone does when it shows the page.
        /// </summary>
        private static void ShowPage(Page page, IMauiContext context)
        {
            foreach (CarouselView carousel in page.GetVisualTreeDescendants().OfType<CarouselView>().Where(carousel => carousel.CurrentItem == null))
            {
                ShowCurrentItems(carousel);
                carousel.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == nameof(CarouselView.ItemsSource))
                    {
                        ShowCurrentItems(carousel);
                    }
                    else if (e.PropertyName == nameof(CarouselView.Position))
                    {
                        ShowCurrentItem(carousel, carousel.Position);
                    }
                };
            }

            foreach (WebView webView in page.GetVisualTreeDescendants().OfType<WebView>().Where(view => view.Handler == null))
            {
                var handler = new StandInWebViewHandler();
                handler.SetMauiContext(context);
                webView.Handler = handler;
            }
        }

        /// <summary>
        /// Shows the carousel's item now and whenever its items change: the last one when items are added to a
        /// carousel that keeps its last item in view.
        /// </summary>
        private static void ShowCurrentItems(CarouselView carousel)
        {
            ShowCurrentItem(carousel, carousel.Position);
            if (carousel.ItemsSource is INotifyCollectionChanged items)
            {
                items.CollectionChanged += (sender, e) => ShowCurrentItem(carousel,
                    e.Action == NotifyCollectionChangedAction.Add && carousel.ItemsUpdatingScrollMode == ItemsUpdatingScrollMode.KeepLastItemInView ? int.MaxValue : carousel.Position);
            }
        }

        /// <summary>
        /// Shows the item at the position, or the last one, as the carousel's current item and position.
        /// </summary>
        private static void ShowCurrentItem(CarouselView carousel, int position)
        {
            List<object> items = carousel.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            if (items.Count > 0)
            {
                position = Math.Clamp(position, 0, items.Count - 1);
                if (carousel.CurrentItem != items[position])
                {
                    carousel.CurrentItem = items[position];
                }

                carousel.Position = position;
            }
        }

        private static void SetInternal(Type essential, string method, object implementation)
        {
            essential.GetMethod(method, BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new[] { implementation });
        }
    }
}
