/*
 * Shows the commission line items behind one company's pending or payable gross total. The rows
 * are loaded a page at a time and can be narrowed by search, date and amount filters. Init takes
 * the Commission and the gross-type label, sets the title and runs FillPageData, which fetches
 * page 1 and sets up the filter screen only if rows came back. FetchGrossDetails is the single
 * service call for every load, and it records the server's total row count in recordCount.
 * FillNextGrossDetailsRecordSet compares against that count to stop paging. Applying a filter
 * rebuilds CurrentFilters and reloads from page 1, replacing the list.
 */
using NordaVo.Model;
using NordaVo.Utility;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace NordaVo.ViewModel
{
    public class CommissionGrossDetailsViewModel : BaseViewModel
    {
        #region Private Variables
        Commission commission;
        string grossType;

        /// <summary>
        /// Total row count reported by the last successful fetch, used to stop paging once the list
        /// reaches it; it stays 0 until a fetch succeeds.
        /// </summary>
        int recordCount = 0;
        #endregion

        #region Public Properties
        ObservableCollection<CommissionGrossDetails> grossDetailsList;
        public ObservableCollection<CommissionGrossDetails> GrossDetailsList
        {
            get => grossDetailsList;
            set => SetProperty(ref grossDetailsList, value);
        }

        bool hasGrossDetails;
        public bool HasGrossDetails
        {
            get => hasGrossDetails;
            set => SetProperty(ref hasGrossDetails, value);
        }
        #endregion        

        #region Public Methods
        /// <summary>
        /// Expects args[0] to be the Commission and args[1] the gross-type label, for example
        /// "Pending Gross". With fewer than two arguments the title is not set and nothing is
        /// fetched. The finally block clears the loading flags whether or not loading threw.
        /// </summary>
        public async override void Init(params object[] args)
        {
            try
            {
                base.Init(args);
                HasBackNavigation = true;

                if (args == null || args.Count() < 2)
                {
                    return;
                }

                commission = (Commission)args[0];
                grossType = (string)args[1];

                PageTitle = commission.CompanyName + " " + grossType;

                IsCardsLoading = Animate = true;
                await FillPageData();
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

            Navigator.CurrentPage = PageName.CommissionGrossDeatilsPage;
            AnalyticsService.LogScreenToGoogleAnalytics("Commission_Gross_Details " + PageTitle);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// The filter panel is configured only when the first fetch found rows; otherwise
        /// IsFilterNotApplicable stays true and the filter titles are left unset.
        /// </summary>
        private async Task FillPageData()
        {
            var status = await FillGrossDetails();

            IsFilterNotApplicable = !status;
            if (IsFilterNotApplicable)
            {
                return;
            }

            FilterType = "commission details";
            SearchFilterTitle = "INSURED, ANNUITANT OR POLICY #";
            IsSearchFilterAvailable = true;
            DateFilterTitle = "DATE RANGE";
            IsDateFilterAvailable = true;
            RangeFilterTitle = "COMMISSION AMOUNT";
            FilterRangeMinTitle = "Min Amount";
            FilterRangeMaxTitle = "Max Amount";
            IsRangeFilterAvailable = true;

            SetInitialFilterValues();
        }

        /// <summary>
        /// Loads page 1 with the current filters and replaces the whole list, so it serves both the
        /// first load and each filter change. It returns HasGrossDetails, which keeps its previous
        /// value if the fetch throws.
        /// </summary>
        private async Task<bool> FillGrossDetails()
        {
            try
            {
                var response1 = await FetchGrossDetails();

                HasGrossDetails = response1.Any();

                GrossDetailsList = new ObservableCollection<CommissionGrossDetails>(response1);
            }
            catch (Exception)
            {
            }
            finally
            {
                IsCardsLoading = Animate = false;
            }

            return HasGrossDetails;
        }

        /// <summary>
        /// Appends the next page of rows. It skips when the list is empty, already holds
        /// recordCount rows, or a load is in progress.
        /// </summary>
        public async Task FillNextGrossDetailsRecordSet()
        {
            if (GrossDetailsList.HasValidItem() == false ||
                GrossDetailsList.Count == recordCount ||
                IsLoading == true)
            {
                return;
            }

            IsLoading = true;

            try
            {
                var currentRecordSet = GrossDetailsList.ToList();
                // Page size is taken as 20. With 40 rows loaded, 40 / 20 + 1 requests page 3; with
                // 45 rows, integer division also gives page 3.
                var pageIndex = (currentRecordSet.Count / 20) + 1;

                var nextRecordSet = await FetchGrossDetails(pageIndex);
                if (nextRecordSet.HasValidItem(true))
                {
                    currentRecordSet.AddRange(nextRecordSet);
                }

                // A new collection is assigned rather than items added, so bindings see a single
                // property change.
                GrossDetailsList = new ObservableCollection<CommissionGrossDetails>(currentRecordSet);

                // IsLoading stays true during this pause, so calls arriving within half a second
                // return at the guard above.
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

        private async Task<List<CommissionGrossDetails>> FetchGrossDetails(int pageIndex = 1)
        {
            // The type label is reduced to the service key, so "Pending Gross" becomes
            // "pendinggross".
            var response = await CommissionsHandler.GetCommissionGrossDetails(CurrentFilters, commission.CompanyName, grossType.Replace(" ", "").ToLower(), pageIndex);

            // Both error-handling flags are true only for the first page.
            var isStatus = HandleServiceCallErrors(response, pageIndex == 1, pageIndex == 1);
            // A failed call or an empty page yields an empty list and leaves recordCount
            // unchanged.
            if (isStatus == false || response.Result.PoliciesCommissionDetails.HasValidItem() == false)
            {
                return new List<CommissionGrossDetails>();
            }

            recordCount = response.Result.CountOfRecords;

            return response.Result.PoliciesCommissionDetails;
        }

        /// <summary>
        /// CLEAR resets the filters before validation, so the reload below runs with empty
        /// criteria. A start date after the end date, or a minimum above the maximum (for example
        /// 500 and 100), shows an error and returns without reloading.
        /// </summary>
        protected async override Task ExecuteApplyFilterCommand(object obj)
        {
            try
            {
                AnalyticsService.LogEventsToGoogleAnalytics("Commission Gross Details", nameof(ExecuteApplyFilterCommand), "Apply Filter tapped", 0);

                IsFilterDateErrorVisible = false;
                FilterRangeError = string.Empty;

	            if (obj is string && (string)obj == "CLEAR")
	            {
                    ClearAllFilters();
	            }

                var startDate = string.IsNullOrWhiteSpace(FilterStartDate) ? DateTime.MinValue : FilterStartDate.ToDate();
                var endDate = string.IsNullOrWhiteSpace(FilterEndDate) ? DateTime.MinValue : FilterEndDate.ToDate();
                if (startDate != DateTime.MinValue && endDate != DateTime.MinValue && startDate > endDate)
                {
                    IsFilterDateErrorVisible = true;
                    return;
                }

                // Checked only when both bounds are filled; a bound that does not parse reads as
                // 0.
                if (!String.IsNullOrWhiteSpace(FilterRangeMin) && !String.IsNullOrWhiteSpace(FilterRangeMax))
                {
                    double.TryParse(FilterRangeMin, out double min);
                    double.TryParse(FilterRangeMax, out double max);
                    if (min > max)
                    {
                        FilterRangeError = "Maximum Amount should be greater than the Minimum Amount.";
                        return;
                    }
                }

                ApplyFilterCriteria();

                IsCardsLoading = Animate = true;

                FillFilterItems(startDate, endDate);

                await FillGrossDetails();
            }
            catch (Exception)
            {
            }
            finally
            {
                Navigator.IsBusy = Animate = IsCardsLoading = false;
            }
        }

        /// <summary>
        /// Unset dates become empty strings and set dates become yyyyMMdd strings. Blank or
        /// unparsable amounts become 0 in MinPremium and MaxPremium.
        /// </summary>
        private void FillFilterItems(DateTime startDate, DateTime endDate)
        {
            CurrentSelectedFilters = SelectedFiltersList?.ToList();

            double.TryParse(FilterRangeMin, out double min);
            double.TryParse(FilterRangeMax, out double max);

            CurrentFilters = new Filters
            {
                SearchFilter = SelectedFiltersList?.Select(item => item.Text).ToList(),
                StartDate = startDate != DateTime.MinValue ? startDate.ToString("yyyyMMdd") : string.Empty,
                EndDate = endDate != DateTime.MinValue ? endDate.ToString("yyyyMMdd") : string.Empty,
                MinPremium = min,
                MaxPremium = max
            };
        }
        #endregion
    }
}
