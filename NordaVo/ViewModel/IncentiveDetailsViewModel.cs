/*
 * Shows one incentive and its credit history, loaded page by page from the service, with an
 * optional filter screen. Init takes the IncentiveInfo from the first navigation argument and uses
 * its name as the page title. FillCreditHistoryTab loads the first page only once, and it turns on
 * the filters only when that page had rows. FillNextCreditHistoryRecordSet appends later pages
 * until the list holds recordCount items. Applying a filter stores a Filters object in
 * CurrentFilters, which every page request sends, and then reloads the first page.
 */
using NordaVo.Utility;
using NordaVo.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace NordaVo.ViewModel
{
    /// <summary>
    /// Defines the IncentiveDetailsViewModel class.
    /// </summary>
    public class IncentiveDetailsViewModel : BaseViewModel
    {
        #region Fields

        /// <summary>
        /// Set after the first credit history load so that FillCreditHistoryTab does nothing on
        /// later calls; a filter reload does not reset it.
        /// </summary>
        private bool isCreditHistoryTabLoaded;
        /// <summary>
        /// Total reported by the last fetch that returned rows; a fetch with no rows leaves it
        /// unchanged, and it starts at 0.
        /// </summary>
        private int recordCount;
        private IncentiveInfo incentiveItem;
        private ObservableCollection<IncentiveCreditInfo> creditHistory;
        private bool hasCreditHistory;

        #endregion

        /// <summary>
        /// Gets or sets a selected incentive item
        /// </summary>
        public IncentiveInfo IncentiveItem
        {
            get { return incentiveItem; }
            set { SetProperty(ref incentiveItem, value); }
        }

        /// <summary>
        /// Gets or sets incentive credit history collection
        /// </summary>
        public ObservableCollection<IncentiveCreditInfo> CreditHistory
        {
            get { return creditHistory; }
            set { SetProperty(ref creditHistory, value); }
        }


        /// <summary>
        /// Gets or sets a value indicating whether there is credit history.
        /// </summary>
        public bool HasCreditHistory
        {
            get { return hasCreditHistory; }
            set { SetProperty(ref hasCreditHistory, value); }
        }

        /// <summary>
        /// Method to be called to initialize the current instance and set the necessary field values
        /// </summary>
        /// <param name="args">The arguments which needs to be passed.</param>
        public override void Init(params object[] args)
        {
            try
            {
                base.Init(args);

                HasBackNavigation = true;

                // The first argument must be an IncentiveInfo; if the cast fails, the exception is
                // swallowed and the page title stays unset.
                if (!args.HasValidItem()) return;

                //Fill incentive item
                IncentiveItem = (IncentiveInfo)args[0];
                PageTitle = IncentiveItem.IncentiveName;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Method to be called when the page is about to appear.
        /// </summary>
        public override void OnAppearing()
        {
            base.OnAppearing();

            Navigator.CurrentPage = PageName.IncentiveDetailsView;
            AnalyticsService.LogScreenToGoogleAnalytics("Incentive_Details");
        }

        public async void FillCreditHistoryTab()
        {
            // Returns at once while a load is running or after the tab has been filled, so going
            // back to the tab does not fetch again.
            if (IsCardsLoading || isCreditHistoryTabLoaded) return; //Already loaded
            try
            {
                IsCardsLoading = Animate = true;
                // The flag is true only when the first page had rows, so filters are offered only
                // when there is something to filter.
                var isFilterApplicable = await FillIncentiveCreditHistory();
                IsFilterNotApplicable = !isFilterApplicable;

                if (isFilterApplicable) SetupCreditHistoryFilterScreen();
                // Reached only if nothing above threw, so a failed load can be tried again; an
                // empty result still counts as loaded.
                isCreditHistoryTabLoaded = true;
            }
            catch (Exception)
            {
            }
            finally
            {
                IsCardsLoading = Animate = false;
            }
        }

        private void SetupCreditHistoryFilterScreen()
        {
            IsSearchFilterAvailable = true;
            SearchFilterTitle = "CLIENT NAME OR POLICY NUMBER";
            DateFilterTitle = "DATE RANGE";
            IsDateFilterAvailable = true;

            // For an IsCharimansClub incentive, only the search and date filters are set up; the
            // credit type category and the initial filter values are skipped.
            if (IncentiveItem.IsCharimansClub) return;
            FilterType = "credits";
            var creditTypeList = Constants.ProductClass.CREDIT_TYPE_LIST;

            FilterCategoryList = new List<FilterCategory>
            {
                new FilterCategory{CategoryTitle = "CREDIT TYPE", CategoryItemsList = creditTypeList }
            };
            SetInitialFilterValues(true);
        }

        /// <summary>
        /// Method to fetch incentive credit from service final and  populate the credit history list.
        /// </summary>
        private async Task<bool> FillIncentiveCreditHistory()
        {
            try
            {
                //Source
                var creditHistory = await FetchIncentiveCreditHistory();

                // Reflects only the latest fetch, so a filter that matches nothing sets this to
                // false and is also the value returned.
                HasCreditHistory = creditHistory.Any();

                CreditHistory = new ObservableCollection<IncentiveCreditInfo>(creditHistory);
            }
            catch (Exception)
            {
            }
            finally
            {
                IsCardsLoading = Animate = false;
            }
            // If the fetch threw, HasCreditHistory keeps its earlier value, and that value is
            // returned.
            return HasCreditHistory;
        }

        /// <summary>
        /// Method to fetch next record set and add to list
        /// </summary>
        public async Task FillNextCreditHistoryRecordSet()
        {
            // Paging stops when the list is empty, when it already holds recordCount items, or
            // while another page is being fetched; IsCardsLoading is not checked here.
            if (!CreditHistory.HasValidItem() || CreditHistory.Count >= recordCount || IsLoading) return;
            IsLoading = true;
            try
            {
                var currentRecordSet = CreditHistory.ToList();
                // Pages are one-based and hold 20 rows each: 20 loaded rows ask for page 20/20+1 =
                // 2, and 40 rows ask for page 3.
                var nextPageNumber = (currentRecordSet.Count / 20) + 1;

                //Source
                var creditHistory = await FetchIncentiveCreditHistory(nextPageNumber);
                // Received rows are appended as they come, with no check against rows already in
                // the list.
                if (creditHistory.HasValidItem(true)) currentRecordSet.AddRange(creditHistory);

                // Replacing the whole collection raises a single property change for the bound
                // list.
                CreditHistory = new ObservableCollection<IncentiveCreditInfo>(currentRecordSet);

                //Delay to give binding context cell time to update properly (else irrelevant oscillations occur after few refreshes)
                await Task.Delay(500);
            }
            catch (Exception)
            {
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Method to fetch incentive credit history from service for given page number
        /// </summary>
        /// <param name="pageIndex">Service callback page number</param>
        private async Task<List<IncentiveCreditInfo>> FetchIncentiveCreditHistory(int pageIndex = 1)
        {
            // Each request carries the incentive name and CurrentFilters, so later pages stay
            // within the filter that is applied.
            var incentiveDetailsResponse = await IncentivesHandler.GetIncentiveCreditHistory(IncentiveItem.IncentiveName, CurrentFilters, pageIndex);
            //Handle Error
            if (!HandleServiceCallErrors(incentiveDetailsResponse, pageIndex == 1, pageIndex == 1) || !incentiveDetailsResponse.Result.IncentiveCreditHistory.HasValidItem(true))
                return new List<IncentiveCreditInfo>(); // No point of initializing other details

            // Updated only when the response has rows, so an empty filtered result keeps the
            // earlier total.
            recordCount = incentiveDetailsResponse.Result.CountOfRecords;

            return incentiveDetailsResponse.Result.IncentiveCreditHistory;
        }

        #region Overridden methods from Filter Page

        /// <summary>
        /// A "CLEAR" argument clears all filters first. The date range is then checked, the
        /// criteria applied and CurrentFilters rebuilt, and the history reloads from page 1.
        /// </summary>
        protected override async Task ExecuteApplyFilterCommand(object obj)
        {
            try
            {
                AnalyticsService.LogEventsToGoogleAnalytics("Incentive Details", "ApplyFilterCommand", "Apply Filter");

                if (obj as string == "CLEAR")
                    ClearAllFilters();

                IsFilterDateErrorVisible = false;
                // An empty date becomes DateTime.MinValue, which means no bound. The range is
                // rejected only when both ends are set and the start is later than the end.
                var startDate = string.IsNullOrWhiteSpace(FilterStartDate) ? DateTime.MinValue : FilterStartDate.ToDate();
                var endDate = string.IsNullOrWhiteSpace(FilterEndDate) ? DateTime.MinValue : FilterEndDate.ToDate();
                if (startDate != DateTime.MinValue && endDate != DateTime.MinValue && startDate > endDate)
                {
                    IsFilterDateErrorVisible = true;
                    // Leaves the current list and filters as they are; the finally block still
                    // clears the busy and loading flags.
                    return;
                }

                ApplyFilterCriteria();

                Animate = IsCardsLoading = true;

                FillFilterItems(startDate, endDate);
                await FillIncentiveCreditHistory();
            }
            catch (Exception)
            {
            }
            finally
            {
                // Runs on every exit, including the date-error return, and also clears
                // Navigator.IsBusy.
                Navigator.IsBusy = Animate = IsCardsLoading = false;
            }
        }

        private void FillFilterItems(DateTime startDate, DateTime endDate)
        {
            // Takes a snapshot of the selected search items so that CurrentSelectedFilters stays
            // the same if the selection changes later.
            CurrentSelectedFilters = SelectedFiltersList?.ToList();
            var filterCategory = FilterCategoryList?.FirstOrDefault(item => item.CategoryTitle == "CREDIT TYPE");
            var itemsList = filterCategory?.CategoryItemsList?.Where(item => item.IsSelected);
            // Null-conditionals make a missing "CREDIT TYPE" category give a null CategoryFilter.
            // Dates are sent as yyyyMMdd, and an unset date is sent as an empty string.
            var filter = new Filters
            {
                SearchFilter = SelectedFiltersList?.Select(item => item.Text).ToList(),
                CategoryFilter = itemsList?.Select(item => item.Text).ToList(),
                StartDate = startDate != DateTime.MinValue ? startDate.ToString("yyyyMMdd") : string.Empty,
                EndDate = endDate != DateTime.MinValue ? endDate.ToString("yyyyMMdd") : string.Empty
            };
            CurrentFilters = filter;
        }
        #endregion
    }
}
