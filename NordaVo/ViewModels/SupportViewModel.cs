using System.Windows.Input;

namespace NordaVo.ViewModels
{
    /// <summary>
    /// Support page with contact details and a form for requesting a callback.
    /// </summary>
    public class SupportViewModel : BaseViewModel
    {
        #region Public properties

        /// <summary>
        /// Gets or sets the support phone number.
        /// </summary>
        /// <value>The support phone number.</value>
        public string SupportPhoneNumber {
            get { return supportPhoneNumber; }
            set { SetProperty(ref supportPhoneNumber, value); }
        }

        /// <summary>
        /// Gets or sets the support email.
        /// </summary>
        /// <value>The support email.</value>
        public string SupportEmail {
            get { return supportEmail; }
            set { SetProperty(ref supportEmail, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is esi number.
        /// </summary>
        /// <value><c>true</c> if this instance is esi number; otherwise, <c>false</c>.</value>
        public bool IsEsiNumber {
            get { return isEsiNumber; }
            set { SetProperty(ref isEsiNumber, value); }
        }

        /// <summary>
        /// Gets or sets the client phone number.
        /// </summary>
        /// <value>The client phone number.</value>
        public string ClientPhoneNumber {
            get { return clientPhoneNumber; }
            set { SetProperty(ref clientPhoneNumber, value); }
        }

        /// <summary>
        /// Gets or sets the client phone number error.
        /// </summary>
        /// <value>The client phone number error.</value>
        public string ClientPhoneNumberError {
            get { return clientPhoneNumberError; }
            set { SetProperty(ref clientPhoneNumberError, value); }
        }

        /// <summary>
        /// Gets or sets the breif description.
        /// </summary>
        /// <value>The breif description.</value>
        public string BreifDescription {
            get { return breifDescription; }
            set { SetProperty(ref breifDescription, value); }
        }

        /// <summary>
        /// Gets or sets the best time to call list.
        /// </summary>
        /// <value>The best time to call list.</value>
        public List<string> BestTimeToCallList {
            get { return bestTimeToCallList; }
            set { SetProperty(ref bestTimeToCallList, value); }
        }

        /// <summary>
        /// Gets or sets the best time to call.
        /// </summary>
        /// <value>The best time to call.</value>
        public string BestTimeToCall {
            get { return bestTimeToCall; }
            set { SetProperty(ref bestTimeToCall, value); }
        }

        /// <summary>
        /// Gets or sets the best time to call error.
        /// </summary>
        /// <value>The best time to call error.</value>
        public string BestTimeToCallError {
            get { return bestTimeToCallError; }
            set { SetProperty(ref bestTimeToCallError, value); }
        }

        #endregion

        #region Private fields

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

        public override void Init(params object[] args)
        {
            try
            {
                base.Init(args);
                PageTitle = "Support";
                SetGlobalIconsVisibility();

                SupportPhoneNumber = "800-555-0100";
                SupportEmail = "agentsupport@mail.example";
                // The agent's mobile number is prefilled and can be edited before the request is
                // sent.
                ClientPhoneNumber = Helpers.GetContact(BusinessFacade.Instance.AgentProfile.Contacts, "MobilePhone");
                IsEsiNumber = AgentHandler.IsESIPhoneNumber();
            }
            catch (Exception e)
            {
                Logger.LogError(e);
            }
            finally
            {
                // The card loading flags are cleared even if loading the profile throws.
                IsCardsLoading = Animate = false;
            }
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            Navigator.CurrentPage = PageName.SupportPage;
            AnalyticsHelper.LogScreenToGoogleAnalytics("Support");
        }

        #region Callback request command

        private ICommand callBackCommand;

        /// <summary>
        /// Gets the call back command.
        /// </summary>
        /// <value>The call back command.</value>
        public ICommand CallBackCommand
        {
            get
            {
                return callBackCommand ?? (callBackCommand = new Command(async () => { await ExecuteCallBackCommand(); }));
            }
        }

        /// <summary>
        /// Executes the call back action.
        /// </summary>
        /// <returns>Task.</returns>
        private async Task ExecuteCallBackCommand()
        {
            // Shares Navigator.IsBusy with other commands, so only one such request runs at a
            // time.
            if (Navigator.IsBusy)
                return;
            Navigator.IsBusy = IsLoading = true;
            try
            {
                AnalyticsHelper.LogEventsToGoogleAnalytics("Support View", "CallBackCommand", "Call back button tapped");
                ErrorText = string.Empty;

                // There must be at least 10 characters after special characters are trimmed.
                // IsNumeric is then checked on the untrimmed value.
                if (string.IsNullOrWhiteSpace(ClientPhoneNumber) || (ClientPhoneNumber.TrimSpecialCharacters().Length < 10) || !ClientPhoneNumber.IsNumeric())
                {
                    ErrorText = "Please enter a valid phone number to receive the call back.";
                    return;
                }
                else if (string.IsNullOrWhiteSpace(BreifDescription))
                {
                    ErrorText = "Please enter a brief description.";
                    return;
                }
                else if (string.IsNullOrWhiteSpace(BestTimeToCall))
                {
                    ErrorText = "Please choose your preferred time to receive the call back.";
                    return;
                }

                // The active agent numbers are joined with commas and quoted with "'". They are
                // appended after "#" to the agent's name in UserName.
                var agentNumbers = BusinessFacade.Instance.AgentProfile.ActiveAgentNumbers.ToCommaSeparatedString(false, "'");

                SupportCallbackRequest supportCallbackRequest = new SupportCallbackRequest()
                {
                    UserName = AgentName + " #" + agentNumbers, 
                    ContactNumber = ClientPhoneNumber,
                    TimeSlot = BestTimeToCall,
                    Description = BreifDescription
                };

                ServiceResponse<string> response = await AgentHandler.InvokeCallbackRequest(supportCallbackRequest);

                // Only the literal string "true" counts as success. Any other result, including a
                // successful call that returns something else, shows the error alert.
                if (HandleServiceCallErrors(response, true, true) && response.Result == "true")
                {
                    DisplaySuccessPopup("Success", "Your request has been submitted.");
                    UserActivityLogHandler.LogUserActivity((int)UserActivityTypeEnum.crc);
                }
                else
                {
                    DisplayAlertPopup(string.Empty, "There was an error submitting your request.");
                }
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
    }
}
