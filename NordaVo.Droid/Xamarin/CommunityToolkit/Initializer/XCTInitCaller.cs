/*
 * Wraps a single call to the Xamarin Community Toolkit's Init, made whenever CallInit is invoked;
 * the class holds no state.
 */
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using Xamarin.CommunityToolkit;
using Xamarin.CommunityToolkit.Helpers;

namespace Xamarin.CommunityToolkit.Initializer
{
    internal sealed class XCTInitCaller
    {
        public void CallInit()
        {
            XCT.Init();
        }
    }
}
