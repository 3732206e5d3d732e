using System.Text.RegularExpressions;

namespace NordaVo.ViewModels
{
    /// <summary>
    /// The sign-in members that the sign-in, password and preference pages share: the entries and their
    /// checks, the MFA passcode popup, the app-upgrade and maintenance notices, biometrics, and what follows
    /// a sign-in.
    /// </summary>
    public partial class BaseViewModel
    {
        #region fieldvariables

        private const string MFA_CONTEXT_AUTH = "MFA_CONTEXT_AUTH";
        private const string MFA_CONTEXT_FP = "MFA_CONTEXT_FP";

        private static readonly Color RuleUnmetColor = Color.FromArgb("#898C8F");
        private static readonly Color RuleMetColor = Color.FromArgb("#3D9B35");
        private static readonly Color RuleFailedColor = Color.FromArgb("#CA454A");

        /// <summary>
        /// Whether the sign-in is with the user name and password, rather than biometrics.
        /// </summary>
        protected bool isLoginUsingCreds;

        /// <summary>
        /// Whether the agent asked to turn biometric sign-in on.
        /// </summary>
        protected bool isEnableBiometricsClicked;

        private string loginUsername, loginPassword, username, password, email, oldPassword, confirmPassword, mfaTitle, passcode, mfaErrorText;
        private bool resetEntries, isMFAPopupVisible, isPasscodeSent, isAppUpgradePopupVisible, canSkipAppUpgrade, isAgentErrorPopupVisible, appUnderMaintenance;
        private bool isBiometricsLoginEnabled, isBiometricsSetupInDevice, isSetupBiometricsLoginPopupVisible;
        private Color upperCaseCheckColor, lowerCaseCheckColor, numberCheckColor, specialCharCheckColor, charactersCheckColor;
        private AppMaintenanceConfiguration appMaintenanceInfo;
        private ContactInfo selectedMfaContact;
        private ICommand navigateToLoginCommand, sendPasscodeCommand, verifyPasscodeCommand, closeMfaPopupCommand;
        private ICommand enableBiometricsLoginCommand, deviceSettingsCommand, cancelSetupBiometricsLoginCommand;

        #endregion

        #region Properties

        public string LoginUsername { get => loginUsername; set => SetProperty(ref loginUsername, value); }

        public string LoginPassword { get => loginPassword; set => SetProperty(ref loginPassword, value); }

        public string Username { get => username; set => SetProperty(ref username, value); }

        public string Email { get => email; set => SetProperty(ref email, value); }

        public string OldPassword { get => oldPassword; set => SetProperty(ref oldPassword, value); }

        /// <summary>
        /// Gets or sets the new password; the rule checks follow it as it is typed.
        /// </summary>
        public string Password
        {
            get => password;
            set
            {
                SetProperty(ref password, value);
                UpdatePasswordRuleColors(false);
            }
        }

        public string ConfirmPassword { get => confirmPassword; set => SetProperty(ref confirmPassword, value); }

        /// <summary>
        /// Gets or sets whether the next page starts with empty entries.
        /// </summary>
        public bool ResetEntries { get => resetEntries; set => SetProperty(ref resetEntries, value); }

        public Color UpperCaseCheckColor { get => upperCaseCheckColor; set => SetProperty(ref upperCaseCheckColor, value); }

        public Color LowerCaseCheckColor { get => lowerCaseCheckColor; set => SetProperty(ref lowerCaseCheckColor, value); }

        public Color NumberCheckColor { get => numberCheckColor; set => SetProperty(ref numberCheckColor, value); }

        public Color SpecialCharCheckColor { get => specialCharCheckColor; set => SetProperty(ref specialCharCheckColor, value); }

        public Color CharactersCheckColor { get => charactersCheckColor; set => SetProperty(ref charactersCheckColor, value); }

        public string MfaTitle { get => mfaTitle; set => SetProperty(ref mfaTitle, value); }

        public bool IsMFAPopupVisible { get => isMFAPopupVisible; set => SetProperty(ref isMFAPopupVisible, value); }

        /// <summary>
        /// Gets the contacts a passcode can be sent to.
        /// </summary>
        public List<ContactInfo> MfaContacts => BusinessFacade.Instance.UserContactInfo?.DeliveryMethod ?? new List<ContactInfo>();

        public ContactInfo SelectedMfaContact { get => selectedMfaContact; set => SetProperty(ref selectedMfaContact, value); }

        public bool IsPasscodeSent { get => isPasscodeSent; set => SetProperty(ref isPasscodeSent, value); }

        public string Passcode { get => passcode; set => SetProperty(ref passcode, value); }

        public string MfaErrorText { get => mfaErrorText; set => SetProperty(ref mfaErrorText, value); }

        public bool IsAppUpgradePopupVisible { get => isAppUpgradePopupVisible; set => SetProperty(ref isAppUpgradePopupVisible, value); }

        /// <summary>
        /// Gets or sets whether the upgrade may wait: it may unless the new version is mandatory.
        /// </summary>
        public bool CanSkipAppUpgrade { get => canSkipAppUpgrade; set => SetProperty(ref canSkipAppUpgrade, value); }

        public bool IsAgentErrorPopupVisible { get => isAgentErrorPopupVisible; set => SetProperty(ref isAgentErrorPopupVisible, value); }

        public bool AppUnderMaintenance { get => appUnderMaintenance; set => SetProperty(ref appUnderMaintenance, value); }

        public AppMaintenanceConfiguration AppMaintenanceInfo { get => appMaintenanceInfo; set => SetProperty(ref appMaintenanceInfo, value); }

        /// <summary>
        /// Gets the device's kind of biometrics, as the prompts name it.
        /// </summary>
        public string BioMetricsType => "Fingerprint";

        public bool IsBiometricsLoginEnabled { get => isBiometricsLoginEnabled; set => SetProperty(ref isBiometricsLoginEnabled, value); }

        public bool IsBiometricsSetupInDevice { get => isBiometricsSetupInDevice; set => SetProperty(ref isBiometricsSetupInDevice, value); }

        public bool IsSetupBiometricsLoginPopupVisible { get => isSetupBiometricsLoginPopupVisible; set => SetProperty(ref isSetupBiometricsLoginPopupVisible, value); }

        public ICommand NavigateToLoginCommand => navigateToLoginCommand ??= new Command(async () =>
        {
            DisplayPopup = IsSuccessPopupVisible = false;
            await Navigator.NavigateBackToRootView();
        });

        /// <summary>
        /// Gets the command that sends a passcode to the chosen contact.
        /// </summary>
        public ICommand SendPasscodeCommand => sendPasscodeCommand ??= new Command(async () => await SendPasscode());

        /// <summary>
        /// Gets the command that checks the passcode typed.
        /// </summary>
        public ICommand VerifyPasscodeCommand => verifyPasscodeCommand ??= new Command(async () => await VerifyPasscode());

        /// <summary>
        /// Gets the commands of the biometric sign-in setup popup: enable, open the device settings, cancel.
        /// </summary>
        public ICommand EnableBiometricsLoginCommand => enableBiometricsLoginCommand ??= new Command(async () => await CheckDeviceSettingsAndSaveBiometricsLoginFlag());

        public ICommand DeviceSettingsCommand => deviceSettingsCommand ??= new Command(() => AppInfo.Current.ShowSettingsUI());

        public ICommand CancelSetupBiometricsLoginCommand => cancelSetupBiometricsLoginCommand ??= new Command(() => IsSetupBiometricsLoginPopupVisible = false);

        public ICommand CloseMfaPopupCommand => closeMfaPopupCommand ??= new Command(() => IsMFAPopupVisible = false);

        #endregion

        #region Public methods

        /// <summary>
        /// Shows the upgrade notice when the store has a newer version; true when it shows.
        /// </summary>
        public async Task<bool> CheckForAppUpgrade()
        {
            IsAppUpgradePopupVisible = await ConfigurationHandler.IsNewVersionAvailable();
            CanSkipAppUpgrade = !BusinessFacade.Instance.IsAppUpdateMandatory;
            return IsAppUpgradePopupVisible;
        }

        /// <summary>
        /// Shows the maintenance notice while maintenance is under way.
        /// </summary>
        public async Task CheckForAppMaintenance()
        {
            AppMaintenanceInfo = await ConfigurationHandler.CheckForAppMaintenance();
            AppUnderMaintenance = AppMaintenanceInfo != null;
        }

        /// <summary>
        /// Opens the passcode popup on its list of contacts.
        /// </summary>
        public void InitializeMFAPopup()
        {
            OnPropertyChanged(nameof(MfaContacts));
            SelectedMfaContact = MfaContacts.FirstOrDefault();
            Passcode = MfaErrorText = string.Empty;
            IsPasscodeSent = false;
            IsMFAPopupVisible = true;
        }

        /// <summary>
        /// Finishes a sign-in: keeps the date of a sign-in with the password, registers the device for
        /// notifications and opens the home page.
        /// </summary>
        public async Task OnAuthenticationSuccess(bool isMfaVerified)
        {
            if (isMfaVerified)
            {
                IsMFAPopupVisible = false;
            }

            if (isLoginUsingCreds)
            {
                ConfigurationHandler.SaveConfigurationItem("LAST_CREDS_LOGIN_DATE", DateTime.Now.ToString());
                await AuthenticationHandler.SaveStoredUsername(LoginUsername);
            }

            LoginPassword = string.Empty;
            _ = ConfigurationHandler.RegisterDeviceForPushNotification();
            await Navigator.NavigateTo(PageName.Home);
        }

        /// <summary>
        /// Checks the user name (or last name) and email entries; ErrorText tells what is missing.
        /// </summary>
        public bool HasValidUserEntries(bool isForgotPassword)
        {
            ErrorText = string.Empty;
            if (string.IsNullOrWhiteSpace(Username))
            {
                ErrorText = isForgotPassword ? "Please enter your Username" : "Please enter your Last Name";
            }
            else if (string.IsNullOrWhiteSpace(Email) || !Regex.IsMatch(Email.Trim(), @"^[^@\s]+@[^@\s]+\.[^@\s]+$"))
            {
                ErrorText = "Please enter a valid Email Address";
            }

            return string.IsNullOrEmpty(ErrorText);
        }

        /// <summary>
        /// Checks the new password against its rules and its confirmation, and with checkOldPassword that
        /// the current password is there; ErrorText tells what is wrong.
        /// </summary>
        public bool HasValidResetEntries(bool checkOldPassword = false)
        {
            ErrorText = string.Empty;
            if (checkOldPassword && string.IsNullOrWhiteSpace(OldPassword))
            {
                ErrorText = "Please enter your current password";
            }
            else if (!UpdatePasswordRuleColors(true))
            {
                ErrorText = "Your new password does not meet all the requirements";
            }
            else if (Password != ConfirmPassword)
            {
                ErrorText = "The passwords you entered do not match";
            }

            return string.IsNullOrEmpty(ErrorText);
        }

        /// <summary>
        /// Turns biometric sign-in on when the device has biometrics set up, else says how to set them up.
        /// </summary>
        public async Task CheckDeviceSettingsAndSaveBiometricsLoginFlag()
        {
            IsBiometricsSetupInDevice = await AuthenticationHandler.IsBiometricScanAvailableInDevice();
            IsBiometricsLoginEnabled = IsBiometricsSetupInDevice;
            AuthenticationHandler.SaveBiometricLoginEnabledFlag(IsBiometricsSetupInDevice);
            IsSetupBiometricsLoginPopupVisible = false;
            if (!IsBiometricsSetupInDevice)
            {
                DisplayAlertPopup($"{BioMetricsType} Login", $"Please set up {BioMetricsType} in your device settings first.");
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Colours each password rule: met, or not yet (failed when the password is submitted). True when all are met.
        /// </summary>
        private bool UpdatePasswordRuleColors(bool isSubmitted)
        {
            string text = Password ?? string.Empty;
            Color unmet = isSubmitted ? RuleFailedColor : RuleUnmetColor;
            bool[] rules =
            {
                text.Any(char.IsUpper),
                text.Any(char.IsLower),
                text.Any(char.IsDigit),
                text.Any(c => !char.IsLetterOrDigit(c)),
                text.Length >= 8
            };

            UpperCaseCheckColor = rules[0] ? RuleMetColor : unmet;
            LowerCaseCheckColor = rules[1] ? RuleMetColor : unmet;
            NumberCheckColor = rules[2] ? RuleMetColor : unmet;
            SpecialCharCheckColor = rules[3] ? RuleMetColor : unmet;
            CharactersCheckColor = rules[4] ? RuleMetColor : unmet;
            return rules.All(rule => rule);
        }

        private string MfaUsername => BusinessFacade.Instance.CurrentMFAContext == MFA_CONTEXT_FP ? Username : BusinessFacade.Instance.LoggedInAgentUserId;

        private async Task SendPasscode()
        {
            MfaErrorText = string.Empty;
            if (SelectedMfaContact == null)
            {
                MfaErrorText = "Please choose where to send the passcode";
                return;
            }

            ServiceResponse<string> response = await AuthenticationHandler.SendPasscode(MfaUsername, SelectedMfaContact);
            IsPasscodeSent = response.IsSuccess;
            if (!response.IsSuccess)
            {
                MfaErrorText = response.ErrorMessage;
            }
        }

        private async Task VerifyPasscode()
        {
            MfaErrorText = string.Empty;
            ServiceResponse<bool> response = await AuthenticationHandler.ValidatePasscode(MfaUsername, SelectedMfaContact?.Contact, Passcode);
            if (!response.IsSuccess || !response.Result)
            {
                MfaErrorText = response.IsSuccess ? "The passcode you entered is incorrect. Please try again." : response.ErrorMessage;
                return;
            }

            if (BusinessFacade.Instance.CurrentMFAContext == MFA_CONTEXT_FP)
            {
                IsMFAPopupVisible = false;
                await Navigator.NavigateTo(PageName.ResetPassword, Username, Email, Passcode);
                return;
            }

            await OnAuthenticationSuccess(true);
        }

        #endregion
    }
}
