/*
 * Shows one commission's gross details as a paged list with search, date and amount filters. Init
 * takes the commission and gross type, sets the title and loads the first page through
 * FillGrossDetails, which is fed by FetchGrossDetails calling CommissionsHandler with
 * CurrentFilters. FillNextGrossDetailsRecordSet appends later pages until the list length reaches
 * the server's record count held in recordCount. Applying filters validates the inputs, rebuilds
 * CurrentFilters and reloads from the first page, and every later fetch, paging included, sends
 * those filters.
 */
using System.Collections.ObjectModel;
using NordaVo.Models;
using NordaVo.Utilities;
namespace NordaVo.ViewModels
{
    public class CommissionGrossDetailsViewModel : BaseViewModel
    {
        // Members
        Commission commission = null;
        /// <summary>
        /// Gross type text from Init; every request sends it with spaces removed and lower-cased,
        /// so "Ab Cd" becomes "abcd".
        /// </summary>
        string grossType = string.Empty;
        /// <summary>
        /// Total record count reported by the server, set by FetchGrossDetails; paging stops once
        /// the list holds this many rows.
        /// </summary>
        int recordCount = 0;

        private ObservableCollection<CommissionGrossDetails> grossDetailsList;
        public ObservableCollection<CommissionGrossDetails> GrossDetailsList
        {
            set => SetProperty(ref grossDetailsList, value);
            get => grossDetailsList;
        }

        /// <summary>
        /// True when the latest successful fetch returned at least one row; FillGrossDetails
        /// returns this value to decide whether filters are offered.
        /// </summary>
        private bool hasGrossDetails;
        public bool HasGrossDetails
        {
            set => SetProperty(ref hasGrossDetails, value);
            get => hasGrossDetails;
        }

        public override async void Init(params object[] args)
        {
            try
            {
                base.Init(args);

                HasBackNavigation = true;

                // With fewer than two arguments nothing loads, and the finally block still clears
                // the loading flags.
                if (args == null || args.Length < 2)
                    return;

                // args[0] must be a Commission and args[1] a string, or the cast throws and the
                // error is only logged.
                commission = (Commission)args[0];
                grossType = (string)args[1];

                PageTitle = commission.CompanyName + " " + grossType;

                IsCardsLoading = Animate = true;

                await FillPageData();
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

        public override void OnAppearing()
        {
            base.OnAppearing();
            Navigator.CurrentPage = PageName.CommissionGrossDetailsPage;
            AnalyticsHelper.LogScreenToGoogleAnalytics("Commission_Gross_Details " + PageTitle);
        }

        /// <summary>
        /// Search sends the same normalised gross type that the list fetch uses.
        /// </summary>
        public override Task<List<ItemCell>> GetSearchResults(string searchText) =>
            CommissionsHandler.GetCommissionDetailsSearchResults(searchText, grossType.Replace(" ", "").ToLower());

        private async Task FillPageData()
        {
            bool hasRecords = await FillGrossDetails();

            // With no rows the filter screen is marked not applicable and left unconfigured.
            IsFilterNotApplicable = !hasRecords;

            if (IsFilterNotApplicable)
                return;

            FilterType = "commission details";

            // Setup Filter Screen
            SearchFilterTitle = "INSURED, ANNUITANT OR POLICY #";
            IsSearchFilterAvailable = true;

            DateFilterTitle = "DATE RANGE";
            IsDateFilterAvailable = true;

            RangeFilterTitle = "COMMISSION AMOUNT";
            FilterRangeMinTitle = "Min Amount";
            FilterRangeMaxTitle = "Max Amount";
            IsRangeFilterAvailable = true;

            SetInitialFilterValues(true);
        }

        private async Task<bool> FillGrossDetails()
        {
            try
            {
                var grossDetailsResult = await FetchGrossDetails();

                // If the fetch throws, both properties keep their earlier values and that older
                // HasGrossDetails is returned.
                HasGrossDetails = grossDetailsResult.Any();
                GrossDetailsList = new ObservableCollection<CommissionGrossDetails>(grossDetailsResult);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
            finally
            {
                IsCardsLoading = Animate = false;
            }

            return HasGrossDetails;
        }

        public async Task FillNextGrossDetailsRecordSet()
        {
            // Returns when the list is empty, already holds recordCount rows, or a load is still
            // in progress.
            if (!GrossDetailsList.HasValidItem(false) || GrossDetailsList.Count == recordCount || IsLoading)
                return;

            IsLoading = true;

            try
            {
                List<CommissionGrossDetails> currentRecordSet = GrossDetailsList.ToList();

                // The page index assumes 20 rows per page: with 40 rows loaded, 40 / 20 + 1
                // requests page 3.
                int pageIndex = ((currentRecordSet.Count / 20) + 1);

                List<CommissionGrossDetails> nextRecordSet = await FetchGrossDetails(pageIndex);

                if (nextRecordSet.HasValidItem(true))
                    currentRecordSet.AddRange(nextRecordSet);

                // A new collection is assigned so the property setter raises a change for the
                // whole list.
                GrossDetailsList = new ObservableCollection<CommissionGrossDetails>(currentRecordSet);

                // IsLoading stays set for another half second, so calls made in that window return
                // at the guard.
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

        private async Task<List<CommissionGrossDetails>> FetchGrossDetails(int pageIndex = 1)
        {
            var detailsResponse = await CommissionsHandler.GetCommissionGrossDetails(CurrentFilters, commission.CompanyName, grossType.Replace(" ", "").ToLower(), pageIndex);

            // An error or an empty page yields an empty list and leaves recordCount unchanged;
            // both error-handling flags are true only for the first page.
            if (!HandleServiceCallErrors(detailsResponse, pageIndex == 1, pageIndex == 1) || !detailsResponse.Result.PoliciesCommissionDetails.HasValidItem(false))
            {
                return new();
            }

            recordCount = detailsResponse.Result.CountOfRecords;

            return detailsResponse.Result.PoliciesCommissionDetails;
        }

        protected override async Task ExecuteApplyFilterCommand(object obj)
        {
            try
            {
                AnalyticsHelper.LogEventsToGoogleAnalytics("Commission Gross Details", "ExecuteApplyFilterCommand", "Apply Filter tapped");

                IsFilterDateErrorVisible = false;
                FilterRangeError = string.Empty;

                // CLEAR resets the filters before validation, so the checks below see the cleared
                // values.
                if ((obj as string) == "CLEAR")
                    ClearAllFilters();

                // A blank date becomes DateTime.MinValue, which the checks and the filter treat as
                // no bound.
                DateTime startDate = string.IsNullOrWhiteSpace(FilterStartDate) ? DateTime.MinValue : FilterStartDate.ToDate();
                DateTime endDate = string.IsNullOrWhiteSpace(FilterEndDate) ? DateTime.MinValue : FilterEndDate.ToDate();

                if (startDate != DateTime.MinValue && endDate != DateTime.MinValue && startDate > endDate)
                {
                    IsFilterDateErrorVisible = true;
                    return;
                }

                // A failed parse yields 0; the range check runs only when both fields are
                // non-blank, so min 500 with max 100 shows the error and stops.
                bool minAmountParse = double.TryParse(FilterRangeMin, out double minAmount);
                bool maxAmountParse = double.TryParse(FilterRangeMax, out double maxAmount);

                if (!string.IsNullOrWhiteSpace(FilterRangeMin) && !string.IsNullOrWhiteSpace(FilterRangeMax) && minAmount > maxAmount)
                {
                    FilterRangeError = "Maximum Amount should be greater than the Minimum Amount.";
                    return;
                }

                ApplyFilterCriteria();

                IsCardsLoading = Animate = true;

                FillFilterItems(startDate, endDate);

                // Refresh Gross Details List
                await FillGrossDetails();
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
            finally
            {
                Navigator.IsBusy = Animate = IsCardsLoading = false;
            }
        }

        private void FillFilterItems(DateTime startDate, DateTime endDate)
        {
            CurrentSelectedFilters = SelectedFiltersList?.ToList();

            // A blank or unparseable amount becomes 0 in the filter.
            _ = double.TryParse(FilterRangeMin, out double rangeMin);
            _ = double.TryParse(FilterRangeMax, out double rangeMax);

            // Dates are sent as yyyyMMdd, or empty when left at MinValue; search terms are the
            // Text of each selected item.
            Filters filters = new()
            {
                SearchFilter = SelectedFiltersList?.Select(item => item.Text).ToList(),
                StartDate = startDate != DateTime.MinValue ? startDate.ToString("yyyyMMdd") : string.Empty,
                EndDate = endDate != DateTime.MinValue ? endDate.ToString("yyyyMMdd") : string.Empty,
                MinPremium = rangeMin,
                MaxPremium = rangeMax,
            };

            // FetchGrossDetails reads CurrentFilters on every later fetch, so paging keeps these
            // filters.
            CurrentFilters = filters;
        }
    }
}
