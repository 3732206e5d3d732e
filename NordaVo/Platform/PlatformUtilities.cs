/*
 * Android implementation of IPlatformUtilities covering locale lookup, the app files folder,
 * dialing, toasts, cookie clearing, Custom Tabs, PDF storage and sharing, and accessibility
 * announcements. Methods that open UI use CurrentContext, the current MAUI activity, so they need
 * an activity on screen. Every PDF path points into a "PdfDocs" folder under the app's internal
 * files directory, which is created when needed. File names are URL-encoded, so SavePdf, GetPdfUrl
 * and SharePdf reach the same file only when given the same name.
 */
using Android.Content;
using Android.Net;
using Android.Webkit;
using AndroidX.Browser.CustomTabs;
using AndroidX.Core.Content;
using Java.IO;
using Microsoft.Maui.ApplicationModel;
using System.Net;
using AndroidX.Core.App;
using Intent = Android.Content.Intent;
using Application = Android.App.Application;
using Uri = Android.Net.Uri;
using File = Java.IO.File;
using NordaVo.Utilities;
using IPlatformUtilities = NordaVo.Utilities.IPlatformUtilities;
using Microsoft.Maui.Platform;
using AndroidX.AppCompat.Widget;
using AndroidX.Activity;
using AndroidX.AppCompat.View;
using AndroidX.AppCompat.App;
using Android.OS;

namespace NordaVo.Platform;

public class PlatformUtilities : IPlatformUtilities
{ 
    public string GetDeviceLanguage()
    {
        // Reads the first entry of the system locale list; DisplayLanguage and DisplayCountry give
        // names in the default locale, such as "English".
        return Android.Content.Res.Resources.System.Configuration.Locales.Get(0).DisplayLanguage!;
    }

    public string GetDeviceCountry()
    {
        return Android.Content.Res.Resources.System.Configuration.Locales.Get(0).DisplayCountry!;
    }

    public string GetAppDataFolderPath()
    {
        return Android.App.Application.Context.FilesDir!.AbsolutePath;
    }

    // There is no need for registering for push notifications on android. This is handled in MainActivity.
    public void RegisterForPushNotifications()
    {
    }

    public void MakePhoneCall(string name, string number)
    {
        try
        {
            // ActionDial opens the dialer with the number filled in and does not place the call,
            // so no call permission is needed.
            var intent = new Intent(Intent.ActionDial, Uri.Parse($"tel:{number}"));
            CurrentContext.StartActivity(intent);
        }
        catch (Exception e)
        {
            DependencyProvider.Instance.GetInstance<IAppLogService>().LogError(e);
        }
    }

    public void DisplayToastMessage(string message)
    {
        Android.Widget.Toast.MakeText(CurrentContext, message, Android.Widget.ToastLength.Short)!.Show();
    }

    /// <summary>
    /// When you reset password in Auth0 / Change Device from backend, it uses WebAuthenticator with cookies support.
    /// So we need to manually clear those cookies before entering credentials again, Otherwise it will take the same user again.
    /// </summary>
    public void ClearCookies()
    {
        CookieManager.Instance!.RemoveAllCookies(null);
    }

    public void OpenCustomTab(string url)
    {
        var customTabColorSchemeParams = new CustomTabColorSchemeParams.Builder()
                                                                        .SetToolbarColor(Color.FromRgb(61, 155, 53).ToPlatform())
                                                                        .Build();

        // Only the color scheme that matches the app's current theme gets the toolbar color; the
        // other scheme keeps the browser defaults.
        var theme = Microsoft.Maui.Controls.Application.Current!.RequestedTheme is AppTheme.Light ? CustomTabsIntent.ColorSchemeLight : CustomTabsIntent.ColorSchemeDark;

        var customTabColorSchemes = new CustomTabsIntent.Builder().SetColorSchemeParams(theme, customTabColorSchemeParams)
                                                                  .Build();

        customTabColorSchemes.LaunchUrl(CurrentContext, Uri.Parse(url));
    }

    public void UpdateNotificationBadgeNumber(int countToBeDecreased, bool clearAll = false)
    {
    }

    #region PDF Handling

    public string GetPdfUrl(string fileName)
    {
        var file = Android.Net.Uri.FromFile(GetPdfFile(fileName));
        return string.Format("file:///android_asset/pdfjs/web/viewer.html?file={0}", file);
    }

    public string GetPdfFileLocation(string fileName = "")
    {
        File pdFFolder = new File(GetAppDataFolderPath(), "PdfDocs");
        if (!pdFFolder.Exists())
        {
            pdFFolder.Mkdir();
        }

        // A null, empty or whitespace name returns the folder itself; any other name is
        // URL-encoded the same way GetPdfFile does it, so both point at one file.
        return string.IsNullOrWhiteSpace(fileName)
                ? pdFFolder.Path
                : Path.Combine(pdFFolder.Path, WebUtility.UrlEncode(fileName));
    }

    public string SavePdf(MemoryStream fileStream, string fileName)
    {
        // An existing file with the same encoded name is deleted first, so saving always replaces
        // it.
        var file = GetPdfFile(fileName);
        if (file.Exists())
        {
            file.Delete();
        }

        var stream = new FileOutputStream(file);
        // ToArray copies the whole MemoryStream content whatever its Position, so the caller need
        // not rewind the stream.
        stream.Write(fileStream.ToArray());
        stream.Flush();
        stream.Close();

        return file.Path;
    }

    public void SharePdf(string title, string fileName)
    {
        var context = Application.Context;
        var file = GetPdfFile(fileName);

        // FileProvider turns the private file into a content URI, and the authority
        // "<package>.fileprovider" must match a provider declared for the app or GetUriForFile
        // throws.
        var uri = FileProvider.GetUriForFile(context,
            context.ApplicationContext!.PackageName + ".fileprovider", file);

        var type = "application/pdf";

        var intent = new Intent(Intent.ActionSend);
        intent.PutExtra(Intent.ExtraStream, uri);
        intent.PutExtra(Intent.ExtraText, string.Empty);
        intent.PutExtra(Intent.ExtraSubject, string.Empty);
        intent.SetType(type);

        StartActivity(intent, title);
    }
    #endregion PDF Handling

    #region AccessibilityFocus

    public void SetAccessibilityFocus(View view)
    {
        // Not required in case of Android
    }

    public void AnnounceAccessibility(string speakText)
    {
        var manager = (Android.Views.Accessibility.AccessibilityManager)Android.App.Application.Context.GetSystemService(Android.App.Application.AccessibilityService)!;

        // Announcements are sent only when accessibility or touch exploration is on; otherwise the
        // call returns without speaking.
        if (!manager.IsEnabled && !manager.IsTouchExplorationEnabled)
        {
            return;
        }

        var e = Android.Views.Accessibility.AccessibilityEvent.Obtain();
        e.EventType = Android.Views.Accessibility.EventTypes.Announcement;
        e.Text.Add(new Java.Lang.String(speakText));
        manager.SendAccessibilityEvent(e);
    }
    #endregion AccessibilityFocus

    #region Private Methods
    private File GetPdfFile(string fileName)
    {
        File pdFFolder = new File(GetAppDataFolderPath(), "PdfDocs");
        if (!pdFFolder.Exists())
        {
            pdFFolder.Mkdir();
        }

        return new File(pdFFolder, WebUtility.UrlEncode(fileName));
    }

    private static void StartActivity(Intent intent, string? title = null)
    {
        var chooserIntent = Intent.CreateChooser(intent, title ?? string.Empty);
        // The read grant on the chooser lets whichever app the user picks open the content URI
        // passed by SharePdf.
        chooserIntent!.AddFlags(ActivityFlags.GrantReadUriPermission);
        // AddFlags keeps the read grant set alongside ClearTop and NewTask.
        chooserIntent!.AddFlags(ActivityFlags.ClearTop);
        chooserIntent!.AddFlags(ActivityFlags.NewTask);

        CurrentContext.StartActivity(chooserIntent);
    }
    #endregion

    #region public Static Methods
    /// <summary>
    /// The null-forgiving operator only quiets the compiler; when there is no current activity,
    /// callers get null.
    /// </summary>
    public static Context CurrentContext => Microsoft.Maui.ApplicationModel.Platform.CurrentActivity!;
    #endregion
}
