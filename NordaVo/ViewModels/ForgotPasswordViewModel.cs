/*
 * Drives the Forgot Password screen. Its command validates the entered username and email, asks
 * the server for the user's contact info, and on success sets the MFA context and title before
 * opening the MFA popup. Navigator.IsBusy acts as a shared guard, so a second tap returns at once
 * while a run is in progress.
 */
using System.Windows.Input;
using NordaVo.Models;
using NordaVo.Business;
using NordaVo.Utilities;

namespace NordaVo.ViewModels;

public class ForgotPasswordViewModel : BaseViewModel
{
    #region Methods

    public override void OnAppearing()
    {
        base.OnAppearing();
        Navigator.CurrentPage = PageName.ForgotPasswordPage;
        AnalyticsHelper.LogScreenToGoogleAnalytics("Forgot Password");

    }

    #endregion Methods

    #region Commands

    public ICommand ValidateAndPerformMFACommand
    {
        get => validateAndPerformMFACommand ?? (validateAndPerformMFACommand = new Command(async () => await ExecuteValidateAndPerformMFACommand()));
    }

    private ICommand validateAndPerformMFACommand;

    private async Task ExecuteValidateAndPerformMFACommand()
    {
        // Returns before touching any state, so the running call's finally block remains the one
        // that clears the flags.
        if (Navigator.IsBusy) return;

        Navigator.IsBusy = IsLoading = true;
        AnalyticsHelper.LogEventsToGoogleAnalytics("Forgot Password", "ValidateAndPerformMFACommand", "MFA Continue button tapped");

        try
        {
            if (!HasValidUserEntries(true)) return;

            var response = await AuthenticationHandler.GetUserContactInfo(ServiceType.ForgotUsername, Username, Email);

            if(!HandleServiceCallErrors(response))
            {
                return;
            }

            if (!response.IsSuccess || !response.Result)
            {
                // Only this exact server message goes to DisplayAlertPopup; any other failure text
                // is shown inline through ErrorText.
                if (response.ErrorMessage == "We are sorry! Due to technical difficulties, we are unable to process your request at this time.")
                    DisplayAlertPopup("", "");
                else
                    ErrorText = response.ErrorMessage;
                return;
            }

            BusinessFacade.Instance.CurrentMFAContext = "MFA_CONTEXT_FP";
            MfaTitle = "Forgot Password";
            InitializeMFAPopup();

        }
        catch (Exception e)
        {
            Logger.LogError(e);
        }
        finally
        {
            // Runs on every exit, including validation failures and exceptions, so neither flag
            // stays set.
            Navigator.IsBusy = IsLoading = false;
        }
    }

    #endregion Commands
}
