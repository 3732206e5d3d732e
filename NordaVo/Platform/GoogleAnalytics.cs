/*
 * Firebase Analytics implementation of IGoogleAnalytics. InitAnalytics must run first, because the
 * logging methods use the instance it creates without a null check, and the trackingID arguments
 * are never read. Before each screen or event is logged, the logged-in agent's encrypted user id,
 * when present, is set as the Firebase user id.
 */
using Firebase.Analytics;
using NordaVo.Business;
using Android.App;
using Android.OS;
using System.ComponentModel;
using NordaVo.Utilities;

namespace NordaVo.Platform;

public class GoogleAnalytics : IGoogleAnalytics
{
    #region Private Data Members
    FirebaseAnalytics? firebaseAnalytics;
    #endregion Private Data Members

    #region Public Methods
    public void InitAnalytics(string trackingID)
    {
        firebaseAnalytics = FirebaseAnalytics.GetInstance(Android.App.Application.Context);
    }

    public void LogScreens(string screenName, string trackingID)
    {
        if (BusinessFacade.Instance.LoggedInAgentEncryptedUserId is not null)
        {
            firebaseAnalytics!.SetUserId(BusinessFacade.Instance.LoggedInAgentEncryptedUserId);
        }

        var screenInfo = new Bundle();
        // Hyphens and spaces become underscores, e.g. "Policy - List" is sent as "Policy___List".
        screenInfo.PutString("Screen Name", screenName.Replace('-', '_').Replace(' ', '_'));

        firebaseAnalytics!.LogEvent("screen_view", screenInfo);
    }

    public void LogEvents(string action, string category, string label, long value, string trackingID)
    {
        if (BusinessFacade.Instance.LoggedInAgentEncryptedUserId is not null)
        {
            firebaseAnalytics!.SetUserId(BusinessFacade.Instance.LoggedInAgentEncryptedUserId);
        }

        var screenInfo = new Bundle();
        screenInfo.PutString("Action", action);
        screenInfo.PutString("Category", category);
        screenInfo.PutString("Label", label);
        screenInfo.PutString("Value", value.ToString() ?? "");

        // The cleaned label is used as the Firebase event name; the four parameters go in the
        // bundle, with the value as its decimal string, so 42 becomes "42".
        firebaseAnalytics!.LogEvent(label.Replace('-', '_').Replace(' ', '_'), screenInfo);
    }

    public void LogExceptions(string description, string trackingID)
    {
    }
    #endregion Public Methods
}
