/*
 * Runs the commissions page as a four-tab carousel that shares the page's CommissionsViewModel.
 * InitializeControls subscribes to view model changes and builds the tabs. A flip to the
 * statements or calendar tab then asks the view model to load that tab. For the calendar, the view
 * model fetches cut-off and pay dates for a month, and FillCalendar turns them into a
 * day-to-colour map. Scrolls from every tab go through the base view, which hides or shows the
 * bottom bar.
 */
using System.ComponentModel;
using NordaVo.Controls;
using NordaVo.ViewModels;

namespace NordaVo.Views;

/// <summary>
/// Commissions: pending gross, payable gross, statements and the commission calendar, one tab each.
/// </summary>
public partial class CommissionsView : LoggedInBaseView
{
    /// <summary>
    /// This is null when BindingContext is not a CommissionsViewModel. The handlers below use it
    /// without a check.
    /// </summary>
    private CommissionsViewModel CommissionsVM => BindingContext as CommissionsViewModel;

    /// <summary>
    /// Set in SetCarouselTabs. FillCalendar and FillCompanyCalendar read it, so they need
    /// InitializeControls to have run first.
    /// </summary>
    private CommissionCalendarTab calendarTab;

    public CommissionsView()
    {
        InitializeComponent();
    }

    public override void InitializeControls()
    {
        base.InitializeControls();
        CurrentViewModel.PropertyChanged += OnCommissionsViewModelPropertyChanged;
        // Each tab is handed the page's BindingContext as it stands at this call. Because it is
        // set explicitly, a tab keeps that object even if the page's context changes later.
        SetCarouselTabs();
    }

    private void OnCommissionsViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // Position 1 is the PAYABLE tab built in SetCarouselTabs.
        if (e.PropertyName == nameof(CommissionsViewModel.FlipToPayableCommissionsTab) && CommissionsVM.FlipToPayableCommissionsTab)
            carouselView.CurrentPosition = 1;

        // Another company's calendar: its next dates, from the current month, and the month shown.
        if (e.PropertyName == nameof(CommissionsViewModel.SelectedCompany) && CommissionsVM.CalendarCompanyList != null && !CommissionsVM.IsCalendarLoading)
            _ = FillCompanyCalendar();
    }

    private async Task FillCompanyCalendar()
    {
        // Only month and year are compared. For example, if the calendar shows March and today is
        // in May, May's data is loaded here, then FillCalendar loads and marks March.
        if (calendarTab.Calendar.DisplayedMonth.Month != DateTime.Today.Month || calendarTab.Calendar.DisplayedMonth.Year != DateTime.Today.Year)
            await CommissionsVM.FillCommissionCalendarData(DateTime.Today);

        await FillCalendar();
    }

    private void SetCarouselTabs()
    {
        var pendingTab = new PendingGrossTab { BindingContext = BindingContext };
        var payableTab = new PayableGrossTab { BindingContext = BindingContext };
        calendarTab = new CommissionCalendarTab { BindingContext = BindingContext };
        // Paging the calendar reloads and re-marks the days for its new DisplayedMonth.
        calendarTab.CommissionCalendarMonthChanged += async (sender, e) => await FillCalendar();
        // The commission calendar only shows: CANCEL and DONE return it to the chosen day's month.
        calendarTab.Calendar.CloseCalendarTapped += async (sender, e) =>
        {
            calendarTab.Calendar.OpenCalendar();
            await FillCalendar();
        };
        // All tabs feed one handler, which looks up the carousel's current position. Each scroll
        // is therefore measured against the CurrentScrollY of the tab on screen.
        pendingTab.ContentScrolled += (sender, e) => OnCarouselTabContentScrolled(carouselView, e);
        payableTab.ContentScrolled += (sender, e) => OnCarouselTabContentScrolled(carouselView, e);
        calendarTab.ContentScrolled += (sender, e) => OnCarouselTabContentScrolled(carouselView, e);
        var statementScrollView = CreateStatementTab();

        // OnCommissionsViewModelPropertyChanged relies on position 1 being PAYABLE.
        // OnCarouselFlipped compares these Title strings, so renaming a title stops that tab from
        // loading.
        carouselView.ItemSource = new ObservableCollection<CarouselItemInfo>
        {
            new() { Position = 0, Title = "PENDING", CarouselItemTemplate = pendingTab, ContentScrollView = pendingTab.ContentScrollView },
            new() { Position = 1, Title = "PAYABLE", CarouselItemTemplate = payableTab, ContentScrollView = payableTab.ContentScrollView },
            new() { Position = 2, Title = "STATEMENTS", CarouselItemTemplate = new ContentView { Content = statementScrollView }, ContentScrollView = statementScrollView },
            new() { Position = 3, Title = "CALENDAR", CarouselItemTemplate = calendarTab, ContentScrollView = calendarTab.ContentScrollView },
        };
        carouselView.CarouselFlipped += OnCarouselFlipped;
    }

    /// <summary>
    /// The statement list, with a filter button and placeholder cards while it loads.
    /// </summary>
    private ScrollView CreateStatementTab()
    {
        var filterButton = new FilterButtonLayout { HorizontalOptions = LayoutOptions.End, Padding = 0 };
        filterButton.FilterTapped += OnFilterTapped;

        var statementList = new CustomListView { ItemSpacing = 10, Padding = 0 };
        // These bindings resolve against the scroll view's BindingContext, which the children
        // inherit because none sets its own.
        statementList.SetBinding(IsVisibleProperty, nameof(CommissionsViewModel.HasStatement));
        statementList.SetBinding(CustomListView.ItemSourceProperty, nameof(CommissionsViewModel.CommissionStatement));
        statementList.ItemTemplate = new DataTemplate(() =>
        {
            var company = new Label { Style = (Style)Application.Current.Resources["Label14BoldDark1Gray2Style"] };
            company.SetBinding(Label.TextProperty, nameof(CommissionStatementItem.CompanyName));
            var payee = new Label { Style = (Style)Application.Current.Resources["Label12RegularGray9Gray6Style"] };
            payee.SetBinding(Label.TextProperty, nameof(CommissionStatementItem.PayeeName));
            var payment = new Label { Style = (Style)Application.Current.Resources["Label14BoldGreen1Style"] };
            // Shows the payment amount, a spaced dash, then the payment date.
            payment.SetBinding(Label.TextProperty, new MultiBinding
            {
                Bindings = { new Binding(nameof(CommissionStatementItem.PaymentAmount)), new Binding(nameof(CommissionStatementItem.PaymentDate)) },
                StringFormat = "{0} - {1}"
            });
            return new Frame
            {
                Style = (Style)Application.Current.Resources["FrameWhiteDark1Shadowless10Style"],
                Padding = 15,
                Content = new VerticalStackLayout { Spacing = 5, Children = { company, payee, payment } }
            };
        });

        var loading = new VerticalStackLayout { Spacing = 10, Children = { new StatementSummaryCardLoading(), new StatementSummaryCardLoading(), new StatementSummaryCardLoading() } };
        loading.SetBinding(IsVisibleProperty, nameof(CommissionsViewModel.IsStatementLoading));

        var scrollView = new ScrollView
        {
            BindingContext = BindingContext,
            Content = new VerticalStackLayout { Padding = new Thickness(10, 10, 10, 100), Spacing = 10, Children = { filterButton, statementList, loading } }
        };
        scrollView.Scrolled += async (sender, e) =>
        {
            OnCarouselTabContentScrolled(carouselView, e);
            // Loads more once the view is within 10 units of the bottom. For example, content 2000
            // high in an 800-high view triggers at ScrollY 1190 or more. Each Scrolled event at or
            // past that point makes another call.
            if (scrollView.ScrollY >= scrollView.ContentSize.Height - scrollView.Height - 10)
                await CommissionsVM.FillNextStatementRecordSet();
        };
        return scrollView;
    }

    private async void OnCarouselFlipped(object sender, CurrentItemChangedEventArgs e)
    {
        if (e.CurrentItem is not CarouselItemInfo cii)
            return;

        // Runs before any loading, so the bottom bar is shown again on every flip.
        SetPageScrollOnCarouselFlipped(cii);

        // Statements load on each flip to their tab. The calendar is marked only when
        // FillCalendarTab returns true, and the pending and payable tabs load nothing here.
        if (cii.Title == "STATEMENTS")
            await CommissionsVM.FillStatementTab();
        else if (cii.Title == "CALENDAR" && await CommissionsVM.FillCalendarTab())
            await FillCalendar();
    }

    /// <summary>
    /// Loads the selected company's commission calendar for the month shown, and marks its cut-off and pay days.
    /// </summary>
    private async Task FillCalendar()
    {
        await CommissionsVM.FillCommissionCalendarData(calendarTab.Calendar.DisplayedMonth);
        // Keys are dates without time, so entries for the same day share one key and the later
        // write wins. Within one record the pay colour replaces the cut-off colour; a later
        // record's cut-off can also replace an earlier pay day. A null list yields an empty map.
        var days = new Dictionary<DateTime, Color>();
        foreach (CommissionCalender day in CommissionsVM.commissionCalenderData ?? new List<CommissionCalender>())
        {
            days[day.CommissionCutOffDate.ToDate().Date] = (Color)Application.Current.Resources["Orange1"];
            days[day.CommissionPayDate.ToDate().Date] = (Color)Application.Current.Resources["Green1"];
        }

        calendarTab.Calendar.MarkDays(days);
    }
}
