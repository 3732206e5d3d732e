/*
 * Drives the change-password settings screen. Init sets the title, back navigation and one
 * starting colour for the five password-rule indicators, and OnAppearing records the current page
 * and logs the screen view. The command lets one request run at a time and validates the entries.
 * It then sends the old and new password to the authentication handler, and either shows an error
 * or clears the fields and shows a success popup.
 */
namespace NordaVo.ViewModels
{
    // PageName - SettingsChangePassword
    public class ChangePasswordViewModel : BaseViewModel
    {
        #region Variables

        ICommand changePasswordCommand;

        #endregion

        #region Overridden Functions

        public override void Init(params object[] args)
        {
            base.Init(args);

            PageTitle = "Change Password";
            HasBackNavigation = true;

            // The chained assignment gives all five rule indicators the same starting colour.
            UpperCaseCheckColor = LowerCaseCheckColor =
            NumberCheckColor = SpecialCharCheckColor =
            CharactersCheckColor = Color.FromArgb("#898C8F");
        }

        public override void OnAppearing()
        {
            base.OnAppearing();

            Navigator.CurrentPage = PageName.SettingsChangePassword;
            AnalyticsHelper.LogScreenToGoogleAnalytics("Change Password");
        }

        #region Properties

        #region Command Properties

        public ICommand ChangePasswordCommand => changePasswordCommand ??= new Command(async () => await ExecuteChangePasswordCommand());

        #endregion

        #endregion

        #endregion

        #region Private Functions

        async Task ExecuteChangePasswordCommand()
        {
            // Navigator.IsBusy guards across commands: while it is set, another tap returns at
            // once. The finally block clears it even after the early returns inside try.
            if (Navigator.IsBusy)
                return;
            Navigator.IsBusy = IsLoading = true;

            try
            {
                // Entries that fail validation end the command before any analytics event or
                // service call.
                if (!HasValidResetEntries(true))
                    return;

                AnalyticsHelper.LogEventsToGoogleAnalytics("Change Password",
                    nameof(ExecuteChangePasswordCommand), "Continue");

                var response = await AuthenticationHandler.ChangePassword(OldPassword, Password);
                if (!HandleServiceCallErrors(response, true))
                    return;

                if (!response.IsSuccess || string.IsNullOrWhiteSpace(response.Result))
                {
                    // This exact service message shows an alert popup with an empty title and text
                    // instead of the inline error. Any other failure, or a success with a blank
                    // result, puts the message into ErrorText.
                    if (response.ErrorMessage == "We are sorry! Due to technical difficulties, we are unable to process your request at this time.")
                    {
                        DisplayAlertPopup(string.Empty, string.Empty);
                        return;
                    }

                    ErrorText = response.ErrorMessage;
                    return;
                }

                // The entries are cleared only after a successful change, so a failed attempt
                // keeps what the user typed.
                OldPassword = Password = ConfirmPassword = string.Empty;

                DisplaySuccessPopup("Password Changed", "Please use your new password to login next time.");

                UserActivityLogHandler.LogUserActivity(LogCodesActionTypes.ChangePasswordNext, string.Empty);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
            finally
            {
                Navigator.IsBusy = IsLoading = false;
            }
        }

        #endregion
    }
}
