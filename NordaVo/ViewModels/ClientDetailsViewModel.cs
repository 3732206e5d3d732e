/*
 * Shows one client's details and in-force policies. Init takes a ClientInformation as its first
 * argument, titles the page with the client name and loads the first page of policies while
 * IsPolicyCardsLoading, and with it Animate, is true. FillPageData sorts active policies first and
 * builds the key/value detail rows. It fills in the relationship length, plus registration and
 * paperless values that come from background lookups and are written into the rows later. Later
 * pages come through FillNextPolicyInfoRecordSet, and the activities command hands the same
 * ClientInformation to the ClientActivities page.
 */
using NordaVo.Models;

namespace NordaVo.ViewModels
{
    //PageName - ClientDetails
    public class ClientDetailsViewModel : BaseViewModel
    {
        #region Private Variables

        /// <summary>
        /// Set by each successful policy fetch; once false, FillNextPolicyInfoRecordSet stops
        /// fetching.
        /// </summary>
        bool hasMoreRecords;
        ClientInformation clientInfo;
        List<KeyValueItem> clientInfoDetails;
        bool hasClientActivities;
        ObservableCollection<InforcePolicyInformation> policyList;
        bool isPolicyCardsLoading;

        #endregion

        #region Public Properties

        public ClientInformation ClientInfo
        {
            get => clientInfo;
            set => SetProperty(ref clientInfo, value);
        }

        public List<KeyValueItem> ClientInfoDetails
        {
            get => clientInfoDetails;
            set => SetProperty(ref clientInfoDetails, value);
        }

        public bool HasClientActivities
        {
            get => hasClientActivities;
            set
            {
                hasClientActivities = value;
                OnPropertyChanged(nameof(HasClientActivities));
            }
        }

        public ObservableCollection<InforcePolicyInformation> PolicyList
        {
            get => policyList;
            set => SetProperty(ref policyList, value);
        }

        public bool IsPolicyCardsLoading
        {
            get => isPolicyCardsLoading;
            set
            {
                isPolicyCardsLoading = value;
                OnPropertyChanged(nameof(IsPolicyCardsLoading));
                // Animate is set to the same value on every assignment of this flag.
                Animate = value;
            }
        }

        #endregion

        #region Overridden Functions

        public override async void Init(params object[] args)
        {
            try
            {
                base.Init(args);
                HasBackNavigation = true;

                if (!args.HasValidItem())
                    return;

                ClientInfo = (ClientInformation)args[0];
                PageTitle = ClientInfo.ClientName;
                IsPolicyCardsLoading = true;

                await FillPageData();
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
            finally
            {
                IsPolicyCardsLoading = false;
            }
        }

        public override void OnAppearing()
        {
            base.OnAppearing();

            Navigator.CurrentPage = PageName.ClientDetails;
            AnalyticsHelper.LogScreenToGoogleAnalytics("Inforce Client Details - " + PageTitle);
        }

        #endregion

        #region Private Functions

        async Task FillPageData()
        {
            var policies = await FetchPolicyInformation();
            // OrderBy on the bool puts active policies (false) before inactive ones and keeps the
            // service order within each group.
            PolicyList = new ObservableCollection<InforcePolicyInformation>(policies.OrderBy(item => item.IsInactivePolicy));

            HasClientActivities = BusinessFacade.Instance.AgentProfile.IsCiEnabled;

            ClientInfoDetails = ClientInfoHandler.GetClientInfoDetailsList(ClientInfo);
            if (policies.HasValidItem())
            {
                // Sorting newest first and taking the last item gives the earliest issue date.
                // Only the years are subtracted, so an issue late in one year counts as 1 year
                // early in the next.
                var oldestPolicyIssueDate = policies.OrderByDescending(item => item.PolicyIssueDate).LastOrDefault().PolicyIssueDate;
                ClientInfoDetails.FirstOrDefault(item => item.Key == AppConstants.RELATIONSHIP_WITH_MELLELIA).Value = $"{DateTime.Today.Year - oldestPolicyIssueDate.Year} years";
                // Both lookups start background work and return at once, so their rows change
                // after FillPageData has finished.
                GetRegistrationStatus();
                GetPaperlessPreference();
            }
            else
            {
                // With no policies no lookups run: relationship shows zero years, and Registered
                // and Paperless show No.
                ClientInfoDetails.FirstOrDefault(item => item.Key == AppConstants.RELATIONSHIP_WITH_MELLELIA).Value = $"{AppConstants.ZERO} years";
                ClientInfoDetails.FirstOrDefault(item => item.Key == AppConstants.REGISTERED).Value = AppConstants.NO;
                ClientInfoDetails.FirstOrDefault(item => item.Key == "Paperless").Value = AppConstants.NO;
            }
        }

        public async Task FillNextPolicyInfoRecordSet()
        {
            // Returns while a page fetch or the first load is in progress, so a request arriving
            // then does nothing.
            if (!hasMoreRecords || IsLoading || IsPolicyCardsLoading)
                return;

            IsLoading = true;
            try
            {
                var currentRecordSet = PolicyList.ToList();

                // The number of cards already shown is the start index, so 20 loaded cards fetch
                // from index 20. The merged list is rebuilt and re-sorted so that new active
                // policies move above inactive ones.
                var policies = await FetchPolicyInformation(currentRecordSet.Count);
                if (policies.HasValidItem(isFilterCheckRequire: true))
                    currentRecordSet.AddRange(policies);

                PolicyList = new ObservableCollection<InforcePolicyInformation>(currentRecordSet
                    .OrderBy(item => item.IsInactivePolicy));

                // The delay keeps IsLoading true for half a second after the list is replaced, so
                // requests in that time return early.
                await Task.Delay(500);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
            finally
            {
                IsLoading = false;
            }
        }

        async Task<List<InforcePolicyInformation>> FetchPolicyInformation(int startIndex = 0)
        {
            var response = await ClientInfoHandler.GetClientPolicyList(ClientInfo.ClientFullName, ClientInfo.ClientDOB, startIndex);
            // The first page passes true for both error-handling flags and later pages pass false.
            // On failure an empty list is returned and hasMoreRecords keeps its previous value.
            if (!HandleServiceCallErrors(response, startIndex == 0, startIndex == 0))
                return new List<InforcePolicyInformation>();

            hasMoreRecords = response.Result.Values.FirstOrDefault();
            return response.Result.Keys.FirstOrDefault();
        }

        void GetRegistrationStatus()
        {
            Task.Factory.StartNew(() =>
           {
               // Registration is checked for the first policy in the sorted list by blocking on
               // the handler's task on a pool thread. The continuation then writes Yes or No into
               // the Registered row.
               return ClientInfoHandler.GetRegistrationStatus(PolicyList[0].PolicyNumber).Result;
           }).ContinueWith((response) =>
           {
               ClientInfoDetails.FirstOrDefault(item => item.Key == AppConstants.REGISTERED).Value = response.Result ? AppConstants.YES : AppConstants.NO;
           });
        }

        void GetPaperlessPreference()
        {
            // && binds tighter than ||, so a policy qualifies with system code LSWVTG and an
            // insured or annuitant role, or with any other system code and an owner role. The
            // first match is used, and with no match the row shows No without a service call.
            var clientOwnedPolicy = PolicyList.FirstOrDefault(item => item.SystemCode == "LSWVTG"
                                       && (item.PartyRole.Contains(AppConstants.INSURED_PARTY_ROLE) || item.PartyRole.Contains(AppConstants.ANNUITANT_PARTY_ROLE))
                                      ||
                                      item.SystemCode != "LSWVTG" && item.PartyRole.Contains(AppConstants.OWNER_PARTY_ROLE));

            Task.Factory.StartNew(() =>
            {
                return clientOwnedPolicy is not null ? ClientInfoHandler.GetPaperlessPreference(clientOwnedPolicy.PolicyNumber).Result : false;
            }).ContinueWith((response) =>
            {
                ClientInfoDetails.FirstOrDefault(item => item.Key == "Paperless").Value = response.Result ? AppConstants.YES : AppConstants.NO;
            });
        }

        #endregion

        #region Command Properties

        ICommand clientDetailLinkCommand;
        public ICommand ClientDetailLinkCommand => clientDetailLinkCommand ??= new Command(ExecuteClientDetailLinkCommand);

        ICommand clientActivitiesCommand;
        public ICommand ClientActivitiesCommand => clientActivitiesCommand ??= new Command(async () => await ExecuteClientActivitiesCommand());

        #endregion

        #region Private Methods 

        void ExecuteClientDetailLinkCommand(object obj)
        {
            AnalyticsHelper.LogEventsToGoogleAnalytics("Client Details", nameof(ExecuteClientDetailLinkCommand), "Client Details Link tapped");

            var clientInfoItem = (KeyValueItem)obj;
            // The value is read from ClientInfoDetails by key, so a row updated by a background
            // lookup sends its current value. The email key opens email and every other key opens
            // the dialler.
            var content = ClientInfoDetails.FirstOrDefault(c => c.Key == clientInfoItem.Key).Value;

            if (clientInfoItem.Key == AppConstants.EMAIL)
                EmailClientCommand.Execute(content);
            else
                PhoneDiallerCommand.Execute(content);
        }

        async Task ExecuteClientActivitiesCommand()
        {
            if (Navigator.IsBusy)
                return;

            Navigator.IsBusy = IsLoading = true;

            try
            {
                // ClientActivitiesViewModel.Init reads this ClientInformation as args[0]. The
                // logging below runs only if navigation does not throw.
                await Navigator.NavigateTo(PageName.ClientActivities, ClientInfo);
                AnalyticsHelper.LogEventsToGoogleAnalytics("Client Details", nameof(ExecuteClientActivitiesCommand), "Client activities button tapped");
                UserActivityLogHandler.LogUserActivity(LogCodesActionTypes.PolicyClientActivity, ClientInfo.ClientFullName);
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

    }

    #endregion
}
