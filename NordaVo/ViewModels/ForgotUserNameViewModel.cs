/*
 * Drives the Forgot Username screen. Its command validates the username and email, asks the server
 * to send the username, and shows a confirmation popup on success. Navigator.IsBusy and IsLoading
 * stay raised for the whole call and are cleared in finally, and a tap while a call is in progress
 * returns at once.
 */
using System.Windows.Input;
using NordaVo.Business;
using NordaVo.Models;
using NordaVo.Utilities;

namespace NordaVo.ViewModels;

public class ForgotUserNameViewModel : BaseViewModel
{
    #region Methods

    public override void OnAppearing()
    {
        base.OnAppearing();
        Navigator.CurrentPage = PageName.ForgotUserNamePage;
        AnalyticsHelper.LogScreenToGoogleAnalytics("Forgot_UserName");
    }

    #endregion Methods

    #region Commands

    public ICommand ValidateAndSendEmailCommand
    {
        get => validateAndSendEmailCommand ?? (validateAndSendEmailCommand = new Command(async () => await ExecuteValidateAndSendEmailCommand()));
    }

    private ICommand validateAndSendEmailCommand;

    private async Task ExecuteValidateAndSendEmailCommand()
    {
        if (Navigator.IsBusy)
            return;

        Navigator.IsBusy = IsLoading = true;

        try
        {
            if (!HasValidUserEntries(false))
                return;

            // Logged only after validation passes, so taps with invalid entries are not recorded.
            AnalyticsHelper.LogEventsToGoogleAnalytics("Forgot User Name", "ValidateAndSendEmailCommand", "Continue button for sending email tapped");

            var response = await AuthenticationHandler.ValidateAndSendUsername(Username, Email);

            if (!HandleServiceCallErrors(response))
            {
                return;
            }

            // Success needs both IsSuccess and a non-blank Result; a blank Result counts as
            // failure even when IsSuccess is true.
            if (!response.IsSuccess || string.IsNullOrWhiteSpace(response.Result))
            {
                // Only this specific message triggers DisplayAlertPopup; any other message becomes
                // ErrorText.
                if (response.ErrorMessage == "We are sorry! Due to technical difficulties, we are unable to process your request at this time.")
                    DisplayAlertPopup("", "");
                else
                    ErrorText = response.ErrorMessage;
                return;
            }

            // The result is shown by filling the alert fields and raising DisplayPopup; the view
            // model does not navigate away here.
            AlertTitle = "Username Retrieved";
            AlertMessage = "We have sent your username to the registered email.";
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

    #endregion Commands
}
