/*
 * Drives a password reset that follows a verification step. Init receives the username, email and
 * verification response from the previous page, and the reset command combines them with the
 * entered Password into a request to AuthenticationHandler.ResetPassword. Navigator.IsBusy serves
 * as a guard against a second tap while a request is in flight. The outcome is shown as ErrorText,
 * a generic alert or a success popup.
 */
using System.Windows.Input;

namespace NordaVo.ViewModels
{
    public class ResetPasswordViewModel : BaseViewModel
    {
        #region Private fields

        private string username;
        private string email;
        private string mfaValidationResponse;
        #endregion

        public override void Init(params object[] args)
        {
            base.Init(args);
            // All five rule-check colours start at the same value before any argument check, so
            // they are set even when Init returns early.
            SpecialCharCheckColor = NumberCheckColor = LowerCaseCheckColor = UpperCaseCheckColor = CharactersCheckColor = Color.FromArgb("#898C8F");

            // With fewer than three arguments the three fields stay null, and a later reset
            // request would carry a null username, email and code.
            if (args == null || args.Length < 3)
                return;

            username = args[0] as string;
            email = args[1] as string;
            mfaValidationResponse = args[2] as string;
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            Navigator.CurrentPage = PageName.ResetPasswordPage;
            AnalyticsHelper.LogScreenToGoogleAnalytics("Reset_Pdf");
        }

        #region Method implementation

        #region Reset Password command

        private ICommand resetPasswordCommand;

        /// <summary>
        /// Gets the reset password command.
        /// </summary>
        /// <value>The reset password command.</value>
        public ICommand ResetPasswordCommand
        {
            get
            {
                return resetPasswordCommand ?? (resetPasswordCommand = new Command(async () => { await ExecuteResetPasswordCommand(); }));
            }
        }

        /// <summary>
        /// Executes the reset password command action.
        /// </summary>
        /// <returns>Task.</returns>
        private async Task ExecuteResetPasswordCommand()
        {
            // Ignores the tap while any operation guarded by Navigator.IsBusy is still running.
            if (Navigator.IsBusy)
                return;

            AnalyticsHelper.LogEventsToGoogleAnalytics("Reset Password", "ResetPasswordCommand", "REset password button tapped");
            Navigator.IsBusy = IsLoading = true;
            try
            {
                // Returning here still runs the finally block, so IsBusy and IsLoading are cleared
                // on every early exit.
                if (!HasValidResetEntries())
                    return;

                ResetPasswordRequest resetPasswordRequest = new ResetPasswordRequest()
                {
                    Username = username,
                    Email = email,
                    Password = Password,
                    VerificationCode = mfaValidationResponse,
                    UserType = "agent"
                };

                ServiceResponse<string> resetPasswordResponse = await AuthenticationHandler.ResetPassword(resetPasswordRequest);

                if (!HandleServiceCallErrors(resetPasswordResponse))
                    return;

                if (!resetPasswordResponse.IsSuccess || string.IsNullOrWhiteSpace(resetPasswordResponse.Result))
                {
                    // Only this exact message text switches to the generic alert; any other
                    // failure text is shown inline through ErrorText.
                    if (resetPasswordResponse.ErrorMessage == "We are sorry! Due to technical difficulties, we are unable to process your request at this time.")
                        DisplayAlertPopup(string.Empty, AlertMessages.OnStop);
                    else
                        ErrorText = resetPasswordResponse.ErrorMessage;

                    return;
                }

                AlertTitle = "Password Changed";
                AlertMessage = "Please login to your account using the new password.";
                DisplayPopup = true;
            }
            catch (Exception e)
            {
                Logger.LogError(e);
            }
            finally
            {
                Navigator.IsBusy = IsLoading = false;
            }
        }

        #endregion

        #endregion
    }
}
