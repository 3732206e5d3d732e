/*
 * Starts the forgot-password flow by checking the user's entries and asking the authentication
 * service for contact details for the entered username and email. On a positive answer it sets the
 * shared MFA context and title, then opens the MFA popup. Navigator.IsBusy acts as an app-wide
 * guard, so a repeated tap during a call returns at once. The finally block resets it together
 * with IsLoading.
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
    public class ForgotPasswordViewModel : BaseViewModel
    {
        public override void OnAppearing()
        {
            base.OnAppearing();

            Navigator.CurrentPage = PageName.ForgotPasswordPage;
            AnalyticsService.LogScreenToGoogleAnalytics("Forgot Password");
        }

        #region ICommands

        ICommand validateAndPerformMFACommand;
        public ICommand ValidateAndPerformMFACommand
        {
            get
            {
                return validateAndPerformMFACommand ?? (validateAndPerformMFACommand = new Command(async () => await ExecuteValidateAndPerformMFACommand()));
            }
        }

        private async Task ExecuteValidateAndPerformMFACommand()
        {
            // Another command already holds the shared busy flag, so this tap is ignored without
            // logging.
            if (Navigator.IsBusy)
            {
                return;
            }
            Navigator.IsBusy = IsLoading = true;

            //send event to Google Analytics
            AnalyticsService.LogEventsToGoogleAnalytics("Forgot Password", "ValidateAndPerformMFACommand", "MFA Continue button tapped", 0);

            try
            {
                // Stops before any service call when the base entry check fails.
                if (!HasValidUserEntries(true))
                {
                    return;
                }

                var getContactResponse = await AuthenticationHandler.GetUserContactInfo(ServiceType.ForgotPassword, Username, Email);

                //handle HTTP level errors
                if (!HandleServiceCallErrors(getContactResponse, showAlert: true))
                {
                    return;
                }

                // The flow continues only when the call succeeded and its Result is true; any
                // other outcome ends here.
                if (!getContactResponse.IsSuccess || !getContactResponse.Result)
                {
                    // This exact service message goes to an alert popup, while any other message
                    // is shown inline through ErrorText.
                    if (getContactResponse.ErrorMessage == "We are sorry! Due to technical difficulties, we are unable to process your request at this time.")
                    {
                        DisplayAlertPopup("", "");
                        return;
                    }

                    ErrorText = getContactResponse.ErrorMessage;
                    return;
                }
                // The context and title are set before InitializeMFAPopup runs.
                BusinessFacade.Instance.CurrentMFAContext = "MFA_CONTEXT_FP";
                MfaTitle = "Forgot Password";
                InitializeMFAPopup();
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
