/*
 * Drives the incentives pages from home and the inbox from the header on the UI thread, as a
 * signed-in agent. It checks the values the services compute from the fixture's seeded credits and
 * inbox messages. Each test signs in through the shared fixture, navigates by a tap or a view
 * model call, and then polls until the loading flags settle. The inbox test changes the stored
 * messages, so it reseeds the business data in a finally block for the other tests.
 */
using NordaVo.Controls;
using CommunityToolkit.Mvvm.Messaging;
using NordaVo.Models;
using NordaVo.Utilities;
using NordaVo.ViewModels;
using NordaVo.Views;
using Xunit;
using static NordaVo.Tests.UiHelpers;

namespace NordaVo.Tests.Views
{
    /// <summary>
    /// Incentives from the home page and the inbox from the header, as the services stand-in works them out
    /// from the seeded credits and messages.
    /// </summary>
    [Collection("App")]
    public class IncentivesInboxTests
    {
        /// <summary>
        /// The shared collection fixture, whose Store holds the seeded credits and messages.
        /// </summary>
        private readonly AppFixture fixture;

        public IncentivesInboxTests(AppFixture fixture) => this.fixture = fixture;

        [Fact]
        public async Task IncentivesShowTheProgressWorkedOutFromTheCreditsAndTheirHistoryFilters()
        {
            HomeView home = await fixture.SignInToHome("JSMITH", "Agent#2024");
            // The home "View All" button opens the incentives list.
            await TapWhenFree(Find<CustomButton>(home, button => button.Text == "View All"), () => CurrentPage is IncentivesView);
            var incentives = (IncentivesViewModel)CurrentPage.BindingContext;
            await WaitUntil(() => incentives.IncentivesInfo?.IncentivesList?.Count == 1);

            IncentiveInfo incentive = incentives.IncentivesInfo.IncentivesList[0];
            Assert.Equal("2026 Conference of Champions", incentive.IncentiveName);
            Assert.Equal("60,000", incentive.Target);
            Assert.Equal("9,600", incentive.Achieved);
            // CreditsInfo is keyed by product line.
            Assert.Equal("2,500", incentive.CreditsInfo["Annuity"]);

            await ActWhenFree(() => incentives.ViewIncentiveDetails(incentive), () => CurrentPage is IncentiveDetailsView);
            var details = (IncentiveDetailsViewModel)CurrentPage.BindingContext;
            // The credit history tab is filled by a direct call rather than by switching tabs.
            details.FillCreditHistoryTab();
            await WaitUntil(() => details.CreditHistory?.Count == 3 && !details.IsCardsLoading);

            details.FilterCategoryList[0].CategoryItemsList.First(item => item.Text == "Life").IsSelected = true;
            // The predicate is always true, so ActWhenFree only waits for the app to be free
            // before tapping APPLY. The real wait is on the next line.
            await ActWhenFree(() => { TapButton(CurrentPage, "APPLY"); return Task.CompletedTask; }, () => true);
            await WaitUntil(() => details.CreditHistory?.Count == 2);
            Assert.Equal(new[] { "L7000101", "L7000303" }, details.CreditHistory.Select(item => item.PolicyNumber));

            // Clearing first leaves PIP as the only selected category.
            details.ClearAllFilters();
            details.FilterCategoryList[0].CategoryItemsList.First(item => item.Text == "PIP").IsSelected = true;
            await ActWhenFree(() => { TapButton(CurrentPage, "APPLY"); return Task.CompletedTask; }, () => true);
            await WaitUntil(() => details.CreditHistory?.Count == 1);
            Assert.Equal("A8000202", details.CreditHistory[0].PolicyNumber);
        }

        [Fact]
        public async Task TheInboxListsUnreadMessagesByPolicyAndMarksThemRead()
        {
            HomeView home = await fixture.SignInToHome("JSMITH", "Agent#2024");
            // Every stored message is marked unread first, so the inbox does not depend on what
            // earlier tests did.
            fixture.Store.BusinessOf(fixture.Store.Agents["JSMITH"], "InboxMessages").ForEach(message => message["IsRead"] = false);
            var inboxIcon = Find<Grid>(home, grid => grid.Children.OfType<Image>().Any(image => AutomationProperties.GetName(image)?.StartsWith("Inbox") == true));
            await TapWhenFree(inboxIcon, () => CurrentPage is InboxMessagesView);
            var inbox = (InboxMessagesViewModel)CurrentPage.BindingContext;
            // The messages are grouped into one entry per policy.
            await WaitUntil(() => inbox.InboxMessageList?.Count == 2);

            Assert.Equal(new[] { "L7000101", "A8000202" }, inbox.InboxMessageList.Select(message => message.PolicyNumber));
            // The first policy's entry groups two messages, which the template shows as "+1
            // Message".
            Assert.Equal(2, inbox.InboxMessageList[0].MessageIds.Count);

            try
            {
                await WaitUntil(() => Find<InboxMessageTemplate>(CurrentPage) != null);
                var entry = Find<InboxMessageTemplate>(CurrentPage, template => template.BindingContext == inbox.InboxMessageList[0]);
                Assert.NotNull(Find<Label>(entry, label => label.Text == "+1 Message" && label.IsVisible));
                Assert.Equal(inbox.InboxMessageList[0].IdentifierColor, Find<BoxView>(entry).Color);
                // Mark as read on the first entry marks both of its grouped messages read in the
                // store.
                Tap(Find<Label>(Find<InboxMessageTemplate>(CurrentPage), label => label.Text == "Mark as read"));
                await WaitUntil(() => Messages().Count(message => (bool)message["IsRead"]) == 2);
                Assert.Single(inbox.InboxMessageList);

                // The inbox ignores the action while it is still loading, as a person sees it doing.
                await WaitUntil(() => !inbox.IsCardsLoading);
                // The right navigation action marks every remaining message read and empties the
                // list.
                await ActWhenFree(() => { inbox.RightNavigationCommand.Execute(null); return Task.CompletedTask; }, () => Messages().All(message => (bool)message["IsRead"]) && inbox.InboxMessageList.Count == 0);
                // Marking messages read also sets each policy's UnreadMessages to 0. The home
                // quick filter tile reflects that as a count of "0".
                Assert.All(fixture.Store.BusinessOf(fixture.Store.Agents["JSMITH"], "NewBusiness"), policy => Assert.Equal(0, (int)policy["UnreadMessages"]));
                await WaitUntil(() => Find<QuickFilterItemTemplate>(home, tile => tile.Title == "Life Policies w/ Unread Messages").Count == "0");
                // The UNREAD_MESSAGE notification makes the inbox reload. With nothing unread, its
                // title count is empty.
                WeakReferenceMessenger.Default.Send(new StringValueChangedMessage(NotificationString.UNREAD_MESSAGE, "change"));
                await WaitUntil(() => !inbox.IsCardsLoading);
                Assert.Equal(string.Empty, inbox.TitleCount);
            }
            finally
            {
                // The other tests read the seeded unread messages.
                fixture.SeedBusinessAgain();
            }
        }

        /// <summary>
        /// Reads the agent's inbox messages live from the store on every call.
        /// </summary>
        private List<System.Text.Json.Nodes.JsonObject> Messages() => fixture.Store.BusinessOf(fixture.Store.Agents["JSMITH"], "InboxMessages");
    }
}
