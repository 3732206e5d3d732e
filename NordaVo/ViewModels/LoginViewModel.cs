/*
 * Drives the login screen: when the page appears it checks for an app upgrade, then maintenance,
 * then a biometric login, and it validates and submits typed credentials. Both typed credentials
 * and a biometric refresh token go through Authenticate, which fills the web login fields, calls
 * the authentication service and checks for a usable access token. On the refresh-token path it
 * also compares the password reset date with a stored date before the new-user and MFA steps.
 * State is shared through BusinessFacade.Instance and the isLoginUsingCreds flag, which
 * Authenticate sets before its helpers read it.
 */
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Newtonsoft.Json;
using NordaVo.Business;
using NordaVo.Models;
using NordaVo.Utilities;
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace NordaVo.ViewModels
{
    public class LoginViewModel : BaseViewModel
    {
        /// <summary>
        /// auth0UrlNotLoaded is set when a login is tried with no network, so the next attempt with
        /// a network asks the view to reload the web login URL.
        /// </summary>
        bool auth0UrlNotLoaded, reloadAuth0Url, uatUrlLoaded, auth0UrlLoaded;
        bool isReadyForWebLogin;
        string loginUsernameError, loginPasswordError;
        bool isDisclosuresPopupVisible;

        ICommand loginCommand;
        ICommand forgotUsernameCommand;
        ICommand forgotPasswordCommand;
        ICommand privacyPolicyCommand;
        ICommand disclosuresCommand;
        ICommand appUpgradeCommand;
        ICommand skipAppUpgradeCommand;

        public bool ReloadAuth0Url
        {
            get => reloadAuth0Url;
            set => SetProperty(ref reloadAuth0Url, value);
        }

        public bool UatUrlLoaded
        {
            get => uatUrlLoaded;
            set => SetProperty(ref uatUrlLoaded, value);
        }

        public bool Auth0UrlLoaded
        {
            get => auth0UrlLoaded;
            set => SetProperty(ref auth0UrlLoaded, value);
        }

        /// <summary>
        /// Set to true by PerformAuth0WebLogin once WebLoginUsername and WebLoginPassword are
        /// filled, and set back to false by the logout message.
        /// </summary>
        public bool IsReadyForWebLogin
        {
            get => isReadyForWebLogin;
            set => SetProperty(ref isReadyForWebLogin, value);
        }

        /// <summary>
        /// WebLoginUsername and WebLoginPassword raise no change notification, so
        /// PerformAuth0WebLogin assigns both before it sets IsReadyForWebLogin.
        /// </summary>
        public string WebLoginUsername { get; set; }

        public string WebLoginPassword { get; set; }

        public string LoginUsernameError
        {
            get => loginUsernameError;
            set => SetProperty(ref loginUsernameError, value);
        }

        public string LoginPasswordError
        {
            get => loginPasswordError;
            set => SetProperty(ref loginPasswordError, value);
        }

        public bool IsDisclosuresPopupVisible
        {
            get => isDisclosuresPopupVisible;
            set => SetProperty(ref isDisclosuresPopupVisible, value);
        }

        /// <summary>
        /// Unregistering before registering keeps a second Init from adding a second handler for
        /// the same message type. The method is async void, so the catch block here is the only
        /// place its exceptions are handled.
        /// </summary>
        public override async void Init(params object[] args)
        {
            try
            {
                base.Init(args);

                // Register messengers
                WeakReferenceMessenger.Default.Unregister<StringValueChangedMessage>(this);
                WeakReferenceMessenger.Default.Register<StringValueChangedMessage>(this, (r, m) =>
                {
                    // Received a message from the LOGOUT page - update the UI
                    if (m.Identifier == "LOGOUT")
                    {
                        // After logout the web login is not ready until the next Authenticate
                        // fills the fields again, and the URL is reloaded.
                        IsReadyForWebLogin = false;
                        ReloadAuth0Url = true;
                    }
                });

                // The interval is in milliseconds, so UserActivityLogTimerElapsed runs every 60
                // seconds, for example, on the shared UserActivityLogTimer.
                AppTimerHandler.StartTimer(BusinessFacade.Instance.UserActivityLogTimer, 60000, UserActivityLogTimerElapsed);
                await UserActivityLogHandler.StoreUAEventsMasterData();
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, true);
            }
        }

        public override async void OnAppearing()
        {
            try
            {
                // The steps run in order: record the page, return early for an open popup or a
                // logout return, and only then run the upgrade, maintenance and biometric checks.
                base.OnAppearing();

                Navigator.CurrentPage = PageName.Login;
                AnalyticsHelper.LogScreenToGoogleAnalytics("Login");

                // Return to the current view model if app upgrade or maintenance popup is visible and
                // and if the user is navigating back from the background
                if (IsMFAPopupVisible || IsAppUpgradePopupVisible || IsAgentErrorPopupVisible || IsDisclosuresPopupVisible)
                    return;

                if (BusinessFacade.Instance.IsNavigationFromLogout)
                {
                    // The flag is cleared here, so only the first appearance after logout skips
                    // the checks and later appearances run them again.
                    BusinessFacade.Instance.IsNavigationFromLogout = false;
                    return;
                }

                // Look for app upgrade first - if app upgrade message shows up, then skip maintenance check and biometric scan
                if (await CheckForAppUpgrade())
                    return;
                // Reached only when no upgrade popup was shown. The biometric scan runs after the
                // maintenance check finishes.
                await CheckForAppMaintenance();
                await CheckAndPerformBiometricScan();
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, true);
            }
        }

        public async Task CheckAndPerformBiometricScan()
        {
            // Invoke biometric scan if it is enabled
            AnalyticsHelper.LogEventsToGoogleAnalytics("Login", "CheckAndPerformBiometricScan", "Perfomed Biometric scan", 0L);
            // A blank or null token means no biometric login happened, so the user stays on the
            // login page to type credentials.
            var refreshToken = await AuthenticationHandler.CheckAndPerformBiometricScan(BioMetricsType);
            if (!string.IsNullOrWhiteSpace(refreshToken))
            {
                await Authenticate(refreshToken);
            }
        }


        /// <summary>
        /// The command is created on first access and cached, so bindings always get the same
        /// Command instance.
        /// </summary>
        public ICommand LoginCommand => loginCommand ?? (loginCommand = new Command(async () => await ExecuteLoginCommand()));
        
        async Task ExecuteLoginCommand()
        {
            // Navigator.IsBusy serves as a shared lock. A second tap while another guarded command
            // runs is ignored, and the finally block always releases it.
            if (Navigator.IsBusy)
                return;

            Navigator.IsBusy = true;
            try
            {
                AnalyticsHelper.LogEventsToGoogleAnalytics("Login", "LoginCommand", "Login button tapped", 0L);

                bool validationError = false;
                // Both errors are cleared first and then checked separately, so an empty username
                // and an empty password show both messages from one tap.
                LoginUsernameError = LoginPasswordError = string.Empty;
                if (string.IsNullOrWhiteSpace(LoginUsername))
                {
                    LoginUsernameError = "Please enter your Username";
                    validationError = true; 
                }
                if (string.IsNullOrWhiteSpace(LoginPassword))
                {
                    LoginPasswordError = "Please enter your password";
                    validationError = true;
                }

                if (validationError)
                    return;

                // Check for network 
                if (!Helpers.IsNetworkAvailable())
                {
                    DisplayAlertPopup("No Network Available.", "Internet connection is required to perform this action. Please connect to internet and try again.");
                    auth0UrlNotLoaded = true;
                    return;
                }

                // Network just came up - need to refresh Auth0 url in case of prior network error
                if (auth0UrlNotLoaded)
                {
                    // ReloadAuth0Url is raised only once per recovery, because the flag is cleared
                    // right after.
                    ReloadAuth0Url = true;
                    auth0UrlNotLoaded = false;
                }

                await Authenticate();
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, true);
            }
            finally
            {
                Navigator.IsBusy = false;
            }
        }

        async Task Authenticate(string refreshToken = null)
        {
            // IsLoading stays true through the web login, the service call, and the new-user and
            // MFA steps, and the finally block resets it on every path.
            IsLoading = true;
            try
            {
                // A null refreshToken means a typed-credentials login, and any token means a
                // biometric login. PerformAuth0WebLogin and CheckNewUserLogin both branch on this
                // flag.
                isLoginUsingCreds = refreshToken == null ? true : false;
                await PerformAuth0WebLogin();
                
                var response = await AuthenticationHandler.Authenticate(LoginUsername, LoginPassword, refreshToken);
                // Only when this reports success are the access token, password-reset and MFA
                // checks run. Otherwise the method ends with no further action here.
                var isSuccess = HandleServiceCallErrors(response, true, false);
                if (isSuccess)
                {
                    // If the authentication failed or the network is not available, message will be displayed and stay in login page
                    // Here we need to verify that an access token is present because, if the backend is down, sometimes the response received will not be valid
                    if ((response.Result == null) || string.IsNullOrWhiteSpace(response.Result.AccessToken))
                    {
                        // These two exact messages show inline in ErrorText. Any other response
                        // without a token shows an alert popup instead.
                        if (response.ErrorMessage == "The User ID or Password that you entered is incorrect. Please try logging in again." ||
                            response.ErrorMessage == "We're sorry, your account has been disabled. Please contact our help desk at 1-800-555-0100.")
                        {
                            ErrorText = response.ErrorMessage;
                        }
                        else
                        {
                            DisplayAlertPopup(string.Empty, string.Empty);
                        }
                    }
                    else
                    {
                        // A new GUID is made for each successful login before the login and device
                        // info is sent.
                        BusinessFacade.Instance.SessionID = Guid.NewGuid().ToString();
                        UserActivityLogHandler.SendLoginAndDeviceInfo();

                        if (!isLoginUsingCreds)
                        {
                            var authToken = AuthenticationHandler.ExtractInfoFromIdToken(response.Result.IdToken);
                            // This stays null when the ID token cannot be read. In that case the
                            // reset check is skipped and login goes on.
                            DateTime? passwordLastReset = authToken?.LastPasswordReset.ToDate();
                            var lastCredsLogin = ConfigurationHandler.GetConfigurationItemValue("LAST_CREDS_LOGIN_DATE").ToDate();
                            // When the stored date reads as DateTime.MinValue, the current time is
                            // saved and no comparison is made on this login. For example, if a
                            // date is stored from a login on the 1st and the token reports a reset
                            // on the 3rd, the check below shows the popup and stops.
                            if (lastCredsLogin == DateTime.MinValue)
                            {
                                ConfigurationHandler.SaveConfigurationItem("LAST_CREDS_LOGIN_DATE", DateTime.Now.ToString());
                            }
                            else if (passwordLastReset is DateTime lastPasswordReset)
                            {
                                if (passwordLastReset > lastCredsLogin)
                                {
                                    DisplayAlertPopup("Error", "Your password has been updated since your last login. Please login with your newest credentials.");
                                    // Returning here skips CheckNewUserLogin and MFA, and the
                                    // finally block still clears IsLoading.
                                    return;
                                }
                            }
                        }

                        await CheckNewUserLogin();
                        await CheckAndPerformMFA();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, true);
            }
            finally
            {
                IsLoading = false;
            }
        }

        async Task PerformAuth0WebLogin()
        {
            // On the biometric path the stored username and password are used. If either is blank,
            // the method returns before IsReadyForWebLogin is set, so the web login is not
            // triggered.
            if (isLoginUsingCreds)
            {
                WebLoginUsername = LoginUsername;
                WebLoginPassword = LoginPassword;
            }
            else
            {
                var username = await AuthenticationHandler.GetStoredUsername();
                if (string.IsNullOrWhiteSpace(username))
                    return;
                var password = await AuthenticationHandler.GetStoredPassword();
                if (string.IsNullOrWhiteSpace(password))
                    return;
                WebLoginUsername = username;
                WebLoginPassword = password;
            }

            IsReadyForWebLogin = true;
        }

        async Task CheckNewUserLogin()
        {
            // Reset biometrics if new online login user
            if (!isLoginUsingCreds)
            {
                // A refresh-token login is by definition the stored user, so it is never treated
                // as a new user and the biometric flag is kept.
                BusinessFacade.Instance.IsNewUserLogin = false;
                return;
            }

            var lastUser = await AuthenticationHandler.GetStoredUsername();
            // The comparison ignores case and trims only the stored name. For example, typed
            // "agent1" against a stored " AGENT1 " is the same user, while any other name turns
            // biometric login off.
            BusinessFacade.Instance.IsNewUserLogin = string.IsNullOrWhiteSpace(lastUser) || LoginUsername.ToUpper() != lastUser.Trim().ToUpper();
            
            if (BusinessFacade.Instance.IsNewUserLogin)
                AuthenticationHandler.SaveBiometricLoginEnabledFlag(false);
        }

        protected async Task CheckAndPerformMFA()
        {
            // An exception from IsMFARequired passes out of this method to Authenticate's catch,
            // so neither the MFA popup nor OnAuthenticationSuccess runs.
            if (await IsMFARequired())
            {
                // The context and title are set before InitializeMFAPopup, which runs after them.
                BusinessFacade.Instance.CurrentMFAContext = "MFA_CONTEXT_AUTH";
                MfaTitle = "Confirm Login";
                
                InitializeMFAPopup();
            }
            else
            {
                // With no MFA needed, the login completes directly, with false passed to
                // OnAuthenticationSuccess.
                await OnAuthenticationSuccess(false);
            }
        }

        async Task<bool> IsMFARequired()
        {
            try
            {
                //Check if Mock is running or if MFA switch is OFF. If yes, return false.
                if (BusinessFacade.Instance.LoggedInAgentUserId.ToUpper() == "AGENTDEMO" ||
                    BusinessFacade.Instance.LoggedInAgentUserId.ToUpper() == "NLGMOBILE" ||
                    !(await AuthenticationHandler.NeedMFAValidation())
                    )
                    return false;

                //Check if contact info is available
                return await IsContactsAvailable();
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, true);
                // Any exception here is passed on, so the login stops instead of going on
                // without a second factor.
                throw;
            }
        }       

        async Task<bool> IsContactsAvailable()
        {
            try
            {
                // The lookup uses the logged-in user ID and an empty string as the last argument.
                var response = await AuthenticationHandler.GetUserContactInfo(ServiceType.GetUserContacts, BusinessFacade.Instance.LoggedInAgentUserId, "");
                // A failed lookup throws, so the login stops instead of going on without a second
                // factor. Otherwise the result says whether there are contacts.
                if (!HandleServiceCallErrors(response, true, false))
                    throw new InvalidOperationException("MFA contacts lookup failed");
                return response.Result;
            }
            catch (Exception ex)
            {
                // This error is logged with false, unlike most handlers in this class, and the
                // exception is passed on to the caller.
                Logger.LogError(ex, false);
                throw;
            }
        }        

        public ICommand ForgotUsernameCommand => forgotUsernameCommand ?? (forgotUsernameCommand = new Command(async () => await ExecuteForgotUsernameCommand()));

        async Task ExecuteForgotUsernameCommand()
        {
            if (Navigator.IsBusy)
                return;

            Navigator.IsBusy = true;
            try
            {
                AnalyticsHelper.LogEventsToGoogleAnalytics("Login", "ForgotUsernameCommand", "Forgot user name button tapped", 0L);

                // ResetEntries is set before navigating, so it is already in place when the
                // forgot-username page is reached.
                ResetEntries = true;
                await Navigator.NavigateTo(PageName.ForgotUsernamePage);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, false);
            }
            finally
            {
                Navigator.IsBusy = false;
            }
        }

        public ICommand ForgotPasswordCommand => forgotPasswordCommand ?? (forgotPasswordCommand = new Command(async () => await ExecuteForgotPasswordCommand()));

        async Task ExecuteForgotPasswordCommand()
        {
            if (Navigator.IsBusy)
                return;

            Navigator.IsBusy = true;
            try
            {
                // ResetEntries is set here too, before the forgot-password page is opened.
                ResetEntries = true;

                AnalyticsHelper.LogEventsToGoogleAnalytics("Login", "ForgotPasswordCommand", "Forgot password button tapped", 0L);

                await Navigator.NavigateTo(PageName.ForgotPasswordPage);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, false);
            }
            finally
            {
                Navigator.IsBusy = false;
            }
        }

        public ICommand PrivacyPolicyCommand => privacyPolicyCommand ?? (privacyPolicyCommand = new Command(() =>
        {
            // The page opens in the in-app web viewer. This command has no IsBusy guard, so it
            // runs even while a guarded command is busy.
            OpenInAppWebViewer("https://www.insurer.example/Privacy-Legal-Information");

            AnalyticsHelper.LogEventsToGoogleAnalytics("Login", "PrivacyPolicyCommand", "Privacy policy link tapped", 0L);
        }));

        public ICommand DisclosuresCommand => disclosuresCommand ?? (disclosuresCommand = new Command(() =>
        {
            // This flag is one of those OnAppearing checks, so returning from the background while
            // the popup is open skips the upgrade, maintenance and biometric checks.
            IsDisclosuresPopupVisible = true;

            AnalyticsHelper.LogEventsToGoogleAnalytics("Login", "DisclosuresCommand", "Disclosure link tapped", 0L);
        }));

        public ICommand AppUpgradeCommand => appUpgradeCommand ?? (appUpgradeCommand = new Command(async () => await ExecuteAppUpgradeCommand()));

        async Task ExecuteAppUpgradeCommand()
        {
            if (Navigator.IsBusy)
                return;

            Navigator.IsBusy = true;
            try
            {
                AnalyticsHelper.LogEventsToGoogleAnalytics("Login", "AppUpgradeCommand", "App Upgrade button tapped", 0L);

                //Send the user to the Apple or Android app store based on the device platform
                await Launcher.OpenAsync(DeviceInfo.Platform == DevicePlatform.iOS ?
                                    "https://itunes.apple.com/app/id000000000?mt=8" :
                                    "https://play.google.com/store/apps/details?id=com.example.agentapp");

            }
            catch (Exception ex)
            {
                Logger.LogError(ex, false);
            }
            finally
            {
                Navigator.IsBusy = false;
            }
        }

        /// <summary>
        /// This command runs synchronously and has no IsBusy guard.
        /// </summary>
        public ICommand SkipAppUpgradeCommand => skipAppUpgradeCommand ?? (skipAppUpgradeCommand = new Command(ExecuteSkipAppUpgradeCommand));

        void ExecuteSkipAppUpgradeCommand()
        {
            AnalyticsHelper.LogEventsToGoogleAnalytics("Login", "SkipAppUpgradeCommand", "Skip App Upgrade button tapped", 0L);

            // Save the current date and time so that the skip message is not displayed for defined time
            ConfigurationHandler.SaveConfigurationItem("UPGRADE_SKIPPED_TIME", DateTime.Now.ToString());
            // The time is stored with DateTime.Now.ToString(), so its format follows the current
            // culture, just as LAST_CREDS_LOGIN_DATE does above.
            IsAppUpgradePopupVisible = false;
        }
    }
}
