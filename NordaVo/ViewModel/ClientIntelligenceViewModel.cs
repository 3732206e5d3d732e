using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using NordaVo.Model;
using NordaVo.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace NordaVo.ViewModel
{
    /// <summary>
    /// Class having Data & operations for Client Intelligence Page on Mobile App
    /// </summary>
    public class ClientIntelligenceViewModel : BaseViewModel
    {
        #region - Local Variables -

        private List<ActivityFeed> bookmarkFeeds = new List<ActivityFeed>();
        private Dictionary<string, ObservableCollection<ActivityFeed>> bookmarksList;
        private bool isCIActionItemsExpanded;
        private ICommand clearCIActionItemsCommand;
        private ICommand ciActionItemsExpandCollapseCommand;

        #endregion

        #region - Public Properties -

        /// <summary>
        /// Property for collection of client intelligence bookmarked feed list
        /// </summary>
        public Dictionary<string, ObservableCollection<ActivityFeed>> BookmarksList
        {
            get => bookmarksList;
            set => SetProperty(ref bookmarksList, value);
        }

        public bool IsCIActionItemsExpanded
        {
            get => isCIActionItemsExpanded;
            set => SetProperty(ref isCIActionItemsExpanded, value);
        }

        #endregion

        #region - Override Methods -

        /// <summary>
        /// Virtual method called from when the bindable object is associated with an object from another context.
        /// </summary>
        /// <param name="args">Arguments.</param>
        public override async void Init(params object[] args)
        {
            try
            {
                base.Init(args);
                PageTitle = "Client Intelligence";
                // An optional client name in args[0] opens the page already filtered to that
                // client; anything that is not a string is treated as no name.
                var clientName = args.HasValidItem(true) ? (args[0] as string) ?? string.Empty : string.Empty;
                Animate = IsCardsLoading = true;

                SetGlobalIconsVisibility();
                await FillPageData(clientName);
            }
            catch (Exception) { }
            finally
            {
                Animate = IsCardsLoading = false;
            }
        }

        /// <summary>
        /// Method to perform functionality when Page is about to be displayed
        /// </summary>
        public override void OnAppearing()
        {
            base.OnAppearing();
            Navigator.CurrentPage = PageName.PlanningPathway;
            AnalyticsService.LogScreenToGoogleAnalytics("Client Intelligence");
        }

        #endregion

        #region - Private Methods -

        /// <summary>
        /// Method to Fill Client Intelligence Page Data
        /// </summary>
        /// <returns>The page data.</returns>
        /// <param name="clientName">Client name.</param>
        private async Task FillPageData(string clientName)
        {
            // Categories are loaded first so that the filter run below has them.
            await GetCICategories();

            if (string.IsNullOrWhiteSpace(clientName))
            {
                var isCaseListFilled = await FillCICaseDetailsList(1);
                IsFilterNotApplicable = !isCaseListFilled;
            }
            else
            {
                // With a client name, the page loads through the normal filter path, so the name
                // shows as a selected filter chip.
                AddSelectedFilterItem(new ItemCell { Text = clientName, IsSelected = true });
                await ExecuteApplyFilterCommand(null);
            }

            if (IsFilterNotApplicable)
            {
                return;
            }

            SearchFilterTitle = "CLIENT NAME OR POLICY NUMBER";
            IsSearchFilterAvailable = true;
            FilterType = "activities";

            DateFilterTitle = "DATE RANGE";
            IsDateFilterAvailable = true;

            SetInitialFilterValues(true);

            // Bookmarks are loaded before the action items are shown, so the bookmark flags set on
            // those items are correct.
            await FillBookmarksTab();
            FillActionItemsList();
        }

        /// <summary>
        /// Method to Fill Action items feed list on Client Intelligence Page
        /// </summary>
        private void FillActionItemsList()
        {
            if (!ciActionItemsCompleteList.HasValidItem(true))
            {
                return;
            }

            // The expand and collapse button shows only when there are more than the two items
            // that fit in the collapsed view.
            IsExpandCollapseButtonVisible = ciActionItemsCompleteList.Count > 2;
            ExpandCollapseActionItems();
        }

        /// <summary>
        /// Gets the clear CI action items command.
        /// </summary>
        /// <value>The clear CI action items command.</value>
        #region Command -> ClearCIActionItemsCommand
        public ICommand ClearCIActionItemsCommand =>
               clearCIActionItemsCommand ?? (clearCIActionItemsCommand = new Command(() =>
               {
                   AnalyticsService.LogEventsToGoogleAnalytics("Client Intelligence",
                                                               "Clear Action Items command",
                                                               "Clear Button clicked");

                   CIActionItemsList = null;
                   HasCIActionItems = false;
               }));
        #endregion Command -> ClearCIActionItemsCommand


        /// <summary>
        /// Gets the CI action items expand collapse command.
        /// </summary>
        /// <value>The CI action items expand collapse command.</value>
        #region Command -> CIActionItemsExpandCollapseCommand
        public ICommand CIActionItemsExpandCollapseCommand =>
               ciActionItemsExpandCollapseCommand ?? (ciActionItemsExpandCollapseCommand = new Command(() =>
               {
                   AnalyticsService.LogEventsToGoogleAnalytics("Client Intelligence",
                                                               "Action Items Expand/Collapse command",
                                                               "Expand/Collapse Button clicked");

                   IsCIActionItemsExpanded = !IsCIActionItemsExpanded;
                   ExpandCollapseActionItems();
               }));
        #endregion Command -> CIActionItemsExpandCollapseCommand


        /// <summary>
        /// Expands & collapse action items list
        /// </summary>
        private void ExpandCollapseActionItems()
        {
            // Shows at most 8 items when expanded and 2 when collapsed; for example, 5 items show
            // 2 collapsed and all 5 expanded.
            var collapeSize = IsCIActionItemsExpanded ? 8 : 2;

            var list = ciActionItemsCompleteList.Count <= collapeSize
                ? ciActionItemsCompleteList
                : ciActionItemsCompleteList.Take(collapeSize);

            // Bookmark flags are matched by CaseId, because the feed objects may be different
            // instances from those in bookmarkFeeds.
            list.ForEach(item => item.IsBookMarked = bookmarkFeeds.Any(b => b.CaseId == item.CaseId));

            CIActionItemsList = new ObservableCollection<ActivityFeed>(list);
        }

        /// <summary>
        /// Method to be called on tap of Apply Filter button
        /// </summary>
        protected override async Task ExecuteApplyFilterCommand(object obj)
        {
            // Ignores taps while a navigation or filter run is busy; Navigator.IsBusy is always
            // cleared in finally.
            if (Navigator.IsBusy)
            {
                return;
            }

            Navigator.IsBusy = true;

            AnalyticsService.LogEventsToGoogleAnalytics(
                "Filter Item,",
                "Apply Filter command",
                "Appy filter selected");

            try
            {
                // obj must be a string or null; any other type throws and is swallowed by the
                // catch.
                await ApplyCIFilters((string)obj);

                ActivityFeedList.ForEach(item => item.IsBookMarked = bookmarkFeeds.Any(c => c.CaseId == item.CaseId));
            }
            catch (Exception) { }
            finally
            {
                Animate = IsCardsLoading = Navigator.IsBusy = false;
            }
        }

        /// <summary>
        /// Method to update Bookmarks Filter Tab
        /// </summary>
        /// <returns>The bookmarks tab.</returns>
        private async Task FillBookmarksTab()
        {
            bookmarkFeeds = await FetchActivityDetails(startIndex: 1, isBookmarkedFeed: true);
            bookmarkFeeds.ForEach(item => item.IsBookMarked = true);
            UpdateBookmarksTab();
        }

        /// <summary>
        /// Method to Add & Remove activity feed item from bookmarked feeds list
        /// </summary>
        /// <returns>The bookmark item.</returns>
        /// <param name="activityFeed">Activity feed.</param>
        public override async void UpdateBookmarkItem(ActivityFeed activityFeed)
        {
            AnalyticsService.LogEventsToGoogleAnalytics(
                "Client Intelligence",
                "Bookmark command",
                "Bookmark button clicked");

            IsLoading = true;
            // The short delay gives the loading indicator time to appear before the work below
            // runs.
            await Task.Delay(100);

            try
            {
                base.UpdateBookmarkItem(activityFeed);

                if (activityFeed.IsBookMarked)
                {
                    bookmarkFeeds.Add(activityFeed);
                    // Keeps the newest bookmarks first after every addition.
                    bookmarkFeeds = bookmarkFeeds.OrderByDescending(item => item.ActivityDateTime).ToList();
                }
                else
                {
                    var feed = bookmarkFeeds.FirstOrDefault(item => item.CaseId == activityFeed.CaseId);
                    if (feed != null)
                    {
                        bookmarkFeeds.Remove(feed);
                    }
                }
                UpdateBookmarksTab();

                UserActivityLogHandler.LogUserActivity(265, activityFeed.CaseId);
            }
            catch (Exception) { }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Method to Update Bookmarked Activity Feed List on UI Layout in Bookmarks Filter Tab
        /// </summary>
        private void UpdateBookmarksTab()
        {
            HasBookmarks = bookmarkFeeds.Any();

            // When no bookmark is left, the items lose their bookmark flags and the grouped list
            // is emptied.
            if (!bookmarkFeeds.HasValidItem())
            {
                ciActionItemsCompleteList?.ForEach(item => item.IsBookMarked = false);
                ActivityFeedList?.ForEach(item => item.IsBookMarked = false);
                BookmarksList = new Dictionary<string, ObservableCollection<ActivityFeed>>();
                return;
            }

            ciActionItemsCompleteList.ForEach(item => item.IsBookMarked = bookmarkFeeds.Any(c => c.CaseId == item.CaseId));
            ActivityFeedList.ForEach(item => item.IsBookMarked = bookmarkFeeds.Any(c => c.CaseId == item.CaseId));
            BookmarksList = ClientIntelligenceHandler.GetCategoryViseBookmarks(bookmarkFeeds);
        }

        #endregion
    }
}
