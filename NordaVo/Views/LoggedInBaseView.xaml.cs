using NordaVo.Controls;
using NordaVo.ViewModels;

namespace NordaVo.Views;

/// <summary>
/// How the page's title shows: as text, or as the logo.
/// </summary>
public enum TitleType
{
    Text,
    Image
}

/// <summary>
/// Base of the pages after sign-in: the header (back, title or logo, search, inbox, right icon or button),
/// MainContent, the bottom navigation bar, DetailContent over the page, the filter panel and the popups.
/// </summary>
[ContentProperty(nameof(MainContent))]
public partial class LoggedInBaseView : BaseView
{
    #region BindableProperties

    public static readonly BindableProperty MainContentProperty = BindableProperty.Create(nameof(MainContent), typeof(View), typeof(LoggedInBaseView),
        propertyChanged: (bindable, oldValue, newValue) => ((LoggedInBaseView)bindable).mainContentHolder.Content = (View)newValue);

    public static readonly BindableProperty DetailContentProperty = BindableProperty.Create(nameof(DetailContent), typeof(View), typeof(LoggedInBaseView),
        propertyChanged: (bindable, oldValue, newValue) => ((LoggedInBaseView)bindable).detailContentHolder.Content = (View)newValue);

    public static readonly BindableProperty PopupContentProperty = BindableProperty.Create(nameof(PopupContent), typeof(View), typeof(LoggedInBaseView),
        propertyChanged: (bindable, oldValue, newValue) => ((LoggedInBaseView)bindable).popupContentHolder.Content = (View)newValue);

    public static readonly BindableProperty TitleTypeProperty = BindableProperty.Create(nameof(TitleType), typeof(TitleType), typeof(LoggedInBaseView), TitleType.Text,
        propertyChanged: (bindable, oldValue, newValue) =>
        {
            var view = (LoggedInBaseView)bindable;
            view.titleImage.IsVisible = (TitleType)newValue == TitleType.Image;
            view.titleLabel.IsVisible = !view.titleImage.IsVisible;
        });

    public static readonly BindableProperty HasDocumentScannerProperty = BindableProperty.Create(nameof(HasDocumentScanner), typeof(bool), typeof(LoggedInBaseView), false);

    #endregion

    #region fieldvariables

    private bool isEditingStartDate, isCalendarFromPage;

    #endregion

    #region Properties

    public View MainContent { get => (View)GetValue(MainContentProperty); set => SetValue(MainContentProperty, value); }

    public View DetailContent { get => (View)GetValue(DetailContentProperty); set => SetValue(DetailContentProperty, value); }

    public View PopupContent { get => (View)GetValue(PopupContentProperty); set => SetValue(PopupContentProperty, value); }

    public TitleType TitleType { get => (TitleType)GetValue(TitleTypeProperty); set => SetValue(TitleTypeProperty, value); }

    /// <summary>
    /// Gets or sets whether the page scans documents with the camera; the scanned pages come to LoadScannedDocument.
    /// </summary>
    public bool HasDocumentScanner { get => (bool)GetValue(HasDocumentScannerProperty); set => SetValue(HasDocumentScannerProperty, value); }

    /// <summary>
    /// Gets or sets the scroll view of what the page shows now.
    /// </summary>
    public ScrollView CurrentPageScrollView { get; set; }

    protected IUserActivityLogManager UserActivityLogHandler => CurrentViewModel?.UserActivityLogHandler;

    protected int ScannedDocumentSNo => CurrentViewModel?.ScannedDocumentSNo ?? 0;

    #endregion

    #region Events

    public event EventHandler RightNavigationIconTapped;

    #endregion

    #region Constructor

    public LoggedInBaseView()
    {
        InitializeComponent();
        NavigationPage.SetHasNavigationBar(this, false);
        bottomNavigationBar.NewBusinessTapped += async (sender, e) => await OnNBIconTapped();
    }

    #endregion

    #region Public methods

    /// <summary>
    /// Hides the bottom bar while the content scrolls down and shows it when it scrolls up; gets the offset
    /// to compare the next scroll with.
    /// </summary>
    public double OnContentScrolled(ScrolledEventArgs e, double prevScrollY)
    {
        if (CurrentViewModel != null && Math.Abs(e.ScrollY - prevScrollY) > 10)
        {
            CurrentViewModel.HideBottomNavigationBar = e.ScrollY > prevScrollY && e.ScrollY > 0;
        }

        return e.ScrollY;
    }

    /// <summary>
    /// Handles the scrolling of a carousel tab, against the offset that tab last had.
    /// </summary>
    public void OnCarouselTabContentScrolled(TabbedCarouselView carouselView, ScrolledEventArgs e)
    {
        if (carouselView.ItemSource == null || carouselView.CurrentPosition < 0 || carouselView.CurrentPosition >= carouselView.ItemSource.Count)
        {
            return;
        }

        var item = carouselView.ItemSource[carouselView.CurrentPosition];
        item.CurrentScrollY = OnContentScrolled(e, item.CurrentScrollY);
    }

    /// <summary>
    /// Takes the scroll view of the tab the carousel flipped to as the page's.
    /// </summary>
    public void SetPageScrollOnCarouselFlipped(CarouselItemInfo carouselItemInfo)
    {
        CurrentPageScrollView = carouselItemInfo.ContentScrollView;
        if (CurrentViewModel != null)
        {
            CurrentViewModel.HideBottomNavigationBar = false;
        }
    }

    /// <summary>
    /// Takes the pages the document scanner gave.
    /// </summary>
    public virtual void LoadScannedDocument(List<Stream> imageList)
    {
    }

    #endregion

    #region Protected methods

    /// <summary>
    /// What the New Business icon of the bottom bar does: it opens the new business page.
    /// </summary>
    protected virtual async Task OnNBIconTapped()
    {
        await CurrentViewModel.NavigateToMenuItemPage(PageName.NewBusiness);
    }

    /// <summary>
    /// Closes the detail content.
    /// </summary>
    /// <summary>
    /// Makes the view model's NavigateBack go back inside the web view while it can, and only then leave the
    /// screen.
    /// </summary>
    protected void GoBackWithin(WebView webView)
    {
        CurrentViewModel.PropertyChanged += async (sender, e) =>
        {
            if (e.PropertyName == nameof(BaseViewModel.NavigateBack) && CurrentViewModel.NavigateBack)
            {
                CurrentViewModel.NavigateBack = false;
                if (webView.CanGoBack)
                {
                    webView.GoBack();
                }
                else
                {
                    await CurrentViewModel.Navigator.NavigateBack();
                }
            }
        };
    }

    protected void OnCloseDetailContent(object sender, EventArgs e)
    {
        CurrentViewModel.OpenDetailContent = false;
    }

    /// <summary>
    /// Opens the filter panel on the criteria applied last.
    /// </summary>
    protected void OnFilterTapped(object sender, EventArgs e)
    {
        CurrentViewModel.ResetFilters();
        filterSearchEntry.EntryText = string.Empty;
        filterPanel.IsVisible = true;
    }

    protected void OnFilterStartDateClicked(object sender, EventArgs e) => OpenFilterCalendar(true);

    protected void OnFilterEndDateClicked(object sender, EventArgs e) => OpenFilterCalendar(false);

    #endregion

    #region Private methods

    private void OpenFilterCalendar(bool isStartDate)
    {
        isEditingStartDate = isStartDate;
        isCalendarFromPage = !filterPanel.IsVisible;
        DateTime date = (isStartDate ? CurrentViewModel.FilterStartDate : CurrentViewModel.FilterEndDate).ToDate();
        filterCalendar.SelectedDate = date == DateTime.MinValue ? DateTime.Today : date;
        filterCalendar.OpenCalendar();
        filterPanel.IsVisible = filterCalendar.IsVisible = true;
    }

    private void OnFilterCalendarClosed(object sender, TappedEventArgs e)
    {
        // A calendar a page's own date entry opened closes with the panel that holds it.
        filterCalendar.IsVisible = false;
        filterPanel.IsVisible = !isCalendarFromPage;
        if (e.Parameter as string != "DONE")
        {
            return;
        }

        string date = filterCalendar.SelectedDate.ToString("dd MMM, yyyy");
        if (isEditingStartDate)
        {
            CurrentViewModel.FilterStartDate = date;
        }
        else
        {
            CurrentViewModel.FilterEndDate = date;
        }
    }

    private void OnFilterPanelClosed(object sender, EventArgs e)
    {
        CurrentViewModel.ResetFilters();
        filterPanel.IsVisible = false;
    }

    private void OnFilterClearTapped(object sender, EventArgs e)
    {
        filterPanel.IsVisible = false;
        CurrentViewModel.ApplyFilterCommand.Execute("CLEAR");
    }

    private void OnFilterApplyTapped(object sender, EventArgs e)
    {
        CurrentViewModel.ApplyFilterCommand.Execute(null);
        filterPanel.IsVisible = CurrentViewModel.IsFilterDateErrorVisible || !string.IsNullOrEmpty(CurrentViewModel.FilterRangeError);
    }

    private void OnCategoryItemTapped(object sender, TappedEventArgs e)
    {
        if (sender is BindableObject cell && cell.BindingContext is ItemCell item)
        {
            item.IsSelected = !item.IsSelected;
        }
    }

    private async void OnFilterSearchTextChanged(object sender, TextChangedEventArgs e)
    {
        filterSearchResults.Children.Clear();
        if (string.IsNullOrWhiteSpace(e.NewTextValue) || e.NewTextValue.Trim().Length < 3)
        {
            return;
        }

        foreach (ItemCell result in await CurrentViewModel.GetSearchResults(e.NewTextValue.Trim()))
        {
            var label = new Label { Text = result.Text, Style = (Style)Application.Current.Resources["Label14RegularGray9Gray6Style"] };
            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, args) =>
            {
                CurrentViewModel.AddSelectedFilterItem(result);
                filterSearchEntry.EntryText = string.Empty;
            };
            label.GestureRecognizers.Add(tap);
            filterSearchResults.Children.Add(label);
        }
    }

    private void OnGlobalSearchTapped(object sender, EventArgs e)
    {
        CurrentViewModel.IsGlobalSearchVisible = !CurrentViewModel.IsGlobalSearchVisible;
    }

    private void OnGlobalSearchCompleted(object sender, EventArgs e)
    {
        CurrentViewModel.GlobalSearchCommand.Execute(globalSearchEntry.EntryText);
    }

    private async void OnInboxTapped(object sender, EventArgs e)
    {
        await CurrentViewModel.NavigateToMenuItemPage(PageName.Inbox);
    }

    private void OnRightNavigationIconTapped(object sender, EventArgs e)
    {
        RightNavigationIconTapped?.Invoke(this, e);
    }

    #endregion
}
