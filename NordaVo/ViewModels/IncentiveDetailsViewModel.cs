/*
 * Shows one incentive's details together with its credit history, which is paged and can be
 * filtered. Init takes the incentive from the first navigation argument. FillCreditHistoryTab
 * loads page 1 a single time and, if records arrive, sets up the filter screen.
 * FillNextCreditHistoryRecordSet appends later pages, and ExecuteApplyFilterCommand rebuilds
 * CurrentFilters and reloads page 1. Every fetch goes through FetchIncentiveCreditHistory, which
 * sends the incentive name, CurrentFilters and a page index, and stores the server's total in
 * recordCount to stop paging.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using NordaVo.Models;
using NordaVo.Utilities;

namespace NordaVo.ViewModels
{
    public class IncentiveDetailsViewModel : BaseViewModel
    {
        #region Private Variables
        /// <summary>
        /// Set after the first load has run, so later calls to FillCreditHistoryTab return at once;
        /// applying filters reloads without touching it.
        /// </summary>
        private bool isCreditHistoryTabLoaded;
        /// <summary>
        /// Total record count from the last non-empty service response; paging stops once
        /// CreditHistory holds this many, and at 0 no further page is requested.
        /// </summary>
        private int recordCount = 0;
        #endregion

        #region Public Variables
        private IncentiveInfo incentiveItem;
        public IncentiveInfo IncentiveItem
        {
            get => incentiveItem;
            set => SetProperty(ref incentiveItem, value);
        }

        private ObservableCollection<IncentiveCreditInfo> creditHistory;
        public ObservableCollection<IncentiveCreditInfo> CreditHistory
        {
            get => creditHistory;
            set => SetProperty(ref creditHistory, value);
        }

        private bool hasCreditHistory;
        public bool HasCreditHistory
        {
            get => hasCreditHistory;
            set => SetProperty(ref hasCreditHistory, value);
        }
        #endregion

        #region Base Methods
        public override void Init(params object[] args)
        {
            try
            {
                base.Init(args);

                //set back button
                HasBackNavigation = true;

                // Without a valid argument this returns early, leaving IncentiveItem and the page
                // title unset.
                if (!args.HasValidItem()) return;

                // The first argument is cast directly, so an argument of another type throws
                // InvalidCastException, which the catch below logs.
                IncentiveItem = (IncentiveInfo)args[0];

                //set title
                PageTitle = IncentiveItem.IncentiveName;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            //Set current page for global navigation
            Navigator.CurrentPage = PageName.IncentiveDetailsPage;

            AnalyticsHelper.LogScreenToGoogleAnalytics("Incentive_Details");
        }

        /// <summary>
        /// Search results are scoped to the current incentive's name.
        /// </summary>
        public override Task<List<ItemCell>> GetSearchResults(string searchText) =>
            IncentivesHandler.GetIncentiveDetailsSearchResults(searchText, IncentiveItem.IncentiveName);
        #endregion

        #region Methods
        public async void FillCreditHistoryTab()
        {
            // Skipped while cards are loading or once the tab has loaded, so repeated calls fetch
            // page 1 only once.
            if (IsCardsLoading || isCreditHistoryTabLoaded)
                return;

            try
            {
                IsCardsLoading = Animate = true;
                bool hasCreditHistory = await FillIncentiveCreditHistory();

                // An empty first page marks the filter as not applicable, and the filter screen is
                // only configured when records exist.
                IsFilterNotApplicable = !hasCreditHistory;
                if (hasCreditHistory)
                    SetupCreditHistoryFilterScreen();

                isCreditHistoryTabLoaded = true;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
            finally
            {
                IsCardsLoading = Animate = false;
            }
        }

        private void SetupCreditHistoryFilterScreen()
        {
            IsSearchFilterAvailable = true;
            SearchFilterTitle = Strings.CLIENT_NAME_OR_POLICY_NO;

            DateFilterTitle = Strings.DATE_RANGE;
            IsDateFilterAvailable = true;


            // For this incentive type only search and date filters are offered; the credit-type
            // category and the initial filter values are not set up.
            if (IncentiveItem.IsCharimansClub)
                return;

            FilterType = "credits";

            // FillFilterItems later finds this category by its CREDIT_TYPE title and reads which
            // of its items are selected.
            List<ItemCell> creditTypeList = Constants.ProductClass.CREDIT_TYPE_LIST;
            FilterCategoryList = new List<FilterCategory>
           {
               new FilterCategory
               {
                   CategoryTitle = Strings.CREDIT_TYPE,
                   CategoryItemsList = creditTypeList
               }
           };

            SetInitialFilterValues();
        }

        /// <summary>
        /// Always requests page 1 and replaces CreditHistory; a failed or empty response yields an
        /// empty list, so the result is false. If an exception escapes the fetch, HasCreditHistory
        /// keeps its previous value.
        /// </summary>
        private async Task<bool> FillIncentiveCreditHistory()
        {
            try
            {
                List<IncentiveCreditInfo> recordSet = await FetchIncentiveCreditHistory();
                HasCreditHistory = recordSet.Any();
                CreditHistory = new ObservableCollection<IncentiveCreditInfo>(recordSet);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
            finally
            {
                IsCardsLoading = Animate = false;
            }

            return HasCreditHistory;
        }

        public async Task FillNextCreditHistoryRecordSet()
        {
            // Returns when nothing is loaded yet, when every reported record is already shown, or
            // while another page request is running.
            if (!CreditHistory.HasValidItem() || CreditHistory.Count >= recordCount || IsLoading)
                return;

            IsLoading = true;
            try
            {
                List<IncentiveCreditInfo> currentRecordSet = [.. CreditHistory];
                // Assumes pages of 20: 40 loaded records give 40/20+1 = 3, so page 3 is requested;
                // 45 records also give 3 through integer division.
                int pageIndex = (currentRecordSet.Count / 20) + 1;
                List<IncentiveCreditInfo> recordSet = await FetchIncentiveCreditHistory(pageIndex);
                if (recordSet.HasValidItem(minCount: 1))
                    currentRecordSet.AddRange(recordSet);

                // The whole collection is replaced rather than appended to, even when the new page
                // was empty.
                CreditHistory = new ObservableCollection<IncentiveCreditInfo>(currentRecordSet);
                // Keeps IsLoading true for half a second after the page arrives, so the guard
                // above turns away calls made in that window.
                await Task.Delay(500); //To avoid multiple calls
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

        private async Task<List<IncentiveCreditInfo>> FetchIncentiveCreditHistory(int pageIndex = 1)
        {
            ServiceResponse<IncentiveDetailsResponse> response 
                        = await IncentivesHandler.GetIncentiveCreditHistory(IncentiveItem.IncentiveName, CurrentFilters, pageIndex);
            // The page-level error and popup are shown only for page 1; a failing later page
            // returns an empty list without them, and recordCount is left unchanged.
            if (!HandleServiceCallErrors(response, showPageLevelError: pageIndex == 1, showErrorPopup: pageIndex == 1)
                || !response.Result.IncentiveCreditHistory.HasValidItem(minCount: 1))
            {
                return [];
            }
            recordCount = response.Result.CountOfRecords;
            return response.Result.IncentiveCreditHistory!;
        }
     
        protected override async Task ExecuteApplyFilterCommand(object? obj)
        {
            try
            {
                AnalyticsHelper.LogEventsToGoogleAnalytics("Incentive Details","ApplyFilterCommand","Apply Filter");
                // A "CLEAR" argument empties all filters first, so the reload below runs with
                // blank filter values.
                if (obj is string value && value == "CLEAR")
                {
                    ClearAllFilters();
                }

                IsFilterDateErrorVisible = false;

                // A blank date becomes DateTime.MinValue, which stands for "no date" here and in
                // FillFilterItems.
                DateTime startDate = string.IsNullOrWhiteSpace(FilterStartDate) ? DateTime.MinValue : FilterStartDate.ToDate();
                DateTime endDate = string.IsNullOrWhiteSpace(FilterEndDate) ? DateTime.MinValue : FilterEndDate.ToDate();
                // Order is checked only when both dates are given; a start after the end shows the
                // error and skips the reload.
                if (startDate != DateTime.MinValue && endDate != DateTime.MinValue && startDate > endDate)
                {
                    IsFilterDateErrorVisible = true;
                    return;
                }

                ApplyFilterCriteria();
                Animate = IsCardsLoading = true;
                FillFilterItems(startDate, endDate);
                // Reloads page 1 with the new CurrentFilters; paging then continues from this list
                // using the recordCount from this response.
                _ = await FillIncentiveCreditHistory();

            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
            finally
            {
                // Navigator.IsBusy is cleared here as well as the loading flags, whether or not
                // the reload succeeded.
                Navigator.IsBusy = Animate = IsCardsLoading = false;
            }
        }
        /// <summary>
        /// Builds CurrentFilters, the object every later fetch sends. The search filter takes the
        /// texts of the selected filters, the category filter takes the selected credit types, and
        /// dates use the service format or are left empty for MinValue. A null source list gives a
        /// null filter list through the ?. chains.
        /// </summary>
        private void FillFilterItems(DateTime startDate, DateTime endDate)
        {
            //Clone the filters, so that they won't get updated when initial filter list gets updated.
            CurrentSelectedFilters = SelectedFiltersList?.ToList();

            // This is to apply filters
            IEnumerable<ItemCell>? creditTypeList = FilterCategoryList?.FirstOrDefault(item => item.CategoryTitle == Strings.CREDIT_TYPE)
                            ?.CategoryItemsList?.Where(item => item.IsSelected);

            CurrentFilters = new Filters
            {
                SearchFilter = SelectedFiltersList?.Select(item => item.Text)?.ToList(),
                CategoryFilter = creditTypeList?.Select(item => item.Text)?.ToList(),
                StartDate = startDate != DateTime.MinValue ? startDate.ToString(AWSConstants.DATE_AS_IN_SERVICE) : string.Empty,
                EndDate = endDate != DateTime.MinValue ? endDate.ToString(AWSConstants.DATE_AS_IN_SERVICE) : string.Empty
            };
        }
        #endregion

    }
}
