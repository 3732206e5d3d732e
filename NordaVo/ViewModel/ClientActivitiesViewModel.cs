/*
 * Shows the case activities of one client, who is passed to Init as a ClientInformation. Init
 * builds page-level filters whose only search term is the client's full name and copies them to
 * the current filters. It then loads the categories and the first page of case details. Only when
 * that page loads does it set up a date-range filter and mark the bookmarked items. Filters
 * applied later go through the base ApplyCIFilters behind the navigator's shared busy guard.
 */
using System;
using System.Collections.Generic;
using NordaVo.Model;
using NordaVo.Business;
using NordaVo.Utility;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace NordaVo.ViewModel
{
    public class ClientActivitiesViewModel : BaseViewModel
    {
        #region Object Overrides
        /// <summary>
        /// This is async void because it overrides a void method, so no caller waits for it, and
        /// the loading flags are handled here in try/finally.
        /// </summary>
        public override async void Init(params object[] args)
        {
            try
            {
                base.Init(args);
                HasBackNavigation = true;

                // With no usable argument the page stays empty, and finally still clears Animate
                // and IsCardsLoading.
                if (!args.HasValidItem())
                {
                    return;
                }

                var clientInformation = (ClientInformation)args[0];
                PageTitle = $"Activities of {clientInformation.ClientLastName}";
                Animate = IsCardsLoading = true;
                
                await FillPageData(clientInformation.ClientFullName);
            }
            catch (Exception ex)
            {

            }
            finally
            {
                Animate = IsCardsLoading = false;
            }
        }

        public async Task FillPageData(string clientName)
        {
            //Setting page filter
            PageLevelFilters = new Filters
            {
                SearchFilter = new List<string> { clientName }
            };

            //Set current filters
            CurrentFilters = PageLevelFilters.Clone();

            //Fetch CI Categories
            await GetCICategories();

            //Fetch CI Case Details
            var isSuccess = await FillCICaseDetailsList(1);

            // A failed first fetch marks filters as not applicable and skips all filter setup and
            // bookmark marking below.
            IsFilterNotApplicable = !isSuccess;
            
            if (IsFilterNotApplicable)
            {
                return;
            }

            //Updating filtes
            IsSearchFilterAvailable = false;

            FilterType = "activities";
            DateFilterTitle = "DATE RANGE";
            IsDateFilterAvailable = true;

            SetInitialFilterValues(true);
            await UpdateBookmarkFlag();
        }

        async Task UpdateBookmarkFlag()
        {
            // The results of this call are used as the bookmark list. Each loaded activity is set
            // to true when any returned feed has the same CaseId, and to false otherwise, so
            // earlier marks are overwritten.
            var bookmarkFeeds = await FetchActivityDetails(null, 1, true);

            ActivityFeedList.ForEach(item => item.IsBookMarked = bookmarkFeeds.Any(b => b.CaseId == item.CaseId));
        }

        /// <summary>
        /// finally clears the busy, Animate and IsCardsLoading flags together, so all three end
        /// false whatever ApplyCIFilters left them as, even when it throws.
        /// </summary>
        protected override async Task ExecuteApplyFilterCommand(object obj)
        {
            if (Navigator.IsBusy)
            {
                return;
            }

            Navigator.IsBusy = true;
            AnalyticsService.LogEventsToGoogleAnalytics("ClientActivities", "ExecuteApplyFilterCommand", "Apply Filter");

            try
            {
                // The command parameter is cast straight to string, so it must be a string or
                // null.
                await ApplyCIFilters((string)obj);
            }
            catch (Exception ex)
            {

            }
            finally
            {
                Navigator.IsBusy = Animate = IsCardsLoading = false;
            }
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            Navigator.CurrentPage = PageName.ClientActivitiesPage;
            AnalyticsService.LogScreenToGoogleAnalytics(PageTitle);
        }
        #endregion
    }
}
