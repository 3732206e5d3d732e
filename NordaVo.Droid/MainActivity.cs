/*
 * Hosts the Xamarin.Forms app on Android and routes incoming links into it. OnCreate initializes
 * the platform libraries, records the screen size in density-independent units, creates the
 * notification channel, then loads App and consumes any pending deep link. OnNewIntent handles
 * later intents while the activity stays on top: it stores a "deepLink" extra on
 * BusinessFacade.Instance.EncryptedDeepLink, which NavigateToNotification reads, clears and turns
 * into an in-app navigation. Firebase Dynamic Links are resolved on both paths through separate
 * success and failure listeners.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using AndroidX.Core.Content;
using Auth0.OidcClient;
using Firebase.DynamicLinks;
using IdentityModel.OidcClient;
using NordaVo.Business;
using NordaVo.Droid.Platform;
using NordaVo.Model.Security;
using NordaVo.Utility;
using Plugin.CurrentActivity;
using Plugin.Fingerprint;
using Xamarin.Essentials;

namespace NordaVo.Droid
{
    /// <summary>
    /// SingleTop sends a link tapped while this activity is on top to OnNewIntent instead of
    /// starting a new instance. The filter accepts https links on nordavo.page.link.
    /// </summary>
    [Activity(Label = "MELLELIA Agents", Icon = "@mipmap/icon", RoundIcon = "@mipmap/icon_round", 
        Exported = true, 
        Theme = "@style/Theme.Main", MainLauncher = false, LaunchMode = LaunchMode.SingleTop,
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation, ScreenOrientation = ScreenOrientation.Portrait)]
    [IntentFilter(actions: new[] { Android.Content.Intent.ActionView },
        Categories = new[] { Android.Content.Intent.CategoryDefault, Android.Content.Intent.CategoryBrowsable },
        DataScheme = "https", DataHost = "nordavo.page.link")]
    public class MainActivity : Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        internal static Auth0Client Auth0Client;
        internal static AuthorizeState AuthorizeState;
        // Used as both the channel id and its user-visible name in CreateNotificationChannel.
        internal static readonly string CHANNEL_ID = "MELLELIAPushNotificationChannel";

        protected override async void OnCreate(Bundle savedInstanceState)
        {
            // Assigned before base.OnCreate so the Forms activity picks up these layouts when it
            // sets itself up.
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;

            base.OnCreate(savedInstanceState);
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);
            CrossCurrentActivity.Current.Activity = this;
            // The fingerprint plugin gets its activity through this resolver whenever it needs
            // one, so it sees the activity stored just above.
            CrossFingerprint.SetCurrentActivityResolver(() => CrossCurrentActivity.Current.Activity);

            // Resolves any dynamic link carried by the launch intent; passing this ties both
            // listeners to the activity's lifecycle.
            FirebaseDynamicLinks.Instance.GetDynamicLink(Intent)
                .AddOnSuccessListener(this, new DynamicLinkSuccessListener())
                .AddOnFailureListener(this, new DynamicLinkFailureListener());

            // Dividing pixels by density gives dp, and the cast truncates: 1080 px at density
            // 2.625 gives 411.
            App.ScreenWidth = (int)(Resources.DisplayMetrics.WidthPixels / Resources.DisplayMetrics.Density);
            App.ScreenHeight = (int)(Resources.DisplayMetrics.HeightPixels / Resources.DisplayMetrics.Density);

            CreateNotificationChannel();

            LoadApplication(new App());
            // Runs only after LoadApplication because it navigates inside App; it returns at once
            // when no link is pending.
            await NavigateToNotification();
        }

        void CreateNotificationChannel()
        {
            // Notification channels exist only from Android 8.0 (O), so older versions skip
            // creating one.
            if (Build.VERSION.SdkInt < BuildVersionCodes.O)
                return;

            var channel = new NotificationChannel(CHANNEL_ID, CHANNEL_ID, NotificationImportance.Default)
            {
                Description = string.Empty
            };

            var notificationManager = (NotificationManager)GetSystemService(NotificationService);
            notificationManager.CreateNotificationChannel(channel);
        }

        protected override async void OnNewIntent(Intent intent)
        {
            // Same resolution as in OnCreate, but for the new intent rather than the one the
            // activity started with.
            FirebaseDynamicLinks.Instance.GetDynamicLink(intent)
                .AddOnSuccessListener(this, new DynamicLinkSuccessListener())
                .AddOnFailureListener(this, new DynamicLinkFailureListener());

            // A blank extra is ignored, leaving any link already stored in place.
            if (intent.Extras != null && intent.HasExtra("deepLink"))
            {
                var stringValue = intent.GetStringExtra("deepLink");
                if (!string.IsNullOrWhiteSpace(stringValue))
                {
                    BusinessFacade.Instance.EncryptedDeepLink = stringValue;
                }
            }

            await NavigateToNotification();

            base.OnNewIntent(intent);
        }

        internal static async Task NavigateToNotification()
        {
            if (BusinessFacade.Instance.EncryptedDeepLink == null)
                return; // Nothing to see here

            var notificationGuid = BusinessFacade.Instance.EncryptedDeepLink;
            BusinessFacade.Instance.EncryptedDeepLink = null; // Set it to null so that we don't handle the same notification GUID a second time

            // An empty or whitespace value opens the generic push notification page; any other
            // value is decrypted and appended as the query of the newbusiness link.
            if (string.IsNullOrWhiteSpace(notificationGuid))
            {
                await App.NavigateToDeepLink("pushnotification");
            }
            else
            {
                await App.NavigateToDeepLink("newbusiness?" + notificationGuid.Decrypt(false));
            }
        }

		public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
		{
			// On Android 13 and later, every result entry for read or write external storage is
			// overwritten with Granted before the results reach Xamarin.Essentials and the base
			// class.
			if (DeviceInfo.Version.Major >= 13)
			{
				if (permissions.Any(p => p.Equals(Manifest.Permission.ReadExternalStorage)) ||
					permissions.Any(p => p.Equals(Manifest.Permission.WriteExternalStorage)))
				{
					int index = Array.IndexOf(permissions, Manifest.Permission.ReadExternalStorage);
					// Contains guards the write below, since IndexOf returns -1 when only the
					// write permission was requested.
					if (permissions.Contains(Manifest.Permission.ReadExternalStorage))
					{
						grantResults[index] = Permission.Granted;
					}

					int writeIndex = Array.IndexOf(permissions, Manifest.Permission.WriteExternalStorage);
					if (writeIndex != -1 && writeIndex < permissions.Length)
					{
						grantResults[writeIndex] = Permission.Granted;
					}
				}
			}

			// Essentials must see the results to complete any permission request it started.
			Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
			base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
		}
	}
}
