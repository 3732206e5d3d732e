/*
 * Signs in through the fixture and checks what the home page shows and where it leads: overview
 * totals and quick filter counts, the first-sign-in walkthrough, things-to-do actions, deep links
 * sent before and after sign-in, a featured video, and the marketing banner. Several tests sign in
 * twice within one test to check what the app remembers between sessions on the same phone.
 * Navigation taps go through TapWhenFree or ActWhenFree, and every result is awaited with
 * WaitUntil before it is read.
 */
using NordaVo.Business;
using NordaVo.Controls;
using NordaVo.Models;
using NordaVo.Utilities;
using NordaVo.ViewModels;
using NordaVo.Views;
using Xunit;
using static NordaVo.Tests.UiHelpers;

namespace NordaVo.Tests.Views
{
    /// <summary>
    /// The home page after sign-in: the agent's overview and counts, the walkthrough, deep links and the banner.
    /// </summary>
    [Collection("App")]
    public class HomeTests
    {
        private readonly AppFixture fixture;

        public HomeTests(AppFixture fixture) => this.fixture = fixture;

        [Fact]
        public async Task HomeShowsTheAgentsOverviewAndCounts()
        {
            // The home counts below come from the seeded data for this agent.
            HomeView page = await fixture.SignInToHome("JSMITH", "Agent#2024");
            var home = (HomeViewModel)page.BindingContext;
            await WaitUntil(() => home.NewsFeeds?.Count == 3 && home.PinnedNewsFeeds != null);

            // The first news feed's title is rendered as the first span of a label's formatted
            // text, not as plain Text.
            Assert.NotNull(Find<Label>(page, label => label.FormattedText?.Spans[0].Text == home.NewsFeeds[0].Title.Text));
            var transfers = Find<TransfersWidget>(page);
            // The tap target is the parent of the expand/collapse label. Expanded, the quick
            // filter area is 66 units per filter, so three filters would give 198.
            Tap((View)transfers.FindByName<Label>("labelExpandCollapse").Parent);
            await WaitUntil(() => transfers.FindByName<View>("trQuickFilters").HeightRequest == home.TRQuickFilters.Count * 66);

            Assert.Equal(3, home.AgentOverview.AgentNewBusinessCases.TotalNumberOfCases);
            Assert.Equal(57100, home.AgentOverview.AgentNewBusinessCases.TotalAnnualPremium);
            Assert.Equal(2, home.AgentOverview.AgentInforceCases.TotalCases);
            Assert.Equal(1, home.AgentOverview.Transfer.TransferCases);
            Assert.Equal(7460, home.AgentOverview.Commissions.TotalPendingCommission);
            Assert.Equal(890, home.AgentOverview.Commissions.TotalPayableCommission);
            Assert.Equal(3, home.CIClientCount);
            Assert.Equal(3, home.CIEventCount);
            // Quick filter counts are strings; the last filter shows "2".
            Assert.Equal("2", home.NBQuickFilters.Last().FilterCount);
            Assert.Equal("1", home.NBQuickFilters.First(filter => filter.FilterTitle == "Issued, Pending EFT").FilterCount);
            Assert.Single(home.PinnedNewsFeeds);
            Assert.Equal("2026 Conference of Champions", home.IncentiveInfo.ProgramName);
            // Passes when the banner is either visible or has no info to show.
            Assert.True(home.IsMarketingBannerVisible || home.MarketingBannerInfo == null);
        }

        [Fact]
        public async Task AnAgentNewToThisPhoneSeesTheWalkthrough()
        {
            // Signing in first as another agent makes the second agent new to this phone, which
            // brings up the walkthrough.
            await fixture.SignInToHome("JSMITH", "Agent#2024");
            HomeView page = await fixture.SignInToHome("MWILLIAMS", "Manager#2024");
            var home = (HomeViewModel)page.BindingContext;

            Assert.True(home.IsNewUserWalkthroughVisible);
            Assert.True(home.IsWalkthroughStep1Visible);
            // SKIP ends the walkthrough and leads on to the biometrics setup popup.
            home.ContinueWalkthroughCommand.Execute("SKIP");
            await WaitUntil(() => Find<BiometricsLoginSetupPopup>(page).IsVisible);

            // A second sign-in as the same agent skips the walkthrough. This agent's club flag is
            // set, so the club widget's service line label appears.
            HomeView pageAgain = await fixture.SignInToHome("MWILLIAMS", "Manager#2024");
            var again = (HomeViewModel)pageAgain.BindingContext;
            Assert.False(again.IsNewUserWalkthroughVisible);
            Assert.True(again.IsDiamondClub);
            await WaitUntil(() => Find<Label>(Find<DiamondClubWidget>(pageAgain), label => label.Text == "Diamond Club Service Line") != null);
        }

        [Fact]
        public async Task ANewAgentsThingsToDoTellWhereToAct()
        {
            var home = (HomeViewModel)(await fixture.SignInToHome("ANGUYEN", "Agent#2024")).BindingContext;
            await WaitUntil(() => home.HasThingsToDoItems);

            // Each things-to-do item sets the portal button text for its own action.
            await home.PerformActionForThingsToDo(home.ThingsToDoList.First(item => item.Title == "Submit New Business"));
            Assert.Equal("Submit Your First Case", home.PortalActionButtonText);
            await home.PerformActionForThingsToDo(home.ThingsToDoList.First(item => item.Title == "Verify Your Direct Deposit"));
            Assert.Equal("Verify Your Direct Deposit Details", home.PortalActionButtonText);
        }

        [Fact]
        public async Task ADeepLinkBeforeThePasscodeOpensItsScreenAfterHome()
        {
            // The link arrives while the login page is still current. It must not navigate then,
            // and is opened after the passcode once home is reached.
            await fixture.SignInToHome("JSMITH", "Agent#2024", beforePasscode: async () =>
            {
                await App.NavigateToDeepLink("newbusiness?SectionName=Inbox");
                // The half second gives any navigation the link might start time to happen before
                // the test checks that the login page is still current.
                await Task.Delay(500);
                Assert.IsType<LoginView>(CurrentPage);
            });

            // A null DeepLink on the facade shows that the pending link was consumed and will not
            // open again.
            await WaitUntil(() => App.Navigation.NavigationStack.OfType<InboxMessagesView>().Any() && BusinessFacade.Instance.DeepLink == null);
        }

        [Fact]
        public async Task DeepLinksOpenOutstandingEDeliveriesAndTellOfAnUnknownPolicy()
        {
            var home = (HomeViewModel)(await fixture.SignInToHome("JSMITH", "Agent#2024")).BindingContext;
            // When already signed in, the link navigates at once. The list should then hold
            // exactly as many cases as the home overview counts as pending eDelivery.
            await App.NavigateToDeepLink("newbusiness?SectionName=OutstandingEDeliveries");
            await WaitUntil(() => CurrentPage is NewBusinessView);
            var newBusiness = (NewBusinessViewModel)CurrentPage.BindingContext;
            await WaitUntil(() => newBusiness.NBPolicySummaryList?.Count == home.AgentOverview.AgentNewBusinessCases.TotalPendingeDeliveryCount && !newBusiness.IsCardsLoading);

            // A policy number the agent does not have produces an alert on the current page
            // instead of navigation.
            await App.NavigateToDeepLink("newbusiness?SectionName=CaseCommunication&PolicyNumber=L9999999");
            await WaitUntil(() => newBusiness.IsAlertPopupVisible);
            Assert.NotNull(Find<Label>(Find<AlertPopup>(CurrentPage), label => label.Text == "The policy in this link could not be found among your policies."));

            // A known policy opens its details page, and the page's second tab holds the case
            // communication.
            await App.NavigateToDeepLink("newbusiness?SectionName=CaseCommunication&PolicyNumber=L7000101");
            await WaitUntil(() => CurrentPage is NewBusinessPolicyDetailsView && Find<TabbedCarouselView>(CurrentPage).ItemSource.Count == 2);
            var details = (NewBusinessPolicyDetailsViewModel)CurrentPage.BindingContext;
            CarouselItemInfo communication = Find<TabbedCarouselView>(CurrentPage).ItemSource[1];
            Assert.Equal("CASE COMMUNICATION", communication.Title);
            await WaitUntil(() => Find<Label>(communication.CarouselItemTemplate, label => label.Text == "Nina Park" && label.IsVisible) != null);
        }

        [Fact]
        public async Task AFeaturedVideoPlaysFromHome()
        {
            var home = (HomeViewModel)(await fixture.SignInToHome("JSMITH", "Agent#2024")).BindingContext;
            await WaitUntil(() => home.FeaturedVideos?.Count > 0);
            // Fetches the thumbnail from the address AppSettings gives for its host and checks
            // that it is served as a PNG.
            var thumbnail = new Uri(home.FeaturedVideos[0].VideoImageURL);
            using HttpResponseMessage image = await new HttpClient().GetAsync(AppSettings.GetHostAddress(thumbnail.Host) + thumbnail.AbsolutePath.TrimStart('/'));
            Assert.Equal("image/png", image.EnsureSuccessStatusCode().Content.Headers.ContentType.MediaType);
            // Opening the player is awaited until its page is current and its view model has
            // stopped loading.
            await ActWhenFree(() => home.NavigateToVideoPlayerScreen(home.FeaturedVideos[0]), () => CurrentPage is VideoPlayerView);
            await WaitUntil(() => !((BaseViewModel)CurrentPage.BindingContext).IsLoading);
        }

        [Fact]
        public async Task AClosedBannerStaysClosed()
        {
            HomeView page = await fixture.SignInToHome("JSMITH", "Agent#2024");
            var home = (HomeViewModel)page.BindingContext;
            await WaitUntil(() => home.IsMarketingBannerVisible);

            // The close button is looked up by name. If none is found, any view whose tap gesture
            // runs the banner's close command is used instead.
            Tap(Find<MarketingBanner>(page).FindByName<View>("closeButton") ?? Find<View>(Find<MarketingBanner>(page), view => view.GestureRecognizers.OfType<TapGestureRecognizer>().Any(tap => tap.Command == home.MarketingBannerCloseCommand)));
            Assert.False(home.IsMarketingBannerVisible);

            // A fresh sign-in still keeps the banner hidden, so the closing is remembered across
            // sessions.
            var again = (HomeViewModel)(await fixture.SignInToHome("JSMITH", "Agent#2024")).BindingContext;
            Assert.False(again.IsMarketingBannerVisible);
        }
    }
}
