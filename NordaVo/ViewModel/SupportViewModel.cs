/*
 * Shows support contact details and submits a call-back request for the logged-in agent. Init
 * fills in the fixed support number and email, the agent's mobile number from the profile, and the
 * IsEsiNumber flag. The call-back command checks the phone number, description and time slot. It
 * then sends them, with the agent name and active agent numbers, through
 * AgentHandler.InvokeCallbackRequest. Navigator.IsBusy makes the command ignore taps while a
 * request is running.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using NordaVo.Business;
using NordaVo.Business.Service;
using NordaVo.Model;
using NordaVo.Utility;
using Xamarin.Forms;

namespace NordaVo.ViewModel
{
    public class SupportViewModel : BaseViewModel
    {
        #region Private Members

        private string supportPhoneNumber;
        private string supportEmail;
        private bool isEsiNumber;
        private string clientPhoneNumber;
        private string clientPhoneNumberError;
        private string breifDescription;
        private List<string> bestTimeToCallList;
        private string bestTimeToCall;
        private string bestTimeToCallError;

        #endregion

        #region Public Properties

        public string SupportPhoneNumber
        {
            get { return supportPhoneNumber; }
            set { SetProperty(ref supportPhoneNumber, value); }
        }

        public string SupportEmail
        {
            get { return supportEmail; }
            set { SetProperty(ref supportEmail, value); }
        }

        public bool IsEsiNumber
        {
            get { return isEsiNumber; }
            set { SetProperty(ref isEsiNumber, value); }
        }

        public string ClientPhoneNumber
        {
            get { return clientPhoneNumber; }
            set { SetProperty(ref clientPhoneNumber, value); }
        }

        public string ClientPhoneNumberError
        {
            get { return clientPhoneNumberError; }
            set { SetProperty(ref clientPhoneNumberError, value); }
        }

        public string BreifDescription
        {
            get { return breifDescription; }
            set { SetProperty(ref breifDescription, value); }
        }

        public List<string> BestTimeToCallList
        {
            get { return bestTimeToCallList; }
            set { SetProperty(ref bestTimeToCallList, value); }
        }

        public string BestTimeToCall
        {
            get { return bestTimeToCall; }
            set { SetProperty(ref bestTimeToCall, value); }
        }

        public string BestTimeToCallError
        {
            get { return bestTimeToCallError; }
            set { SetProperty(ref bestTimeToCallError, value); }
        }

        #endregion

        #region Override Methods

        public override void Init(params object[] args)
        {
            // A failure while reading the profile is swallowed. The finally block sets
            // IsCardsLoading and Animate to false however Init ends.
            try
            {
                base.Init(args);
                PageTitle = "Support";
                SetGlobalIconsVisibility();

                SupportPhoneNumber = "800-555-0199";
                SupportEmail = "support@company.example";
                // Pre-fills the call-back number with the profile's "MobilePhone" contact.
                ClientPhoneNumber = Helpers.GetContact(BusinessFacade.Instance.AgentProfile.Contacts, "MobilePhone");
                IsEsiNumber = AgentHandler.IsESIPhoneNumber();
            }
            catch (Exception)
            {

            }
            finally
            {
                IsCardsLoading = Animate = false;
            }
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            Navigator.CurrentPage = PageName.SupportPage;
            AnalyticsService.LogScreenToGoogleAnalytics("Support");
        }

        #endregion

        #region Commands

        private ICommand callBackCommand;
        public ICommand CallBackCommand =>
            callBackCommand ?? (callBackCommand = new Command(async () =>
            {
                await ExecuteCallBackCommand();
            }));

        private async Task ExecuteCallBackCommand()
        {
            if (Navigator.IsBusy)
            {
                return;
            }

            // Set before the try. Every return inside the try passes through finally, which clears
            // both flags.
            Navigator.IsBusy = IsLoading = true;

            try
            {
                AnalyticsService.LogEventsToGoogleAnalytics("Support View", "CallBackCommand", "Call back button tapped", 0);

                // Clears the previous message, so at most the current validation error is shown.
                ErrorText = string.Empty;

                // The checks run in order and stop at the first failure. The number passes only if
                // TrimSpecialCharacters leaves at least ten characters and IsNumeric holds for
                // them. For example, if trimming removes the punctuation from "(555) 010-1234",
                // ten digits remain and the number passes.
                if(string.IsNullOrWhiteSpace(ClientPhoneNumber) || ClientPhoneNumber.TrimSpecialCharacters().Length < 10 || !ClientPhoneNumber.TrimSpecialCharacters().IsNumeric())
                {
                    ErrorText = "Please enter a valid phone number to receive the call back.";
                    return;
                }else if(string.IsNullOrWhiteSpace(BreifDescription))
                {
                    ErrorText = "Please enter a brief description.";
                    return;
                }
                else if(string.IsNullOrWhiteSpace(BestTimeToCall))
                {
                    ErrorText = "Please choose your preferred time to receive the call back.";
                    return;
                }

                // The active agent numbers are joined into one string and appended to the name, so
                // UserName has the form "<AgentName> #<numbers>".
                var agents = BusinessFacade.Instance.AgentProfile.ActiveAgentNumbers.ToCommaSeparatedString();

                var callbackRequest = new SupportCallbackRequest
                {
                    UserName = $"{AgentName} #{agents}",
                    ContactNumber = ClientPhoneNumber,
                    TimeSlot = BestTimeToCall,
                    Description = BreifDescription
                };

                var response =  await AgentHandler.InvokeCallbackRequest(callbackRequest);

                // Success needs both a passing error check and a Result of exactly "true". The
                // comparison is case-sensitive, so "True" or any other string shows the generic
                // error alert.
                if (this.HandleServiceCallErrors(response, true, true) && response.Result == "true")
                {
                    DisplaySuccessPopup("Success", "Your request has been submitted.");
                    // Activity is logged only for accepted requests.
                    UserActivityLogHandler.LogUserActivity(UserActivityLogType.SubmitCallBackRequest);
                }
                else
                {
                    DisplayAlertPopup("", $"There was an error submitting your request.");
                }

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
