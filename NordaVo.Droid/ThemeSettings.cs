/*
 * Makes the status bar transparent and lets activity content draw beneath it, choosing the method
 * by Android API level. API 19–20 get the translucent-status window flag; 19 and up get stable
 * fullscreen layout flags; 21 and up clear the translucent flag again and set a transparent status
 * bar color. SetWindowFlag is the helper that adds or removes window flags.
 */
using System;
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Views;

namespace NordaVo.Droid
{
    public static class ThemeSettings
    {
        public static void SetStatusBarColor(Activity activity)
        {
            // Change the status bar color based on the Android version
            if ((int)Build.VERSION.SdkInt >= 19 && (int)Build.VERSION.SdkInt < 21)
            {
                ThemeSettings.SetWindowFlag(activity, WindowManagerFlags.TranslucentStatus, true);
            }
            if ((int)Build.VERSION.SdkInt >= 19)
            {
                activity.Window.DecorView.SystemUiVisibility = (StatusBarVisibility)(SystemUiFlags.LayoutStable | SystemUiFlags.LayoutFullscreen);
            }
            if ((int)Build.VERSION.SdkInt >= 21)
            {
                ThemeSettings.SetWindowFlag(activity, WindowManagerFlags.TranslucentStatus, false);
                activity.Window.SetStatusBarColor(Color.Transparent);
            }
        }

        public static void SetWindowFlag(Activity activity, WindowManagerFlags flags, bool addFlag)
        {
            WindowManagerLayoutParams winParams = activity.Window.Attributes;
            if (addFlag)
            {
                winParams.Flags |= flags;
            }
            else
            {
                // Clears only the given bits, so other window flags set earlier stay intact.
                winParams.Flags &= ~flags;
            }
            activity.Window.Attributes.Flags = winParams.Flags;
        }
    }
}
