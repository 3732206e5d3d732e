/*
 * Loads and pages two lists for one page, new business policies and transfers, and keeps separate
 * criteria, cached filter categories and page counters for each. Init reads its option from
 * contentTitle and the string array in args[1], sets the criteria, then fills one tab.
 * FillNBPoliciesTab and FillTransfersTab set isTransfersTab, which sends search and the apply
 * filter command to that same tab. Each fill fetches one page and rebuilds the bound collection,
 * and the FillNext methods add pages until the list reaches the server's total count. Policy pages
 * count from 1, transfer pages from 0.
 */
namespace NordaVo.ViewModels
{
    /// <summary>
    /// The new business page: the agent's new business policies (ALL) and transfers (TRANSFERS), each with
    /// its filters, search and paging. Home's quick filters and the deep links open it already filtered.
    /// </summary>
    public class NewBusinessViewModel : BaseViewModel
    {
        #region fieldvariables

        /// <summary>
        /// Option titles matched in Init and category titles looked up by SelectedItems; both
        /// comparisons are exact, case-sensitive string equality.
        /// </summary>
        private const string NB_QUICK_FILTERS = "NB QUICK FILTERS";
        private const string TR_QUICK_FILTERS = "TR QUICK FILTERS";
        private const string CASE_STATUS = "CASE STATUS";
        private const string DELIVERY = "DELIVERY";
        private const string COMPANY_CODE = "COMPANY CODE";
        private const string POLICY_STATUS = "POLICY STATUS";
        private const string TRANSFER_ORIGIN = "TRANSFER ORIGIN";

        /// <summary>
        /// Start empty so the paging guard and the page concatenation can read Count before any
        /// fetch.
        /// </summary>
        private ObservableCollection<NBPolicySummary> nbPolicySummaryList = new();
        private ObservableCollection<TransferInfo> transferList = new();
        private List<TransferOriginInfo> transferOriginList;
        private List<ChartData> transferOriginChartData;
        /// <summary>
        /// isTransfersTab records which tab was filled last; GetSearchResults and
        /// ExecuteApplyFilterCommand branch on it.
        /// </summary>
        private bool flipToTransfersTab, hasPolicies, hasTransfers, isNBPolicyFilterNotApplicable, isTransferFilterNotApplicable, isTransfersTab;
        /// <summary>
        /// Page index and total of the last successful fetch of each list, which the FillNext
        /// methods use to ask for the next page and to stop at the total.
        /// </summary>
        private int totalTransfers, nbPolicyPageIndex, nbPolicyTotalCount, transferPageIndex, transferTotalCount;
        /// <summary>
        /// Created up front so Init can set statuses or quick filter flags before the policies
        /// load; transferFilters stays null until Init, FillTransfersTab or the apply command
        /// creates it.
        /// </summary>
        private NewBusinessFilters nbFilters = new();
        private TransferFilters transferFilters;
        /// <summary>
        /// Fetched once per view model and reused, so the IsSelected state of their items survives
        /// switching tabs.
        /// </summary>
        private List<FilterCategory> nbFilterCategories, transferFilterCategories;
        private ICommand nbPolicySelectedCommand, transferSelectedCommand;

        #endregion

        #region Properties

        public ObservableCollection<NBPolicySummary> NBPolicySummaryList { get => nbPolicySummaryList; set => SetProperty(ref nbPolicySummaryList, value); }

        public bool HasPolicies { get => hasPolicies; set => SetProperty(ref hasPolicies, value); }

        public bool IsNBPolicyFilterNotApplicable { get => isNBPolicyFilterNotApplicable; set => SetProperty(ref isNBPolicyFilterNotApplicable, value); }

        public ObservableCollection<TransferInfo> TransferList { get => transferList; set => SetProperty(ref transferList, value); }

        public bool HasTransfers { get => hasTransfers; set => SetProperty(ref hasTransfers, value); }

        public bool IsTransferFilterNotApplicable { get => isTransferFilterNotApplicable; set => SetProperty(ref isTransferFilterNotApplicable, value); }

        public List<TransferOriginInfo> TransferOriginList { get => transferOriginList; set => SetProperty(ref transferOriginList, value); }

        public List<ChartData> TransferOriginChartData { get => transferOriginChartData; set => SetProperty(ref transferOriginChartData, value); }

        public int TotalTransfers { get => totalTransfers; set => SetProperty(ref totalTransfers, value); }

        /// <summary>
        /// Gets or sets whether the page asks its carousel to show the TRANSFERS tab.
        /// </summary>
        public bool FlipToTransfersTab { get => flipToTransfersTab; set => SetProperty(ref flipToTransfersTab, value); }

        /// <summary>
        /// Created on first read and kept, so bindings get the same instance each time.
        /// </summary>
        public ICommand NBPolicySelectedCommand => nbPolicySelectedCommand ??= new Command<NBPolicySummary>(async policy => await NavigateToNBPolicyDetails(policy));

        public ICommand TransferSelectedCommand => transferSelectedCommand ??= new Command<TransferInfo>(async transfer => await NavigateToTransferDetails(transfer));

        #endregion

        #region Overridden methods

        /// <summary>
        /// Starts on ALL, or with the arguments: (NB QUICK FILTERS, titles), (CASE STATUS or DELIVERY, statuses)
        /// filter the policies; (TR QUICK FILTERS, titles) and (transfers) open the transfers.
        /// </summary>
        public override async void Init(params object[] args)
        {
            // Init is async void, so no caller can await it or catch its errors; failures in setup
            // or in the fetches are logged here instead.
            try
            {
                base.Init(args);
                PageTitle = "New Business";
                SetGlobalIconsVisibility();

                // The switch compares contentTitle with the option constants; values come from
                // args[1] only when it is a string array, so any other second argument, or none,
                // gives an empty array.
                string option = contentTitle;
                string[] values = args.HasValidItem() && args.Length > 1 ? args[1] as string[] ?? Array.Empty<string>() : Array.Empty<string>();
                switch (option)
                {
                    case NB_QUICK_FILTERS:
                        ApplyNBQuickFilters(values);
                        break;
                    case CASE_STATUS:
                        // Replaces the case statuses with the passed ones; FillNBPoliciesTab later
                        // hands them to the CASE STATUS category.
                        nbFilters.PolicyStatus = values.ToList();
                        break;
                    case DELIVERY:
                        nbFilters.DeliveryStatus = values.ToList();
                        break;
                    case TR_QUICK_FILTERS:
                        // A transfer quick filter starts new criteria with one status, the first
                        // value or null when none was passed; FillTransfersTab keeps them, since
                        // it makes criteria only when none exist.
                        transferFilters = NewTransferFilters();
                        transferFilters.TransferStatus = values.FirstOrDefault();
                        FlipToTransfersTab = true;
                        break;
                    case "transfers":
                        FlipToTransfersTab = true;
                        break;
                }

                // Only one tab loads on open; FillTransfersTab sets FlipToTransfersTab back to
                // false once its list has loaded.
                if (FlipToTransfersTab)
                {
                    await FillTransfersTab();
                }
                else
                {
                    await FillNBPoliciesTab();
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            Navigator.CurrentPage = PageName.NewBusiness;
            AnalyticsHelper.LogScreenToGoogleAnalytics("New Business");
        }

        public override async Task<List<ItemCell>> GetSearchResults(string searchText)
        {
            // isTransfersTab holds the tab filled last, so search goes to the matching handler.
            return isTransfersTab ? await TransferHandler.GetTransferSearchResults(searchText) : await NewBusinessHandler.GetNBSearchResults(searchText);
        }

        /// <summary>
        /// Applies the filter panel to the tab shown ("CLEAR" clears it first) and fetches its list again.
        /// </summary>
        protected override async Task ExecuteApplyFilterCommand(object obj)
        {
            // An apply that comes while the navigator is busy is dropped, not queued; the finally
            // block clears the flag even when a fetch throws.
            if (Navigator.IsBusy)
            {
                return;
            }

            Navigator.IsBusy = true;
            try
            {
                // Only the exact string CLEAR clears the panel first; any other parameter, null
                // included, applies the current selections.
                if (obj as string == "CLEAR")
                {
                    ClearAllFilters();
                }

                ApplyFilterCriteria();
                // A copy of the list, not the list itself, becomes CurrentSelectedFilters.
                CurrentSelectedFilters = SelectedFiltersList.ToList();
                List<string> searchItems = SelectedFiltersList.Select(item => item.Text).ToList();
                // The criteria are rebuilt from the panel, so a status set by a transfer quick
                // filter is not kept; SelectedItems reads FilterCategoryList, which holds the
                // categories of the tab filled last.
                if (isTransfersTab)
                {
                    transferFilters = NewTransferFilters();
                    transferFilters.SearchFilterList = searchItems;
                    transferFilters.PolicyStatusList = SelectedItems(POLICY_STATUS);
                    transferFilters.CompanyList = SelectedItems(TRANSFER_ORIGIN);
                    // Transfer pages start at 0, so this reloads from the first page.
                    await FillTransferList(0);
                }
                else
                {
                    // Rebuilding the criteria drops the flags and action set by
                    // ApplyNBQuickFilters; only the search text and the three category selections
                    // remain.
                    nbFilters = new NewBusinessFilters
                    {
                        SearchString = searchItems,
                        PolicyStatus = SelectedItems(CASE_STATUS),
                        DeliveryStatus = SelectedItems(DELIVERY),
                        CompanyCodes = SelectedItems(COMPANY_CODE)
                    };
                    // Policy pages start at 1, so this replaces the list with the first page.
                    await FillNBPolicyList(1);
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
            finally
            {
                Navigator.IsBusy = false;
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Shows the ALL tab: its filters and the first page of policies with the current criteria.
        /// </summary>
        public async Task FillNBPoliciesTab()
        {
            // Set before any fetch, so search and apply go to this tab even if a fetch below
            // throws.
            isTransfersTab = false;
            FilterType = "new business";
            IsSearchFilterAvailable = true;
            SearchFilterTitle = Strings.CLIENT_NAME_OR_POLICY_NO;
            IsDateFilterAvailable = IsRangeFilterAvailable = IsSwitchFilterAvailable = false;
            // Categories are fetched on the first fill only; an empty result is cached too and is
            // not fetched again.
            nbFilterCategories ??= ToFilterCategories(await NewBusinessHandler.GetNBCategoryFiltersList());
            FilterCategoryList = nbFilterCategories;
            // Hands the statuses that Init put in nbFilters to the matching categories of the
            // panel.
            ResetCategoryFilters(nbFilters.PolicyStatus, CASE_STATUS);
            ResetCategoryFilters(nbFilters.DeliveryStatus, DELIVERY);
            SetInitialFilterValues();
            // True only when the first page has no policies or the fetch fails, and no filter is
            // applied; IsFilterApplied is read after the fetch. For example, an empty list with a
            // status filter set gives false.
            IsNBPolicyFilterNotApplicable = !await FillNBPolicyList(1) && !IsFilterApplied;
        }

        /// <summary>
        /// Fetches the next page of policies, while there are more.
        /// </summary>
        public async Task FillNextNBPolicyRecordSet()
        {
            // IsCardsLoading is true only while a first page loads. For example, with 40 policies
            // shown and a total of 45, page nbPolicyPageIndex + 1 is fetched; at 45 of 45 nothing
            // is fetched.
            if (IsCardsLoading || NBPolicySummaryList.Count >= nbPolicyTotalCount)
            {
                return;
            }

            await FillNBPolicyList(nbPolicyPageIndex + 1);
        }

        /// <summary>
        /// Shows the TRANSFERS tab: its filters, the transfer origins and the first page of transfers.
        /// </summary>
        public async Task FillTransfersTab()
        {
            isTransfersTab = true;
            FilterType = "transfers";
            IsSearchFilterAvailable = true;
            SearchFilterTitle = Strings.CLIENT_NAME_OR_POLICY_NO;
            IsDateFilterAvailable = IsRangeFilterAvailable = IsSwitchFilterAvailable = false;
            // Cached in the same way as the policy categories.
            transferFilterCategories ??= ToFilterCategories(await TransferHandler.GetTransferCategoryFiltersList());
            FilterCategoryList = transferFilterCategories;
            SetInitialFilterValues();

            // The origin report supplies the total and the chart; when it fails, their earlier
            // values stay.
            ServiceResponse<Dictionary<string, object>> origins = await TransferHandler.GetNBTransferOriginReport();
            if (origins.IsSuccess && origins.Result != null)
            {
                // A missing TotalTransfers key gives 0; entries that are not of the expected list
                // types become null through the as casts.
                TotalTransfers = Convert.ToInt32(origins.Result.GetValueOrDefault("TotalTransfers") ?? 0);
                TransferOriginList = origins.Result.GetValueOrDefault("TransferOriginData") as List<TransferOriginInfo>;
                TransferOriginChartData = origins.Result.GetValueOrDefault("TransferOriginChartData") as List<ChartData>;
            }

            // Keeps criteria from Init's quick filter or an earlier apply, and makes new ones only
            // when none exist.
            transferFilters ??= NewTransferFilters();
            // Same rule as the policy tab, with the transfer list's first page.
            IsTransferFilterNotApplicable = !await FillTransferList(0) && !IsFilterApplied;
            // Cleared only after the list loads, so the request stays set while the transfers
            // load.
            FlipToTransfersTab = false;
        }

        /// <summary>
        /// Fetches the next page of transfers, while there are more.
        /// </summary>
        public async Task FillNextTransferRecordSet()
        {
            // Same guard as the policy paging, with transfer pages counted from 0.
            if (IsCardsLoading || TransferList.Count >= transferTotalCount)
            {
                return;
            }

            await FillTransferList(transferPageIndex + 1);
        }

        /// <summary>
        /// Opens a policy's new business details.
        /// </summary>
        public async Task NavigateToNBPolicyDetails(NBPolicySummary policy)
        {
            await Navigator.NavigateTo(PageName.NewBusinessPolicyDetails, new List<object> { policy });
        }

        /// <summary>
        /// Opens a transfer's details.
        /// </summary>
        public async Task NavigateToTransferDetails(TransferInfo transfer)
        {
            // Passes the status of the current transfer criteria, or an empty string when there
            // are no criteria or the status is null.
            await Navigator.NavigateTo(PageName.TransferDetails, transfer, transferFilters?.TransferStatus ?? string.Empty);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Two titles set flags, and every other title is written to ActionRequired, so the last
        /// such title wins. For example, Risk of Chargeback, A, B sets IsBusinessAtRiskFlag and
        /// leaves ActionRequired as B.
        /// </summary>
        private void ApplyNBQuickFilters(string[] titles)
        {
            foreach (string title in titles)
            {
                switch (title)
                {
                    case "Risk of Chargeback":
                        nbFilters.IsBusinessAtRiskFlag = true;
                        break;
                    case "Unread Messages":
                        nbFilters.HasUnreadMessages = true;
                        break;
                    default:
                        nbFilters.ActionRequired = title;
                        break;
                }
            }
        }

        /// <summary>
        /// New transfer criteria carry the handler's base filters in MoreFilters; the caller sets
        /// status, search, policy statuses and origins.
        /// </summary>
        private TransferFilters NewTransferFilters() => new() { MoreFilters = TransferHandler.GetBaseFilters() };

        /// <summary>
        /// Returns the texts of the selected items in the category with this title; a null category
        /// list, no match or a null item list gives an empty list.
        /// </summary>
        private List<string> SelectedItems(string categoryTitle)
        {
            return FilterCategoryList?.FirstOrDefault(category => category.CategoryTitle == categoryTitle)?.CategoryItemsList?
                       .Where(item => item.IsSelected).Select(item => item.Text).ToList() ?? new List<string>();
        }

        /// <summary>
        /// Each dictionary entry becomes a category titled by its key; a null dictionary gives an
        /// empty list.
        /// </summary>
        private static List<FilterCategory> ToFilterCategories(Dictionary<string, List<ItemCell>> categories)
        {
            return categories?.Select(category => new FilterCategory { CategoryTitle = category.Key, CategoryItemsList = category.Value }).ToList() ?? new List<FilterCategory>();
        }

        /// <summary>
        /// Fetches a page of policies with the current criteria, and their unread messages; the first page
        /// replaces the list. True when the list has policies.
        /// </summary>
        private async Task<bool> FillNBPolicyList(int pageIndex)
        {
            // Placeholders and animation run only for the first page; later pages are added
            // without them.
            IsCardsLoading = Animate = pageIndex == 1;
            try
            {
                ServiceResponse<NBPolicyListResponse> response = await NewBusinessHandler.GetNBPolicyList(nbFilters, pageIndex);
                // On an error result the method returns false and leaves the list, page index and
                // total unchanged; the finally block still clears the loading flags.
                if (!HandleServiceCallErrors(response, pageIndex == 1, pageIndex == 1))
                {
                    return false;
                }

                // A null page counts as empty, so on page 1 it empties the list.
                List<NBPolicySummary> policies = response.Result.NBPolicyList ?? new List<NBPolicySummary>();
                nbPolicyPageIndex = pageIndex;
                // The total is taken from every response, so a change on the server moves the
                // point where FillNextNBPolicyRecordSet stops.
                nbPolicyTotalCount = response.Result.TotalRecordCount;
                // A new collection each page: the list on screen redraws only when it gets one.
                NBPolicySummaryList = new ObservableCollection<NBPolicySummary>(pageIndex == 1 ? policies : NBPolicySummaryList.Concat(policies));

                HasPolicies = NBPolicySummaryList.Count > 0;
                // Only the new page's policies are checked; earlier pages got their flags when
                // they were fetched.
                await UpdateUnreadMessages(policies);
                // True when the whole list, not just this page, has policies.
                return HasPolicies;
            }
            finally
            {
                IsCardsLoading = Animate = false;
            }
        }

        private async Task UpdateUnreadMessages(List<NBPolicySummary> policies)
        {
            // An empty page sends no request.
            if (!policies.HasValidItem())
            {
                return;
            }

            // One request covers all the policy numbers of the page.
            ServiceResponse<NBPolicyUnreadStatusResponse> response = await NewBusinessHandler.GetNBPolicyUnreadStatus(policies.Select(policy => policy.PolicyNumber).ToList());
            // On failure the flags stay as they were.
            if (!response.IsSuccess || response.Result?.PolicyUnreadMessageStatus == null)
            {
                return;
            }

            // A policy is flagged only when a status with its number reports an unread message,
            // and one missing from the response gets false; these are the same objects the shown
            // collection holds.
            policies.ForEach(policy => policy.HasUnreadMessages = response.Result.PolicyUnreadMessageStatus.Any(status => status.PolicyNumber == policy.PolicyNumber && status.HasUnreadMessage));
        }

        /// <summary>
        /// Backs IsTransferCardsLoading, which FillTransferList sets together with IsCardsLoading.
        /// </summary>
        private bool isTransferCardsLoading;

        /// <summary>
        /// Gets or sets whether the first page of transfers loads, while their placeholder cards show.
        /// </summary>
        public bool IsTransferCardsLoading { get => isTransferCardsLoading; set => SetProperty(ref isTransferCardsLoading, value); }

        /// <summary>
        /// Fetches a page of transfers with the current criteria; the first page replaces the list. True when
        /// the list has transfers.
        /// </summary>
        private async Task<bool> FillTransferList(int pageIndex)
        {
            // Page 0 is the first transfer page, so only it shows placeholders; the policy list
            // counts its first page as 1.
            IsCardsLoading = Animate = IsTransferCardsLoading = pageIndex == 0;
            try
            {
                ServiceResponse<TransferReportResponse> response = await TransferHandler.GetNBTransferReport(transferFilters, pageIndex);
                // On an error result the list, page index and total stay unchanged.
                if (!HandleServiceCallErrors(response, pageIndex == 0, pageIndex == 0))
                {
                    return false;
                }

                // A null page counts as empty.
                List<TransferInfo> transfers = response.Result.TransferList ?? new List<TransferInfo>();
                transferPageIndex = pageIndex;
                transferTotalCount = response.Result.TotalRecordCount;
                // Page 0 replaces the list, and later pages build a new collection of the old
                // items followed by the new ones; for example, 20 shown plus 20 fetched gives 40.
                TransferList = new ObservableCollection<TransferInfo>(pageIndex == 0 ? transfers : TransferList.Concat(transfers));

                HasTransfers = TransferList.Count > 0;
                return HasTransfers;
            }
            finally
            {
                // Cleared on every exit, including an error return or an exception.
                IsCardsLoading = Animate = IsTransferCardsLoading = false;
            }
        }

        #endregion
    }
}
