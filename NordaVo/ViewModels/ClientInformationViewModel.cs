/*
 * Loads a paged list of clients through ClientInfoHandler and manages the search, date-of-birth
 * and client-type filters that narrow it. Init loads the first page through FillPageData,
 * FillClientList and FetchClientInformation, then sets up the filters only if clients came back.
 * Scrolling calls FillNextClientInfoRecordSet, which uses hasMoreRecords and recordCountSoFar to
 * append the next page. For filtering, GetSearchResults caches policy summaries and
 * AddSelectedFilterItem keeps the ones the user picks. ExecuteApplyFilterCommand then builds
 * CurrentFilters from those picks and reloads from the first page.
 */
using NordaVo.Models;
using NordaVo.Utilities;
using System.Collections.ObjectModel;

namespace NordaVo.ViewModels;

public class ClientInformationViewModel : BaseViewModel
{
    /// <summary>
    /// Set true only when the last page held exactly 20 records and reset to false before each
    /// first-page load; FillNextClientInfoRecordSet does nothing while it is false.
    /// </summary>
    private bool hasMoreRecords;
    /// <summary>
    /// Running total of records received, so the next page starts at total + 1. After two pages of
    /// 20 it is 40, and the next request starts at 41.
    /// </summary>
    private int recordCountSoFar;

    /// <summary>
    /// Policy summaries from the latest search, used to resolve a picked option by insured name,
    /// owner name or policy number. Set to null when no option filters remain selected.
    /// </summary>
    private List<InforcePolicySummary> policySummarySearchResult;
    /// <summary>
    /// Summaries for the options the user actually picked, created on the first pick;
    /// GetClientNameSearchList turns them into client names.
    /// </summary>
    private List<InforcePolicySummary> selectedPolicySummarySearchResult;

    private ObservableCollection<ClientInformation> clientList;

    public ObservableCollection<ClientInformation> ClientList
    {
        get { return clientList; }
        set { SetProperty(ref clientList, value); }
    }

    private bool hasClients;

    public bool HasClients
    {
        get { return hasClients; }
        set { SetProperty(ref hasClients, value); }
    }

    #region APP BIDIRECCTIONAL METHODS

    /// <summary>
    /// async void, so every failure is caught and logged here; the loading flags are raised before
    /// the fetch and always lowered in finally.
    /// </summary>
    public override async void Init(params object[] args)
    {
        try
        {
            base.Init(args);

            this.PageTitle = "Client Information";

            this.IsCardsLoading = this.Animate = true;
            this.SetGlobalIconsVisibility();

            await FillPageData();
        }
        catch (Exception ex)
        {
            Logger.LogError(ex);
        }
        finally
        {
            this.IsCardsLoading = this.Animate = false;
        }
    }

    public override void OnAppearing()
    {
        base.OnAppearing();

        Navigator.CurrentPage = PageName.ClientInformation;
        AnalyticsHelper.LogScreenToGoogleAnalytics("Client Information");
    }

    #endregion

    #region PAGE LOAD METHODS

    private async Task FillPageData()
    {
        // The filters are set up only when the first load gives at least one client; an empty or
        // failed load marks filtering as not applicable.
        this.IsFilterNotApplicable = !await FillClientList();

        if (this.IsFilterNotApplicable) return;

        this.FilterType = "Client Information".ToLower();

        this.SearchFilterTitle = "CLIENT NAME OR POLICY NUMBER";
        this.IsSearchFilterAvailable = true;

        this.DateFilterTitle = "DATE OF BIRTH";
        this.IsDateFilterAvailable = true;

        // FillFilterItems finds this category by the exact title "CLIENT TYPE", so the two strings
        // must stay equal.
        List<ItemCell> clientTypeFilter = Constants.PartyRole.PARTY_ROLE_FILTER;
        this.FilterCategoryList = new List<FilterCategory>
        {
            new FilterCategory
            {
                CategoryTitle = "CLIENT TYPE",
                CategoryItemsList = clientTypeFilter
            }
        };

        SetInitialFilterValues(true);
    }

    /// <summary>
    /// Returns HasClients. If the fetch throws, HasClients and ClientList keep their previous
    /// values. The finally block also stops the card animation for filter reloads.
    /// </summary>
    private async Task<bool> FillClientList()
    {
        try
        {
            var dataList = await FetchClientInformation();

            // FetchClientInformation returns an empty list on service errors, so an error counts
            // as having no clients.
            this.HasClients = dataList.Any();
            this.ClientList = new ObservableCollection<ClientInformation>(dataList);
        }
        catch (Exception ex)
        {
            Logger.LogError(ex);
        }
        finally
        {
            this.IsCardsLoading = this.Animate = false;
        }

        return this.HasClients;
    }

    #endregion PAGE LOAD METHODS

    #region RECORD SET FILL METHODS

    public async Task FillNextClientInfoRecordSet()
    {
        // Skips the call when paging is done or any load is running, so repeated scroll triggers
        // cannot request the same page twice.
        if (!this.hasMoreRecords || this.IsLoading || this.IsCardsLoading) return;

        this.IsLoading = true;

        try
        {
            // The current items are copied, the new page is appended, and the result replaces
            // ClientList as a new collection.
            List<ClientInformation> currentRecordSet = ClientList.ToList();

            List<ClientInformation> newRecordSet = await FetchClientInformation(this.recordCountSoFar + 1);

            if (newRecordSet.HasValidItem()) currentRecordSet.AddRange(newRecordSet);

            this.ClientList = new ObservableCollection<ClientInformation>(currentRecordSet);

            // Keeps IsLoading true for another half second after the list is replaced, which holds
            // off the next page request.
            await Task.Delay(500);
        }
        catch (Exception ex)
        {
            Logger.LogError(ex);
        }
        finally
        {
            this.IsLoading = false;
        }
    }

    private async Task<List<ClientInformation>> FetchClientInformation(int startIndex = 0)
    {
        // startIndex 0 means the first page. Service errors are handled with both flags true only
        // for the first page, not for later pages.
        ServiceResponse<InforceClientListResponse> response = await ClientInfoHandler.GetClientInformation(this.CurrentFilters, startIndex);

        // An error or an empty page returns an empty list. A first page (a filter applied or
        // cleared) leaves nothing more to page; a later page leaves the paging state unchanged.
        if (startIndex == 0) this.hasMoreRecords = false;
        if (!HandleServiceCallErrors(response, (startIndex == 0), (startIndex == 0)) || !response.Result.ClientInfoList.HasValidItem(checkIfActive: false))
        {
            return new List<ClientInformation>();
        }

        // A full page of 20 suggests more may follow; a page of 13 ends paging. A first page of 20
        // gives a count of 20, and a next page of 20 from index 21 gives 40.
        this.hasMoreRecords = response.Result.RecordCount == 20;
        // A load from the first page (a filter applied or cleared) starts the count again.
        this.recordCountSoFar = (startIndex == 0 ? 0 : this.recordCountSoFar) + response.Result.RecordCount;

        return response.Result.ClientInfoList;
    }

    #endregion RECORD SET FILL METHODS

    #region USER ACTIVITY METHODS

    public async Task NavigateToClientInfoDetails(ClientInformation clientInfo)
    {
        // IsLoading covers the navigation. The activity is logged with code 280 and the client's
        // full name only after navigation finishes.
        this.IsLoading = true;

        await Navigator.NavigateTo(PageName.ClientInformationDetails, clientInfo);

        UserActivityLogHandler.LogUserActivity(280,
                                               clientInfo.ClientFullName);

        this.IsLoading = false;
    }

    #endregion USER ACTIVITY METHODS

    #region FILTER METHODS

    public async override Task<List<ItemCell>> GetSearchResults(string searchText)
    {
        // The handler returns both the display items and the matching policy summaries in one
        // dictionary. An empty result returns no items and leaves the previous cache in place.
        Dictionary<string, object> searchResults = await ClientInfoHandler.GetClientSearchResults(searchText);

        if (!searchResults.HasValidItem(checkIfActive: false))
        {
            return new List<ItemCell>();
        }

        this.policySummarySearchResult = (List<InforcePolicySummary>)searchResults["PolicySummarySearchResult"];

        return (List<ItemCell>)searchResults["SearchResult"];
    }

    public override void AddSelectedFilterItem(ItemCell item)
    {
        base.AddSelectedFilterItem(item);

        // Only Options items, which are search picks, map to a summary. The first summary whose
        // insured name, owner name or policy number equals the item text is kept.
        if (item.ItemCellType == ItemCellType.Options)
        {
            InforcePolicySummary policySummary = this.policySummarySearchResult.FirstOrDefault(c => c.InsuredClientName == item.Text || c.OwnerClientName == item.Text || c.PolicyNumber == item.Text);

            if (this.selectedPolicySummarySearchResult == null) this.selectedPolicySummarySearchResult = new List<InforcePolicySummary>();

            // When nothing matches, nothing is added to the list.
            if (policySummary != null) this.selectedPolicySummarySearchResult.Add(policySummary);
        }
    }

    protected override async Task ExecuteApplyFilterCommand(object obj)
    {
        try
        {
            AnalyticsHelper.LogEventsToGoogleAnalytics("Client Information",
                                                       "ExecuteApplyFilterCommand",
                                                       "ApplyFilter");

            // "CLEAR" clears every filter, then falls through, so the list reloads with no
            // filters.
            if (obj is string option
                && option == "CLEAR")
            {
                ClearAllFilters();
            }

            IsFilterDateErrorVisible = false;

            // Empty date text becomes DateTime.MinValue, meaning no bound, so the order check runs
            // only when both dates are set. A start after the end shows the error and returns
            // without reloading.
            DateTime startDate = string.IsNullOrWhiteSpace(this.FilterStartDate) ? DateTime.MinValue : this.FilterStartDate.ToDate();
            DateTime endDate = string.IsNullOrWhiteSpace(this.FilterEndDate) ? DateTime.MinValue : this.FilterEndDate.ToDate();

            if (startDate != DateTime.MinValue && endDate != DateTime.MinValue && startDate > endDate)
            {
                IsFilterDateErrorVisible = true;
                return;
            }

            ApplyFilterCriteria();

            // CurrentFilters must be built before FillClientList, because the fetch sends
            // CurrentFilters to the handler.
            IsCardsLoading = Animate = true;

            FillFilterItems(startDate, endDate);

            await FillClientList();
        }
        catch (Exception ex)
        {
            Logger.LogError(ex);
        }
        finally
        {
            // Navigator.IsBusy is also cleared here, whether the reload succeeds or fails.
            Navigator.IsBusy = IsCardsLoading = Animate = false;
        }
    }

    private void FillFilterItems(DateTime startDate, DateTime endDate)
    {
        // Copies the selected filters into a separate list, which becomes the current filters.
        this.CurrentSelectedFilters = this.SelectedFiltersList?.ToList();

        IEnumerable<ItemCell> clientTypeFilterItems = FilterCategoryList.FirstOrDefault(item => item.CategoryTitle == "CLIENT TYPE").CategoryItemsList.Where(item => item.IsSelected);

        // Dates are sent as yyyyMMdd text, and an unset bound is sent as an empty string.
        // SearchFilter is null when no option picks exist.
        this.CurrentFilters = new Filters
        {
            SearchFilter = GetClientNameSearchList(),
            CategoryFilter = clientTypeFilterItems.Select(item => item.Text).ToList(),
            StartDate = (startDate != DateTime.MinValue) ? startDate.ToString("yyyyMMdd") : string.Empty,
            EndDate = (endDate != DateTime.MinValue) ? endDate.ToString("yyyyMMdd") : string.Empty
        };
    }

    /// <summary>
    /// Turns the option picks into a distinct list of client names. A name pick is kept when it
    /// matches a selected summary's insured or owner name. A policy-number pick adds that policy's
    /// insured and owner names. For example, picking a policy with insured A and owner B gives [A,
    /// B], and then picking name A adds nothing. With no option picks, both summary caches are
    /// dropped and null is returned.
    /// </summary>
    private List<string> GetClientNameSearchList()
    {
        if (!this.SelectedFiltersList.HasValidItem(checkIfActive: false))
        {
            this.policySummarySearchResult = null;
            this.selectedPolicySummarySearchResult = null;

            return null;
        }

        var selectedOptionFilters = this.SelectedFiltersList.Where(f => f.ItemCellType == ItemCellType.Options);
        if (!selectedOptionFilters.HasValidItem(checkIfActive: false))
        {
            this.policySummarySearchResult = null;
            this.selectedPolicySummarySearchResult = null;

            return null;
        }

        List<string> clientNameList = new List<string>();

        selectedOptionFilters.ToList().ForEach(item =>
        {
            if (this.selectedPolicySummarySearchResult.Any(c => c.InsuredClientName == item.Text || c.OwnerClientName == item.Text))
            {
                if (!clientNameList.Contains(item.Text))
                {
                    clientNameList.Add(item.Text);
                }
            }

            InforcePolicySummary policySummary = this.selectedPolicySummarySearchResult.FirstOrDefault(c => c.PolicyNumber == item.Text);
            if (policySummary is not null)
            {
                if (!clientNameList.Contains(policySummary.InsuredClientName))
                {
                    clientNameList.Add(policySummary.InsuredClientName);
                }
                if (!clientNameList.Contains(policySummary.OwnerClientName))
                {
                    clientNameList.Add(policySummary.OwnerClientName);
                }
            }
        });

        return clientNameList;
    }

    #endregion
}
