/*
 * Receives failures of a Play services task, wraps the Java exception's message in a .NET
 * Exception with a "DynamicLinkFailure# " prefix, and logs it.
 */
using Android.Gms.Tasks;
using NordaVo.Utilities;

namespace NordaVo.Platform;

public class DynamicLinkFailureListener : Java.Lang.Object, IOnFailureListener
{
    #region Public Methods
    public void OnFailure(Java.Lang.Exception e)
    {
        if (e is not null)
        {
            var ex = new Exception($"DynamicLinkFailure# {e.Message}", e.InnerException);
            DependencyProvider.Instance.GetInstance<IAppLogService>().LogError(ex);
        }
    }
    #endregion Public Methods
}
