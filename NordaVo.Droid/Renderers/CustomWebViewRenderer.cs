/*
 * Gives CustomWebView a transparent background and stops window-opening requests from creating
 * separate WebView windows. It also passes each vertical scroll offset of the native view to the
 * element through NotifyContentScrolled.
 */
using Android.Content;
using Android.Graphics;
using Android.Webkit;
using NordaVo.Controls;
using Xamarin.Essentials;
using Xamarin.Forms.Platform.Android;


[assembly: Xamarin.Forms.ExportRenderer(typeof(CustomWebView), typeof(NordaVo.Droid.Renderers.CustomWebViewRenderer))]
namespace NordaVo.Droid.Renderers
{
    public class CustomWebViewRenderer : Xamarin.Forms.Platform.Android.WebViewRenderer
    {
        public CustomWebViewRenderer(Context context) : base(context)
        {
        }
        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.WebView> e)
        {
            base.OnElementChanged(e);

            if (Control == null)
            {
                return;
            }

            Control.SetBackgroundColor(Color.Transparent);
            Control.Settings.SetSupportMultipleWindows(false);

            Control.ScrollChange += OnContentScrolled;
        }


        private void OnContentScrolled(object sender, Android.Views.View.ScrollChangeEventArgs e)
        {
            var customWebView = Element as CustomWebView;
            // Only the new vertical offset, in pixels, is passed on; the previous offset and the
            // horizontal position are dropped.
            customWebView.NotifyContentScrolled(e.ScrollY);
        }


    }
}
