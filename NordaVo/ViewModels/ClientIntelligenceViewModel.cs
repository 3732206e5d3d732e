/*
 * Builds the client intelligence page: the case feed, a short list of action items and a bookmarks
 * tab. Init passes an optional category to FillPageData, which either loads the feed unfiltered or
 * preselects that category and applies the filter. It then sets up the filter panel, loads
 * bookmarks and fills the action item preview. The in-memory bookmarkFeeds list is shared by all
 * three views. Each view's bookmark flags are derived from it by CaseId, so toggling a bookmark in
 * one view updates the others.
 */
using NordaVo.Models;
using NordaVo.Utilities;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace NordaVo.ViewModels;

public class ClientIntelligenceViewModel : BaseViewModel
{
    /// <summary>
    /// Bookmarks grouped by category, rebuilt from bookmarkFeeds by ClientIntelligenceHandler
    /// whenever the bookmarks change.
    /// </summary>
    private Dictionary<string,ObservableCollection<ActivityFeed>>  bookmarksList;
    public Dictionary<string, ObservableCollection<ActivityFeed>> BookmarksList 
    { 
        get { return bookmarksList; }
        set { SetProperty(ref bookmarksList, value); } 
    }

    /// <summary>
    /// The bookmarked feeds that every IsBookMarked flag is derived from. Entries are matched by
    /// CaseId, and the list is kept newest first after an add.
    /// </summary>
    private List<ActivityFeed> bookmarkFeeds = new List<ActivityFeed>();

    private ICommand clearCIActionItemsCommand;

    private bool isCIActionItemsExpanded;
    public bool IsCIActionItemsExpanded
    {
        get { return this.isCIActionItemsExpanded; }
        set { SetProperty(ref this.isCIActionItemsExpanded, value); }
    }

    #region APP BIDIRECCTIONAL METHODS

    public override async void Init(params object[] args)
    {
        try
        {
            base.Init(args);

            this.PageTitle = "Client Intelligence";

            // The first argument, if it is a string, is the category to open with. A missing or
            // non-string argument gives an empty string, which loads the feed without filters.
            string category = args.HasValidItem(checkIfActive: true) ? args[0] as string ?? string.Empty : string.Empty;
            this.Animate = this.IsCardsLoading = true;
            this.SetGlobalIconsVisibility();
            
            await FillPageData(category);
        }
        catch (Exception ex)
        {
            Logger.LogError(ex);
        }
        finally
        {
            this.Animate = this.IsCardsLoading = false;
        }
    }

    public override void OnAppearing()
    {
        base.OnAppearing();
        Navigator.CurrentPage = PageName.ClientIntelligence;
        AnalyticsHelper.LogScreenToGoogleAnalytics("Client Intelligence");
    }

    public override Task<List<ItemCell>> GetSearchResults(string searchText) => ClientIntelligenceHandler.GetCISearchResults(searchText);

    #endregion

    #region PAGE LOAD METHODS

    private async Task FillPageData(string category)
    {
        // Categories must load first, because preselection reads FilterCategoryList[0].
        await GetCICategories();

        if (string.IsNullOrWhiteSpace(category))
        {
            this.IsFilterNotApplicable = !await FillCICaseDetailsList();
        }
        else
        {
            // Case-insensitive "Commission Impact" turns on the switch filter. Any other text must
            // exactly match a category item's text.
            if (category.Equals("Commission Impact", StringComparison.InvariantCultureIgnoreCase))
            {
                this.IsSwitchFilterOn = true;
            }
            else
            {
                // When the category text is not one of the items, nothing is preselected.
                this.FilterCategoryList[0].CategoryItemsList.FirstOrDefault(item => item.Text == category)?.IsSelected = true;
            }

            // Passing null makes the filter cast give null, so no option reaches ApplyCIFilters. The navigation
            // that opens the page may still hold the busy flag, so the filter is applied past its guard.
            await this.ApplyFilter(null);
        }

        // Only the unfiltered branch sets this flag here; after a preselected filter it keeps its
        // current value.
        if (this.IsFilterNotApplicable) return;

        this.SearchFilterTitle = "CLIENT NAME OR POLICY NUMBER";
        this.IsSearchFilterAvailable = true;

        this.FilterType = "activities";

        this.DateFilterTitle = "DATE RANGE";

        this.SwitchFilterTitle = "Commission Impacted";

        this.IsDateFilterAvailable = this.IsSwitchFilterAvailable = true;

        SetInitialFilterValues(true);

        // Bookmarks are loaded before the action items so the preview's flags reflect them.
        await FillBookmarksTab();
        FillActionItemsList();
    }

    #endregion PAGE LOAD METHODS

    #region CLIENT INTELLIGENCE ACTION ITEMS COMMANDS

    void FillActionItemsList()
    {
        if (!ciActionItemsCompleteList.HasValidItem()) return;

        // The expand button appears only when there are more than the two collapsed items.
        this.IsExpandCollapseButtonVisible = ciActionItemsCompleteList.Count > 2;

        ExpandCollapseActionItems();
    }

    public void ExpandCollapseActionItems()
    {
        // Collapsed shows 2 items and expanded shows 8. With 5 items, collapsed shows 2 and
        // expanded shows all 5; with 12, expanded shows 8.
        int takeCount = this.IsCIActionItemsExpanded ? 8 : 2;

        IEnumerable<ActivityFeed> actionItemsList = ciActionItemsCompleteList.Count <= takeCount
                                                    ? ciActionItemsCompleteList
                                                    : ciActionItemsCompleteList.Take(takeCount);

        actionItemsList.ToList().ForEach(item => item.IsBookMarked = bookmarkFeeds.Any(b => b.CaseId == item.CaseId));
        CIActionItemsList = new ObservableCollection<ActivityFeed>(actionItemsList);
    }
    #endregion CLIENT INTELLIGENCE ACTION ITEMS COMMANDS

    #region CARDS LIST METHODS

    public ICommand ClearCIActionItemsCommand => clearCIActionItemsCommand ??= new Command(() =>
    {
        AnalyticsHelper.LogEventsToGoogleAnalytics("Client Intelligence",
                                                    "Clear Action Items command", 
                                                    "Clear Button clicked");
        // Only the displayed list is cleared. ciActionItemsCompleteList is kept, so
        // ExpandCollapseActionItems can show the items again.
        CIActionItemsList = null;
        HasCIActionItems = false;
    });

    #endregion

    #region FILTERS METHODS

    protected async override Task ExecuteApplyFilterCommand(object obj)
    {
        // Taps are ignored while a filter runs, and the busy flag is released in finally even if
        // ApplyFilter throws.
        if (Navigator.IsBusy) 
        {
            return;
        }

        Navigator.IsBusy = true;
        try
        {
            await ApplyFilter(obj);
        }
        finally
        {
            Navigator.IsBusy = false;
        }
    }

    private async Task ApplyFilter(object obj)
    {
        AnalyticsHelper.LogEventsToGoogleAnalytics("Filter Item,",
                                                    "Apply Filter command",
                                                    "Appy filter selected");

        try
        {
            // obj is cast to string, so a non-string argument throws here and is logged. After
            // filtering, each feed item's bookmark flag is re-derived, because the list may hold
            // new items.
            await ApplyCIFilters((string)obj);

            foreach (ActivityFeed item in this.ActivityFeedList)
            {
                item.IsBookMarked = bookmarkFeeds.Any(b => b.CaseId == item.CaseId);
            }
        }
        catch (Exception ex)
        {
            Logger.LogError(ex);
        }
        finally
        {
            this.Animate = this.IsCardsLoading = false;
        }
    }

    #endregion

    #region BOOKMARK TAB METHODS

    private async Task FillBookmarksTab()
    {
        // Bookmarks are fetched with the current filters and onlyGetBookmarks set. Each returned
        // item is marked bookmarked, since all of them are bookmarks.
        bookmarkFeeds = await FetchActivityDetails(this.CurrentFilters, onlyGetBookmarks: true);
        bookmarkFeeds.ForEach(item => item.IsBookMarked = true);
        UpdateBookmarksTab();
    }

    public override async void UpdateBookmarkItem(ActivityFeed activityFeed)
    {
        AnalyticsHelper.LogEventsToGoogleAnalytics("Client Intelligence",
                                                    "Bookmark command",
                                                    "Bookmark button clicked");

        this.IsLoading = true;

        // IsLoading is already true during this 100 ms pause, before the update starts.
        await Task.Delay(100);

        try
        {
            base.UpdateBookmarkItem(activityFeed);

            if (activityFeed.IsBookMarked)
            {
                bookmarkFeeds.Add(activityFeed);

                // Re-sorted newest first by ActivityDateTime after each add.
                bookmarkFeeds = bookmarkFeeds.OrderByDescending(item => item.ActivityDateTime).ToList();
            }
            else
            {
                // Removal matches by CaseId rather than by reference, because the tapped feed can
                // be a different instance from the one stored.
                ActivityFeed removeBookmark = bookmarkFeeds.FirstOrDefault(item => item.CaseId == activityFeed.CaseId);
                if (removeBookmark != null)
                {
                    bookmarkFeeds.Remove(removeBookmark);
                }
            }

            UpdateBookmarksTab();

            // Logged with code 265 and the case id only after the list and the tab are updated.
            UserActivityLogHandler.LogUserActivity(265, activityFeed.CaseId);
        }
        catch (Exception ex)
        {
            Logger.LogError(ex);
        }
        finally
        {
            this.IsLoading = false;
        }
    }

    private void UpdateBookmarksTab()
    {
        // Re-derives the flags on the action items and the feed from bookmarkFeeds, so a change
        // made in one view shows in the other.
        this.HasBookmarks = bookmarkFeeds.Any();

        // With no bookmarks left, the old flags are cleared and BookmarksList is emptied too.
        ciActionItemsCompleteList.ForEach(item =>
        {
            item.IsBookMarked = bookmarkFeeds.Any(b => b.CaseId == item.CaseId);
        });

        foreach (ActivityFeed item in ActivityFeedList)
        {
            item.IsBookMarked = bookmarkFeeds.Any(b => b.CaseId == item.CaseId);
        }

        this.BookmarksList = ClientIntelligenceHandler.GetCategoryViseBookmarks(bookmarkFeeds);
    }

    #endregion
}
