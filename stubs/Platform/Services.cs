// Stand-in for the phone's own services: what it cannot do here (open a browser, dial, send an email,
// show a toast, report to analytics) it writes down in Actions; files, the clipboard and PDFs are real.
using System.Net;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Media;
using Microsoft.Maui.Storage;
using NordaVo.Utilities;

namespace NordaVo.Platform
{
    /// <summary>
    /// The phone's browser, launcher, email, dialler, clipboard, photo and file pickers and screen.
    /// </summary>
    public class StandInDevice : IBrowser, ILauncher, IEmail, IPhoneDialer, IClipboard, IMediaPicker, IFilePicker, IDeviceDisplay
    {
        private string clipboardText;

        public Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options) => Record($"browser {uri}");

        public Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(true);

        public Task<bool> OpenAsync(Uri uri) => Record($"launch {uri}");

        public Task<bool> OpenAsync(OpenFileRequest request) => Record($"open {request.File.FullPath}");

        public Task<bool> TryOpenAsync(Uri uri) => OpenAsync(uri);

        public bool IsComposeSupported => true;

        public Task ComposeAsync(EmailMessage message) => Record($"email {string.Join(",", message.To ?? new List<string>())} {message.Subject}");

        public bool IsSupported => true;

        public void Open(string number) => Record($"dial {number}");

        public bool HasText => clipboardText != null;

        public Task SetTextAsync(string text)
        {
            clipboardText = text;
            ClipboardContentChanged?.Invoke(this, EventArgs.Empty);
            return Task.CompletedTask;
        }

        public Task<string> GetTextAsync() => Task.FromResult(clipboardText);

        public event EventHandler<EventArgs> ClipboardContentChanged;

        public bool IsCaptureSupported => true;

        public Task<FileResult> PickPhotoAsync(MediaPickerOptions options) => Pick();

        public Task<List<FileResult>> PickPhotosAsync(MediaPickerOptions options) => PickMany();

        public Task<FileResult> CapturePhotoAsync(MediaPickerOptions options) => Pick();

        public Task<FileResult> PickVideoAsync(MediaPickerOptions options) => Pick();

        public Task<List<FileResult>> PickVideosAsync(MediaPickerOptions options) => PickMany();

        public Task<FileResult> CaptureVideoAsync(MediaPickerOptions options) => Pick();

        public Task<FileResult> PickAsync(PickOptions options) => Pick();

        public async Task<IEnumerable<FileResult>> PickMultipleAsync(PickOptions options) => await PickMany();

        public bool KeepScreenOn { get; set; }

        /// <summary>
        /// A phone screen of 390 by 844 units at three pixels a unit.
        /// </summary>
        public DisplayInfo MainDisplayInfo { get; } = new DisplayInfo(1170, 2532, 3, DisplayOrientation.Portrait, DisplayRotation.Rotation0);

        public event EventHandler<DisplayInfoChangedEventArgs> MainDisplayInfoChanged { add { } remove { } }

        /// <summary>
        /// The file the person picks or photographs next, if any; none means they cancel.
        /// </summary>
        public string NextFile { get; set; }

        /// <summary>
        /// The button the person taps on the next action sheet; none means they cancel.
        /// </summary>
        public string NextChoice { get; set; }

        private Task<FileResult> Pick() => Task.FromResult(NextFile == null ? null : new FileResult(NextFile));

        private async Task<List<FileResult>> PickMany() => await Pick() is FileResult file ? new List<FileResult> { file } : new List<FileResult>();

        internal static Task<bool> Record(string action)
        {
            PlatformHost.Actions.Add(action);
            return Task.FromResult(true);
        }
    }

    /// <summary>
    /// The platform services of the app: PDFs are saved under the cache folder.
    /// </summary>
    public class StandInPlatformUtilities : IPlatformUtilities
    {
        public void MakePhoneCall(string name, string number) => PlatformHost.Actions.Add($"dial {number}");

        public void DisplayToastMessage(string message) => PlatformHost.Actions.Add($"toast {message}");

        public void ClearCookies() => PlatformHost.Actions.Add("clear cookies");

        public void UpdateNotificationBadgeNumber(int countToBeDecreased, bool clearAll = false) => PlatformHost.Actions.Add($"badge -{(clearAll ? "all" : countToBeDecreased)}");

        public string GetPdfUrl(string fileName) => new Uri(GetPdfFileLocation(fileName)).AbsoluteUri;

        public string GetPdfFileLocation(string fileName = "")
        {
            string folder = Directory.CreateDirectory(Path.Combine(FileSystem.CacheDirectory, "pdf")).FullName;
            return string.IsNullOrWhiteSpace(fileName) ? folder : Path.Combine(folder, WebUtility.UrlEncode(fileName));
        }

        public string SavePdf(MemoryStream fileStream, string fileName)
        {
            string path = GetPdfFileLocation(fileName);
            File.WriteAllBytes(path, fileStream.ToArray());
            return path;
        }

        public void SharePdf(string title, string fileName) => PlatformHost.Actions.Add($"share {title} {GetPdfFileLocation(fileName)}");
    }

    /// <summary>
    /// The device's permission prompts: the person allows the camera and the storage.
    /// </summary>
    public class StandInAppPermissionService : IAppPermissionService
    {
        public Task<bool> CheckCameraPermissionAsync() => StandInDevice.Record("permission camera");

        public Task<bool> CheckStoragePermissionAsync() => StandInDevice.Record("permission storage");
    }

    /// <summary>
    /// Analytics: the screens, events and exceptions reported.
    /// </summary>
    public class StandInGoogleAnalytics : IGoogleAnalytics
    {
        public void InitAnalytics(string trackingID) => PlatformHost.Actions.Add("analytics start");

        public void LogScreens(string screenName, string trackingID) => PlatformHost.Actions.Add($"screen {screenName}");

        public void LogEvents(string action, string category, string label, long value, string trackingID) => PlatformHost.Actions.Add($"event {action} {category} {label}");

        public void LogExceptions(string description, string trackingID) => PlatformHost.Actions.Add($"exception {description}");
    }
}
