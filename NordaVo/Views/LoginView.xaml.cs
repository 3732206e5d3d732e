/*
 * Code-behind for a login page: it sizes the layout from screen dimensions, passes keyboard return
 * from username to password and then to the login command, and signs in through an embedded Auth0
 * web page by injecting JavaScript. View model property changes act as one-shot triggers. Each
 * handled flag is cleared after use. The web login runs only once the navigation handler has set
 * the page-loaded flag and the view model has set the ready flag.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Web;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using NordaVo.Controls;
using NordaVo.Utilities;
using NordaVo.ViewModels;

namespace NordaVo.Views
{
    public partial class LoginView : BaseView
    {
        /// <summary>
        /// Doubled braces are escapes for string.Format, so the result wraps {0} in a function that
        /// runs at once.
        /// </summary>
        private const string FUNCTION_JS = "javascript: (function() {{ {0} }}) ();";
        private const string WEB_LOGIN_INPUT_JS = "document.getElementById('{0}').focus(); document.getElementById('{0}').value='{1}';";
        private const string WEB_LOGIN_CLICK_JS = "javascript: document.getElementById('{0}').click()";

        /// <summary>
        /// If BindingContext is not a LoginViewModel, this returns a new instance, and writes
        /// through it do not reach the bound model.
        /// </summary>
        private LoginViewModel LoginVM => BindingContext as LoginViewModel ?? new LoginViewModel();

        public LoginView()
        {
            InitializeComponent();

            melleliaBackground.HeightRequest = melleliaBackground.WidthRequest = App.ScreenWidth;

            // For example, iOS with height 800 gives 70, and every other case gives 50.
            var logoTopSpacing = DeviceInfo.Platform == DevicePlatform.iOS && App.ScreenHeight > 750 ? 70 : 50;
            melleliaLogo.Margin = new Thickness(15, logoTopSpacing, 15, 15);

            loginLayout.RowSpacing = App.ScreenHeight > 750 ? 25 : 15;
            // With height 800 and width 400, spacing is 25 and the height is 400 - 25 - 65 = 310.
            // With height 700, it is 50 + 15 + 120 = 185.
            alertGrid.HeightRequest = App.ScreenHeight > 750 ? App.ScreenWidth - loginLayout.RowSpacing - 65 : logoTopSpacing + loginLayout.RowSpacing + 120;

            entryUsername.KeypadReturnKeyTapped += delegate { entryPassword.TextEntry.Focus(); };
            entryPassword.KeypadReturnKeyTapped += delegate { buttonLogin.ButtonCommand.Execute(null); };
        }

        public override void InitializeControls()
        {
            base.InitializeControls();
            
            CurrentViewModel.PropertyChanged += OnLoginViewModelPropertyChanged;
        }

        private async void OnLoginViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The flag is cleared after it is passed to the web view, so each true value triggers
            // one reload.
            if (e.PropertyName == "ReloadAuth0Url" && LoginVM.ReloadAuth0Url)
            {
                webView.ReloadAuth0Url = true;
                LoginVM.ReloadAuth0Url = false;
            }

            if (e.PropertyName == "Auth0UrlLoaded" || e.PropertyName == "IsReadyForWebLogin")
            {
                // Either flag may turn true first, so both property names are checked. Both flags
                // are cleared after the attempt, even when InvokeWebLogin returns early.
                if (LoginVM.Auth0UrlLoaded && LoginVM.IsReadyForWebLogin)
                {
                    await InvokeWebLogin();
                    
                    LoginVM.Auth0UrlLoaded = LoginVM.IsReadyForWebLogin = false;
                }
            }

            if (e.PropertyName == "ResetEntries" && LoginVM.ResetEntries)
            {
                entryUsername.ResetEntryToDefaults();
                entryPassword.ResetEntryToDefaults();
                LoginVM.ErrorText = string.Empty;
                LoginVM.ResetEntries = false;
            }

            if (e.PropertyName == "LoginUsername" || e.PropertyName == "LoginPassword")
            {
                LoginVM.ErrorText = string.Empty;
            }

            if (e.PropertyName == "IsMFAPopupVisible" && LoginVM.IsMFAPopupVisible)
            {
                await Task.Delay(100);
                mfaPopup.PasscodeEntry.InitializeEntryCells();
            }
        }

        private void OnAuth0WebViewNavigated(object sender, WebNavigatedEventArgs e)
        {
            DependencyProvider.Instance.GetInstance<IAppLogService>().LogMessage("Auth0 Web Navigated", e.Url, null);

            // The page counts as loaded only on a URL under the tenant login path that contains
            // "auth0client", ignoring case.
            if (e.Url.StartsWith("https://sso-tenant.example/login") && 
                e.Url.Contains("auth0client", StringComparison.InvariantCultureIgnoreCase))
            {
                LoginVM.Auth0UrlLoaded = true;
            }
        }

        private async Task InvokeWebLogin()
        {
            // If either credential is blank, nothing is injected.
            if (string.IsNullOrWhiteSpace(LoginVM.WebLoginUsername) || string.IsNullOrWhiteSpace(LoginVM.WebLoginPassword))
                return;
            
            // JavaScriptStringEncode escapes quotes and backslashes, so each value stays inside
            // its single-quoted literal.
            var inputUsernameJS = string.Format(WEB_LOGIN_INPUT_JS, "email", HttpUtility.JavaScriptStringEncode(LoginVM.WebLoginUsername));
            var inputPasswordJS = string.Format(WEB_LOGIN_INPUT_JS, "password", HttpUtility.JavaScriptStringEncode(LoginVM.WebLoginPassword));
            var js = string.Format(FUNCTION_JS, $"{inputUsernameJS} {inputPasswordJS}");
            
            var jsLogin = string.Format(WEB_LOGIN_CLICK_JS, "btn-login");
            
            DependencyProvider.Instance.GetInstance<IAppLogService>().LogMessage("Auth0 Web Portal login", jsLogin, null);

            webView.Focus();
            await webView.EvaluateJavaScriptAsync(js);
            // The fields are filled first, and after a 200 ms pause the login button is clicked.
            await Task.Delay(200);
            await webView.EvaluateJavaScriptAsync(jsLogin);
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the hardware back press, so it does not leave this page.
            return true;
        }
    }
}
