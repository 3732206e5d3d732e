namespace NordaVo.ViewModels
{
    /// <summary>
    /// The client intelligence activity feed, its action items, categories and bookmarks, which the client
    /// intelligence and client activities pages share.
    /// </summary>
    public partial class BaseViewModel
    {
        #region fieldvariables

        /// <summary>
        /// Every action item of the feed; the page shows some of them in CIActionItemsList.
        /// </summary>
        protected List<ActivityFeed> ciActionItemsCompleteList = new();

        private ObservableCollection<ActivityFeed> activityFeedList = new();
        private ObservableCollection<ActivityFeed> ciActionItemsList;
        private bool hasCIActionItems, hasBookmarks, isExpandCollapseButtonVisible;

        #endregion

        #region Properties

        public ObservableCollection<ActivityFeed> ActivityFeedList { get => activityFeedList; set => SetProperty(ref activityFeedList, value); }

        public ObservableCollection<ActivityFeed> CIActionItemsList { get => ciActionItemsList; set => SetProperty(ref ciActionItemsList, value); }

        public bool HasCIActionItems { get => hasCIActionItems; set => SetProperty(ref hasCIActionItems, value); }

        public bool HasBookmarks { get => hasBookmarks; set => SetProperty(ref hasBookmarks, value); }

        public bool IsExpandCollapseButtonVisible { get => isExpandCollapseButtonVisible; set => SetProperty(ref isExpandCollapseButtonVisible, value); }

        #endregion

        #region Public methods

        /// <summary>
        /// Fills the category filter with the call categories.
        /// </summary>
        public async Task GetCICategories()
        {
            FilterCategoryList = new List<FilterCategory>
            {
                new FilterCategory { CategoryTitle = "CATEGORY", CategoryItemsList = await ClientIntelligenceHandler.GetCISearchResults() }
            };
        }

        /// <summary>
        /// Fetches a page of the activity feed with the current criteria: the first page replaces the feed
        /// and its action items, later pages add to it. True when the feed has activities.
        /// </summary>
        public async Task<bool> FillCICaseDetailsList(int pageIndex = 0)
        {
            ServiceResponse<Dictionary<int, List<ActivityFeed>>> response = await ClientIntelligenceHandler.GetCIActivityDetails(CurrentFilters.Clone(), pageIndex, false);
            if (!HandleServiceCallErrors(response, pageIndex == 0, pageIndex == 0))
            {
                return false;
            }

            KeyValuePair<int, List<ActivityFeed>> activities = response.Result.FirstOrDefault(item => item.Key != -1);
            if (pageIndex == 0)
            {
                ActivityFeedList = new ObservableCollection<ActivityFeed>(activities.Value ?? new List<ActivityFeed>());
                ciActionItemsCompleteList = response.Result.GetValueOrDefault(-1) ?? new List<ActivityFeed>();
                HasCIActionItems = ciActionItemsCompleteList.Count > 0;
            }
            else
            {
                (activities.Value ?? new List<ActivityFeed>()).ForEach(ActivityFeedList.Add);
            }

            return ActivityFeedList.Count > 0;
        }

        /// <summary>
        /// Fetches a page of activities with the criteria, or only the bookmarked ones.
        /// </summary>
        public async Task<List<ActivityFeed>> FetchActivityDetails(Filters filters, int pageIndex = 0, bool onlyGetBookmarks = false)
        {
            ServiceResponse<Dictionary<int, List<ActivityFeed>>> response = await ClientIntelligenceHandler.GetCIActivityDetails(filters.Clone(), pageIndex, onlyGetBookmarks);
            return response.IsSuccess ? response.Result.FirstOrDefault(item => item.Key != -1).Value ?? new List<ActivityFeed>() : new List<ActivityFeed>();
        }

        /// <summary>
        /// Applies the filter panel to the feed ("CLEAR" clears it first) and fetches it again; an inverted
        /// date range shows its error instead.
        /// </summary>
        public async Task ApplyCIFilters(string option)
        {
            if (option == "CLEAR")
            {
                ClearAllFilters();
            }

            DateTime startDate = FilterStartDate.ToDate();
            DateTime endDate = FilterEndDate.ToDate();
            IsFilterDateErrorVisible = startDate != DateTime.MinValue && endDate != DateTime.MinValue && startDate > endDate;
            if (IsFilterDateErrorVisible)
            {
                return;
            }

            ApplyFilterCriteria();
            CurrentSelectedFilters = SelectedFiltersList.ToList();
            CurrentFilters = new Filters
            {
                SearchFilter = (PageLevelFilters?.SearchFilter ?? new List<string>()).Concat(SelectedFiltersList.Select(item => item.Text)).ToList(),
                CategoryFilter = FilterCategoryList?.FirstOrDefault()?.CategoryItemsList?.Where(item => item.IsSelected).Select(item => item.Text).ToList(),
                StartDate = startDate == DateTime.MinValue ? string.Empty : startDate.ToString(AWSConstants.DATE_AS_IN_SERVICE),
                EndDate = endDate == DateTime.MinValue ? string.Empty : endDate.ToString(AWSConstants.DATE_AS_IN_SERVICE),
                IsCommissionImpacted = IsSwitchFilterOn ? "true" : null
            };

            IsCardsLoading = Animate = true;
            await FillCICaseDetailsList();
        }

        /// <summary>
        /// Bookmarks an activity, or takes its bookmark away: the mark changes at once and goes back if the
        /// service refuses it.
        /// </summary>
        public virtual async void UpdateBookmarkItem(ActivityFeed activityFeed)
        {
            activityFeed.IsBookMarked = !activityFeed.IsBookMarked;
            try
            {
                ServiceResponse<bool> response = await ClientIntelligenceHandler.UpdateBookmark(activityFeed.CaseId, activityFeed.IsBookMarked);
                if (!HandleServiceCallErrors(response) || !response.Result)
                {
                    activityFeed.IsBookMarked = !activityFeed.IsBookMarked;
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
        }

        #endregion
    }
}
