/*
 * Runs the change-password page: Init sets the title, back navigation and one shared grey on the
 * five password-rule indicators, and OnAppearing records the page and logs the screen. The bound
 * command checks the navigator's shared busy flag, validates the entries through the base class,
 * and calls the authentication handler with the old and new passwords. It then passes the result
 * to HandleServiceCallErrors, and shows either a success popup or an inline error.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using NordaVo.Model;
using NordaVo.Business;
using NordaVo.Utility;
using HtmlAgilityPack;
using Plugin.Media;


namespace NordaVo.ViewModel
{
    public class ChangePasswordViewModel: BaseViewModel
    {
        #region Binding Commands
        ICommand changePasswordCommand;


        public ICommand ChangePasswordCommand
        {
            get
            {
                // Created on first read and cached, so every binding uses the same Command
                // instance.
                return changePasswordCommand = changePasswordCommand ?? new Command(async () => await ExecuteChangePasswordCommand());
            }
        }
        #endregion
        private async Task ExecuteChangePasswordCommand()
        {
            // Navigator.IsBusy is shared across view models, so a tap while any other call or
            // navigation is running is dropped, not queued.
            if (Navigator.IsBusy)
            {
                return;
            }

            Navigator.IsBusy = IsLoading = true;

            try
            {
                // On invalid entries the early return still passes through finally, which resets
                // both busy flags.
                var isValid = HasValidResetEntries(true);

                if (!isValid)
                {
                    return;
                }

                AnalyticsService.LogEventsToGoogleAnalytics("Change Password", "ExecuteChangePasswordCommand", "Continue");
                var changePasswordResult = await AuthenticationHandler.ChangePassword(OldPassword, Password);

                // A false return means the base handler has already dealt with the result, so
                // nothing more is shown here.
                if (!HandleServiceCallErrors(changePasswordResult, true, false))
                {
                    return;
                }

                // Success needs both the flag and a non-blank Result; a success with a blank
                // Result falls to the else branch and shows ErrorMessage.
                if (changePasswordResult.IsSuccess && !string.IsNullOrWhiteSpace(changePasswordResult.Result))
                {
                    // Clearing all three fields keeps the passwords out of the bound entries after
                    // a successful change.
                    Password = ConfirmPassword = OldPassword = string.Empty;
                    DisplaySuccessPopup("Password Changed", "Please use your new password to login next time.");

                    UserActivityLogHandler.LogUserActivity(ActivityId.Password_Changed);
                }
                else
                {
                    // This exact message text switches from the inline error to the alert popup,
                    // which is called with an empty title and message.
                    if(changePasswordResult.ErrorMessage == "We are sorry! Due to technical difficulties, we are unable to process your request at this time.")
                    {
                        DisplayAlertPopup(string.Empty, string.Empty);
                        return;
                    }

                    ErrorText = changePasswordResult.ErrorMessage;
                }
            }
            catch (Exception ex)
            {

            }
            finally
            {
                Navigator.IsBusy = IsLoading = false;
            }
        }

        #region Object Overrides
        public override void Init(params object[] args)
        {
            base.Init(args);
            PageTitle = "Change Password";
            HasBackNavigation = true;

            CharactersCheckColor = UpperCaseCheckColor = LowerCaseCheckColor = NumberCheckColor = SpecialCharCheckColor = Color.FromHex("#898C8F");

        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            Navigator.CurrentPage = PageName.ChangePasswordPage;
            AnalyticsService.LogScreenToGoogleAnalytics("Change Password");
        }
        #endregion
    }
}
