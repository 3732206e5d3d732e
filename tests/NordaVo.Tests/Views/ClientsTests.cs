/*
 * Drives the app's client screens on the UI thread, as a signed-in agent would use them. Each test
 * signs in through the shared fixture and opens a page by a tap or a view model call. It then
 * polls with WaitUntil or ActWhenFree until the page and its loading flags settle, and only then
 * asserts. OpenClientInformation, OpenPolicy and OpenClientIntelligence are the shared entry
 * paths, and OpenPolicy is built on OpenClientInformation. All tests in the "App" collection share
 * one fixture, so a test that changes the fixture's Store (extra clients, bookmarks) restores it
 * in a finally block for the tests that follow.
 */
using System.Text.Json.Nodes;
using AgentServices;
using NordaVo.Controls;
using NordaVo.Models;
using NordaVo.Business;
using NordaVo.Utilities;
using NordaVo.ViewModels;
using NordaVo.Views;
using Xunit;
using static NordaVo.Tests.UiHelpers;

namespace NordaVo.Tests.Views
{
    /// <summary>
    /// Clients from the home page: the client list and its search, a client's details and activities, and
    /// client intelligence by category with its bookmarks, as the services stand-in works them out.
    /// </summary>
    [Collection("App")]
    public class ClientsTests
    {
        /// <summary>
        /// The collection's shared fixture. It signs agents in and holds the Store whose JSON
        /// answers the services, so a change made here is seen by every later test in the
        /// collection.
        /// </summary>
        private readonly AppFixture fixture;

        /// <summary>
        /// xUnit passes in the single fixture instance of the "App" collection.
        /// </summary>
        public ClientsTests(AppFixture fixture) => this.fixture = fixture;

        [Fact]
        public async Task TheClientListIsTheAgentsClientsByLastNameAndASearchFindsTheirPolicies()
        {
            var clients = await OpenClientInformation();

            // Foster comes ahead of both Garcias in the expected list.
            Assert.Equal(new[] { "Foster, Dana", "Garcia, Evan", "Garcia, Lena" }, clients.ClientList.Select(client => client.ClientFullName));
            // GetSearchResults is awaited on the view model directly. Its cells are sorted before
            // the comparison because only which clients are found is checked, not their order.
            List<ItemCell> found = await clients.GetSearchResults("Garcia");
            Assert.Equal(new[] { "Garcia, Evan", "Garcia, Lena" }, found.Select(cell => cell.Text).OrderBy(text => text));

            // The page is captured once, so the filter controls found below belong to the client
            // list page even while its contents reload.
            var page = CurrentPage;
            // The filter button is tapped only after the navigator goes idle.
            await WaitUntil(() => !clients.Navigator.IsBusy);
            Tap(Find<FilterButtonLayout>(page));
            page.FindByName<CustomEntry>("filterSearchEntry").EntryText = "Garcia";
            var results = page.FindByName<VerticalStackLayout>("filterSearchResults");
            // Both "Garcia" matches must render before one is picked, so the label lookup on the
            // next line can find it.
            await WaitUntil(() => results.Children.Count == 2);
            Tap(results.Children.Cast<Label>().First(label => label.Text == "Garcia, Evan"));
            TapButton(page, "APPLY");
            // The wait also requires IsCardsLoading to be false, so the assertion never reads a
            // list that is still being refilled.
            await WaitUntil(() => clients.ClientList.Count == 1 && !clients.IsCardsLoading);
            Assert.Equal("Garcia, Evan", clients.ClientList[0].ClientFullName);

            // Clearing first drops the single-client pick, so the date range set next is the only
            // filter.
            clients.ClearAllFilters();
            clients.FilterStartDate = "01 Jan, 1960";
            clients.FilterEndDate = "31 Dec, 1970";
            TapButton(page, "APPLY");
            // The wait checks the name as well as the count, because the previous filter also left
            // exactly one client and a count of 1 alone would pass at once.
            await WaitUntil(() => clients.ClientList.Count == 1 && clients.ClientList[0].ClientFullName == "Foster, Dana");
            Assert.Equal(2, clients.ClientList[0].PolicyCount);

            // With 26 more owners, 28 of the 29 clients are individual owners: a page of 20, then the rest on scrolling.
            JsonArray seeded = fixture.Store.Business["JSMITH"]["Clients"].AsArray();
            // Ids 600+i run from 601 to 626. Every added client has role OWN and type P under the
            // same agent number, which is what the Individual Owner filter below must match.
            List<JsonObject> owners = Enumerable.Range(1, 26).Select(i => new JsonObject
            {
                ["ClientID"] = 600 + i, ["ClientFullName"] = $"Owner, Client{i:00}", ["ClientFirstName"] = $"Client{i:00}", ["ClientLastName"] = "Owner",
                ["ClientRole"] = "OWN", ["ClientType"] = "P", ["ClientDOB"] = "1980-01-01T00:00:00", ["AgentNumber"] = "A20001"
            }).ToList();
            // The same JsonObject instances go into the seeded array, so the finally block can
            // remove them by reference.
            owners.ForEach(seeded.Add);
            try
            {
                // Clears the earlier date range so that only the client type filter applies.
                clients.ClearAllFilters();
                // Selects the item on the view model rather than through its control.
                clients.FilterCategoryList.First(category => category.CategoryTitle == "CLIENT TYPE").CategoryItemsList.First(item => item.Text == "Individual Owner").IsSelected = true;
                TapButton(page, "APPLY");
                // Only the first page of 20 loads before scrolling.
                await WaitUntil(() => clients.ClientList.Count == 20 && !clients.IsCardsLoading);
                ((IScrollViewController)page.FindByName<ScrollView>("scrollView")).SetScrolledPosition(0, 1000);
                // Scrolling the view down to y 1000 loads the next page, which brings in the
                // remaining 8 and makes 28.
                await WaitUntil(() => clients.ClientList.Count == 28);
            }
            finally
            {
                // The added owners are removed even if a wait above times out, so other tests see
                // only the seeded clients.
                owners.ForEach(owner => seeded.Remove(owner));
            }
        }

        [Fact]
        public async Task AClientsDetailsShowTheirPoliciesAndLeadToTheirActivities()
        {
            var clients = await OpenClientInformation();
            // ActWhenFree runs the navigation once the app is free, then waits until the details
            // view is current. The first listed client is the one whose policies are asserted.
            await ActWhenFree(() => clients.NavigateToClientInfoDetails(clients.ClientList[0]), () => CurrentPage is ClientDetailsView);
            var details = (ClientDetailsViewModel)CurrentPage.BindingContext;

            // PolicyList stays null until it loads, hence the null-conditional count.
            await WaitUntil(() => details.PolicyList?.Count == 2 && !details.IsPolicyCardsLoading);
            Assert.Equal(new[] { "L6000111", "L6000333" }, details.PolicyList.Select(policy => policy.PolicyNumber));

            // The command returns nothing awaitable, so it is wrapped in a completed task for
            // ActWhenFree.
            await ActWhenFree(() => { details.ClientActivitiesCommand.Execute(null); return Task.CompletedTask; }, () => CurrentPage is ClientActivitiesView);
            var activities = (ClientActivitiesViewModel)CurrentPage.BindingContext;
            await WaitUntil(() => activities.ActivityFeedList?.Count > 0);
            // Every activity in the feed belongs to the client whose details were opened.
            Assert.All(activities.ActivityFeedList, feed => Assert.Equal("Dana Foster", feed.ClientName));
        }

        [Fact]
        public async Task APolicysOverviewAndItsTransactionsFilteredByDate()
        {
            // OpenPolicy defaults to the first seeded client.
            ClientPolicyDetailsViewModel policy = await OpenPolicy("L6000111");
            // Reads, directly, the sections that the overview tab is built from.
            List<Section> sections = await policy.GetClientPolicyDetails();
            Assert.Equal(new[] { "Policy", "Values" }, sections.Select(section => section.Title));
            Assert.Equal(new[] { "Basic Info", "Policy Information", "Owner", "Insured" }, sections[0].SubSections.Select(card => card.Title));
            Assert.Contains(sections[0].SubSections[1].Fields, field => field.FieldName == "Status" && field.FieldValue == "Active");
            // The first field of the Values section's first card.
            Assert.Equal("3200.00", sections[1].SubSections[0].Fields[0].FieldValue);

            var tabs = Find<TabbedCarouselView>(CurrentPage);
            await WaitUntil(() => tabs.ItemSource.Any(tab => tab.Title == "POLICY"));
            var policyTab = tabs.ItemSource.First(tab => tab.Title == "POLICY").CarouselItemTemplate;
            // The card is found by its title label. The tap goes to the label's parent, and that
            // tap toggles the SubSection bound to the card.
            var card = Find<Label>(policyTab, label => label.Text == "Policy Information");
            Tap((View)card.Parent);
            Assert.True(((SubSection)card.BindingContext).IsExpanded);

            FlipTo("TRANSACTIONS");
            // The wait needs three transactions across all date groups, and it needs the filter
            // categories to exist before a date filter can be applied.
            await WaitUntil(() => policy.GroupedTransactionsList?.Values.Sum(list => list.Count) == 3 && policy.FilterCategoryList != null);
            var transactions = Find<TabbedCarouselView>(CurrentPage).ItemSource.First(tab => tab.Title == "TRANSACTIONS").CarouselItemTemplate;
            // This also waits until the rendered lists hold three rows, so the view has caught up
            // with the view model before the filter changes it.
            await WaitUntil(() => transactions.GetVisualTreeDescendants().OfType<TransactionItemTemplate>().Sum(group => Find<CustomListView>(group).Children.Count) == 3);
            policy.FilterStartDate = "01 Oct, 2026";
            // Applying a later start date leaves two transactions. The assertion below then shows
            // that the groups are keyed by date, newest first.
            await ActWhenFree(() => { TapButton(CurrentPage, "APPLY"); return Task.CompletedTask; }, () => policy.GroupedTransactionsList.Values.Sum(list => list.Count) == 2);
            Assert.Equal(new[] { "11/15/2026", "10/15/2026" }, policy.GroupedTransactionsList.Keys);
        }

        [Fact]
        public async Task APolicysDocumentOpensAsThePdfTheServicesMadeOfIt()
        {
            ClientPolicyDetailsViewModel policy = await OpenPolicy("L6000111");
            // FillDocumentsTab must report success before the collection is read.
            Assert.True(await policy.FillDocumentsTab());
            Assert.Equal(new[] { "Premium Notice", "Annual Statement" }, policy.DocumentCollection.Select(document => document.DocumentType));

            // Opens the second document, which navigates to the PDF viewer.
            await ActWhenFree(() => { policy.DocumentClickCommand.Execute(policy.DocumentCollection[1]); return Task.CompletedTask; }, () => CurrentPage is ShowPdfView);
            var pdf = (ShowPdfViewModel)CurrentPage.BindingContext;
            // A DocumentName only appears once the viewer has its file.
            await WaitUntil(() => !pdf.IsLoading && !string.IsNullOrEmpty(pdf.DocumentName));

            Assert.True(pdf.IsDocumentAvailable);
            // The file is expected in the cache's pdf folder under its URL-encoded name. It is
            // opened read-only to prove it is a valid one-page PDF.
            string path = Path.Combine(Microsoft.Maui.Storage.FileSystem.CacheDirectory, "pdf", System.Net.WebUtility.UrlEncode(pdf.DocumentName));
            using PdfSharpCore.Pdf.PdfDocument document = PdfSharpCore.Pdf.IO.PdfReader.Open(path, PdfSharpCore.Pdf.IO.PdfDocumentOpenMode.ReadOnly);
            Assert.Equal(1, document.PageCount);

            pdf.NavigateBackCommand.Execute(null);
            await WaitUntil(() => CurrentPage is ClientPolicyDetailsView);
            // Navigating back from the viewer deletes the cached file.
            Assert.False(File.Exists(path));
        }

        [Fact]
        public async Task ProjectionsForAContributionAndRetirementAgeComeFromThePolicysIncomeBase()
        {
            // An annuity policy of the second client.
            ClientPolicyDetailsViewModel policy = await OpenPolicy("A6000222", "Garcia, Evan");
            FlipTo("GLIR");
            await WaitUntil(() => policy.Projections != null && !policy.IsProjectionsLoading);
            // These are the values shown before any input.
            Assert.Equal(("$1,000.0", "70"), (policy.MonthlyContribution, policy.RetirementAge));

            policy.MonthlyContribution = "$500";
            policy.RetirementAge = "75";
            // Completion shows when the first projection age matches the new retirement age and
            // loading has ended.
            await ActWhenFree(() => { policy.CalculateGLIRCommand.Execute("CALCULATE"); return Task.CompletedTask; }, () => policy.Projections.Age1 == "75" && !policy.IsProjectionsLoading);
            // The expected income is (150000 × (1 + 0.05 × years) + 6000 × years) × 0.06, where
            // 6000 is the 500 monthly contribution over a year. With a current age of 45, years is
            // 30: 150000 × 2.5 = 375000, plus 180000 makes 555000, and × 0.06 gives 33300.
            int years = 75 - int.Parse(policy.Projections.CurrentAge);
            Assert.Equal((((150000 * (1 + (0.05 * years))) + (6000 * years)) * 0.06).ToAmountFormat(false), policy.RetirementIncome);
            // Projection ages step by five from the retirement age.
            Assert.Equal(new[] { "75", "80", "85", "90" }, new[] { policy.Projections.Age1, policy.Projections.Age2, policy.Projections.Age3, policy.Projections.Age4 });
            Assert.Equal(120, policy.Projections.BarHeightAge4);
        }

        [Fact]
        public async Task AllocationsShowEachFundsSharePendingChangeAndInterestCredited()
        {
            ClientPolicyDetailsViewModel policy = await OpenPolicy("A6000222", "Garcia, Evan");
            // The two current allocations, 75 and 25, add up to 100, while the pending allocations
            // split 60/40.
            Assert.Equal(new[] { ("S&P 500 Annual Point to Point", "75.00", "60%"), ("Fixed Account", "25.00", "40%") },
                policy.FundInfoList.Select(fund => (fund.FundName, fund.FundAllocation, fund.AnnuityFundDetails["Pending Allocation"])));

            FlipTo("ALLOCATIONS");
            // An InterestEarned above zero marks that the allocations tab has loaded.
            await WaitUntil(() => policy.InterestEarned > 0 && !policy.IsInterestCreditedLoading);
            Assert.Equal((5400, 4.5, "15 Mar, 2027"), (policy.InterestEarned, policy.WeightedAverageCredit, policy.NextInterestCreditedDate));
            Assert.All(policy.FundInfoList, fund => Assert.True(fund.IsInterestCreditedAvailable));
            // The per-fund amounts add up to the total checked above: 4,500 + 900 = 5,400.
            Assert.Equal(new[] { ("$4,500.00", "5%"), ("$900.00", "3%") }, policy.FundInfoList.Select(fund => (fund.InterestEarned, fund.CreditedInterest)));

            // Moving the start date back two years from today widens the range. Re-running the
            // command then raises the total to 9200.
            policy.FilterStartDate = DateTime.Today.AddYears(-2).ToString("dd MMM, yyyy");
            policy.InterestCreditedCommand.Execute(null);
            await WaitUntil(() => policy.InterestEarned == 9200 && !policy.IsInterestCreditedLoading);
        }

        [Fact]
        public async Task APolicysCommissionsAreItsPaymentsNewestFirstWithTheirTotal()
        {
            ClientPolicyDetailsViewModel policy = await OpenPolicy("L6000111");
            FlipTo("COMMISSIONS");
            await WaitUntil(() => policy.CommissionsHistory?.Count > 0);
            // Newest first, the three payments sum to 64 + 80 + 80 = 224, the total asserted next.
            Assert.Equal(new[] { "64.00", "80.00", "80.00" }, policy.CommissionsHistory.Select(payment => payment.CommissionPaid));
            Assert.Equal(("$224.00", "06/01/2024", "06/01/2026"), (policy.TotalCommissionAmount, policy.CommissionStartDate, policy.CommissionEndDate));
            Assert.Equal("John Smith", policy.CommissionsHistory[0].CommissionDetails["Agent Name"]);
        }

        [Fact]
        public async Task ALifePolicysCaseArchiveShowsItsThreadsAndAThreadsMessages()
        {
            ClientPolicyDetailsViewModel policy = await OpenPolicy("L6000111");
            FlipTo("CASE ARCHIVE");
            // M-1001 is not in the list, but it appears at the head of the first entry's thread
            // below.
            Assert.Equal(new[] { "M-1002", "M-1003" }, policy.CaseMessageList.Select(message => message.MessageId));
            // MessageType keeps a leading space, as the view model produces it.
            Assert.Equal(("You", " Replied", "1 Reply"), (policy.CaseMessageList[0].MessageSender, policy.CaseMessageList[0].MessageType, policy.CaseMessageList[0].ReplyCountText));

            // Shows the whole thread of the selected entry, oldest first, and makes the thread
            // panel visible.
            policy.DisplaySelectedMessageThread(policy.CaseMessageList[0]);
            Assert.Equal(new[] { "M-1001", "M-1002" }, policy.SelectedMessageThread.Select(message => message.MessageId));
            Assert.True(policy.IsCaseMessageThreadVisible);
        }

        /// <summary>
        /// Shows the policy page's tab of the title, as a tap on it does.
        /// </summary>
        private static void FlipTo(string title)
        {
            var tabs = Find<TabbedCarouselView>(CurrentPage);
            // First throws if no tab has the title, so a misspelt title fails the test at once.
            tabs.CurrentPosition = tabs.ItemSource.IndexOf(tabs.ItemSource.First(tab => tab.Title == title));
        }

        /// <summary>
        /// The default client is the first seeded one. Other callers name the client that owns the
        /// policy.
        /// </summary>
        private async Task<ClientPolicyDetailsViewModel> OpenPolicy(string policyNumber, string clientName = "Foster, Dana")
        {
            var clients = await OpenClientInformation();
            await ActWhenFree(() => clients.NavigateToClientInfoDetails(clients.ClientList.First(client => client.ClientFullName == clientName)), () => CurrentPage is ClientDetailsView);
            var details = (ClientDetailsViewModel)CurrentPage.BindingContext;
            // The wait needs the requested policy itself in the list, not just a loaded list.
            await WaitUntil(() => details.PolicyList?.Any(policy => policy.PolicyNumber == policyNumber) == true && !details.IsPolicyCardsLoading);
            // Navigates with the policy model as the parameter, as selecting its card would.
            await ActWhenFree(() => details.Navigator.NavigateTo(PageName.ClientPolicyDetails, details.PolicyList.First(policy => policy.PolicyNumber == policyNumber)), () => CurrentPage is ClientPolicyDetailsView);
            // A non-null ItemSource means the tabs are built, which FlipTo depends on.
            await WaitUntil(() => Find<TabbedCarouselView>(CurrentPage).ItemSource != null);
            return (ClientPolicyDetailsViewModel)CurrentPage.BindingContext;
        }

        [Fact]
        public async Task ClientIntelligenceByCategoryAndABookmarkThatStays()
        {
            var intelligence = await OpenClientIntelligence("Payments");
            Assert.Equal(new[] { "9002", "9003" }, intelligence.ActivityFeedList.Select(feed => feed.CaseId));
            Assert.All(intelligence.ActivityFeedList, feed => Assert.Equal("Payments", feed.Category));
            // The search finds at least one entry mentioning the searched client name.
            Assert.Contains((await intelligence.GetSearchResults("Dana")).Select(cell => cell.Text), text => text.Contains("Dana"));

            ActivityFeed feed = intelligence.ActivityFeedList.First(item => item.CaseId == "9002");
            Assert.False(feed.IsBookMarked);
            // Bookmarks the unmarked entry, and the wait confirms it joins BookmarksList.
            intelligence.UpdateBookmarkItem(feed);
            await WaitUntil(() => !intelligence.IsLoading && intelligence.BookmarksList?.Values.SelectMany(list => list).Any(item => item.CaseId == "9002") == true);

            // Opening the category again from home reads the bookmark back through a new load, not
            // from the earlier view model.
            var again = await OpenClientIntelligence("Payments");
            await WaitUntil(() => again.BookmarksList?.Values.SelectMany(list => list).Any(item => item.CaseId == "9002") == true);
            Assert.True(again.ActivityFeedList.First(item => item.CaseId == "9002").IsBookMarked);

            // Each bookmark taken off in the bookmarks, the last one too, is unmarked in the feed.
            try
            {
                // ToList snapshots the case ids, because each tap below removes an item from the
                // collection being enumerated.
                foreach (string caseId in again.BookmarksList.Values.SelectMany(list => list).Select(item => item.CaseId).ToList())
                {
                    // The card must hold an item that is in BookmarksList, so the tap lands on the
                    // bookmarks section and not on the same case's card in the feed.
                    var bookmark = Find<CIActivityCardTemplate>(CurrentPage, card => card.BindingContext is ActivityFeed item && item.CaseId == caseId && again.BookmarksList.Values.Any(list => list.Contains(item)));
                    Tap(Find<Image>(bookmark, image => image.IsVisible && AutomationProperties.GetHelpText(image).StartsWith("Bookmark is On")));
                    await WaitUntil(() => !again.IsLoading && !again.ActivityFeedList.Any(item => item.CaseId == caseId && item.IsBookMarked));
                }

                // After the last bookmark is removed, HasBookmarks turns false.
                Assert.False(again.HasBookmarks);
            }
            finally
            {
                // Reseeding restores the business data, so no bookmark added or removed here leaks
                // into other tests.
                fixture.SeedBusinessAgain();
            }
        }

        /// <summary>
        /// Opens the intelligence page through the home category filter and waits for both the feed
        /// and the bookmarks to load.
        /// </summary>
        private async Task<ClientIntelligenceViewModel> OpenClientIntelligence(string category)
        {
            HomeView home = await fixture.SignInToHome("JSMITH", "Agent#2024");
            var homeViewModel = (HomeViewModel)home.BindingContext;
            await ActWhenFree(() => homeViewModel.ApplyCICategoryFilter(category), () => CurrentPage is ClientIntelligenceView);
            var intelligence = (ClientIntelligenceViewModel)CurrentPage.BindingContext;
            await WaitUntil(() => intelligence.ActivityFeedList?.Count > 0 && intelligence.BookmarksList != null);
            return intelligence;
        }

        private async Task<ClientInformationViewModel> OpenClientInformation()
        {
            HomeView home = await fixture.SignInToHome("JSMITH", "Agent#2024");
            // The Inforce widget on home leads to the client list.
            await TapWhenFree(Find<InforceWidget>(home), () => CurrentPage is ClientInformationView);
            var clients = (ClientInformationViewModel)CurrentPage.BindingContext;
            await WaitUntil(() => clients.ClientList?.Count > 0);
            return clients;
        }
    }
}
