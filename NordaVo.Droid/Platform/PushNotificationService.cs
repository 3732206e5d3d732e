using Android.App;
using Android.Content;
using Firebase.Messaging;
using NordaVo.Business;
using NordaVo.Utility;
using ApplicationClass = Android.App.Application;

namespace NordaVo.Droid.Platform
{
    /// <summary>
    /// FCM push notification service
    /// </summary>
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    [Android.App.Service(Exported = true)]
    
    public class PushNotificationService : FirebaseMessagingService
    {
        /// <summary>
        /// triggers when device firebase token is generated
        /// </summary>
        /// <param name="token"></param>
        public override void OnNewToken(string token)
        {
            base.OnNewToken(token);
            // The token is saved on every rotation so that the server-side registration can be
            // updated.
            IocContainer.Instance.Resolve<IConfigurationManager>().SaveNotificationDeviceToken(token);
        }

        /// <summary>
        /// triggers when notification is received when app is idle or working state
        /// </summary>
        /// <param name="notification"></param>
        public override void OnMessageReceived(RemoteMessage notification)
        {
            // Data-only messages have no notification part, so the default title and an empty body
            // are used.
            var message = notification.GetNotification();

            string messageTitle = message != null ? message.Title : "MELLELIA Agents";
            string messageBody = message != null ? message.Body : string.Empty;
            // The deep link travels as a data key and becomes the intent extra read on launch.
            string messageParameters = (notification.Data != null) && (notification.Data.ContainsKey("deepLink")) ? notification.Data["deepLink"] : string.Empty;
            

            // Method used to display message as notification.
            SendNotification(messageTitle, messageBody, messageParameters);
        }

        /// <summary>
        /// creates notification and calls BL for the associated deep link parameter received
        /// </summary>
        /// <param name="title"></param>
        /// <param name="message"></param>
        /// <param name="parameters"></param>
        void SendNotification(string title, string message, string parameters)
        {
            var intent = new Intent(this, typeof(MainActivity));
            // ClearTop reuses an existing MainActivity instead of stacking a new one.
            intent.AddFlags(ActivityFlags.ClearTop);
            intent.PutExtra("deepLink", parameters);

            PendingIntent pendingIntent;

            // The immutable flag is added from API 23 onward, and recent Android versions require
            // it. OneShot means a tap works only once.
            if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.M)
                pendingIntent = PendingIntent.GetActivity(this, 0, intent, PendingIntentFlags.Immutable | PendingIntentFlags.OneShot | PendingIntentFlags.UpdateCurrent);
            else
                pendingIntent = PendingIntent.GetActivity(this, 0, intent, PendingIntentFlags.OneShot | PendingIntentFlags.UpdateCurrent);

            var notificationBuilder = new AndroidX.Core.App.NotificationCompat.Builder(this, MainActivity.CHANNEL_ID)
               .SetSmallIcon(Resource.Drawable.icon_notification)
               .SetContentTitle(title)
               .SetContentText(message)
               .SetContentIntent(pendingIntent)
               .SetAutoCancel(true)
               .SetShowWhen(false);

            var notificationManager = Android.App.NotificationManager.FromContext(this);
            // A fixed id of 0 means each new notification replaces the previous one.
            notificationManager.Notify(0, notificationBuilder.Build());
        }
    }
}
