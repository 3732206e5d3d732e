/*
 * Drives the commissions page and its three tabs: pending and payable gross totals, a per-company
 * payment calendar, and a paged, filterable statement. Init loads both gross totals in turn. The
 * calendar and statement tabs load on first request through FillCalendarTab and FillStatementTab,
 * each guarded by a loading flag and a loaded-once flag. The calendar code keeps the fetched month
 * in commissionCalenderData and derives the next cut-off and pay dates from it, looking into the
 * next month late in the month. Statements reload from page 1 on each filter change and grow 20
 * rows at a time until statementRecordCount is reached.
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
    public class CommissionsViewModel : BaseViewModel
    {
        #region Private Variables
        /// <summary>
        /// Server-reported total of statement rows; paging stops when the list reaches it.
        /// </summary>
        int statementRecordCount = 0;
        /// <summary>
        /// Set once a tab's first load completes, so returning to the tab does not refetch.
        /// </summary>
        bool isCalendarTabLoaded = false,
            isStatementTabLoaded = false;
        #endregion

        #region Public Variables

        /// <summary>
        /// Calendar entries of the month last loaded with isIgnoreUpdate false. The next pay date
        /// is read from here even when the cut-off came from the following month.
        /// </summary>
        public List<CommissionCalender> commissionCalenderData;
        #endregion

        #region Public Properties
        bool flipToPayableCommissionsTab;
        public bool FlipToPayableCommissionsTab
        {
            get => flipToPayableCommissionsTab;
            set => SetProperty(ref flipToPayableCommissionsTab, value);
        }
        CommissionsResponse pendingGross;
        public CommissionsResponse PendingGross
        {
            get => pendingGross;
            set => SetProperty(ref pendingGross, value);
        }

        CommissionsResponse payableGross;
        public CommissionsResponse PayableGross
        {
            get => payableGross;
            set => SetProperty(ref payableGross, value);
        }


        List<string> calendarCompanyList;
        public List<string> CalendarCompanyList
        {
            get => calendarCompanyList;
            set => SetProperty(ref calendarCompanyList, value);
        }

        string selectedCompany;
        public string SelectedCompany
        {
            get => selectedCompany;
            set => SetProperty(ref selectedCompany, value);
        }

        DateTime nextCutOffDate;
        public DateTime NextCutOffDate
        {
            get => nextCutOffDate;
            set => SetProperty(ref nextCutOffDate, value);
        }

        DateTime nextPayDate;
        public DateTime NextPayDate
        {
            get => nextPayDate;
            set => SetProperty(ref nextPayDate, value);
        }

        string nextCutOffDateString;
        public string NextCutOffDateString
        {
            get => nextCutOffDateString;
            set => SetProperty(ref nextCutOffDateString, value);
        }

        string nextPayDateString;
        public string NextPayDateString
        {
            get => nextPayDateString;
            set => SetProperty(ref nextPayDateString, value);
        }

        bool isCalendarLoading;
        public bool IsCalendarLoading
        {
            get => isCalendarLoading;
            set => SetProperty(ref isCalendarLoading, value);
        }


        ObservableCollection<CommissionStatementItem> commissionStatement;
        public ObservableCollection<CommissionStatementItem> CommissionStatement
        {
            get => commissionStatement;
            set => SetProperty(ref commissionStatement, value);
        }

        bool hasStatement;
        public bool HasStatement
        {
            get => hasStatement;
            set => SetProperty(ref hasStatement, value);
        }

        bool isStatementLoading;
        public bool IsStatementLoading
        {
            get => isStatementLoading;
            set => SetProperty(ref isStatementLoading, value);
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Both gross totals load before the tab flag is set. FlipToPayableCommissionsTab is true
        /// only when the first argument is exactly "Payable Gross".
        /// </summary>
        public async override void Init(params object[] args)
        {
            try
            {
   	            base.Init(args);
                PageTitle = "Commissions";

                SetGlobalIconsVisibility();

                await FillGrossTabs();

                FlipToPayableCommissionsTab = args.HasValidItem() && (args[0] as string) == "Payable Gross";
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

            Navigator.CurrentPage = PageName.CommissionsPage;
            AnalyticsService.LogScreenToGoogleAnalytics("Commissions");
        }
        #endregion

        #region Gross Data
        /// <summary>
        /// The two requests run one after the other, pending first; a failed request leaves an
        /// empty CommissionsResponse rather than null.
        /// </summary>
        async Task FillGrossTabs()
        {
            try
            {
                IsCardsLoading = Animate = true;

                PendingGross = await FillGrossCommissions("pendinggross");

                PayableGross = await FillGrossCommissions("payablegross");
            }
            catch (Exception)
            {
            }
            finally
            {
                IsCardsLoading = Animate = false;
            }
        }

        async Task<CommissionsResponse> FillGrossCommissions(string grossType)
        {
            var response = await CommissionsHandler.GetCommissions(grossType);

            var isStatus = HandleServiceCallErrors(response, true);
            if (isStatus == false)
            {
                return new CommissionsResponse();
            }

            return response.Result;
        }


        /// <summary>
        /// The label passed here becomes the details page's title suffix and, lowercased without
        /// spaces, its service key. The activity log is written after navigation returns.
        /// </summary>
        public async Task NavigateToGrossDetails(Commission commission, string grossType)
        {
            IsLoading = true;

            await Navigator.NavigateTo(PageName.CommissionGrossDeatilsPage, commission, grossType);

            UserActivityLogHandler.LogUserActivity(269,
            commission.CompanyName + " " + grossType);


            IsLoading = false;
        }
        #endregion


        #region Calender data
        /// <summary>
        /// Loads only the company list, and only once. It returns true the first time a non-empty
        /// list arrives, and false when busy, already loaded, given an empty list or failing. On
        /// success the loading flags stay set; FillCommissionCalendarData clears them in its
        /// finally block.
        /// </summary>
        public async Task<bool> FillCalendarTab()
        {
            if (IsCalendarLoading || isCalendarTabLoaded)
            {
                return false;
            }

            try
            {
                IsLoading = IsCalendarLoading = Animate = true;

                await GetCommissionCalendarCompanyList();

                if (CalendarCompanyList.HasValidItem() == false)
                {
                    IsLoading = IsCalendarLoading = Animate = false;
                    return false;
                }
                               
                isCalendarTabLoaded = true;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Selects the first company so calendar requests have a company from the start. On error
        /// or an empty list, both properties keep their old values.
        /// </summary>
        async Task GetCommissionCalendarCompanyList()
        {
            var response = await CommissionsHandler.GetCommissionCalendarCompanyList();

            var isStatus = HandleServiceCallErrors(response, true);
            if (isStatus == false)
            {
                return;
            }

            if (response.Result.CompanyList.HasValidItem() == false)
            {
                return;
            }

            CalendarCompanyList = response.Result.CompanyList;
            SelectedCompany = response.Result.CompanyList[0];
        }

        /// <summary>
        /// Fetches one month of calendar entries for SelectedCompany. With isIgnoreUpdate false,
        /// the entries replace commissionCalenderData. With isIgnoreUpdate true, the stored data is
        /// kept and the response is used only to look ahead into next month.
        /// </summary>
        public async Task FillCommissionCalendarData(DateTime currentDate, bool isIgnoreUpdate = false)
        {
            try
            {
                IsLoading = IsCalendarLoading = Animate = true;

                var response = await CommissionsHandler.GetCommissionCalendarData(SelectedCompany, currentDate.Month.ToString(), currentDate.Year.ToString());

                var isStatus = HandleServiceCallErrors(response, true);
                if (isStatus == false)
                {
                    return;
                }

                if (response.Result.CommissionCalenders.HasValidItem() == false)
                {
                    return;
                }

                if (isIgnoreUpdate == false)
                {
                    commissionCalenderData = response.Result.CommissionCalenders;

                    // Browsing another month only refreshes the stored entries; the next cut-off
                    // and pay dates keep their values.
                    if (currentDate.Month != DateTime.Now.Month)
                    {
                        return;
                    }
                }

                var activeNextCutOffDates = response.Result.CommissionCalenders.Select(p => p.CommissionCutOffDate);
                if (activeNextCutOffDates.HasValidItem())
                {
                    // Picks the first cut-off on or after today, in the order the service returned
                    // them. The check below treats DateTime.MinValue as no upcoming cut-off.
                    NextCutOffDate = activeNextCutOffDates.FirstOrDefault(p => p.ToDate().Date >= DateTime.Now.Date).ToDate();

                    if (NextCutOffDate == DateTime.MinValue)
                    {
                        // From the 25th, with no cut-off left this month, the first day of next
                        // month is loaded in look-ahead mode and this call returns. For example,
                        // on the 27th with a last cut-off on the 20th, the dates come from next
                        // month's entries. The inner call cannot recurse again because its month
                        // is no longer the current one.
                        if (DateTime.Now.Day >= 25 && currentDate.Month == DateTime.Now.Month && currentDate.Year == DateTime.Now.Year)
                        {
                            var nextMonth = DateTime.Now.AddMonths(1);
                            await FillCommissionCalendarData(new DateTime(nextMonth.Year, nextMonth.Month, 1), true);

                            return;
                        }
                    }

                    NextCutOffDateString = NextCutOffDate.ToDateString("MMM dd, yyyy");
                }

                // Pay dates come from the stored month, not from this response, so even the
                // look-ahead call starts from the current month's entries.
                var activeNextPayDates = commissionCalenderData.Select(p => p.CommissionPayDate);
                if (activeNextPayDates.HasValidItem())
                {
                    NextPayDate = activeNextPayDates.FirstOrDefault(p => p.ToDate().Date >= DateTime.Now.Date).ToDate();
                    // Only in the look-ahead call, when the current month has no pay date left, is
                    // next month's pay date used instead.
                    if (NextPayDate == DateTime.MinValue && DateTime.Now.Day >= 25 && currentDate.Month == DateTime.Now.AddMonths(1).Month && currentDate.Year == DateTime.Now.AddMonths(1).Year && isIgnoreUpdate)
                    {
                        activeNextPayDates = response.Result.CommissionCalenders.Select(p => p.CommissionPayDate);

                        NextPayDate = activeNextPayDates.FirstOrDefault(p => p.ToDate().Date >= DateTime.Now.Date).ToDate();
                    }

                    NextPayDateString = NextPayDate.ToDateString("MMM dd, yyyy");
                }                                
            }
            catch (Exception)
            {
            }
            finally
            {
                IsLoading = IsCalendarLoading = Animate = false;
            }
        }
        #endregion

        #region Statement Data
        /// <summary>
        /// Runs once: it marks the tab loaded and returns true even when no statement rows came
        /// back. It returns false when already loading, already loaded, or when an exception
        /// occurs. The filter screen is set up only when rows exist.
        /// </summary>
        public async Task<bool> FillStatementTab()
        {
            if (IsStatementLoading || isStatementTabLoaded)
            {
                return false;
            }

            try
            {
                IsStatementLoading = Animate = true;

                var status = await FillCommissionStatement();

                IsFilterNotApplicable = !status;
                if (status)
                {
                    await SetupStatementFilterScreen();
                }

                isStatementTabLoaded = true;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                IsStatementLoading = Animate = false;
            }
        }

		/// <summary>
		/// Loads page 1 with CurrentFilters and replaces the list; both the first tab load and
		/// every filter apply use it. It returns HasStatement, which keeps its old value if the
		/// fetch throws.
		/// </summary>
		async Task<bool> FillCommissionStatement()
        {
            try
            {
                var response1 = await FetchCommissionStatement();

                HasStatement = response1.Any();

                CommissionStatement = new ObservableCollection<CommissionStatementItem>(response1);
            }
            catch (Exception)
            {
            }
            finally
            {
                IsCardsLoading = Animate = false;
            }

            return HasStatement;
        }

        /// <summary>
        /// Appends the next 20-row page; for example, 60 rows loaded gives 60 / 20 + 1 = page 4.
        /// The half-second delay keeps IsLoading set, so repeated calls in that window return at
        /// the guard.
        /// </summary>
        public async Task FillNextStatementRecordSet()
        {
            if (CommissionStatement.HasValidItem() == false ||
                CommissionStatement.Count == statementRecordCount ||
	            IsLoading == true)
            {
                return;
            }

            IsLoading = true;

            try
            {
                var currentRecordSet = CommissionStatement.ToList();
                var pageIndex = (currentRecordSet.Count / 20) + 1;

                var nextRecordSet = await FetchCommissionStatement(pageIndex);
                if (nextRecordSet.HasValidItem(true))
                {
                    currentRecordSet.AddRange(nextRecordSet);
                }

                CommissionStatement = new ObservableCollection<CommissionStatementItem>(currentRecordSet);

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
        /// Both error-handling flags are true only for page 1. An error or an empty page returns an
        /// empty list and leaves statementRecordCount as it was.
        /// </summary>
        private async Task<List<CommissionStatementItem>> FetchCommissionStatement(int pageIndex = 1)
        {
            var response = await CommissionsHandler.GetCommissionStatement(CurrentFilters, pageIndex);

            var isStatus = HandleServiceCallErrors(response, pageIndex == 1, pageIndex == 1);
            if (isStatus == false || response.Result.CommissionStatements.HasValidItem() == false)
            {
                return new List<CommissionStatementItem>();
            }

            statementRecordCount = response.Result.CountOfRecords;

            return response.Result.CommissionStatements;
        }

        /// <summary>
        /// FillFilterItems later reads the selected items from the category titled "PRODUCT", so
        /// the title set here must match that lookup.
        /// </summary>
        private async Task SetupStatementFilterScreen()
        {
	        FilterType = "statement";
            DateFilterTitle = "DATE RANGE";
            IsDateFilterAvailable = true;

			var productList = await CommissionsHandler.GetCommissionsStatementCompanyList();
            FilterCategoryList = new List<FilterCategory>
            {
             new FilterCategory() {                 
                        CategoryTitle = "PRODUCT",
                        CategoryItemsList = productList,
                    }
            };

            SetInitialFilterValues();
        }

        /// <summary>
        /// CLEAR resets the filters first, then the date check applies. If the start date is after
        /// the end date, the error shows and the statement is not reloaded. This tab has no amount
        /// range.
        /// </summary>
        protected async override Task ExecuteApplyFilterCommand(object obj)
        {
            try
            {
                if(obj is string && (string)obj == "CLEAR")                 
	            {
                    ClearAllFilters();
	            }
                AnalyticsService.LogEventsToGoogleAnalytics("Commissions", nameof(ExecuteApplyFilterCommand), "Apply filter tapped", 0);

                IsFilterDateErrorVisible = false;
                var startDate = string.IsNullOrWhiteSpace(FilterStartDate) ? DateTime.MinValue : FilterStartDate.ToDate();
                var endDate = string.IsNullOrWhiteSpace(FilterEndDate) ? DateTime.MinValue : FilterEndDate.ToDate();
                if (startDate != DateTime.MinValue && endDate != DateTime.MinValue && startDate > endDate)
                {
                    IsFilterDateErrorVisible = true;
                    return;
                }

                ApplyFilterCriteria();

                IsStatementLoading = Animate = true;

                FillFilterItems(startDate, endDate);

                await FillCommissionStatement();
            }
            catch (Exception)
            {
            }
            finally
            {
                Navigator.IsBusy = IsStatementLoading = Animate = false;
            }
        }

        /// <summary>
        /// Texts of the selected PRODUCT items go into CategoryFilter, and dates become yyyyMMdd
        /// strings, or empty strings when unset.
        /// </summary>
        private void FillFilterItems(DateTime startDate, DateTime endDate)
        {
            var products = FilterCategoryList.FirstOrDefault(item => item.CategoryTitle == "PRODUCT").CategoryItemsList.Where(item => item.IsSelected);

            CurrentFilters = new Filters
            {
                CategoryFilter = products.Select(item => item.Text).ToList(),
                StartDate = startDate != DateTime.MinValue ? startDate.ToString("yyyyMMdd") : string.Empty,
                EndDate = endDate != DateTime.MinValue ? endDate.ToString("yyyyMMdd") : string.Empty
            };
        }
        #endregion
    }
}
