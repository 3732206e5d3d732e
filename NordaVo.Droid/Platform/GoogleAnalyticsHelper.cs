/*
 * Reports events and screen views to Firebase Analytics. Each logging call gets the Firebase
 * instance from the application context, attaches the logged-in agent's encrypted user id when one
 * exists, and rewrites names so that hyphens and spaces become underscores.
 */
using NordaVo.Business;
using NordaVo.Utility;
using Firebase.Analytics;
using Android.OS;
using Android.Content;
using Android.App;
using Plugin.CurrentActivity;

namespace NordaVo.Droid.Platform
{
    public class GoogleAnalyticsHelper : IGoogleAnalytics
    {
        public void InitAnalytics(string trackingID)
        {
            FirebaseAnalytics firebaseAnalytics = FirebaseAnalytics.GetInstance(Android.App.Application.Context);
        }
        public void LogEvents(string action, string category, string label, long value, string trackingID)
        {
            FirebaseAnalytics firebaseAnalytics = FirebaseAnalytics.GetInstance(Android.App.Application.Context);

            // With no logged-in agent, no user id is set on this call.
            if (BusinessFacade.Instance.LoggedInAgentEncryptedUserId != null)
            {
                firebaseAnalytics.SetUserId(BusinessFacade.Instance.LoggedInAgentEncryptedUserId);
            }
            Bundle bundle = new Bundle();
            bundle.PutString("Action", action);
            bundle.PutString("Category", category);
            bundle.PutString("Label", label);
            // Value is stored as text, not as a numeric parameter.
            bundle.PutString("Value", value.ToString());
            
            // The label doubles as the event name, so "Save Note-1" is logged as "Save_Note_1".
            firebaseAnalytics.LogEvent(label.Replace("-", "_").Replace(" ", "_"), bundle);
        }
        public void LogExceptions(string description, string trackingID) { }
        public void LogScreens(string screenName, string trackingID)
        {
            FirebaseAnalytics firebaseAnalytics = FirebaseAnalytics.GetInstance(Android.App.Application.Context);

            if (BusinessFacade.Instance.LoggedInAgentEncryptedUserId != null)
            {
                firebaseAnalytics.SetUserId(BusinessFacade.Instance.LoggedInAgentEncryptedUserId);
            }
            // SetCurrentScreen needs the foreground activity, which comes from the CurrentActivity
            // plugin.
            var activity = (MainActivity)CrossCurrentActivity.Current.Activity;

            // The normalized name is passed as both the screen name and the screen class.
            firebaseAnalytics.SetCurrentScreen(
                        activity,
                        screenName.Replace("-", "_").Replace(" ", "_"),
                        screenName.Replace("-", "_").Replace(" ", "_"));
        }
    }
}
