using Android.Content;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Views;
using Android.Views.Accessibility;
using Android.Views.InputMethods;
using Android.Webkit;
using Android.Widget;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using AndroidX.Core.Content.PM;
using Java.IO;
using NordaVo.Droid.Renderers;
using NordaVo.Utility;
using Plugin.CurrentActivity;
using Xamarin.Forms.Platform.Android;
using ApplicationClass = Android.App.Application;
using Environment = System.Environment;
using Xamarin.Essentials;
using AndroidX.Browser.CustomTabs;
using Xamarin.Forms;
using System.Threading.Tasks;

namespace NordaVo.Droid.Platform
{
    /// <summary>
    /// class created to perform specific platform related functionalities
    /// </summary>
    public class Utilities : IUtilities
    {
        /// <summary>
        /// get current activity context
        /// </summary>
        public static Context CurrentContext
        {
            get
            {
                return CrossCurrentActivity.Current.Activity;
            }
        }

        /// <summary>
        /// get app package name
        /// </summary>
        /// <returns></returns>
        public string GetAppPackageName()
        {
            return CurrentContext.PackageName;
        }

        /// <summary>
        /// method to get app build version
        /// </summary>
        /// <returns></returns>
        public string GetAppBuildVersion()
        {
            return CurrentContext.PackageManager.GetPackageInfo(CurrentContext.PackageName, 0).VersionName;
        }

        /// <summary>
        /// method to get app build number
        /// </summary>
        /// <returns></returns>
        public string GetAppBuildNumber()
        {
            return CurrentContext.PackageManager.GetPackageInfo(CurrentContext.PackageName, 0).VersionCode.ToString();
        }

        /// <summary>
        /// method to get device language
        /// </summary>
        /// <returns></returns>
        public string GetDeviceLanguage()
        {
            return Android.Content.Res.Resources.System.Configuration.Locale.DisplayLanguage;
        }

        /// <summary>
        /// method to get device country
        /// </summary>
        /// <returns></returns>
        public string GetDeviceCountry()
        {
            return Android.Content.Res.Resources.System.Configuration.Locale.DisplayCountry;
        }

        /// <summary>
        /// check if device on main trhead
        /// </summary>
        /// <returns></returns>
        public bool IsMainThread()
        {
            // This relies on the managed UI thread having id 1.
            return System.Threading.Thread.CurrentThread.ManagedThreadId == 1;
        }

        /// <summary>
        /// check the device internet connection status
        /// </summary>
        /// <returns></returns>
        public bool IsNetworkAvailable()
        {
            try
            {

                // The check uses the deprecated ActiveNetworkInfo. Any error is reported as no
                // network.
                if (CurrentContext.GetSystemService("connectivity") is Android.Net.ConnectivityManager cm)
                {
                    using (var networkInfo = cm.ActiveNetworkInfo)
                    {
                        return networkInfo != null && networkInfo.IsConnected;
                    }
                }
            }
            catch (System.Exception ex)
            {
                //ignore
            }

            return false;
        }

        /// <summary>
        /// get database file path
        /// </summary>
        /// <returns></returns>
        public string GetDatabaseFilePath()
        {
            return Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);
        }
        /// <summary>
        /// method to register for azure fcm push notifications
        /// </summary>
        public void RegisterForPushNotifications()
        {
        }

        /// <summary>
        /// method to close current keyboard
        /// </summary>
        public void DismissKeyboard()
        {
            if (CurrentContext.GetSystemService(Context.InputMethodService) is InputMethodManager inputManager)
            {
                // The current context is assumed to be an Activity. With no focused view the token
                // is null.
                var activity = (Android.App.Activity)CurrentContext;
                var token = activity.CurrentFocus?.WindowToken;
                inputManager.HideSoftInputFromWindow(token, HideSoftInputFlags.None);
                // Clearing focus stops the keyboard from reopening on the field that had focus.
                activity.Window.DecorView.ClearFocus();
            }
        }

        /// <summary>
        /// navigate user to device settings
        /// </summary>
        public void OpenDeviceSettings()
        {
            CurrentContext.StartActivity(new Intent(Android.Provider.Settings.ActionSecuritySettings));
        }

        /// <summary>
        /// invoke android email client installed app to send email for sharing app
        /// </summary>
        /// <param name="toAddress"></param>
        /// <param name="subject"></param>
        /// <param name="body"></param>
        public void InvokeEmailClient(string toAddress, string subject = "", string body = "")
        {
            try
            {

                var emailIntent = new Intent(Intent.ActionSend);
                // The rfc822 type narrows the chooser to e-mail apps. A missing handler is
                // swallowed.
                emailIntent.SetType("message/rfc822");

                emailIntent.PutExtra(Intent.ExtraEmail,
                    new[] { toAddress });
                emailIntent.PutExtra(Intent.ExtraSubject, subject);
                emailIntent.PutExtra(Intent.ExtraText, body);

                CurrentContext.StartActivity(emailIntent);
            }
            catch(System.Exception ex) 
            {
                //ignore
            }
        }

        /// <summary>
        /// open phone dial screen to  make a call
        /// </summary>
        /// <param name="number"></param>
        public void MakePhoneCall(string name, string number)
        {
            try
            {
                // ActionDial only opens the dialer with the number filled in. It does not need the
                // call permission.
                var callIntent = new Intent(Intent.ActionDial, Uri.Parse($"tel:{number}"));
                CurrentContext.StartActivity(callIntent);
            }
            catch
            {
                //ignore
            }
        }

        /// <summary>
        /// display device level toast message
        /// </summary>
        /// <param name="message"></param>
        public void DisplayToastMessage(string message)
        {
            Toast.MakeText(CurrentContext, message, ToastLength.Short).Show();
        }

        /// <summary>
        /// remove web cookies
        /// </summary>
        public void ClearCookies()
        {
            CookieManager.Instance.RemoveAllCookie();
        }

        /// <summary>
        /// Returns "permissionrequest" instead of a path while storage permission is still pending.
        /// Callers must retry once permission is granted.
        /// </summary>
        public string SavePdf(System.IO.MemoryStream fileStream, string fileName)
        {
            if (RequestFilePermission())
            {
                return "permissionrequest";
            }
            
            var file = GetPdfFileLocation(fileName);

            // An existing file with the same name is replaced.
            if (file.Exists())
            {
                file.Delete();
            }

            var outputStream = new FileOutputStream(file);
            outputStream.Write(fileStream.ToArray());
            outputStream.Flush();
            outputStream.Close();

            return file.Path;
        }

        public Task SharePdf(string title, string fileName)
        {
            if (RequestFilePermission())
            {
                return Task.FromResult(false);
            }
            
            var context = ApplicationClass.Context;
            var file = GetPdfFileLocation(fileName);
            // The authority must match the FileProvider declared in the manifest, which is package
            // name plus ".fileprovider".
            var contentUri = FileProvider.GetUriForFile(context, context.ApplicationContext.PackageName + ".fileprovider", file);

            var mimeType = "application/pdf";
            var intent = new Intent(Intent.ActionSend);
            intent.PutExtra(Intent.ExtraStream, contentUri);
            intent.PutExtra(Intent.ExtraText, string.Empty);
            intent.PutExtra(Intent.ExtraSubject, string.Empty);
            intent.SetType(mimeType);

            // The chooser grants read permission on the content URI so the receiving app can open
            // the file.
            StartActivity(intent, title);

            return Task.FromResult(true);
        }
        
        public void RemovePdfFiles()
        {
            Helpers.RemovePdfFiles($"{ApplicationClass.Context.FilesDir.AbsolutePath}/PdfDocs");
        }

        /// <summary>
        /// Returns true when a permission request was started, meaning the caller should stop. From
        /// Android 13 on, no request is made.
        /// </summary>
        public bool RequestFilePermission()
        {
            var context = ApplicationClass.Context;

            //versions 12 and lower request read/write storage permissions
            if (DeviceInfo.Version.Major < 13)
            {
                if (ContextCompat.CheckSelfPermission(context, Android.Manifest.Permission.ReadExternalStorage) != Android.Content.PM.Permission.Granted ||
                    ContextCompat.CheckSelfPermission(context, Android.Manifest.Permission.WriteExternalStorage) != Android.Content.PM.Permission.Granted)
                {
                    RequestPermission();
                    return true;
                }
            }

            return false;
        }

        private void RequestPermission()
        {
            ActivityCompat.RequestPermissions((Android.App.Activity)CurrentContext, new string[] { Android.Manifest.Permission.ReadExternalStorage, Android.Manifest.Permission.WriteExternalStorage }, 0);
        }

        private File GetPdfFileLocation(string fileName)
        {
            // This is the same directory that the PDF viewer's /file/PdfDocs path and
            // RemovePdfFiles use.
            var dirPath = new File($"{ApplicationClass.Context.FilesDir.AbsolutePath}/PdfDocs");
            if(!dirPath.Exists())
            {
                // Mkdir creates only the last directory level. FilesDir always exists, so that is
                // enough here.
                dirPath.Mkdir();
            }
            var storagePath = new File(dirPath, fileName);
            return storagePath;
        }

        /// <summary>
        /// opens the chooser for the given intent
        /// </summary>
        /// <param name="intent"></param>
        /// <param name="title"></param>
        private static void StartActivity(Intent intent, string title = null)
        {
            var chooserIntent = Intent.CreateChooser(intent, title ?? string.Empty);
            chooserIntent.AddFlags(ActivityFlags.GrantReadUriPermission);
            chooserIntent.AddFlags(ActivityFlags.ClearTop);
            // NewTask allows starting from a non-Activity context.
            chooserIntent.AddFlags(ActivityFlags.NewTask);
            CurrentContext.StartActivity(chooserIntent);
        }

        /// <summary>
        /// method to open app shared url in custom tabs used for user authentication and authorization.
        /// </summary>
        /// <param name="url"></param>
        public void OpenCustomTab(string url)
        {
            CustomTabsIntent.Builder builder = new CustomTabsIntent.Builder();
            builder.SetToolbarColor(Xamarin.Forms.Color.FromRgb(61, 155, 53).ToAndroid());                      

            builder.Build().LaunchUrl(CurrentContext, Android.Net.Uri.Parse(url));
        }

        public void SetAccessibilityFocus(Xamarin.Forms.View view)
        {
            // The existing renderer of the view is used, so the event is sent from the view
            // already on screen.
            var rendererView = Xamarin.Forms.Platform.Android.Platform.GetRenderer(view);
            rendererView?.View?.SendAccessibilityEvent(Android.Views.Accessibility.EventTypes.ViewAccessibilityFocused);
        }

        public void AnnounceAccessibility(string speakText)
        {
            var manager = (AccessibilityManager)ApplicationClass.Context.GetSystemService(Context.AccessibilityService);

            // The announcement is skipped only when both accessibility and touch exploration are
            // off.
            if (! manager.IsEnabled && ! manager.IsTouchExplorationEnabled) return;

            var ev = AccessibilityEvent.Obtain();
            ev.EventType = EventTypes.Announcement;
            ev.Text.Add(new Java.Lang.String(speakText));
            manager.SendAccessibilityEvent(ev);
        }

        public void UpdateNotificationBadgeNumber(int countToBeDecreased, bool clearAll = false)
        {
        }
    }
}
