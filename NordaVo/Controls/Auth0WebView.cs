/*
 * A WebView with a bindable boolean used as a one-shot trigger: setting it true has the handler
 * initialize the authentication URL for this view.
 */
using Microsoft.Maui.Controls;
using NordaVo.Handlers;

namespace NordaVo.Controls
{
    public class Auth0WebView : WebView
    {
        public static readonly BindableProperty ReloadAuth0UrlProperty =
            BindableProperty.Create(nameof(ReloadAuth0Url), typeof(bool), typeof(Auth0WebView), null, defaultBindingMode: BindingMode.OneWay, propertyChanged: OnReloadAuth0UrlPropertyChanged);
        public bool ReloadAuth0Url
        {
            get { return (bool)GetValue(ReloadAuth0UrlProperty); }
            set { SetValue(ReloadAuth0UrlProperty, value); }
        }
        private static void OnReloadAuth0UrlPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if ((bool)newValue)
            {
                var view = (Auth0WebView)bindable;
                Auth0WebViewHandler.InitializeAuthenticationUrl(view);
                // Resetting to false re-enters the callback, which skips false; without it a later
                // true would be no change and would not fire.
                view.ReloadAuth0Url = false;
            }
        }
    }
}
