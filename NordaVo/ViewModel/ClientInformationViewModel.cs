using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using NordaVo.Model;
using NordaVo.Utility;
using Xamarin.Forms.Internals;

namespace NordaVo.ViewModel
{
    /// <summary>
    /// Class having Data & operations for Client Information Page on Mobile App
    /// </summary>
    public class ClientInformationViewModel : BaseViewModel
    {
        #region - Local Variables -

        /// <summary>
        /// Set from the last page fetch: true only when that page came back with exactly 20
        /// records, which is taken as a sign that more may follow.
        /// </summary>
        private bool hasMoreRecords;
        /// <summary>
        /// Running total of records fetched so far; the next page is requested from this value plus
        /// one.
        /// </summary>
        private int recordCountSoFar;
        private List<InforcePolicySummary> policySummarySearchResult;
        /// <summary>
        /// Search suggestions the user actually picked, matched back to their policy summaries; it
        /// is reset to null whenever no search item remains selected.
        /// </summary>
        private List<InforcePolicySummary> selectedPolicySummarySearchResult;
        private ObservableCollection<ClientInformation> clientList;
        private bool hasClients;

        #endregion

        #region - Public Properties -

        /// <summary>
        /// Property for collection of client information objects
        /// </summary>
        public ObservableCollection<ClientInformation> ClientList
        {
            get => clientList;
            set => SetProperty(ref clientList, value);
        }

        /// <summary>
        /// Property to check if carousel should be displayed or not
        /// </summary>
        public bool HasClients
        {
            get => hasClients;
            set => SetProperty(ref hasClients, value);
        }

        #endregion

        #region - Override Methods -

        /// <summary>
        /// Virtual method called from when the bindable object is associated with an object from another context.
        /// </summary>
        /// <param name="args">Arguments.</param>
        public override async void Init(params object[] args)
        {
            // Init is async void, so any exception would otherwise go unobserved; the finally
            // block always clears the loading flags, even when the fetch fails.
            try
            {
                base.Init(args);
                PageTitle = "Client Information";
                IsCardsLoading = Animate = true;

                SetGlobalIconsVisibility();
                await FillPageData();
            }
            catch (Exception) { }
            finally
            {
                IsCardsLoading = Animate = false;
            }
        }

        /// <summary>
        /// Method to perform functionality when Page is about to be displayed
        /// </summary>
        public override void OnAppearing()
        {
            base.OnAppearing();
            Navigator.CurrentPage = PageName.ClientInfo;
            AnalyticsService.LogScreenToGoogleAnalytics("Client Information");
        }

        #endregion

        #region - Private Methods -

        /// <summary>
        /// Method to Fill Page Data for Client Information tab
        /// </summary>
        /// <returns>The page data.</returns>
        private async Task FillPageData()
        {
            // The filter panel is configured only when the first fetch returns clients; with an
            // empty list the filters stay unavailable.
            var isClientListFilled = await FillClientList();

            IsFilterNotApplicable = !isClientListFilled;
            if (IsFilterNotApplicable)
            {
                return;
            }

            FilterType = "Client Information".ToLower();

            SearchFilterTitle = "CLIENT NAME OR POLICY NUMBER";
            IsSearchFilterAvailable = true;

            DateFilterTitle = "DATE OF BIRTH";
            IsDateFilterAvailable = true;

            var partyRoleFilter = Constants.PartyRole.PARTY_ROLE_FILTER;
            FilterCategoryList = new List<FilterCategory>
            {
                new FilterCategory
                {
                    CategoryTitle = "CLIENT TYPE",
                    CategoryItemsList = partyRoleFilter
                }
            };

            // Runs last so that the initial filter values are set after the category list above
            // exists.
            SetInitialFilterValues(true);
        }

        /// <summary>
        /// Method to fill the client list
        /// </summary>
        /// <returns>Whether any client was found.</returns>
        private async Task<bool> FillClientList()
        {
            try
            {
                recordCountSoFar = 0;
                hasMoreRecords = false;
                var response = await FetchClientInformation();
                // HasClients is set before ClientList, so the return value below reflects this
                // fetch; if the fetch throws, both keep their earlier values.
                HasClients = response.Any();
                ClientList = new ObservableCollection<ClientInformation>(response);
            }
            catch (Exception) { }
            finally
            {
                IsCardsLoading = Animate = false;
            }
            return HasClients;
        }

        /// <summary>
        /// Method to Fill next record set of Client Information on Scrolling Client List
        /// </summary>
        /// <returns>The next client information record set.</returns>
        public async Task FillNextClientInfoRecordSet()
        {
            // Guards against overlapping page requests from repeated scroll events and against
            // paging while a first load or a filter refresh is running.
            if (!hasMoreRecords || IsLoading || IsCardsLoading) return;

            IsLoading = true;
            try
            {
                // The list is copied and replaced rather than appended to, so the bound view gets
                // one property change instead of one event per item.
                var currentRecordSet = ClientList.ToList();

                // recordCountSoFar counts records, so after 20 records the next request starts at
                // 21.
                var clientInfoList = await FetchClientInformation(recordCountSoFar + 1);
                if (clientInfoList.HasValidItem(true))
                {
                    currentRecordSet.AddRange(clientInfoList);
                }
                ClientList = new ObservableCollection<ClientInformation>(currentRecordSet);
                // Keeps IsLoading set for a short moment after the list is replaced, so further
                // scroll events that arrive during that time are ignored by the guard above.
                await Task.Delay(500);
            }
            catch (Exception) { }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Start index 0 means a first load: only then are service errors shown to the user, and
        /// the count is added to recordCountSoFar, never reset here.
        /// </summary>
        private async Task<List<ClientInformation>> FetchClientInformation(int startIndex = 0)
        {
            var serviceData = await ClientInfoHandler.GetClientInformation(CurrentFilters, startIndex);

            // An error or an empty result returns an empty list and leaves hasMoreRecords and
            // recordCountSoFar as they are (FillClientList has reset them for a first page).
            if (!HandleServiceCallErrors(serviceData, (startIndex == 0), (startIndex == 0)) || !serviceData.Result.ClientInfoList.HasValidItem())
            {
                return new List<ClientInformation>();
            }

            // A page size of 20 is assumed; a shorter page ends paging.
            hasMoreRecords = (serviceData.Result.RecordCount == 20);
            recordCountSoFar += serviceData.Result.RecordCount;

            return serviceData.Result.ClientInfoList;
        }

        /// <summary>
        /// Method to Navigate to client information details
        /// </summary>
        /// <returns>The to client info details.</returns>
        /// <param name="clientInfo">Client info.</param>
        public async Task NavigateToClientInfoDetails(ClientInformation clientInfo)
        {
            IsLoading = true;
            await Navigator.NavigateTo(PageName.ClientInfoDetails, clientInfo);
            // The activity is logged only after navigation completes.
            UserActivityLogHandler.LogUserActivity(280, clientInfo.ClientFullName);
            IsLoading = false;
        }

        /// <summary>
        /// Method to get the Client Name & policy search criteria list
        /// </summary>
        /// <returns>Client Name & policy number search list</returns>
        /// <param name="searchText">Search text.</param>
        public override async Task<List<ItemCell>> GetSearchResults(string searchText)
        {
            var serviceResult = await ClientInfoHandler.GetClientSearchResults(searchText);

            if (!serviceResult.HasValidItem())
            {
                return new List<ItemCell>();
            }

            // The policy summaries are kept so that a later selected suggestion can be mapped back
            // to its insured, owner and policy number.
            policySummarySearchResult = (List<InforcePolicySummary>)serviceResult["PolicySummarySearchResult"];
            return (List<ItemCell>)serviceResult["SearchResult"];
        }

        /// <summary>
        /// Method to be invoked when search suggestion is selected and added in selectedFiltersList
        /// </summary>
        /// <param name="item">Selected filter item.</param>
        public override void AddSelectedFilterItem(ItemCell item)
        {
            base.AddSelectedFilterItem(item);
            if (item.ItemCellType == ItemCellType.SearchItem)
            {
                // Matches on insured name, owner name or policy number; when nothing matches,
                // nothing is added to the list.
                var searchResult = policySummarySearchResult.FirstOrDefault(c => c.InsuredClientName == item.Text || c.OwnerClientName == item.Text || c.PolicyNumber == item.Text);

                if (selectedPolicySummarySearchResult == null)
                {
                    selectedPolicySummarySearchResult = new List<InforcePolicySummary>();
                }

                if (searchResult != null)
                {
                    selectedPolicySummarySearchResult.Add(searchResult);
                }
            }
        }

        /// <summary>
        ///- Method for Apply Filter button command -
        /// <para> Make a call to the service with filters the selected and fetch new data</para>
        /// </summary>
        protected override async Task ExecuteApplyFilterCommand(object obj)
        {
            try
            {
                AnalyticsService.LogEventsToGoogleAnalytics(
                    "Client Information",
                    "ExecuteApplyFilterCommand",
                    "ApplyFilter");

                // A "CLEAR" argument resets every filter first, then falls through and reloads the
                // list without filters.
                if (obj is string str && str == "CLEAR")
                {
                    ClearAllFilters();
                }
                IsFilterDateErrorVisible = false;
                var startingDate = string.IsNullOrWhiteSpace(FilterStartDate) ? DateTime.MinValue : FilterStartDate.ToDate();
                var endingDate = string.IsNullOrWhiteSpace(FilterEndDate) ? DateTime.MinValue : FilterEndDate.ToDate();
                // A start date later than the end date only shows the error and does not reload; a
                // blank date counts as unset and skips this check.
                if (startingDate != DateTime.MinValue && endingDate != DateTime.MinValue && startingDate > endingDate)
                {
                    IsFilterDateErrorVisible = true;
                    return;
                }

                ApplyFilterCriteria();
                IsCardsLoading = Animate = true;

                // CurrentFilters must be built before FillClientList, since the fetch reads them.
                FillFilterItems(startingDate, endingDate);

                await FillClientList();
            }
            catch (Exception) { }
            finally
            {
                // Also clears Navigator.IsBusy, so the busy state set elsewhere is released after
                // every filter run.
                Navigator.IsBusy = Animate = IsCardsLoading = false;
            }
        }

        /// <summary>
        /// Method to Fill all filter items to apply in API call as rerquired
        /// </summary>
        private void FillFilterItems(DateTime startDate, DateTime endDate)
        {
            CurrentSelectedFilters = SelectedFiltersList?.ToList();

            var selectedFilterValues = FilterCategoryList.FirstOrDefault(item => item.CategoryTitle == "CLIENT TYPE")
                                                         .CategoryItemsList.Where(item => item.IsSelected);
            // Dates are sent as yyyyMMdd strings; an unset date is sent as an empty string. For
            // example, 3 March 1980 becomes "19800303".
            CurrentFilters = new Filters
            {
                SearchFilter = GetClientNameSearchList(),
                CategoryFilter = selectedFilterValues.Select(item => item.Text).ToList(),
                StartDate = startDate != DateTime.MinValue ? startDate.ToString("yyyyMMdd") : string.Empty,
                EndDate = endDate != DateTime.MinValue ? endDate.ToString("yyyyMMdd") : string.Empty
            };
        }

        /// <summary>
        /// Method to Get Client Name Search List for Filter, if user has check for Inforce Policy no in search text
        /// </summary>
        /// <returns>Client name search list.</returns>
        private List<string> GetClientNameSearchList()
        {
            // With no selected filters, the saved search state is dropped and the name filter is
            // sent as null.
            if (!SelectedFiltersList.HasValidItem())
            {
                policySummarySearchResult = null;
                selectedPolicySummarySearchResult = null;
                return null;
            }

            var policyList = SelectedFiltersList.Where(f => f.ItemCellType == ItemCellType.SearchItem);
            if (!policyList.HasValidItem())
            {
                policySummarySearchResult = null;
                selectedPolicySummarySearchResult = null;
                return null;
            }

            var clientNameList = new List<string>();

            // A selected client name is kept as it is, while a selected policy number is expanded
            // into both its insured and owner names. Duplicates are skipped, so a policy whose
            // insured and owner are the same person adds one name.
            policyList.ToList().ForEach(item =>
            {
                if (selectedPolicySummarySearchResult.Any(c => c.InsuredClientName == item.Text || c.OwnerClientName == item.Text)
                    && !clientNameList.Contains(item.Text))
                {
                    clientNameList.Add(item.Text);
                }

                var policyItem = selectedPolicySummarySearchResult.FirstOrDefault(c => c.PolicyNumber == item.Text);
                if (policyItem != null)
                {
                    if (!clientNameList.Contains(policyItem.InsuredClientName))
                    {
                        clientNameList.Add(policyItem.InsuredClientName);
                    }

                    if (!clientNameList.Contains(policyItem.OwnerClientName))
                    {
                        clientNameList.Add(policyItem.OwnerClientName);
                    }
                }
            });
            return clientNameList;
        }

        #endregion
    }
}
