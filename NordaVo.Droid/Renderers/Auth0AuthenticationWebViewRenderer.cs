using Android.Content;
using Android.Text.Method;
using Android.Util;
using Android.Widget;
using NordaVo.Controls;
using Auth0.OidcClient;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Net.Http;
using NordaVo.Utility;

namespace NordaVo.Droid.Renderers
{
    /// <summary>
    /// webview renderer class for auth0 control
    /// </summary>
    public class Auth0AuthenticationWebViewRenderer : Xamarin.Forms.Platform.Android.WebViewRenderer
    {
        /// <summary>
        /// default constructor with context parameters
        /// </summary>
        /// <param name="context"></param>
        public Auth0AuthenticationWebViewRenderer(Context context) : base(context)
        {
        }

        /// <summary>
        /// triggers when control loaded for the first time
        /// </summary>
        protected override async void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.WebView> e)
        {
            // Authenticate runs on every element change, including detach, and any failure inside
            // it is logged and reported to the user.
            base.OnElementChanged(e);

            await Authenticate();
        }

        /// <summary>
        /// triggers when any of the properties is changed on the contral
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override async void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (sender is Auth0AuthenticationWebView control)
            {
                // The flag is reset only after Authenticate completes, so it works as a one-shot
                // trigger. Setting it to true again reloads the sign-in URL.
                if (e.PropertyName == nameof(Auth0AuthenticationWebView.ReloadAuth0Url) && control.ReloadAuth0Url == true)
                {
                    await Authenticate();
                    control.ReloadAuth0Url = false;
                }
            }
        }

        /// <summary>
        /// authenticate webview to load auth0 url
        /// </summary>
        /// <returns></returns>
        public async Task Authenticate()
        {
            try
            {
                // A fresh client and authorize state are built on every call. The redirect
                // handling in MainActivity reads these static fields, so they must be set before
                // Source is changed.
                MainActivity.Auth0Client = new Auth0Client(new Auth0ClientOptions
                {
                    Domain = "auth-tenant.example",
                    ClientId = "YOUR_AUTH0_CLIENT_ID",
                    Scope = "openid email profile offline_access",
                    RedirectUri = Constants.WebService.AUTH0_REDIRECT_URI,
                    BackchannelHandler = new Xamarin.Android.Net.AndroidClientHandler()
                });


                // The audience value is sent to the authorize endpoint so the issued tokens are
                // scoped to the agent API.
                MainActivity.AuthorizeState = await MainActivity.Auth0Client.PrepareLoginAsync(new { audience = "https://api.example/agent-portal" }, CancellationToken.None);
                ((Auth0AuthenticationWebView)this.Element).Source = MainActivity.AuthorizeState.StartUrl;
            }
            catch (Exception ex)
            {
                Log.Error(nameof(Auth0AuthenticationWebViewRenderer), ex.ToString());
                if (this.Element != null && this.Context != null)
                {
                    Toast.MakeText(this.Context, "Unable to load the sign-in page. Please try again.", ToastLength.Long).Show();
                }
            }
        }
    }
}
