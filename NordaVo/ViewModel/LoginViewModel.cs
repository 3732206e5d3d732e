/*
 * Drives the login screen: it checks whether other work should stop the flow, then logs the user
 * in either with typed credentials or with a refresh token from a biometric scan. Both paths meet
 * in Authenticate, which fills the background web-login values, calls the authentication service,
 * and checks the reply. It then updates the new-user and biometric flags and either opens the MFA
 * popup or goes on to authentication success. Commands share Navigator.IsBusy as a guard against
 * re-entry, and popup flags set here are read again by OnAppearing to decide whether to run the
 * automatic checks.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using NordaVo.Model;
using NordaVo.Utility;
using NordaVo.Business;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Essentials;
namespace NordaVo.ViewModel
{
    public class LoginViewModel : BaseViewModel
    {
        #region Fields

        /// <summary>
        /// Set when a login tap finds no network and cleared on the next tap that has one. For
        /// example, tap offline sets it to true, and the next tap online raises ReloadAuth0Url and
        /// resets it to false.
        /// </summary>
        private bool auth0UrlNotLoaded;
        private bool reloadAuth0Url, uatUrlLoaded, auth0UrlLoaded, performWebLogin;
        private string loginUsernameError, loginPasswordError;
        private bool isDisclosuresPopupVisible;
        private IUserActivityLogTimer userActivityLogTimer;
        #endregion

        #region BindableProperties

        /// <summary>
        /// Raised by the LOGOUT message and after a network recovery on login; nothing in this
        /// class sets it back to false.
        /// </summary>
        public bool ReloadAuth0Url
        {
            get { return this.reloadAuth0Url; }
            set
            {
                this.SetProperty(ref this.reloadAuth0Url, value, "ReloadAuth0Url");
            }
        }

        public bool UatUrlLoaded
        {
            get { return this.uatUrlLoaded; }
            set
            {
                this.SetProperty(ref this.uatUrlLoaded, value, "UatUrlLoaded");
            }
        }

        public bool Auth0UrlLoaded
        {
            get { return this.auth0UrlLoaded; }
            set
            {
                this.SetProperty(ref this.auth0UrlLoaded, value, "Auth0UrlLoaded");
            }
        }

        /// <summary>
        /// Raised at the end of DoPerformAuth0WebLogin, after WebLoginUsername and WebLoginPassword
        /// are filled. It is left unchanged when stored credentials are missing.
        /// </summary>
        public bool PerformWebLogin
        {
            get { return this.performWebLogin; }
            set
            {
                this.SetProperty(ref this.performWebLogin, value, "PerformWebLogin");
            }
        }

        /// <summary>
        /// These two are plain auto-properties that raise no change notification, so they are
        /// written before PerformWebLogin is set. Anything reacting to that property then reads
        /// values that are already filled in.
        /// </summary>
        public string WebLoginUsername { get; set; }
        public string WebLoginPassword { get; set; }

        public string LoginUsernameError
        {
            get { return this.loginUsernameError; }
            set
            {
                this.SetProperty(ref this.loginUsernameError, value, "LoginUsernameError");
            }
        }

        public string LoginPasswordError
        {
            get { return this.loginPasswordError; }
            set
            {
                this.SetProperty(ref this.loginPasswordError, value, "LoginPasswordError");
            }
        }


        public bool IsDisclosuresPopupVisible
        {
            get { return this.isDisclosuresPopupVisible; }
            set
            {
                this.SetProperty(ref this.isDisclosuresPopupVisible, value, "IsDisclosuresPopupVisible");
            }
        }

        #endregion

        #region Init and other methods

        /// <summary>
        /// Resolved from the IoC container on first access and cached in the field, so later calls
        /// reuse the same timer instance.
        /// </summary>
        private IUserActivityLogTimer UserActivityLogTimer { get { return this.userActivityLogTimer ?? (this.userActivityLogTimer = IocContainer.Instance.Resolve<IUserActivityLogTimer>()); } }

        /// <summary>
        /// Because this method is async void, its own catch is the only handler for failures in the
        /// subscription, the timer start or the master-data store.
        /// </summary>
        public override async void Init(params object[] args)
        {
            try
            {
                base.Init(args);
                // Unsubscribing first keeps one LOGOUT handler even when Init runs more than once
                // on the same instance, so the reload flag is not set by duplicate callbacks.
                MessagingCenter.Unsubscribe<BaseViewModel>(this, "LOGOUT");
                MessagingCenter.Subscribe<BaseViewModel>(this, "LOGOUT", (sender) =>
                {
                    this.ReloadAuth0Url = true;
                });

                this.UserActivityLogTimer.StartTimer();
                await UserActivityLogHandler.StoreUAEventsMasterData();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The order matters: any open popup or a return from logout stops the automatic flow. An
        /// app upgrade prompt stops it too. Otherwise the maintenance check runs before the
        /// biometric login is attempted.
        /// </summary>
        public override async void OnAppearing()
        {
            try
            {
                base.OnAppearing();

                Navigator.CurrentPage = PageName.LoginPage;
                AnalyticsService.LogScreenToGoogleAnalytics("Login");
                UserActivityLogHandler.LogUserActivity(280, "Landed on Login Screen");

                if (this.IsMFAPopupVisible || this.IsAppUpgradePopupVisible || this.IsAgentErrorPopupVisible || this.IsDisclosuresPopupVisible)
                    return;

                // The logout flag is consumed here, so only the first appearance after a logout
                // skips the checks; the next appearance runs them again.
                if (BusinessFacade.Instance.IsNavigationFromLogout)
                {
                    BusinessFacade.Instance.IsNavigationFromLogout = false;
                    return;
                }

                if (await this.CheckForAppUpgrade())
                    return;

                await this.CheckForAppMaintenance();

                await this.CheckAndPerformBiometricScan();
            }
            catch (Exception e)
            {
                var logAttributes = new Dictionary<string, object>()
                {
                    {"Exception", e}
                };
                UserActivityLogHandler.LogUserActivity(280, "Exception in OnAppearing", "", logAttributes);
            }
        }

        #endregion

        #region BiometricScan

        /// <summary>
        /// A biometric login only goes ahead when the handler returns a non-blank refresh token. A
        /// failed or cancelled scan returns a blank value and ends quietly, leaving the user on the
        /// form.
        /// </summary>
        public async Task CheckAndPerformBiometricScan()
        {
            AnalyticsService.LogEventsToGoogleAnalytics("Login", "CheckAndPerformBiometricScan", "Perfomed Biometric scan");
            var refreshToken = await AuthenticationHandler.CheckAndPerformBiometricScan(BioMetricsType);
            if (!string.IsNullOrWhiteSpace(refreshToken))
            {
                UserActivityLogHandler.LogUserActivity(280, "After successful Biometric Authentication, Attempting Auth0 Authentication using the Refresh token");
                await this.Authenticate(refreshToken);
            }
        }

        #endregion

        #region Commands


        private ICommand loginCommand;
        public ICommand LoginCommand
        {
            get
            {
                return loginCommand ?? (loginCommand = new Command(async () => await this.ExecuteLoginCommand()));
            }
        }

        /// <summary>
        /// Guarded by Navigator.IsBusy so a second tap while a login runs is ignored; the finally
        /// block always clears the flag, including after validation errors.
        /// </summary>
        private async Task ExecuteLoginCommand()
        {
            if (this.Navigator.IsBusy)
                return;

            this.Navigator.IsBusy = true;

            try
            {
                AnalyticsService.LogEventsToGoogleAnalytics("Login", "LoginCommand", "Login button tapped");

                var hasError = false;
                // Both error texts are cleared before validation, so a field fixed since the last
                // tap loses its message. Both fields are checked before returning, so both
                // messages can show at once.
                this.LoginUsernameError = this.LoginPasswordError = string.Empty;

                if (string.IsNullOrWhiteSpace(this.LoginUsername))
                {
                    this.LoginUsernameError = "Please enter your Username";
                    hasError = true;
                }
                if (string.IsNullOrWhiteSpace(this.LoginPassword))
                {
                    this.LoginPasswordError = "Please enter your password";
                    hasError = true;
                }
                if (hasError)
                    return;

                if (!UtilityService.IsNetworkAvailable())
                {
                    this.DisplayAlertPopup("No Network Available.", "Internet connection is required to perform this action. Please connect to internet and try again.");
                    this.auth0UrlNotLoaded = true;
                    return;
                }

                if (auth0UrlNotLoaded)
                {
                    this.ReloadAuth0Url = true;
                    this.auth0UrlNotLoaded = false;
                }

                UserActivityLogHandler.LogUserActivity(280, "Attempting Auth0 Authentication using the credentials entered by User");

                await this.Authenticate();
            }
            catch (Exception){}
            finally
            {
                this.Navigator.IsBusy = false;
            }
        }

        /// <summary>
        /// A null refreshToken means a login with typed credentials; any other value means the
        /// biometric path. IsLoading stays true for the whole call, including the MFA check, and
        /// the finally block resets it on every exit.
        /// </summary>
        private async Task Authenticate(string refreshToken = null)
        {
            try
            {
                this.IsLoading = true;
                this.isLoginUsingCreds = refreshToken == null;
                // The web-login values are prepared before the service call, so they are filled
                // even when the call below then fails.
                await this.DoPerformAuth0WebLogin();
                this.UserActivityLogHandler.LogUserActivity(280, "Calling Auth0 Authentication web service");

                var authResponse = await this.AuthenticationHandler.Authenticate(this.LoginUsername, this.LoginPassword, refreshToken);
                // When the shared error handler reports a failure it has already dealt with the
                // reply, so here it is only logged and the flow stops.
                if (!this.HandleServiceCallErrors(authResponse, true))
                {
                    var logAttributes = new Dictionary<string, object>()
                    {
                        {"Auth0 Authentication Response", authResponse?.ErrorMessage}
                    };
                    this.UserActivityLogHandler.LogUserActivity(280, "Auth0 Authentication Failed!", "", logAttributes);
                    return;
                }

                if (authResponse.Result == null || string.IsNullOrWhiteSpace(authResponse.Result.AccessToken))
                {
                    // These two known messages are shown inline through ErrorText. Any other
                    // failure without an access token goes to the alert popup instead.
                    if (authResponse.ErrorMessage == "The User ID or Password that you entered is incorrect. Please try logging in again." 
                        || authResponse.ErrorMessage == "We're sorry, your account has been disabled. Please contact our help desk at 1-800-555-0199.")
                    {
                        this.UserActivityLogHandler.LogUserActivity(280, "Auth0 Authentication Error: Invalid Credentials");
                        this.ErrorText = authResponse.ErrorMessage;
                    }
                    else
                    {
                        this.UserActivityLogHandler.LogUserActivity(280, "Auth0 Authentciation Failed!");
                        this.DisplayAlertPopup("","");
                    }
                    return;
                }

                // From here on the service has returned a non-blank access token. A new session id
                // is made for each successful authentication.
                this.UserActivityLogHandler.LogUserActivity(280, "Auth0 Authentciation Successful!");

                //store session id
                BusinessFacade.Instance.SessionID = Guid.NewGuid().ToString();

                //send login and device info analytics
                this.UserActivityLogHandler.SendLoginAndDeviceInfo();

                // This check only runs on the refresh-token path. The first time, no stored date
                // exists, so the current time is saved and the login goes on. After that, a
                // password reset later than the stored date blocks the login and asks for fresh
                // credentials. If the token gives no reset date, the comparison with null is false
                // and the login goes on.
                if (!this.isLoginUsingCreds)
                {
                    var tokenInfo = this.AuthenticationHandler.ExtractInfoFromIdToken(authResponse.Result.IdToken);
                    var lastPwdReset = tokenInfo?.LastPasswordReset.ToDate();

                    var lastCredsLoginTime = this.ConfigurationHandler.GetConfigurationItemValue("LAST_CREDS_LOGIN_DATE").ToDate();
                    if (lastCredsLoginTime == DateTime.MinValue)
                        this.ConfigurationHandler.SaveConfigurationItem("LAST_CREDS_LOGIN_DATE", DateTime.Now.ToString());
                    else if (lastPwdReset > lastCredsLoginTime)
                    {
                        this.DisplayAlertPopup("Error", "Your password has been updated since your last login. Please login with your newest credentials.");
                        return;
                    }
                }
                await this.CheckNewUserLogin();

                await this.CheckAndPerformMFA();
            }
            catch (Exception e)
            {
                var logAttributes = new Dictionary<string, object>()
                {
                    {"Exception", e}
                };
                this.UserActivityLogHandler.LogUserActivity(280, "Authenticate Exception", "", logAttributes);
            }
            finally
            {
                this.IsLoading = false;
            }
        }

        /// <summary>
        /// For typed logins it copies the entered values. For refresh-token logins it reads the
        /// stored username and password and stops early if either is blank. In that case
        /// PerformWebLogin is not raised, but Authenticate still goes on with the service call.
        /// </summary>
        private async Task DoPerformAuth0WebLogin()
        {
            if (this.isLoginUsingCreds)
            {
                this.UserActivityLogHandler.LogUserActivity(280, "Background Web Login - User credentials from user entries");
                this.WebLoginUsername = this.LoginUsername;
                this.WebLoginPassword = this.LoginPassword;
            }
            else
            {
                this.UserActivityLogHandler.LogUserActivity(280, "Background Web Login - User credentials from the Secure Storage");

                var loginUserName = await this.AuthenticationHandler.GetStoredUsername();
                if (string.IsNullOrWhiteSpace(loginUserName))
                {
                    this.UserActivityLogHandler.LogUserActivity(280, "Background Web Login - Username is NOT available in Secure Storage");
                    return;
                }

                var loginPassword = await this.AuthenticationHandler.GetStoredPassword();
                if (string.IsNullOrWhiteSpace(loginPassword))
                {
                    this.UserActivityLogHandler.LogUserActivity(280, "Background Web Login - Password is NOT available in Secure Storage");
                    return;
                }

                this.WebLoginUsername = loginUserName;
                this.WebLoginPassword = loginPassword;
            }
            this.PerformWebLogin = true;
        }

        /// <summary>
        /// A refresh-token login always counts as a returning user. With typed credentials, the
        /// user is new when nothing is stored or the names differ. The typed name is upper-cased
        /// but not trimmed; the stored one is trimmed as well. For example, "agent1" against stored
        /// " AGENT1 " matches, but "agent1 " does not. A new user gets the stored biometric-login
        /// flag turned off.
        /// </summary>
        private async Task CheckNewUserLogin()
        {
            if (!this.isLoginUsingCreds) 
            {
                BusinessFacade.Instance.IsNewUserLogin = false;
                return;
            }

            var savedUserName = await this.AuthenticationHandler.GetStoredUsername();
            BusinessFacade.Instance.IsNewUserLogin = string.IsNullOrWhiteSpace(savedUserName) || this.LoginUsername.ToUpper() != savedUserName.Trim().ToUpper() ? true : false;
            if (BusinessFacade.Instance.IsNewUserLogin )
                this.AuthenticationHandler.SaveBiometricLoginEnabledFlag(false);
        }

        /// <summary>
        /// The MFA context and title are set before the popup is initialized, so it opens in the
        /// authentication context. When MFA is not needed, authentication success is reached
        /// directly with false.
        /// </summary>
        protected async Task CheckAndPerformMFA()
        {
            this.UserActivityLogHandler.LogUserActivity(280, "Checking if MFA requried");
            var requireMFA = await this.IsMFARequired();
            if (requireMFA)
            {
                this.UserActivityLogHandler.LogUserActivity(280, "MFA Required. Initiating");
                BusinessFacade.Instance.CurrentMFAContext = "MFA_CONTEXT_AUTH";
                this.MfaTitle = "Confirm Login";
                this.InitializeMFAPopup();
            }
            else
            {
                this.UserActivityLogHandler.LogUserActivity(280, "MFA NOT Required. Skipping");
                await this.OnAuthenticationSuccess(false);
            }
        }

        /// <summary>
        /// Failures are logged and rethrown rather than treated as "no MFA", so the exception
        /// reaches Authenticate's catch and no success step runs.
        /// </summary>
        private async Task<bool> IsMFARequired()
        {
            try
            {
                // These two user ids skip MFA entirely, before any service call, compared without
                // regard to case.
                if (BusinessFacade.Instance.LoggedInAgentUserId.ToUpper() == "AGENTDEMO" || BusinessFacade.Instance.LoggedInAgentUserId.ToUpper() == "NLGMOBILE")
                    return false;

                var needMFA = await this.AuthenticationHandler.NeedMFAValidation();
                if (!needMFA) return false;

                // MFA is required only when the service asks for it and contacts can be found. A
                // failed or throwing contacts lookup throws, so the login does not complete.
                return await this.IsContactsAvailable();
            }
            catch (Exception ex)
            {
                this.UserActivityLogHandler.LogUserActivity(280, $"Error in checking MFA requirement {ex.Message}");
                throw;
            }
        }

        /// <summary>
        /// A failed or unsuccessful reply throws, so a normal return always comes from a successful
        /// call and equals contactsResponse.Result. For example, a successful reply with Result
        /// false returns false and the login goes on without MFA.
        /// </summary>
        private async Task<bool> IsContactsAvailable()
        {
            try
            {
                this.UserActivityLogHandler.LogUserActivity(280, "Getting MFA Contacts");
                var contactsResponse = await this.AuthenticationHandler.GetUserContactInfo(ServiceType.GetMFAContactsForAuthentication, BusinessFacade.Instance.LoggedInAgentUserId, "");
                var isSuccess = this.HandleServiceCallErrors(contactsResponse, true);
                this.UserActivityLogHandler.LogUserActivity(280, isSuccess ? "MFA Contacts retrieved" : "MFA Contacts unsuccessful");
                if (!isSuccess || contactsResponse == null || !contactsResponse.IsSuccess)
                    throw new InvalidOperationException("MFA Contacts lookup failed");
                return isSuccess && contactsResponse.IsSuccess && contactsResponse.Result;
            }
            catch (Exception ex)
            {
                this.UserActivityLogHandler.LogUserActivity(280, $"Error in getting MFA Contacts {ex.Message}");
                throw;
            }
        }

        private ICommand forgotUsernameCommand;
        public ICommand ForgotUsernameCommand
        {
            get
            {
                return forgotUsernameCommand ?? (forgotUsernameCommand = new Command(async () => await this.ExecuteForgotUsernameCommand()));
            }
        }

        /// <summary>
        /// Uses the same IsBusy guard as login, so navigation cannot start twice from rapid taps.
        /// </summary>
        private async Task ExecuteForgotUsernameCommand()
        {
            if (this.Navigator.IsBusy)
                return;

            this.Navigator.IsBusy = true;

            try
            {
                AnalyticsService.LogEventsToGoogleAnalytics("Login", "ForgotUsernameCommand", "Forgot user name button tapped");
                //Reset the entries so that forget username and password input from tapping forget username page will not pre-populate back onto the login page.
                this.ResetEntries = true;
                await this.Navigator.NavigateTo(PageName.ForgotUsernamePage);
            }
            catch (Exception)
            {
            }
            finally
            {
                this.Navigator.IsBusy = false;
            }
        }

        private ICommand forgotPasswordCommand;
        public ICommand ForgotPasswordCommand
        {
            get
            {
                return forgotPasswordCommand ?? (forgotPasswordCommand = new Command(async () => await this.ExecuteForgotPasswordCommand()));
            }
        }

        /// <summary>
        /// It follows the same pattern as the forgot-username command, but here the entries are
        /// reset before the analytics event is logged.
        /// </summary>
        private async Task ExecuteForgotPasswordCommand()
        {
            if (this.Navigator.IsBusy)
                return;

            this.Navigator.IsBusy = true;

            try
            {
                //Reset the entries so that forget username and password input from tapping forget username page will not pre-populate back onto the login page.
                this.ResetEntries = true;

                AnalyticsService.LogEventsToGoogleAnalytics("Login", "ForgotPasswordCommand", "Forgot password button tapped");
                await this.Navigator.NavigateTo(PageName.ForgotPasswordPage);
            }
            catch (Exception)
            {
            }
            finally
            {
                this.Navigator.IsBusy = false;
            }
        }

        private ICommand privacyPolicyCommand;
        public ICommand PrivacyPolicyCommand
        {
            get
            {
                return privacyPolicyCommand ?? (privacyPolicyCommand = new Command(() =>
                {
                    // The link opens inside the app's own web viewer; the analytics event is
                    // logged after the viewer is asked to open.
                    this.OpenInAppWebViewer("https://www.insurer.example/Privacy-Legal-Information");
                    AnalyticsService.LogEventsToGoogleAnalytics("Login", "PrivacyPolicyCommand", "Privacy policy link tapped");
                }));
            }
        }

        private ICommand disclosuresCommand;
        public ICommand DisclosuresCommand
        {
            get
            {
                return disclosuresCommand ?? (disclosuresCommand = new Command(() =>
                {
                    // Once this popup flag is true, OnAppearing skips the upgrade, maintenance and
                    // biometric checks until the popup is hidden.
                    this.IsDisclosuresPopupVisible = true;
                    AnalyticsService.LogEventsToGoogleAnalytics("Login", "DisclosuresCommand", "Disclosure link tapped");
                }));
            }
        }

        private ICommand appUpgradeCommand;
        public ICommand AppUpgradeCommand
        {
            get
            {
                return appUpgradeCommand ?? (appUpgradeCommand = new Command(async () => await this.ExecuteAppUpgradeCommand()));
            }
        }

        /// <summary>
        /// This command picks the store link by platform: the iOS link only when RuntimePlatform is
        /// exactly "iOS", and the other link on any other platform. Launch errors are swallowed,
        /// and IsBusy is cleared in finally.
        /// </summary>
        private async Task ExecuteAppUpgradeCommand()
        {
            if (this.Navigator.IsBusy)
                return;

            this.Navigator.IsBusy = true;

            try
            {
                AnalyticsService.LogEventsToGoogleAnalytics("Login", "AppUpgradeCommand", "App Upgrade button tapped");
                await Launcher.OpenAsync(Device.RuntimePlatform == "iOS"
                        ? "https://itunes.apple.com/app/id000000000?mt=8"
                        : "https://play.google.com/store/apps/details?id=com.example.agentapp");
            }
            catch (Exception)
            {
            }
            finally
            {
                this.Navigator.IsBusy = false;
            }
        }

        private ICommand skipAppUpgradeCommand;
        public ICommand SkipAppUpgradeCommand
        {
            get
            {
                return skipAppUpgradeCommand ?? (skipAppUpgradeCommand = new Command(this.ExecuteSkipAppUpgradeCommand));
            }
        }

        /// <summary>
        /// This handler runs synchronously without the IsBusy guard. It saves the skip time with
        /// DateTime.Now.ToString(), so the stored text follows the current culture's date format.
        /// It then hides the upgrade popup.
        /// </summary>
        private void ExecuteSkipAppUpgradeCommand()
        {
            AnalyticsService.LogEventsToGoogleAnalytics("Login", "SkipAppUpgradeCommand", "Skip App Upgrade button tapped");
            ConfigurationHandler.SaveConfigurationItem("UPGRADE_SKIPPED_TIME", DateTime.Now.ToString());
            this.IsAppUpgradePopupVisible = false;
        }

        #endregion
    }
}
