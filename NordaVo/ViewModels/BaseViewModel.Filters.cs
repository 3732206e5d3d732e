namespace NordaVo.ViewModels
{
    /// <summary>
    /// The filter panel of the list pages: search items, category items, a date range, an amount range and
    /// a switch. Apply keeps what the panel shows as the applied criteria; reset brings them back.
    /// </summary>
    public partial class BaseViewModel
    {
        #region fieldvariables

        /// <summary>
        /// The display format of the filter dates.
        /// </summary>
        protected const string FILTER_DATE_FORMAT = "dd MMM, yyyy";

        private string filterStartDate, filterEndDate, filterRangeMin, filterRangeMax, filterRangeMinTitle, filterRangeMaxTitle, filterRangeError, filterType;
        private string dateFilterTitle, searchFilterTitle, rangeFilterTitle, switchFilterTitle;
        private bool isFilterDateErrorVisible, isDateFilterAvailable, isSearchFilterAvailable, isRangeFilterAvailable, isSwitchFilterAvailable, isSwitchFilterOn;
        private bool isFilterNotApplicable, isFilterApplied;
        private int filterCount;
        private List<FilterCategory> filterCategoryList;
        private ObservableCollection<ItemCell> selectedFiltersList = new();
        private Filters currentFilters;
        private (string StartDate, string EndDate, string RangeMin, string RangeMax, bool SwitchOn, Dictionary<string, List<string>> Categories) appliedCriteria;
        private ICommand applyFilterCommand, resetFiltersCommand;

        #endregion

        #region Properties

        public string FilterType { get => filterType; set => SetProperty(ref filterType, value); }

        public string FilterStartDate { get => filterStartDate; set => SetProperty(ref filterStartDate, value); }

        public string FilterEndDate { get => filterEndDate; set => SetProperty(ref filterEndDate, value); }

        public bool IsFilterDateErrorVisible { get => isFilterDateErrorVisible; set => SetProperty(ref isFilterDateErrorVisible, value); }

        public string FilterRangeMin { get => filterRangeMin; set => SetProperty(ref filterRangeMin, value); }

        public string FilterRangeMax { get => filterRangeMax; set => SetProperty(ref filterRangeMax, value); }

        public string FilterRangeMinTitle { get => filterRangeMinTitle; set => SetProperty(ref filterRangeMinTitle, value); }

        public string FilterRangeMaxTitle { get => filterRangeMaxTitle; set => SetProperty(ref filterRangeMaxTitle, value); }

        public string FilterRangeError { get => filterRangeError; set => SetProperty(ref filterRangeError, value); }

        public bool IsDateFilterAvailable { get => isDateFilterAvailable; set => SetProperty(ref isDateFilterAvailable, value); }

        public string DateFilterTitle { get => dateFilterTitle; set => SetProperty(ref dateFilterTitle, value); }

        public bool IsSearchFilterAvailable { get => isSearchFilterAvailable; set => SetProperty(ref isSearchFilterAvailable, value); }

        public string SearchFilterTitle { get => searchFilterTitle; set => SetProperty(ref searchFilterTitle, value); }

        public bool IsRangeFilterAvailable { get => isRangeFilterAvailable; set => SetProperty(ref isRangeFilterAvailable, value); }

        public string RangeFilterTitle { get => rangeFilterTitle; set => SetProperty(ref rangeFilterTitle, value); }

        public bool IsSwitchFilterAvailable { get => isSwitchFilterAvailable; set => SetProperty(ref isSwitchFilterAvailable, value); }

        public string SwitchFilterTitle { get => switchFilterTitle; set => SetProperty(ref switchFilterTitle, value); }

        public bool IsSwitchFilterOn { get => isSwitchFilterOn; set => SetProperty(ref isSwitchFilterOn, value); }

        /// <summary>
        /// Gets or sets whether the page has nothing to filter, which hides the filter.
        /// </summary>
        public bool IsFilterNotApplicable { get => isFilterNotApplicable; set => SetProperty(ref isFilterNotApplicable, value); }

        /// <summary>
        /// Gets or sets whether the applied criteria filter anything.
        /// </summary>
        public bool IsFilterApplied { get => isFilterApplied; set => SetProperty(ref isFilterApplied, value); }

        /// <summary>
        /// Gets or sets how many criteria the applied filters hold.
        /// </summary>
        public int FilterCount { get => filterCount; set => SetProperty(ref filterCount, value); }

        public List<FilterCategory> FilterCategoryList { get => filterCategoryList; set => SetProperty(ref filterCategoryList, value); }

        /// <summary>
        /// Gets or sets the search items chosen in the panel.
        /// </summary>
        public ObservableCollection<ItemCell> SelectedFiltersList { get => selectedFiltersList; set => SetProperty(ref selectedFiltersList, value); }

        /// <summary>
        /// Gets or sets the search items of the applied criteria.
        /// </summary>
        public List<ItemCell> CurrentSelectedFilters { get; set; } = new();

        /// <summary>
        /// Gets or sets the criteria the page's list is fetched with.
        /// </summary>
        public Filters CurrentFilters { get => currentFilters; set => SetProperty(ref currentFilters, value); }

        /// <summary>
        /// Gets or sets the criteria of the page itself, which every fetch keeps.
        /// </summary>
        public Filters PageLevelFilters { get; set; }

        public ICommand ApplyFilterCommand => applyFilterCommand ??= new Command<object>(async obj => await ExecuteApplyFilterCommand(obj));

        public ICommand ResetFiltersCommand => resetFiltersCommand ??= new Command(ResetFilters);

        #endregion

        #region Public methods

        /// <summary>
        /// Takes the panel's values as the applied criteria; with clearSearchItems, the search items are emptied first.
        /// </summary>
        public void SetInitialFilterValues(bool clearSearchItems = false)
        {
            if (clearSearchItems)
            {
                SelectedFiltersList = new ObservableCollection<ItemCell>();
                CurrentSelectedFilters = new List<ItemCell>();
            }

            ApplyFilterCriteria();
        }

        /// <summary>
        /// Empties every value of the panel: search and category items, dates, amounts and the switch.
        /// </summary>
        public void ClearAllFilters()
        {
            SelectedFiltersList = new ObservableCollection<ItemCell>();
            FilterCategoryList?.ForEach(category => category.CategoryItemsList?.ForEach(item => item.IsSelected = false));
            FilterStartDate = FilterEndDate = FilterRangeMin = FilterRangeMax = string.Empty;
            IsSwitchFilterOn = IsFilterDateErrorVisible = false;
            FilterRangeError = string.Empty;
        }

        /// <summary>
        /// Keeps the panel's values as the applied criteria, and whether they filter anything.
        /// </summary>
        public void ApplyFilterCriteria()
        {
            var categories = FilterCategoryList?.ToDictionary(category => category.CategoryTitle ?? string.Empty,
                                                               category => category.CategoryItemsList?.Where(item => item.IsSelected).Select(item => item.Text).ToList() ?? new List<string>())
                             ?? new Dictionary<string, List<string>>();
            appliedCriteria = (FilterStartDate, FilterEndDate, FilterRangeMin, FilterRangeMax, IsSwitchFilterOn, categories);
            FilterCount = SelectedFiltersList.Count + categories.Values.Sum(items => items.Count) + (IsSwitchFilterOn ? 1 : 0)
                          + new[] { FilterStartDate, FilterEndDate, FilterRangeMin, FilterRangeMax }.Count(value => !string.IsNullOrWhiteSpace(value));
            IsFilterApplied = FilterCount > 0;
        }

        /// <summary>
        /// Brings back the applied criteria into the panel, undoing what was changed since.
        /// </summary>
        public virtual void ResetFilters()
        {
            SelectedFiltersList = new ObservableCollection<ItemCell>(CurrentSelectedFilters ?? new List<ItemCell>());
            FilterStartDate = appliedCriteria.StartDate;
            FilterEndDate = appliedCriteria.EndDate;
            FilterRangeMin = appliedCriteria.RangeMin;
            FilterRangeMax = appliedCriteria.RangeMax;
            IsSwitchFilterOn = appliedCriteria.SwitchOn;
            foreach (KeyValuePair<string, List<string>> category in appliedCriteria.Categories ?? new Dictionary<string, List<string>>())
            {
                ResetCategoryFilters(category.Value, category.Key);
            }

            IsFilterDateErrorVisible = false;
            FilterRangeError = string.Empty;
        }

        /// <summary>
        /// Selects the items of the category whose texts are in the list, and no other.
        /// </summary>
        public void ResetCategoryFilters(List<string> selectedItems, string categoryTitle)
        {
            FilterCategoryList?.FirstOrDefault(category => category.CategoryTitle == categoryTitle)?.CategoryItemsList?
                .ForEach(item => item.IsSelected = selectedItems?.Contains(item.Text) == true);
        }

        /// <summary>
        /// Gets a date of the criteria in the panel's format; an empty text for none.
        /// </summary>
        public string UpdateFilterDate(string date)
        {
            DateTime filterDate = date.ToDate();
            if (filterDate == DateTime.MinValue && DateTime.TryParseExact(date, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out DateTime compactDate))
            {
                filterDate = compactDate;
            }

            return filterDate == DateTime.MinValue ? string.Empty : filterDate.ToString(FILTER_DATE_FORMAT);
        }

        /// <summary>
        /// Adds a chosen search result to the search items, once.
        /// </summary>
        public virtual void AddSelectedFilterItem(ItemCell item)
        {
            if (item != null && !SelectedFiltersList.Any(selected => selected.Text == item.Text))
            {
                SelectedFiltersList.Add(item);
            }
        }

        /// <summary>
        /// Gets the search results of the panel's search text.
        /// </summary>
        public virtual Task<List<ItemCell>> GetSearchResults(string searchText) => Task.FromResult(new List<ItemCell>());

        #endregion

        #region Protected methods

        /// <summary>
        /// Applies the panel's filters ("CLEAR" clears them first) and fetches the list again.
        /// </summary>
        protected virtual Task ExecuteApplyFilterCommand(object obj) => Task.CompletedTask;

        #endregion
    }
}
