/*
 * Loads a commissions page's gross totals and can open it on the payable tab. Init awaits
 * FillGrossTabs, which fetches the pending totals and then the payable totals through
 * FillGrossCommissions. Only after that does Init set the flip flag that chooses the starting tab.
 * When a service call fails, the tab gets an empty response instead of null, so it still has an
 * object to bind. IsCardsLoading and Animate are raised while the totals load and are cleared in
 * finally blocks. NavigateToGrossDetails passes a chosen commission and its gross type to the
 * details page and logs the visit.
 */
using System.Collections.ObjectModel;
using NordaVo.Models;
using NordaVo.Utilities;
namespace NordaVo.ViewModels
{
    public partial class CommissionsViewModel : BaseViewModel
    {
        // Data Members
        int statementRecordCount = 0;

        bool isCalendarTabLoaded = false;
        bool isStatementTabLoaded = false;

        public List<CommissionCalender> commissionCalenderData;

        #region Gross Commissions Tab

        /// <summary>
        /// Init writes this once, after both gross totals have loaded, to choose which tab the page
        /// starts on.
        /// </summary>
        private bool flipToPayableCommissionsTab = false;
        public bool FlipToPayableCommissionsTab
        {
            set => SetProperty(ref flipToPayableCommissionsTab, value);
            get => flipToPayableCommissionsTab;
        }

        /// <summary>
        /// FillGrossTabs fills this from the "pendinggross" call. After a failed call it holds a
        /// new, empty CommissionsResponse.
        /// </summary>
        private CommissionsResponse pendingGross;
        public CommissionsResponse PendingGross
        {
            set => SetProperty(ref pendingGross, value);
            get => pendingGross;
        }

        /// <summary>
        /// Filled from the "payablegross" call after PendingGross. If the pending fetch throws,
        /// this one is never requested and keeps its earlier value.
        /// </summary>
        private CommissionsResponse payableGross;
        public CommissionsResponse PayableGross
        {
            set => SetProperty(ref payableGross, value);
            get => payableGross;
        }

        #endregion

        #region Calendar Tab

        private List<string> calendarCompanyList;
        public List<string> CalendarCompanyList
        {
            set => SetProperty(ref calendarCompanyList, value);
            get => calendarCompanyList;
        }

        private string selectedCompany;
        public string SelectedCompany
        {
            set => SetProperty(ref selectedCompany, value);
            get => selectedCompany;
        }

        private DateTime nextCutOffDate;
        public DateTime NextCutOffDate
        {
            set => SetProperty(ref nextCutOffDate, value);
            get => nextCutOffDate;
        }

        private DateTime nextPayDate;
        public DateTime NextPayDate
        {
            set => SetProperty(ref nextPayDate, value);
            get => nextPayDate;
        }

        private string nextCutOffDateString;
        public string NextCutOffDateString
        {
            set => SetProperty(ref nextCutOffDateString, value);
            get => nextCutOffDateString;
        }

        private string nextPayDateString;
        public string NextPayDateString
        {
            set => SetProperty(ref nextPayDateString, value);
            get => nextPayDateString;
        }

        private bool isCalendarLoading;
        public bool IsCalendarLoading
        {
            set => SetProperty(ref isCalendarLoading, value);
            get => isCalendarLoading;
        }

        #endregion

        #region Statement Tab

        private ObservableCollection<CommissionStatementItem> commissionStatement;
        public ObservableCollection<CommissionStatementItem> CommissionStatement
        {
            set => SetProperty(ref commissionStatement, value);
            get => commissionStatement;
        }

        private bool hasStatement;
        public bool HasStatement
        {
            set => SetProperty(ref hasStatement, value);
            get => hasStatement;
        }

        private bool isStatementLoading;
        public bool IsStatementLoading
        {
            set => SetProperty(ref isStatementLoading, value);
            get => isStatementLoading;
        }

        #endregion

        /// <summary>
        /// Steps run in order: base setup, then title and icons, then the gross totals, and last
        /// the tab flag.
        /// </summary>
        public override async void Init(params object[] args)
        {
            try
            {
                base.Init(args);

                PageTitle = "Commissions";

                SetGlobalIconsVisibility();

                // Both gross totals are loaded before the payable tab flag is set, so the flip
                // happens on a filled page.
                await FillGrossTabs();

                // Opens on the payable tab only when the first argument is exactly "Payable
                // Gross".
                FlipToPayableCommissionsTab = args.HasValidItem(false) && (args[0] as string) == "Payable Gross";

            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
            finally
            {
                // Runs on every path, so the loading cards stop even when base.Init or the icon
                // setup throws before FillGrossTabs could clear them.
                IsCardsLoading = Animate = false;
            }
        }

        /// <summary>
        /// Runs each time the page appears, not only on first load. It marks this page as the
        /// navigator's current page and records the screen view.
        /// </summary>
        public override void OnAppearing()
        {
            base.OnAppearing();
            Navigator.CurrentPage = PageName.CommissionsPage;
            AnalyticsHelper.LogScreenToGoogleAnalytics("Commissions");
        }

        private async Task FillGrossTabs()
        {
            try
            {
                // Both flags are raised together here and lowered together in the finally block,
                // whether or not the fetches succeed.
                IsCardsLoading = Animate = true;
                // Pending and payable totals are fetched one after the other; a failed call leaves
                // an empty response for that tab.
                PendingGross = await FillGrossCommissions("pendinggross");
                PayableGross = await FillGrossCommissions("payablegross");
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

        /// <summary>
        /// The gross type string is passed straight to the service, as "pendinggross" or
        /// "payablegross".
        /// </summary>
        private async Task<CommissionsResponse> FillGrossCommissions(string grossType)
        {
            var response = await CommissionsHandler.GetCommissions(grossType);

            // HandleServiceCallErrors decides failure. On false, a new empty response is returned,
            // so callers never get null from this branch.
            if (! HandleServiceCallErrors(response))
            {
                return new();
            }

            // On success, the service result is returned as it came, with no checks on its
            // contents.
            return response.Result;
        }

        public async Task NavigateToGrossDetails(Commission commission, string grossType)
        {
            // IsLoading covers the navigation. The activity is logged only after NavigateTo has
            // returned.
            IsLoading = true;

            await Navigator.NavigateTo(PageName.CommissionGrossDetailsPage, new object[] { commission, grossType });

            // The log detail is the company name, one space, and the gross type string that was
            // passed in.
            UserActivityLogHandler.LogUserActivity(269, commission.CompanyName + " " + grossType);

            IsLoading = false;
        }
    }
}
