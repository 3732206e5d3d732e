using System;
using Android.Gms.Tasks;
using Firebase.DynamicLinks;
using NordaVo.Utility;
using Xamarin.Forms;
using Android.Content;

namespace NordaVo.Droid.Platform
{
    /// <summary>
    /// deep link success listener to navigate app for business data retrieval.
    /// </summary>
    public class DynamicLinkSuccessListener : Java.Lang.Object, IOnSuccessListener
    {
        /// <summary>
        /// triggers when the app launched with dynamic link
        /// </summary>
        /// <param name="result"></param>
        public async void OnSuccess(Java.Lang.Object result)
        {
            try
            {
                // The result is null when the intent carried no dynamic link. Nothing happens in
                // that case.
                var data = result as PendingDynamicLinkData;
                if (data == null)
                    return;
                // The "i=" prefix is stripped from the query and the rest is decrypted. Failures
                // are swallowed silently.
                var deepLink = (data.Link?.Query?.Replace("i=", "")).Decrypt(false);
                await App.NavigateToDeepLink("newbusiness?" + deepLink);
            }
            catch (Exception ex)
            {
            }
        }
    }
}
