/*
 * Drives the More menu pages on the UI thread: notification and delivery preferences, contact
 * details, switching to a writing agent, sign-out, activity logging, training, support, service
 * forms and portal content. Each test signs in through the shared fixture, taps or calls view
 * models to reach a page, and polls until loading settles. Most saved changes are then checked in
 * the fixture's Store or by reopening the page. Tests that change global or stored state restore
 * it (the acting agent, the timer interval, the mobile number) so later tests in the collection
 * see the seeded values.
 */
using NordaVo.Business;
using NordaVo.Controls;
using NordaVo.Models;
using NordaVo.ViewModels;
using NordaVo.Views;
using Xunit;
using static NordaVo.Tests.UiHelpers;

namespace NordaVo.Tests.Views
{
    /// <summary>
    /// The More menu: preferences that a save keeps, acting for a writing agent, and signing out.
    /// </summary>
    [Collection("App")]
    public class MoreMenuTests
    {
        /// <summary>
        /// The shared collection fixture, whose Store receives what the pages save.
        /// </summary>
        private readonly AppFixture fixture;

        public MoreMenuTests(AppFixture fixture) => this.fixture = fixture;

        [Fact]
        public async Task ChangedNotificationPreferencesAreSavedAndReadBack()
        {
            PreferencesViewModel preferences = await OpenPreferences();
            // Subtype 21 starts with SMS off in the seeded preferences.
            NotificationItem alert = preferences.NotificationCategoryList.SelectMany(category => category.NotificationList).First(item => item.NotificationSubTypeId == 21);
            Assert.False(alert.Optin.IsSMSSelected);

            alert.Optin.IsSMSSelected = true;
            NotificationItem lapse = preferences.NotificationCategoryList.SelectMany(category => category.NotificationList).First(item => item.NotificationSubTypeId == 31);
            lapse.Optin.IsEmailSelected = false;
            // Takes the first digest item whose subtype is not 3.
            NotificationItem digest = preferences.SummaryDigestNotificationList.First(item => item.NotificationSubTypeId != 3);
            Assert.True(digest.Optin.IsWeekly);
            digest.Optin.IsWeekly = false;
            digest.Optin.IsDaily = true;
            // OnDisappearing is called directly to trigger the save. Saved21 then polls the store
            // until subtype 21 shows SMS on.
            preferences.OnDisappearing();
            await WaitUntil(Saved21);

            PreferencesViewModel again = await OpenPreferences();
            Assert.True(again.NotificationCategoryList.SelectMany(category => category.NotificationList).First(item => item.NotificationSubTypeId == 21).Optin.IsSMSSelected);
            NotificationItem lapseAgain = again.NotificationCategoryList.SelectMany(category => category.NotificationList).First(item => item.NotificationSubTypeId == 31);
            // The email opt-out is kept alongside an SMS opt-in that stays on.
            Assert.Equal((false, true), (lapseAgain.Optin.IsEmailSelected, lapseAgain.Optin.IsSMSSelected));
            Assert.Equal(new[] { "Client Intelligence", "Underwriting decisions" }, again.SummaryDigestNotificationList.Select(item => item.NotificationText));
            // The first digest item, the one changed above, now reads daily.
            Assert.True(again.SummaryDigestNotificationList[0].Optin.IsDaily);
        }

        [Fact]
        public async Task AManagerActsForAWritingAgentAndSeesTheirBusiness()
        {
            HomeView home = await fixture.SignInToHome("MWILLIAMS", "Manager#2024");
            await TapWhenFree(Find<Label>(home, label => label.Text == "Switch Role"), () => CurrentPage is WritingAgentsListView);
            var agents = (WritingAgentsListViewModel)CurrentPage.BindingContext;
            // The card is looked up again on every call, because the page can rebuild its views
            // while the list loads.
            Func<View> agentCard = () => Find<View>(CurrentPage, view => view.BindingContext is WritingAgent && view.GestureRecognizers.Count > 0);
            await WaitUntil(() => agents.WritingAgentsList?.Count == 1 && agentCard() != null);

            await TapWhenFree(agentCard(), () => CurrentPage is HomeView);
            var actingHome = (HomeViewModel)CurrentPage.BindingContext;
            await WaitUntil(() => !actingHome.IsCardsLoading && actingHome.AgentOverview != null);

            // Acting for the writing agent sets DownlineAgentUserId to that agent's user id.
            Assert.Equal("JSMITH", BusinessFacade.Instance.DownlineAgentUserId);
            // The acting home shows the writing agent's business.
            Assert.Equal(3, actingHome.AgentOverview.AgentNewBusinessCases.TotalNumberOfCases);
            try
            {
                await TapWhenFree(Find<InforceWidget>(CurrentPage), () => CurrentPage is ClientInformationView);
                var clients = (ClientInformationViewModel)CurrentPage.BindingContext;
                // The client list is the writing agent's, with three clients.
                await WaitUntil(() => clients.ClientList?.Count == 3);

                await ActWhenFree(() => clients.NavigateToMenuItemPage(PageName.WritingAgents), () => CurrentPage is WritingAgentsListView);
                var list = (WritingAgentsListViewModel)CurrentPage.BindingContext;
                await WaitUntil(() => list.WritingAgentsList?.Count == 1);
                // A search matching no agent puts the list into its empty-search state.
                Type(CurrentPage, "Search agents", "Nobody");
                await WaitUntil(() => list.IsEmptySearchResults);
                // Tapping the manager's own entry returns home and clears the acting agent.
                await TapWhenFree(Find<Label>(CurrentPage, label => label.Text == "Maria Williams"), () => CurrentPage is HomeView);
                Assert.Null(BusinessFacade.Instance.DownlineAgentUserId);
            }
            finally
            {
                // Cleared here so no later test runs while acting for the writing agent.
                BusinessFacade.Instance.DownlineAgentUserId = null;
            }
        }

        [Fact]
        public async Task SignOutFromPreferencesReturnsToTheSignInPageAndLogsTheSignOut()
        {
            await OpenPreferences();
            await TapWhenFree(Find<Label>(CurrentPage, label => label.Text == "Sign Out"), () => CurrentPage is LoginView);

            // Signing out clears the agent profile.
            Assert.Null(BusinessFacade.Instance.AgentProfile);
            // The sign-out activity is logged to the store with "102" in its JSON.
            await WaitUntil(() => fixture.Store.Activities.TryGetValue("JSMITH", out var activities) && activities.Any(item => item.ToJsonString().Contains("102")));
        }

        [Fact]
        public async Task WhileSignedInTheLogTimerSendsTheActivitiesLoggedOnce()
        {
            // The app is opened a second time in the same process, as after Back from the sign-in page.
            fixture.StartApp();
            HomeView home = await fixture.SignInToHome("JSMITH", "Agent#2024");
            // Counts logged activities with event id 301. ToList snapshots the list while the
            // timer may be appending to it.
            int ViewedTrainings() => fixture.Store.Activities.TryGetValue("JSMITH", out var activities) ? activities.ToList().Count(item => (int)item["EventId"] == 301) : 0;
            int before = ViewedTrainings();
            await TapWhenFree(Find<Label>(home, label => label.Text == "Training"), () => CurrentPage is TrainingView);

            // The timer fires each minute; here it fires sooner.
            BusinessFacade.Instance.UserActivityLogTimer.Interval = 100;
            try
            {
                // The first send after opening Training raises the count.
                await WaitUntil(() => ViewedTrainings() > before);
                await Task.Delay(500);
                // Half a second at a 100 ms interval is about five more ticks, and the count must
                // rise by exactly one, so each activity is sent only once.
                Assert.Equal(before + 1, ViewedTrainings());
            }
            finally
            {
                // Restores the one-minute interval for later tests.
                BusinessFacade.Instance.UserActivityLogTimer.Interval = 60000;
            }
        }

        [Fact]
        [OnDay("2026-12-14")]
        public async Task TrainingListsTheComingWebinarsAndThoseOfADay()
        {
            TrainingViewModel training = await OpenTraining();

            // Four upcoming webinars across all groups before any day is picked.
            Assert.Equal(4, training.GroupedTrainingList.Values.Sum(list => list.Count));

            // The calendar opens on this month; the 16th, two days on, has one webinar.
            EventsCalendar calendar = await OpenTrainingCalendar(training);
            // Tapping a day cell narrows the TRAININGS group to that day's webinars.
            TapCell(calendar, "16");
            Assert.Equal("Annuity Suitability Refresher", Assert.Single(training.GroupedTrainingList["TRAININGS"]).Title);

            // The arrow in grid column 2 moves the calendar on by a month.
            Tap(Find<CircularImageButton>(calendar, arrow => Grid.GetColumn(arrow) == 2));
            DateTime nextMonth = DateTime.Today.AddMonths(1);
            // Every listed training now falls in the next month.
            await WaitUntil(() => !training.IsLoading && training.GroupedTrainingList.Values.SelectMany(list => list)
                .All(item => (item.StartDate.Year, item.StartDate.Month) == (nextMonth.Year, nextMonth.Month)));

            // The month after has no training: its message shows, and no card of the month before.
            Tap(Find<CircularImageButton>(calendar, arrow => Grid.GetColumn(arrow) == 2));
            await WaitUntil(() => !training.IsLoading && !training.HasTrainings);
            // With no trainings, the layout bound to the grouped list is hidden, so no card from
            // the earlier month shows.
            Assert.False(Find<VerticalStackLayout>(CurrentPage, layout => BindableLayout.GetItemsSource(layout) == training.GroupedTrainingList).IsVisible);
        }

        [Fact]
        [OnDay("2027-01-30")]
        public async Task OnTheThirtiethOfAMonthBeforeAShorterOneTheCalendarStillHoldsThatDaysWebinar()
        {
            TrainingViewModel training = await OpenTraining();

            await OpenTrainingCalendar(training);
            Assert.Equal("Indexed Universal Life Basics", Assert.Single(training.GroupedTrainingList["TRAININGS"]).Title);
        }

        [Fact]
        public async Task ACallBackRequestWithAnEmptyFieldIsRefusedAndAFullOneSent()
        {
            HomeView home = await fixture.SignInToHome("JSMITH", "Agent#2024");
            var homeViewModel = (HomeViewModel)home.BindingContext;
            await ActWhenFree(() => homeViewModel.NavigateToMenuItemPage(PageName.Support), () => CurrentPage is SupportView);
            Page page = CurrentPage;
            var support = (SupportViewModel)page.BindingContext;

            // Fills the phone number and best time but leaves the description empty.
            Type(page, "Phone Number *", "5155550100");
            var bestTime = Find<CustomEntry>(page, entry => entry.HeaderText == "Best Time to Call *");
            // Picks the first offered time.
            bestTime.EntryText = bestTime.PickerSource[0];
            // The empty description is refused with an error, and no callback reaches the store.
            await TapWhenFree(Find<CustomButton>(page, button => button.Text == "Call Back"), () => !string.IsNullOrEmpty(support.ErrorText));
            Assert.Equal("Please enter a brief description.", support.ErrorText);
            Assert.Empty(fixture.Store.Callbacks);

            Find<CustomEditor>(page).EditorText = "Alice Carter, L7000101: the draft date.";
            await TapWhenFree(Find<CustomButton>(page, button => button.Text == "Call Back"), () => support.IsSuccessPopupVisible);
            // The stored request's UserName joins the agent's name to the agent number with " #".
            Assert.Contains(fixture.Store.Callbacks, request => request["Description"].ToString() == "Alice Carter, L7000101: the draft date." && request["UserName"].ToString() == "John Smith #A20001");
        }

        [Fact]
        public async Task AChangedPolicyDeliveryChoiceIsSavedAndReadBack()
        {
            MailingPreferencesViewModel mailing = await OpenMailingPreferences();
            // The seeded choices: life policies go to the agent's address, annuities to the
            // agency's.
            Assert.True(mailing.DeliveryAddressList.First(address => address.AddressOwner == "Agent").IsLifeSelected);
            Assert.True(mailing.DeliveryAddressList.First(address => address.AddressOwner == "Agency").IsAnnuitySelected);

            // Moves life delivery to the client's address, leaving annuity delivery with the
            // agency.
            await mailing.UpdateAddressPreferences("Life", "O");
            Assert.True(mailing.DeliveryAddressList.First(address => address.AddressOwner == "Client").IsLifeSelected);

            // Reopening reads both choices back from the store.
            MailingPreferencesViewModel again = await OpenMailingPreferences();
            Assert.True(again.DeliveryAddressList.First(address => address.AddressOwner == "Client").IsLifeSelected);
            Assert.True(again.DeliveryAddressList.First(address => address.AddressOwner == "Agency").IsAnnuitySelected);
        }

        [Fact]
        public async Task AChangedMobileNumberIsSavedToTheProfile()
        {
            PreferencesViewModel preferences = await OpenPreferences();
            await TapWhenFree(Find<NavigationCard>(CurrentPage, card => card.HeaderText == "Contact Information"), () => CurrentPage is ContactInformationView);
            var contact = (ContactInformationViewModel)CurrentPage.BindingContext;
            // The seeded mobile number is shown with dashes.
            Assert.Equal("515-555-0177", contact.Mobile);

            contact.Mobile = "515-555-0199";
            await ActWhenFree(() => { contact.SaveContactInfoCommand.Execute(null); return Task.CompletedTask; }, () => contact.SuccessMessage == "Contact Info updated successfully!");
            var profile = fixture.Store.Agents["JSMITH"].Profile;
            // The profile stores the number with its dashes removed.
            Assert.Equal("5155550199", profile["Contacts"].AsArray().First(item => item["ContactType"].ToString() == "MobilePhone")["ContactInfo"].ToString());

            // The preferences reload their numbers; the next tests see the seeded number again.
            await WaitUntil(() => !preferences.IsCardsLoading);
            // The seeded number is restored once the preferences page has reloaded.
            profile["Contacts"].AsArray().First(item => item["ContactType"].ToString() == "MobilePhone")["ContactInfo"] = "515-555-0177";
        }

        [Fact]
        public async Task AServiceFormsPhoneLinkDialsAndItsContactLinkOpensSupport()
        {
            HomeView home = await fixture.SignInToHome("JSMITH", "Agent#2024");
            await TapWhenFree(Find<Label>(home, label => label.Text == "Service Forms"), () => CurrentPage is ServiceFormsView);
            var forms = (ServiceFormsViewModel)CurrentPage.BindingContext;

            // The controller interface lets the test raise Navigating as a link tap in the page
            // would.
            var page = (IWebViewController)Find<WebView>(CurrentPage);
            await WaitUntil(() => !forms.IsLoading);
            page.SendNavigating(new WebNavigatingEventArgs(WebNavigationEvent.NewPage, null, "tel:800-555-0123"));
            // A tel: link dials the number with its dashes removed.
            await WaitUntil(() => NordaVo.Platform.PlatformHost.Actions.Contains("dial 8005550123"));
            // A link to a PDF opens the PDF viewer.
            await ActWhenFree(() => { page.SendNavigating(new WebNavigatingEventArgs(WebNavigationEvent.NewPage, null, "https://www.insurer.example/forms/beneficiary-change.pdf")); return Task.CompletedTask; }, () => CurrentPage is ShowPdfView);
            var pdf = (ShowPdfViewModel)CurrentPage.BindingContext;
            await WaitUntil(() => !pdf.IsLoading && !string.IsNullOrEmpty(pdf.DocumentName));
            Assert.True(pdf.IsDocumentAvailable);
            await ActWhenFree(pdf.Navigator.NavigateBack, () => CurrentPage is ServiceFormsView);
            // A ContactUs link opens the Support page.
            await ActWhenFree(() => forms.HandleWebPageNavigation("https://www.insurer.example/customer/ContactUs", false), () => CurrentPage is SupportView);
        }

        [Fact]
        public async Task PortalContentsMenuIsTheSitesMenuOfItsSectionWithoutTheSuppressedItems()
        {
            HomeView home = await fixture.SignInToHome("JSMITH", "Agent#2024");
            await TapWhenFree(Find<Label>(home, label => label.Text == "Training Resources"), () => CurrentPage is PortalContentView);
            // The tap on the next lines waits for the navigation into the portal page to finish.
            await WaitUntil(() => !((BaseViewModel)CurrentPage.BindingContext).Navigator.IsBusy);
            var portal = (PortalContentViewModel)CurrentPage.BindingContext;
            Func<Label> compliance = () => Find<Label>(CurrentPage, label => label.Text == "Compliance & Ethics");
            // The menu must be rendered, not just loaded, for its label to be tapped.
            await WaitUntil(() => portal.ContentMenu != null && compliance() != null);

            Assert.Equal(new[] { "Product Training", "Compliance & Ethics" }, portal.ContentMenu.Select(menu => menu.Title));
            Assert.Equal(new[] { "Annuities", "Life Insurance" }, portal.ContentMenu[0].SubMenu.Select(menu => menu.Title));
            // Opening an item shows it in the web view, and the page title becomes "Back".
            await TapWhenFree(compliance(), () => portal.PageTitle == "Back");
            // The loaded URL carries the disableua and disablega query parameters.
            Assert.Equal("https://www.portal.example/agent/training/compliance?disableua=1&disablega=1", portal.WebSourceUrl);
            Assert.True(Find<WebView>(CurrentPage).IsVisible);

            await WaitUntil(() => !portal.Navigator.IsBusy);
            // Another top-level item opens a new portal page with its own view model.
            await TapWhenFree(Find<Label>(CurrentPage, label => label.Text == "Sales & Marketing"), () => CurrentPage.BindingContext != portal);
            Assert.Equal("Sales & Marketing", ((PortalContentViewModel)CurrentPage.BindingContext).PageTitle);
        }

        private async Task<TrainingViewModel> OpenTraining()
        {
            HomeView home = await fixture.SignInToHome("JSMITH", "Agent#2024");
            await TapWhenFree(Find<Label>(home, label => label.Text == "Training"), () => CurrentPage is TrainingView);
            var training = (TrainingViewModel)CurrentPage.BindingContext;
            // Waits until the grouped trainings exist and card loading has ended.
            await WaitUntil(() => training.GroupedTrainingList != null && !training.IsCardsLoading);
            return training;
        }

        private static async Task<EventsCalendar> OpenTrainingCalendar(TrainingViewModel training)
        {
            var calendar = Find<EventsCalendar>(CurrentPage);
            // The calendar opens from the tappable image in grid column 4.
            Tap(Find<Image>(CurrentPage, image => Grid.GetColumn(image) == 4 && image.GestureRecognizers.Count > 0));
            await WaitUntil(() => calendar.IsVisible && !training.IsLoading);
            return calendar;
        }

        private async Task<MailingPreferencesViewModel> OpenMailingPreferences()
        {
            await OpenPreferences();
            await TapWhenFree(Find<NavigationCard>(CurrentPage, card => card.HeaderText == "Policy Delivery"), () => CurrentPage is MailingPreferencesView);
            var mailing = (MailingPreferencesViewModel)CurrentPage.BindingContext;
            // Three delivery addresses are listed: agent, agency and client.
            await WaitUntil(() => mailing.DeliveryAddressList?.Count == 3);
            return mailing;
        }

        /// <summary>
        /// Looks through every stored notification category for subtype 21 with SMS opted in.
        /// </summary>
        private bool Saved21() => fixture.Store.Business["JSMITH"]["Preferences"]["NotificationPreferences"]["Category"].AsArray()
            .SelectMany(category => category["NotificationSubCategory"].AsArray()).Any(item => (int)item["NotificationSubTypeId"] == 21 && (bool)item["Optin"]["IsSMSSelected"]);

        private async Task<PreferencesViewModel> OpenPreferences()
        {
            HomeView home = await fixture.SignInToHome("JSMITH", "Agent#2024");
            await TapWhenFree(Find<Label>(home, label => label.Text == "Preferences"), () => CurrentPage is PreferencesView);
            var preferences = (PreferencesViewModel)CurrentPage.BindingContext;
            // Waits until the notification categories have loaded and card loading has ended.
            await WaitUntil(() => preferences.NotificationCategoryList?.Count > 0 && !preferences.IsCardsLoading);
            return preferences;
        }
    }
}
