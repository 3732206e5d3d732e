/*
 * Opens the commissions page by tapping a home widget, as a user would, then checks both the view
 * model and the rendered controls. OpenCommissions signs in, taps the widget with the given title
 * and waits until the payable gross has loaded; each test carries on from the page it returns. The
 * statement and calendar tabs are reached by setting the carousel position, and each is awaited on
 * both its data and its loading flag. PickJanuaryOfTheNextYear moves the calendar a year ahead
 * through its header, and the wait that follows keys on the first calendar entry so values from
 * the month shown before are not read.
 */
using NordaVo.Controls;
using NordaVo.ViewModels;
using NordaVo.Views;
using Xunit;
using static NordaVo.Tests.UiHelpers;

namespace NordaVo.Tests.Views
{
    /// <summary>
    /// Commissions from the home page: the gross by company, one company's policies, the statements and the
    /// commission calendar, as the services stand-in works them out from the seeded commissions.
    /// </summary>
    [Collection("App")]
    public class CommissionsTests
    {
        /// <summary>
        /// The fixture supplies the sign-in that every test starts from.
        /// </summary>
        private readonly AppFixture fixture;

        public CommissionsTests(AppFixture fixture) => this.fixture = fixture;

        [Fact]
        public async Task PayableCommissionOpensOnThePayableTabAndLeadsToTheCompanysPolicies()
        {
            // Opening from the payable widget makes the page flip to the payable tab, which is
            // position 1 of the carousel.
            CommissionsView page = await OpenCommissions("Payable Commission");
            var commissions = (CommissionsViewModel)page.BindingContext;
            await WaitUntil(() => commissions.FlipToPayableCommissionsTab);

            Assert.Equal(1, page.FindByName<TabbedCarouselView>("carouselView").CurrentPosition);
            // The pending gross lists both companies in this order, while the payable gross holds
            // one company whose gross is the whole total.
            Assert.Equal(new[] { "NordaVo Life", "NordaVo Annuity" }, commissions.PendingGross.Commissions.Select(item => item.CompanyName));
            Assert.Single(commissions.PayableGross.Commissions);
            Assert.Equal("$890.00", commissions.PayableGross.TotalGrossCommissions);

            var carousel = page.FindByName<TabbedCarouselView>("carouselView");
            // The gross summary card on the payable tab leads to that company's policies. The tap
            // is made when the app is free, and the test then waits for the details page to become
            // current.
            await TapWhenFree(Find<GrossSummaryCardTemplate>(carousel.ItemSource[1].CarouselItemTemplate), () => CurrentPage is CommissionGrossDetailsView);
            var details = (CommissionGrossDetailsViewModel)CurrentPage.BindingContext;
            await WaitUntil(() => details.GrossDetailsList?.Count == 2);
            Assert.Equal(new[] { "L7000303", "L6000111" }, details.GrossDetailsList.Select(item => item.PolicyNumber));
            // One policy's percentage is rendered as a label on the details page.
            Assert.NotNull(Find<Label>(CurrentPage, label => label.Text == "90%"));
        }

        [Fact]
        [OnDay("2026-12-14")]
        public async Task TheStatementsAndTheCalendarTabsFillFromTheServices()
        {
            CommissionsView page = await OpenCommissions("Pending Commission");
            var commissions = (CommissionsViewModel)page.BindingContext;
            var carousel = page.FindByName<TabbedCarouselView>("carouselView");

            // Setting the position directly switches to the statements tab, index 2. The wait
            // needs both the three rows and the loading flag dropping before the list is read.
            carousel.CurrentPosition = 2;
            await WaitUntil(() => commissions.CommissionStatement?.Count == 3 && !commissions.IsStatementLoading);
            Assert.Equal("2026-12-03", commissions.CommissionStatement[0].PaymentDate);
            // The list control renders one child per statement row.
            Assert.Equal(3, Find<CustomListView>(carousel.ItemSource[2].CarouselItemTemplate).Children.Count);

            carousel.CurrentPosition = 3;
            // The calendar tab is index 3. Its company list holds two entries, and the first
            // company is selected on load.
            await WaitUntil(() => commissions.CalendarCompanyList?.Count == 2 && !commissions.IsCalendarLoading);
            Assert.Equal("NordaVo Life", commissions.SelectedCompany);

            // The next cut-off and pay days are this month's, since the test's day comes before
            // both.
            Assert.Equal(("Dec 25, 2026", "Dec 30, 2026"), (commissions.NextCutOffDateString, commissions.NextPayDateString));

            // January 2027, picked through the header: the year's months, the next year, its January.
            CustomCalendar calendar = ((CommissionCalendarTab)carousel.ItemSource[3].CarouselItemTemplate).Calendar;
            await PickJanuaryOfTheNextYear(commissions, calendar);
            // Waiting on the first entry's cut-off date, not only on the loading flag, ensures the
            // new month's data has replaced the earlier month's.
            await WaitUntil(() => !commissions.IsCalendarLoading && commissions.commissionCalenderData?[0].CommissionCutOffDate == "2027-01-25");
            // DisplayedMonth can be on any day of its month. Subtracting Day-1 days moves it to
            // the 1st, so only the month is compared; day 17, for example, goes back 16 days.
            Assert.Equal(new DateTime(2027, 1, 1), calendar.DisplayedMonth.AddDays(1 - calendar.DisplayedMonth.Day).Date);
            Assert.Equal(("NordaVo Life", "2027-01-30"), (commissions.commissionCalenderData[0].Company, commissions.commissionCalenderData[0].CommissionPayDate));

            // Changing the company reloads both the calendar entries and the next cut-off and pay
            // days for that company.
            commissions.SelectedCompany = "NordaVo Annuity";
            await WaitUntil(() => !commissions.IsCalendarLoading && commissions.commissionCalenderData?[0].Company == "NordaVo Annuity" && commissions.NextCutOffDateString == "Dec 27, 2026");
            Assert.Equal(("2027-01-27", "Dec 31, 2026"), (commissions.commissionCalenderData[0].CommissionCutOffDate, commissions.NextPayDateString));

            // The calendar runs a year ahead: January 2028 has no days to mark.
            await PickJanuaryOfTheNextYear(commissions, calendar);
            // A second jump goes past the year the calendar covers, and the entries become null
            // rather than an empty list.
            await WaitUntil(() => !commissions.IsCalendarLoading && commissions.commissionCalenderData == null);
        }

        [Fact]
        [OnDay("2026-12-31")]
        public async Task OnceThisMonthsCutOffAndPayDayHavePassedTheCalendarShowsNextMonths()
        {
            // On this day both this month's cut-off and pay day are behind, so the next dates move
            // to the following month.
            CommissionsView page = await OpenCommissions("Pending Commission");
            var commissions = (CommissionsViewModel)page.BindingContext;
            page.FindByName<TabbedCarouselView>("carouselView").CurrentPosition = 3;
            await WaitUntil(() => commissions.CalendarCompanyList?.Count == 2 && !commissions.IsCalendarLoading);
            Assert.Equal(("Jan 25, 2027", "Jan 30, 2027"), (commissions.NextCutOffDateString, commissions.NextPayDateString));
        }

        /// <summary>
        /// Picks January of the year after the month shown, through the calendar's header: the year's arrow loads
        /// that month of the next year, and JAN is tapped once it has.
        /// </summary>
        private static async Task PickJanuaryOfTheNextYear(CommissionsViewModel commissions, CustomCalendar calendar)
        {
            // Tapping the header label opens month picking. The circular button in grid column 2
            // is the one that moves ahead a year.
            Tap(Find<Label>(calendar, label => label.StyleId == "headerLabel"));
            Tap(calendar.GetVisualTreeDescendants().OfType<CircularImageButton>().First(button => Grid.GetColumn(button) == 2));
            // JAN is tapped only after the load started by the year arrow has finished.
            await WaitUntil(() => !commissions.IsCalendarLoading);
            TapCell(calendar, "JAN");
        }

        private async Task<CommissionsView> OpenCommissions(string widgetTitle)
        {
            // Every call signs in afresh, so each test reaches the commissions page from a new
            // home page.
            HomeView home = await fixture.SignInToHome("JSMITH", "Agent#2024");
            await TapWhenFree(Find<CommissionWidgetTemplate>(home, widget => widget.CommissionTitle == widgetTitle), () => CurrentPage is CommissionsView);
            var page = (CommissionsView)CurrentPage;
            // A non-null payable commission list marks the page's first load as done.
            await WaitUntil(() => ((CommissionsViewModel)page.BindingContext).PayableGross?.Commissions != null);
            return page;
        }
    }
}
