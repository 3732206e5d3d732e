/*
 * Launcher activity that asks Firebase Dynamic Links for a link in the launching intent, stores
 * any non-blank "deepLink" extra in BusinessFacade.EncryptedDeepLink, then starts MainActivity.
 * Because of NoHistory, it leaves the back stack once it is no longer visible.
 */
using Android.App;
using Android.Content.PM;
using NordaVo.Business;
using NordaVo.Droid.Platform;
using Android.OS;
using Android.App.Roles;
using Android.Content;
using Firebase.DynamicLinks;
using Firebase;
using Android.Gms.Extensions;
using Android.Gms.Tasks;
using NordaVo.Utility;

namespace NordaVo.Droid
{
    /// <summary>
    /// Splash activity.
    /// </summary>
    [Activity(Label = "MELLELIA Agents", Icon = "@mipmap/icon", LaunchMode = LaunchMode.SingleTask, MainLauncher = true, NoHistory = true, Theme = "@style/Theme.Splash", Exported = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation, ScreenOrientation = ScreenOrientation.Portrait)]
    public class SplashActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // The listeners run asynchronously, so MainActivity is usually already started when
            // DynamicLinkSuccessListener decrypts the link's query and navigates; failures are
            // ignored.
            Firebase.DynamicLinks.FirebaseDynamicLinks.Instance.GetDynamicLink(this.Intent)
                .AddOnSuccessListener(this, new DynamicLinkSuccessListener()).AddOnFailureListener(this, new DynamicLinkFailureListener());

            if (Intent.Extras != null && Intent.HasExtra("deepLink"))
            {
                var parameters = Intent.GetStringExtra("deepLink");

                if (!string.IsNullOrWhiteSpace(parameters))
                {
                    BusinessFacade.Instance.EncryptedDeepLink = parameters;
                }
               
            }

            StartActivity(typeof(MainActivity));
        }

        /// <summary>
        /// With SingleTask, a relaunch while this instance exists arrives here instead of OnCreate,
        /// and only the dynamic link lookup is repeated.
        /// </summary>
        protected override void OnNewIntent(Intent intent)
        {
            Firebase.DynamicLinks.FirebaseDynamicLinks.Instance.GetDynamicLink(intent)
                  .AddOnSuccessListener(this, new DynamicLinkSuccessListener()).AddOnFailureListener(this, new DynamicLinkFailureListener());
            base.OnNewIntent(intent);
        }
    }
}
