/*
 * Handles the forgotten-username request: after the base entry check passes, it asks the
 * authentication service to validate the username and email and send the username. A non-blank
 * result leads to a confirmation popup. Navigator.IsBusy is a shared guard that makes a second tap
 * during a call return at once. The finally block clears it together with IsLoading on every path.
 */
using NordaVo.Business;
using NordaVo.Model;
using NordaVo.Utility;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace NordaVo.ViewModel
{
    public class ForgotUserNameViewModel : BaseViewModel
    {
        public override void OnAppearing()
        {
            base.OnAppearing();

            Navigator.CurrentPage = PageName.ForgotUserNamePage;
            AnalyticsService.LogScreenToGoogleAnalytics("Forgot_UserName");
        }

        #region ICommands

        ICommand validateAndSendEmailCommand;
        public ICommand ValidateAndSendEmailCommand
        {
            get
            {
                return validateAndSendEmailCommand ?? (validateAndSendEmailCommand = new Command(async () => await ExecuteValidateAndSendEmailCommand()));
            }
        }

        private async Task ExecuteValidateAndSendEmailCommand()
        {
            // A command already in progress holds the busy flag, so this tap does nothing.
            if (Navigator.IsBusy)
            {
                return;
            }
            Navigator.IsBusy = IsLoading = true;

            try
            {
                // Invalid entries stop the command here, before analytics logging and any service
                // call.
                if (!HasValidUserEntries(false))
                {
                    return;
                }

                //send event to Google Analytics
                AnalyticsService.LogEventsToGoogleAnalytics("Forgot User Name", "ValidateAndSendEmailCommand", "Continue button for sending email tapped", 0);

                var validateResponse = await AuthenticationHandler.ValidateAndSendUsername(Username, Email);

                //handle HTTP level errors
                if (!HandleServiceCallErrors(validateResponse, showAlert: true))
                {
                    return;
                }

                // Success needs both IsSuccess and a non-blank Result string; anything else is
                // handled as an error.
                if (!validateResponse.IsSuccess || string.IsNullOrWhiteSpace(validateResponse.Result))
                {
                    // This exact service message is shown as an alert popup, while other messages
                    // appear inline through ErrorText.
                    if (validateResponse.ErrorMessage == "We are sorry! Due to technical difficulties, we are unable to process your request at this time.")
                    {
                        DisplayAlertPopup("", "");
                        return;
                    }

                    ErrorText = validateResponse.ErrorMessage;
                    return;
                }

                // Title and message are filled before DisplayPopup is set, so the popup appears
                // with this text.
                AlertTitle = "Username Retrieved";
                AlertMessage = "We have sent your username to the registered email.";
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
