/*
 * Shows the activity cards for one client. Init takes a ClientInformation as its first argument,
 * titles the page with the client's last name and loads activities filtered by the client's full
 * name. FillPageData builds the filters, loads categories and the first page of cases, and sets up
 * the date and switch filters only when that load succeeds. It then flags bookmarked cards.
 * Applying a filter goes through the shared Navigator busy guard.
 */
using NordaVo.Models;

namespace NordaVo.ViewModels
{
    //PageName - ClientActivities
    public class ClientActivitiesViewModel : BaseViewModel
    {
        #region Overridden Functions

        /// <summary>
        /// Init is async void, so every exception is caught and logged here instead of reaching the
        /// caller.
        /// </summary>
        public override async void Init(params object[] args)
        {
            try
            {
                base.Init(args);
                HasBackNavigation = true;

                // Without a valid argument no title is set and nothing is loaded, but finally
                // still clears the loading flags.
                if (!args.HasValidItem())
                    return;

                var clientInfo = (ClientInformation)args[0];

                PageTitle = string.Format("Activities of {0}", clientInfo.ClientLastName);
                Animate = IsCardsLoading = true;

                await FillPageData(clientInfo.ClientFullName);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
            finally
            {
                Animate = IsCardsLoading = false;
            }
        }

        public override void OnAppearing()
        {
            base.OnAppearing();

            Navigator.CurrentPage = PageName.ClientActivities;
            AnalyticsHelper.LogScreenToGoogleAnalytics(PageTitle);
        }

        #endregion

        #region Private Functions

        public async Task FillPageData(string clientName)
        {
            // The client's full name is the only search term, and CurrentFilters starts from a
            // clone of these page-level filters.
            PageLevelFilters = new Filters()
            {
                SearchFilter = new List<string>() { clientName }
            };

            CurrentFilters = PageLevelFilters.Clone();
            await GetCICategories();

            var activityFillDataStatus = await FillCICaseDetailsList(0);

            // A false result from the first case load marks filtering as not applicable and skips
            // both the filter setup and the bookmark pass.
            IsFilterNotApplicable = !activityFillDataStatus;
            if (IsFilterNotApplicable)
                return;

            IsSearchFilterAvailable = false;
            FilterType = "activities";
            DateFilterTitle = "DATE RANGE";
            SwitchFilterTitle = "Commission Impacted";
            IsDateFilterAvailable = IsSwitchFilterAvailable = true;

            SetInitialFilterValues(true);
            await UpdateBookmarkFlag();
        }

        async Task UpdateBookmarkFlag()
        {
            var dashBoardActivities = await FetchActivityDetails(CurrentFilters, 0, true);
            // Each card is flagged by matching its CaseId against the activities fetched with the
            // current filters. For example, cards 1, 2 and 3 with fetched case 2 flag only card 2.
            foreach (var item in ActivityFeedList)
            {
                item.IsBookMarked = dashBoardActivities.Any(b => b.CaseId == item.CaseId);
            }
        }

        protected override async Task ExecuteApplyFilterCommand(object obj)
        {
            if (Navigator.IsBusy)
                return;
            Navigator.IsBusy = true;

            AnalyticsHelper.LogEventsToGoogleAnalytics("ClientActivities", nameof(ExecuteApplyFilterCommand), "Apply Filter");

            try
            {
                await ApplyCIFilters((string)obj);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
            finally
            {
                // Besides the busy flag, the card loading flags are also reset here, whatever
                // ApplyCIFilters left them as.
                Navigator.IsBusy = Animate = IsCardsLoading = false;
            }
        }

        #endregion
    }
}
