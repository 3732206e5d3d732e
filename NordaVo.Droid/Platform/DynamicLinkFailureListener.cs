using System;
using Android.Gms.Tasks;
using Java.Lang;

namespace NordaVo.Droid.Platform
{
    /// <summary>
    /// deep link fail listener
    /// </summary>
    public class DynamicLinkFailureListener : Java.Lang.Object, IOnFailureListener
    {
        /// <summary>
        /// Failures to resolve a dynamic link are ignored and the launch continues normally.
        /// </summary>
        public void OnFailure(Java.Lang.Exception e)
        {
        }
    }
}
