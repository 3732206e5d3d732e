/*
 * Shows one client's details and policies, starting from a ClientInformation passed to Init.
 * FillPageData loads the first page of policies and builds the key/value detail list through
 * ClientInfoHandler. It fills the relationship-years entry from the oldest issue date and starts
 * background lookups that later write the Registered and Paperless entries, found by key. Each
 * policy response updates hasMoreRecords, and FillNextPolicyInfoRecordSet reads that flag before
 * fetching from the current count. Commands open email or the dialler for a tapped detail, or
 * navigate to the client's activities page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Linq;
using System.Windows.Input;
using NordaVo.Model;
using NordaVo.Business;
using NordaVo.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace NordaVo.ViewModel
{
    public class ClientDetailsViewModel : BaseViewModel
    {
        /// <summary>
        /// Updated only by a successful policy fetch; it starts false, so no further page is
        /// requested until the first fetch reports more records.
        /// </summary>
        bool hasMoreRecords;

        ClientInformation clientInfo;
        public ClientInformation ClientInfo
        {
            get
            {
                return clientInfo;
            }
            set
            {
                SetProperty(ref clientInfo, value);
            }
        }

        List<KeyValueItem> clientInfoDetails;
        public List<KeyValueItem> ClientInfoDetails
        {
            get
            {
                return clientInfoDetails;
            }
            set
            {
                SetProperty(ref clientInfoDetails, value);
            }
        }


        bool hasClientActivities;
        /// <summary>
        /// The setter raises the change notification on every assignment, with no equality check,
        /// unlike the SetProperty-backed properties.
        /// </summary>
        public bool HasClientActivities
        {
            get
            {
                return hasClientActivities;
            }
            set
            {
                hasClientActivities = value;
                OnPropertyChanged(nameof(HasClientActivities));
            }
        }

        ObservableCollection<InforcePolicyInformation> policyList;
        public ObservableCollection<InforcePolicyInformation> PolicyList
        {
            get
            {
                return policyList;
            }
            set
            {
                SetProperty(ref policyList, value);
            }
        }

        bool isPolicyCardsLoading;
        public bool IsPolicyCardsLoading
        {
            get
            {
                return isPolicyCardsLoading;
            }
            set
            {
                isPolicyCardsLoading = value;
                OnPropertyChanged(nameof(IsPolicyCardsLoading));

                // Mirrors this flag into the base Animate property, so both always change
                // together.
                Animate = value;
            }
        }

        #region Object Overrides

        /// <summary>
        /// The policy loading flag is set before the fetch and cleared in finally, which also runs
        /// on a missing argument or an exception.
        /// </summary>
        public override async void Init(params object[] args)
        {
            try
            {
                base.Init(args);
                HasBackNavigation = true;

                if (!args.HasValidItem())
                {
                    return;
                }

                ClientInfo = (ClientInformation)args[0];
                PageTitle = ClientInfo.ClientName;

                IsPolicyCardsLoading = true;

                await FillPageData();

            }
            catch (Exception ex)
            {

            }
            finally
            {
                IsPolicyCardsLoading = false;
            }
        }
        #endregion
        #region Page Apearing events

        public override void OnAppearing()
        {
            base.OnAppearing();
            Navigator.CurrentPage = PageName.ClientDetailsPage;
            AnalyticsService.LogScreenToGoogleAnalytics($"Inforce Client Details - {PageTitle}");
        }
        #endregion
        private async Task FillPageData()
        {
            //Fetch policy information
            var policyInfoList = await FetchPolicyInformation();
            // Sorting by IsInactivePolicy puts active policies (false) before inactive ones
            // (true). OrderBy is stable, so service order is kept within each group.
            PolicyList = new ObservableCollection<InforcePolicyInformation>(policyInfoList.OrderBy(item => item.IsInactivePolicy));

            //Populate client info
            HasClientActivities = BusinessFacade.Instance.AgentProfile.IsCiEnabled;
            ClientInfoDetails = ClientInfoHandler.GetClientInfoDetailsList(ClientInfo);

            // The registration and paperless lookups read PolicyList, so they run only when
            // policies exist; otherwise all three entries are set directly.
            if (policyInfoList.HasValidItem())
            {
                //Populate relationship years with MELLELIA
                var oldestPolicyIssueDate = policyInfoList.OrderByDescending(item => item.PolicyIssueDate).LastOrDefault().PolicyIssueDate;
                // Ordering by descending issue date and taking the last item picks the earliest
                // date. The years are a plain difference of calendar years: a policy issued in any
                // month of year Y and viewed in year Y+3 shows "3 years". The entry is found by
                // its key text in the list from GetClientInfoDetailsList.
                ClientInfoDetails.FirstOrDefault(item => item.Key == "Relationship with MELLELIA").Value = $"{DateTime.Today.Year - oldestPolicyIssueDate.Year} years";

                // Both calls return at once, and their results reach ClientInfoDetails later from
                // background continuations.
                GetRegistrationStatus();
                GetPaperlessPreference();
            }
            else
            {
                ClientInfoDetails.FirstOrDefault(item => item.Key == "Relationship with MELLELIA").Value = "0 years";
                ClientInfoDetails.FirstOrDefault(item => item.Key == "Registered").Value = "No";
                ClientInfoDetails.FirstOrDefault(item => item.Key == "Paperless").Value = "No";
            }
        }

        /// <summary>
        /// This method fetches next seet of records for policy information
        /// </summary>
        /// <returns></returns>
        public async Task FillNextPolicyInfoRecordSet()
        {
            // Skips when the last response reported no more records, or while a page fetch or the
            // initial load is running, so repeated scroll events cannot start overlapping fetches.
            if (!hasMoreRecords || IsLoading || IsPolicyCardsLoading)
            {
                return;
            }

            IsLoading = true;

            try
            {
                var currentRecordSet = PolicyList.ToList();
                // The loaded count is the next start index: with 20 cards shown, the service is
                // asked for records from index 20.
                var newRecordSet = await FetchPolicyInformation(currentRecordSet.Count);

                if (newRecordSet.HasValidItem(true))
                {
                    currentRecordSet.AddRange(newRecordSet);
                }

                // The whole list is rebuilt and re-sorted rather than appended, so newly fetched
                // active policies move ahead of inactive ones already shown, and the binding gets
                // a new collection.
                PolicyList = new ObservableCollection<InforcePolicyInformation>(currentRecordSet.OrderBy(item => item.IsInactivePolicy));

                //Added delay for smooth animation
                await Task.Delay(500);
            }
            catch (Exception ex)
            {

            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// This method fetches policy information from service
        /// </summary>
        /// <returns></returns>
        private async Task<List<InforcePolicyInformation>> FetchPolicyInformation(int startIndex = 0)
        {
            var serviceResult = await ClientInfoHandler.GetClientPolicyList(ClientInfo.ClientFullName, ClientInfo.ClientDOB, startIndex);

            // Both error flags are true only for the first page (startIndex 0). A failure returns
            // an empty list and leaves hasMoreRecords unchanged.
            if (!HandleServiceCallErrors(serviceResult, startIndex == 0, startIndex == 0))
            {
                return new List<InforcePolicyInformation>();
            }

            // The result is a dictionary whose first key is the policy list and whose first value
            // is the more-records flag. An empty dictionary gives false here and null below.
            hasMoreRecords = serviceResult.Result.Values.FirstOrDefault();

            return serviceResult.Result.Keys.FirstOrDefault();
        }

        private void GetRegistrationStatus()
        {
            // Uses the first policy in the sorted PolicyList and waits on the handler's task
            // inside a worker task; the continuation then writes Yes or No into the Registered
            // entry.
            Task.Factory.StartNew(() => ClientInfoHandler.GetRegistrationStatus(PolicyList[0].PolicyNumber).Result)
                        .ContinueWith(response =>
                        {
                            ClientInfoDetails.FirstOrDefault(item => item.Key == "Registered").Value = response.Result ? "Yes" : "No";
                        });
        }

        private void GetPaperlessPreference()
        {
            // A policy counts as client-owned when its system code is LSWVTG and the party role
            // contains Insured or Annuitant, or when the code is anything else and the role
            // contains Owner; the first match in sorted order is used.
            var clientOwnedPolicy = PolicyList.FirstOrDefault(item => (item.SystemCode == "LSWVTG" && (item.PartyRole.Contains("Insured") || item.PartyRole.Contains("Annuitant"))) || (item.SystemCode != "LSWVTG" && item.PartyRole.Contains("Owner")));

            // With no matching policy the service is not called, and Paperless becomes No.
            Task.Factory.StartNew(() => clientOwnedPolicy != null ? ClientInfoHandler.GetPaperlessPreference(clientOwnedPolicy.PolicyNumber).Result : false).ContinueWith(response =>
            {
                ClientInfoDetails.FirstOrDefault(item => item.Key == "Paperless").Value = response.Result ? "Yes" : "No";
            });
        }

        #region Binding Commands
        ICommand clientDetailLinkCommand;
        /// <summary>
        /// This command call email function on tap of email value and call function on tap of phone number
        /// </summary>
        public ICommand ClientDetailLinkCommand
        {
            get
            {
                return clientDetailLinkCommand = clientDetailLinkCommand ?? new Command(ExecuteClientDetailLinkCommand);
            }
        }

        void ExecuteClientDetailLinkCommand(object obj)
        {
            AnalyticsService.LogEventsToGoogleAnalytics("Client Details", "ExecuteClientDetailLinkCommand", "Client Details Link tapped");

            var clientInfo = (KeyValueItem)obj;
            // The value is read back from ClientInfoDetails by key, not taken from the tapped
            // item.
            var fieldValue = ClientInfoDetails.FirstOrDefault(c => c.Key == clientInfo.Key).Value;

            // Any key other than Email is treated as a phone number and dialled.
            if (clientInfo.Key == "Email")
            {
                EmailClientCommand.Execute(fieldValue);
            }
            else
            {
                PhoneDiallerCommand.Execute(fieldValue);
            }
        }

        ICommand clientActivitiesCommand;

        public ICommand ClientActivitiesCommand
        {
            get
            {
                return clientActivitiesCommand = clientActivitiesCommand ?? new Command(async () => await ExecuteClientActivitiesCommand());
            }
        }

        private async Task ExecuteClientActivitiesCommand()
        {
            if (Navigator.IsBusy)
            {
                return;
            }

            Navigator.IsBusy = IsLoading = true;

            try
            {
                // Analytics and the activity log are written only after navigation completes
                // without throwing.
                await Navigator.NavigateTo(PageName.ClientActivitiesPage, ClientInfo);

                AnalyticsService.LogEventsToGoogleAnalytics("Client Details", "ExecuteClientActivitiesCommand", "Client activities button tapped");
                UserActivityLogHandler.LogUserActivity(ActivityId.Client_Activity, ClientInfo.ClientFullName);
            }
            catch (Exception ex)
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
