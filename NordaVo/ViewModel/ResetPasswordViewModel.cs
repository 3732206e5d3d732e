/*
 * Lets a user set a new password and then asks them to log in with it. Init stores the username,
 * email and verification code. The reset command sends these, with the entered Password, to
 * AuthenticationHandler.ResetPassword. Navigator.IsBusy is held for the whole call, so taps made
 * while it runs are ignored.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using NordaVo.Business.Service;
using NordaVo.Model;
using NordaVo.Utility;
using Xamarin.Forms;

namespace NordaVo.ViewModel
{
    public class ResetPasswordViewModel : BaseViewModel
    {
        #region Private Members

        private string username;
        private string email;
        private string mfaValidationResponse;

        #endregion

        #region Override Methods

        public override void Init(params object[] args)
        {
            base.Init(args);
            // This runs before the argument check, so the five rule indicators get the same
            // starting color even when the arguments are missing.
            NumberCheckColor = LowerCaseCheckColor = UpperCaseCheckColor = CharactersCheckColor = SpecialCharCheckColor = Color.FromHex("#898C8F");

            if (args == null || args.Count() < 3)
            {
                return;
            }

            // Each "as" cast leaves its field null when the argument is not a string. args[2] is
            // later sent as the verification code.
            username = args[0] as string;
            email = args[1] as string;
            mfaValidationResponse = args[2] as string;
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            Navigator.CurrentPage = PageName.ResetPasswordPage;
            AnalyticsService.LogScreenToGoogleAnalytics("Reset_Pdf");
        }

        #endregion

        #region Commands

        private ICommand resetPasswordCommand;
        public ICommand ResetPasswordCommand =>
            resetPasswordCommand ?? (resetPasswordCommand = new Command(async () =>
            {
                await ExecuteResetPasswordCommand();
            }));

        private async Task ExecuteResetPasswordCommand()
        {
            if (Navigator.IsBusy)
            {
                return;
            }

            AnalyticsService.LogEventsToGoogleAnalytics("Reset Password", "ResetPasswordCommand", "REset password button tapped", 0);

            // Set before the try, so the finally block clears both flags, including on the early
            // returns for invalid entries or service errors.
            Navigator.IsBusy = IsLoading = true;

            try
            {
                // When HasValidResetEntries is false, no request is sent.
                if (!HasValidResetEntries())
                {
                    return;
                }

                var request = new ResetPasswordRequest
                {
                    Username = username,
                    Email = email,
                    Password = Password,
                    VerificationCode = mfaValidationResponse,
                    UserType = "agent"
                };

                var response = await AuthenticationHandler.ResetPassword(request);

                // A false result means HandleServiceCallErrors already dealt with the error, so
                // this method stops.
                if (!this.HandleServiceCallErrors(response, true))
                {
                    return;
                }

                // A success flag with a blank Result still counts as a failure.
                if (!response.IsSuccess || string.IsNullOrWhiteSpace(response.Result))
                {
                    // This one exact server message opens an alert popup; any other message is
                    // shown inline through ErrorText.
                    if(response.ErrorMessage == "We are sorry! Due to technical difficulties, we are unable to process your request at this time.")
                    {
                            DisplayAlertPopup("","");
                    }
                    else
                    {
                        ErrorText = response.ErrorMessage;
                    }

                    return;
                }

                // On success a popup is shown and no navigation happens here.
                AlertTitle = "Password Changed";
                AlertMessage = "Please login to your account using the new password.";
                DisplayPopup = true;

            }
            catch (Exception)
            {

            }
            finally
            {
                Navigator.IsBusy = IsLoading = false;
            }
        }

        #endregion
    }
}
