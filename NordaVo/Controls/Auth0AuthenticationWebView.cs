/*
 * Extends the MAUI WebView with one bindable bool flag, ReloadAuth0Url.
 */
using Microsoft.Maui.Controls;
 
namespace NordaVo.Controls
{
    public class Auth0AuthenticationWebView : WebView
    {
        public bool ReloadAuth0Url
        {
            // Reads and writes go through the bindable property store, so data bindings see
            // changes.
            get { return (bool)GetValue(ReloadAuth0UrlProperty); }
            set { SetValue(ReloadAuth0UrlProperty, value); }
        }
 
        public static readonly BindableProperty ReloadAuth0UrlProperty =
            BindableProperty.Create(nameof(ReloadAuth0Url),
                typeof(bool), typeof(Auth0AuthenticationWebView), null);
    }
}
