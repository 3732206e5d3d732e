/*
 * Handles a resolved Firebase dynamic link by decrypting its query string and navigating to the
 * new-business deep-link route. Any exception is logged so that it does not escape the async void
 * callback.
 */
using Android.Gms.Tasks;
using NordaVo.Utilities;

namespace NordaVo.Platform;

public class DynamicLinkSuccessListener : Java.Lang.Object, IOnSuccessListener
{
    #region Public Methods
    public async void OnSuccess(Java.Lang.Object? result)
    {
        try
        {
            if (result is not Firebase.DynamicLinks.PendingDynamicLinkData dynamicLink)
                return;

            // Replace removes every "i=" in the query, not only the leading key; for the query
            // "i=XYZ", the decrypted form of "XYZ" is appended after "newbusiness?".
            var decryptedPath = (dynamicLink.Link?.Query?.Replace("i=", ""))
                                                        .Decrypt(false);

            await App.NavigateToDeepLink($"newbusiness?{decryptedPath}");
        }
        catch (Exception ex)
        {
            DependencyProvider.Instance.GetInstance<IAppLogService>()
                             .LogError(ex);
        }
    }
    #endregion Public Methods
}
