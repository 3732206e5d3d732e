/*
 * Firebase messaging service that saves each new device token through the configuration manager
 * and turns incoming messages into local notifications. The title and body come from the message's
 * notification part, with a fixed title and an empty body as fallbacks. The "deepLink" data value,
 * if any, is passed unchanged as an extra to MainActivity, which opens when the user taps the
 * notification.
 */
using Android.App;
using Android.Content;
using AndroidX.Core.App;
using Firebase.Messaging;
using NordaVo.Business;
using NordaVo.Utilities;

namespace NordaVo.Platform;

[Service(Exported = true), IntentFilter(["com.google.firebase.MESSAGING_EVENT"])]
public class PushNotificationService : FirebaseMessagingService
{
    #region Public Methods
    public override void OnNewToken(string token)
    {
        base.OnNewToken(token);

        DependencyProvider.Instance.GetInstance<IConfigurationManager>().SaveNotificationDeviceToken(token);
    }

    public override void OnMessageReceived(RemoteMessage notification)
    {
        var title = notification.GetNotification()?.Title ?? "MELLELIA Agents";
        var message = notification.GetNotification()?.Body ?? string.Empty;
        string? encryptedDeepLink = null;
        // TryGetValue runs only when Data is non-null, and a missing key leaves deepLink as an
        // empty string rather than null.
        var deepLinkExists = notification.Data is not null && notification.Data.TryGetValue("deepLink", out encryptedDeepLink);
        var deepLink = deepLinkExists ? encryptedDeepLink! : string.Empty;
        SendNotification(title, message, deepLink);
    }
    #endregion Public Methods

    #region Private Methods
    void SendNotification(string? title, string message, string encryptedDeepLink)
    {
        var intent = new Intent(this, typeof(MainActivity));
        intent.AddFlags(ActivityFlags.ClearTop);
        intent.PutExtra("deepLink", encryptedDeepLink);

        // Immutable is added only from API 23 (M), where the flag exists. Request code 0 with
        // UpdateCurrent means a newer notification overwrites the extras of the earlier pending
        // intent, and OneShot lets it fire only once.
        PendingIntent pendingIntent = Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.M ?
                pendingIntent = PendingIntent.GetActivity(this, 0, intent, PendingIntentFlags.OneShot | PendingIntentFlags.Immutable | PendingIntentFlags.UpdateCurrent)! :
                pendingIntent = PendingIntent.GetActivity(this, 0, intent, PendingIntentFlags.OneShot | PendingIntentFlags.UpdateCurrent)!;


        NotificationCompat.Builder notificationBuilder = new NotificationCompat.Builder(this, MainActivity.CHANNEL_ID)
                                                        .SetContentTitle(title)
                                                        .SetContentText(message)
                                                        .SetContentIntent(pendingIntent)
                                                        .SetAutoCancel(true)
                                                        .SetShowWhen(false);

        NotificationManager notificationManager = NotificationManager.FromContext(this)!;
        // Every notification uses id 0, so each new one replaces the one already shown and only
        // the latest message stays visible.
        notificationManager.Notify(notificationId: 0, notificationBuilder.Build());
    }
    #endregion Private Methods
}
