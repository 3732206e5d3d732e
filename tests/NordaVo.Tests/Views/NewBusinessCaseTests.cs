/*
 * Opens new business cases from the home page's quick filters and case cards, then works the case
 * pages as a user would. The tests cover requirements grouped by who must act and their due lines,
 * status history, photo uploads merged into one PDF and sent, message replies and unread counts,
 * eDelivery resend and unlock, and policy promise orders. OpenCase is the entry point of every
 * test: it signs in, applies a quick filter, taps the case card and waits until the details and
 * loading flags settle. Tests change the fixture's store (uploads, messages, case states), and
 * Dispose reseeds it after each test. A later OpenCase within the same test therefore reads what
 * the earlier steps left behind.
 */
using NordaVo.Business;
using NordaVo.Controls;
using NordaVo.Models;
using NordaVo.Platform;
using NordaVo.Utilities;
using NordaVo.ViewModels;
using NordaVo.Views;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using Xunit;
using static NordaVo.Tests.UiHelpers;

namespace NordaVo.Tests.Views
{
    /// <summary>
    /// A new business case from the new business list: its requirements and their history, an upload, its
    /// messages, the case tracker with eDelivery, and the policy promise, as the services stand-in keeps them.
    /// </summary>
    [Collection("App")]
    public class NewBusinessCaseTests : IDisposable
    {
        /// <summary>
        /// The fixture signs in, records uploads in its store, and reseeds the cases between tests.
        /// </summary>
        private readonly AppFixture fixture;

        public NewBusinessCaseTests(AppFixture fixture) => this.fixture = fixture;

        /// <summary>
        /// Each test, whatever their order, starts from the seeded cases.
        /// </summary>
        public void Dispose() => fixture.SeedBusinessAgain();

        [Fact]
        [OnDay("2026-12-14")]
        public async Task ACasesRequirementsAreSortedByWhoMustAct()
        {
            NewBusinessPolicyDetailsViewModel details = await OpenCase("L7000101", "Pending New Business");

            // Requirements are split into three lists by who must act, and this case has exactly
            // one in each. Only the one needing action accepts uploads.
            NBPolicyRequirement amendment = Assert.Single(details.NBPolicyDetails.ActionRequiredList);
            Assert.Equal("Signed Amendment", amendment.Requirement);
            Assert.True(amendment.CanUploadForms);
            Assert.Equal("Paramedical Exam", Assert.Single(details.NBPolicyDetails.ActionInProgressList).Requirement);
            Assert.Equal("Completed", Assert.Single(details.NBPolicyDetails.ActionCompletedList).ResponsiblePartyText);
            // The application summary is keyed by its display label.
            Assert.Equal("Alice Carter", details.ApplicationSummary["Owner Name"]);

            var overview = Find<TabbedCarouselView>(CurrentPage).ItemSource[0].CarouselItemTemplate;
            // An open requirement shows how long it has been due, counted to the test's day. A
            // satisfied one shows the date it was satisfied instead.
            Assert.Equal(new[] { "Due Since", "13 days" }, DueLabels(overview, amendment));
            Assert.Equal(new[] { "Date Satisfied", "11/02/2026" }, DueLabels(overview, details.NBPolicyDetails.ActionCompletedList[0]));
            // The requirement's menu tap is made only once the navigator reports idle.
            await WaitUntil(() => !details.Navigator.IsBusy);
            // The menu button of this requirement shows an overlay. Downloading opens the form in
            // the browser, which is recorded in PlatformHost.Actions, and the overlay then closes.
            TapButton(Find<NBPolicyRequirementTemplate>(overview, template => template.BindingContext == amendment), "•••");
            TapButton(overview, "Download Form(s)");
            await WaitUntil(() => PlatformHost.Actions.Contains("browser https://www.insurer.example/forms/policy-amendment.pdf"));
            Assert.False(overview.FindByName<Grid>("overlay").IsVisible);
        }

        [Fact]
        public async Task AMedicalRequirementsStatusHistoryOpensFromItsCase()
        {
            NewBusinessPolicyDetailsViewModel details = await OpenCase("L7000101", "Pending New Business");
            NBPolicyRequirement exam = details.NBPolicyDetails.ActionInProgressList[0];
            // The HISTORY button is found only after the requirement's status history is flagged
            // available, so the test waits for that first.
            await WaitUntil(() => exam.IsStatusHistoryAvailable);

            var template = Find<NBPolicyRequirementTemplate>(Find<TabbedCarouselView>(CurrentPage).ItemSource[0].CarouselItemTemplate, item => item.BindingContext == exam);
            await TapWhenFree(Find<CustomButton>(template, button => button.Text == "HISTORY"), () => CurrentPage is NewBusinessRequirementHistoryView);
            var history = (NewBusinessRequirementHistoryViewModel)CurrentPage.BindingContext;
            // History entries come in date order, with the case's policy number and the facility
            // name.
            Assert.Equal(new[] { "11/05/2026", "11/20/2026" }, history.NBRequirementStatusList.Select(status => status.StatusEventDate));
            Assert.Equal(("L7000101", "Exam Partners"), (history.PolicyNumber, history.FacilityName));
        }

        [Fact]
        public async Task PhotosOfARequirementAreUploadedAsOnePdfAndTheRequirementIsReceived()
        {
            NewBusinessPolicyDetailsViewModel details = await OpenCase("A8000202", "Pending New Business");
            // This case shows its transfer section, listing two transfer companies in order.
            Assert.True(Find<NBTransferDetails>(Find<TabbedCarouselView>(CurrentPage).ItemSource[0].CarouselItemTemplate).IsVisible);
            Assert.Equal(new[] { "Fabrikam Life", "Northwind Annuity" }, details.NBPolicyDetails.TransferDetailsList.Select(transfer => transfer.TransferCompany));
            // NextFile is the path the device's picker returns next. This first photo uses the
            // default red of 40.
            PlatformHost.Device.NextFile = Photo("first.png", 40);
            // UPLOAD with the photo library choice leads to the preview page, where further pages
            // can be added.
            await Upload("Transfer Form", "Photo Library", () => CurrentPage is PreviewDocumentView);

            var preview = (PreviewDocumentViewModel)CurrentPage.BindingContext;
            var carousel = Find<CarouselView>(CurrentPage);
            foreach (string photo in new[] { "second.png", "third.png" })
            {
                int pages = preview.DocumentPageList.Count;
                // Each new photo's red channel comes from the page count, so the pages differ in
                // pixels. One page gives 100 and two pages give 200.
                PlatformHost.Device.NextFile = Photo(photo, (byte)(pages * 100));
                TapButton(CurrentPage, "Add Pages");
                await WaitUntil(() => preview.DocumentPageList.Count == pages + 1);
            }

            // After each addition the carousel shows the newest page, here the third.
            Assert.Same(preview.DocumentPageList[2], carousel.CurrentItem);
            DocumentPageInfo second = preview.DocumentPageList[1];
            // Position 1 selects the middle page. The circular button asks to delete the page
            // shown, and the popup confirms it.
            carousel.Position = 1;
            Tap(Find<CircularImageButton>(CurrentPage));
            TapButton(Find<DeleteDocumentPagePopup>(CurrentPage), "Delete");
            await WaitUntil(() => preview.DocumentPageList.Count == 2);
            Assert.DoesNotContain(second, preview.DocumentPageList);
            // Continue merges the remaining pages and returns to the case with one document queued
            // for sending.
            TapButton(CurrentPage, "Continue");
            await WaitUntil(() => CurrentPage is NewBusinessPolicyDetailsView && details.UploadDocumentList?.Count == 1);

            // An upload's PDF is read from a file stream that stays open until it is collected; as on a phone with
            // memory to spare, nothing is collected before the next upload writes its PDF there.
            Assert.True(GC.TryStartNoGCRegion(256 * 1024 * 1024));
            // SEND posts the queued PDF. The store records its policy number, document name and
            // bytes as one upload.
            TapButton(Find<NBPolicyUploadDetails>(CurrentPage), "SEND");
            await WaitUntil(() => fixture.Store.Uploads.Count == 1);
            (string policyNumber, string documentName, byte[] pdf) = Assert.Single(fixture.Store.Uploads);
            Assert.Equal(("A8000202", "Transfer Form"), (policyNumber, documentName));
            using PdfSharpCore.Pdf.PdfDocument document = PdfSharpCore.Pdf.IO.PdfReader.Open(new MemoryStream(pdf), PdfSharpCore.Pdf.IO.PdfDocumentOpenMode.ReadOnly);
            // Three photos minus the deleted one leave two pages, one per photo.
            Assert.Equal(2, document.PageCount);
            // Once sent, no requirement needs action. The transfer form moves to in progress and
            // no longer accepts uploads.
            await WaitUntil(() => !details.HasActionsRequired);
            Assert.False(Assert.Single(details.NBPolicyDetails.ActionInProgressList, item => item.Requirement == "Transfer Form").CanUploadForms);

            // A second photo upload sends its own page.
            details = await OpenCase("L7000101", "Pending New Business");
            // This upload takes a single photo with the default colour and goes straight to
            // Continue.
            PlatformHost.Device.NextFile = Photo("amendment.png");
            await Upload("Signed Amendment", "Photo Library", () => CurrentPage is PreviewDocumentView);
            TapButton(CurrentPage, "Continue");
            await WaitUntil(() => CurrentPage is NewBusinessPolicyDetailsView && details.UploadDocumentList?.Count == 1);
            TapButton(Find<NBPolicyUploadDetails>(CurrentPage), "SEND");
            await WaitUntil(() => fixture.Store.Uploads.Count == 2);
            (policyNumber, documentName, byte[] amendment) = fixture.Store.Uploads.Last();
            Assert.Equal(("L7000101", "Signed Amendment"), (policyNumber, documentName));
            // The runtime can end the no-GC region by itself once allocations exceed its budget,
            // and EndNoGCRegion throws when no region is active. It is therefore called only while
            // the latency mode still reports one.
            if (System.Runtime.GCSettings.LatencyMode == System.Runtime.GCLatencyMode.NoGCRegion)
            {
                GC.EndNoGCRegion();
            }

            using PdfSharpCore.Pdf.PdfDocument amendmentDocument = PdfSharpCore.Pdf.IO.PdfReader.Open(new MemoryStream(amendment), PdfSharpCore.Pdf.IO.PdfDocumentOpenMode.ReadOnly);
            // The single photo gives a one-page PDF, so no pages from the earlier upload leak into
            // it.
            Assert.Equal(1, amendmentDocument.PageCount);

            // The third upload is by the other agent on their own case. It picks an existing PDF
            // from Files, which skips the preview and queues the file under its own name.
            details = await OpenCase("L7100404", "Pending New Business", "MWILLIAMS", "Manager#2024");
            PlatformHost.Device.NextFile = Path.Combine(Microsoft.Maui.Storage.FileSystem.CacheDirectory, "illustration.pdf");
            // The first upload's bytes are reused, so the final assertion can compare the sent
            // file byte for byte.
            File.WriteAllBytes(PlatformHost.Device.NextFile, pdf);
            await Upload("Signed Illustration", "Files", () => details.UploadDocumentList?.Count == 1);
            Assert.Equal("illustration.pdf", details.UploadDocumentList[0].FileName);
            TapButton(Find<NBPolicyUploadDetails>(CurrentPage), "SEND");
            await WaitUntil(() => fixture.Store.Uploads.Count == 3);
            (policyNumber, documentName, byte[] sent) = fixture.Store.Uploads.Last();
            Assert.Equal(("L7100404", "Signed Illustration"), (policyNumber, documentName));
            // A picked PDF is sent unchanged, not rebuilt from pages.
            Assert.Equal(pdf, sent);
        }

        [Fact]
        public async Task AReplyJoinsItsThreadAndReadingTheCaseLowersTheUnreadCount()
        {
            // The manager is resolved from the dependency provider so the unread count can be read
            // from the service, apart from the page.
            var newBusiness = DependencyProvider.Instance.GetInstance<INewBusinessManager>();
            NewBusinessPolicyDetailsViewModel details = await OpenCase("L7100404", "Pending New Business", "MWILLIAMS", "Manager#2024");
            // Before anything is read, one case of this agent has new messages.
            Assert.Equal(1, (await newBusiness.GetNBCountWithNewMessages()).Result);

            var messages = Find<TabbedCarouselView>(CurrentPage).ItemSource.First(tab => tab.Title == "MESSAGES").CarouselItemTemplate;
            MessageDetails unread = Assert.Single(details.UnreadNBMessageList);
            var tabs = Find<TabbedCarouselView>(CurrentPage);
            // Tab headers come from the collection view's item template. Building one for the
            // second tab shows its unread badge of "1".
            var messagesTab = (View)Find<CollectionView>(tabs).ItemTemplate.CreateContent();
            messagesTab.BindingContext = tabs.ItemSource[1];
            Assert.NotNull(Find<Label>(messagesTab, label => label.Text == "1" && label.IsVisible));
            // Tapping the unread message opens its thread, where a reply can be typed.
            Tap(Find<Border>(messages, message => message.BindingContext == unread));
            Assert.True(details.IsNBPolicyMessageThreadVisible);
            details.MessageEntryText = "The client signs it today.";
            await details.SendMessage();

            // The reply can land in either list, so both are searched for the message whose
            // InReplyToId is the unread message's id.
            MessageDetails reply = details.NBMessageList.Concat(details.UnreadNBMessageList).Single(message => message.InReplyToId == "M5");
            Assert.Equal(("You", "The client signs it today."), (reply.MessageSender, reply.MessageBody.HTMLData));
            // The thread lists the original message first and then the reply.
            Assert.Equal(new[] { "M5", reply.MessageId }, details.SelectedMessageThread.Select(message => message.MessageId));

            // Marking messages read lowers the service count asynchronously. The loop polls every
            // 100 ms and gives up after 100 tries, about ten seconds, stopping as soon as the
            // count is zero.
            details.UpdateNewMessagesAsRead();
            int unreadCount = 1;
            for (int i = 0; i < 100 && unreadCount > 0; i++)
            {
                await Task.Delay(100);
                unreadCount = (await newBusiness.GetNBCountWithNewMessages()).Result;
            }

            Assert.Equal(0, unreadCount);

            var topic = Find<Picker>(messages);
            // A topic with subtopics replaces the category list with them and clears the picker
            // (index -1). Choosing one of those subtopics then opens the new message layout.
            topic.SelectedItem = "Issue Instructions";
            Assert.Equal(new[] { "Change Effective Date", "Other" }, details.NBMessageCategoryList);
            await WaitUntil(() => topic.SelectedIndex == -1);
            topic.SelectedItem = "Other";
            Assert.True(details.IsNBNewMessageLayoutVisible);
            Assert.Equal(topic.SelectedItem, details.SelectedMessageCategory);
            details.MessageEntryText = "The premium is on its way.";
            await details.SendMessage();
            Assert.Contains(details.NBMessageList.Concat(details.UnreadNBMessageList), message => message.MessageBody.HTMLData == "The premium is on its way.");
        }

        [Fact]
        public async Task TheCaseTrackerShowsTheStagesAndAResendIsAllowedOnceInFifteenMinutes()
        {
            NewBusinessPolicyDetailsViewModel details = await OpenCase("L7000303", "Outstanding eDelivery");

            // Four stages are complete, and the tracker's index text shows the current stage out
            // of six.
            Assert.Equal(4, details.CaseTrackerStatusList.Count(stage => stage.IsCompleted));
            Assert.Equal(("Signed by Client", "6/6", "In Process"), (details.CurrentStatus, details.CurrentStatusIndex, details.CurrentStatusDescription));
            Assert.Equal("Resend", details.DeliveryButtonText);
            var overview = Find<TabbedCarouselView>(CurrentPage).ItemSource[0].CarouselItemTemplate;
            Assert.NotNull(Find<Label>(overview, label => label.Text == "6/6"));

            await WaitUntil(() => !details.Navigator.IsBusy);
            // The first resend succeeds, and the popup names the address the eDelivery went to.
            TapButton(overview, "Resend");
            await WaitUntil(() => details.IsUnlockResendPopupVisible);
            Assert.Equal(("eDelivery Re-Sent Successfully", "Sent to: carla.evans@mail.example"), (details.UnlockResendTitle, details.SentEmail));

            // Tapping the popup closes it.
            Tap(Find<UnlockResendPopup>(CurrentPage));
            Assert.False(details.IsUnlockResendPopupVisible);
            await WaitUntil(() => !details.Navigator.IsBusy);
            // A second resend right after the first is refused with a "Too Many Attempts" title.
            TapButton(overview, "Resend");
            await WaitUntil(() => details.IsUnlockResendPopupVisible);
            Assert.Equal("Too Many Attempts", details.UnlockResendTitle);

            // The case is not Resonant: its second tab holds its contacts and topics.
            CarouselItemInfo communication = Find<TabbedCarouselView>(CurrentPage).ItemSource[1];
            Assert.Equal("CASE COMMUNICATION", communication.Title);
            Assert.All(new[] { "UNDERWRITER", "Omar Reed", "Underwriting decision" }, text => Assert.NotNull(Find<Label>(communication.CarouselItemTemplate, label => label.Text == text && label.IsVisible)));
        }

        [Fact]
        public async Task AnUnlockedEDeliveryIsWithTheClientAgain()
        {
            // The "All" filter reaches the manager's locked case, whose delivery button reads
            // Unlock.
            NewBusinessPolicyDetailsViewModel details = await OpenCase("L7100505", "All", "MWILLIAMS", "Manager#2024");
            Assert.Equal("Unlock", details.DeliveryButtonText);
            await WaitUntil(() => !details.Navigator.IsBusy);
            TapButton(Find<TabbedCarouselView>(CurrentPage).ItemSource[0].CarouselItemTemplate, "Unlock");
            await WaitUntil(() => details.IsUnlockResendPopupVisible);
            Assert.Equal("eDelivery Unlocked Successfully", details.UnlockResendTitle);
            // Unlocking moves the case back to the client signing stage. Reopening the case shows
            // Resend and a banner naming who it was sent to.
            await WaitUntil(() => details.CurrentStatus == "Signed by Client");

            NewBusinessPolicyDetailsViewModel again = await OpenCase("L7100505", "All", "MWILLIAMS", "Manager#2024");
            Assert.Equal(("Resend", "Signed by Client"), (again.DeliveryButtonText, again.CurrentStatus));
            // The banner is formatted text, so its spans are joined to compare the whole sentence.
            Assert.Equal("The policy was sent to Dana Fox for eDelivery.", string.Concat(again.BannerDescription.Spans.Select(span => span.Text)));
        }

        [Fact]
        public async Task APolicyPromiseOrderedForTheClientShowsAsRequestedOnTheCase()
        {
            NewBusinessPolicyDetailsViewModel details = await OpenCase("L7000303", "Outstanding eDelivery");
            var overview = Find<TabbedCarouselView>(CurrentPage).ItemSource[0].CarouselItemTemplate;
            // The menu is opened again before each action taken from it.
            await OpenCaseMenu(details, overview);
            TapButton(overview, "View Policy Documents");
            await WaitUntil(() => details.IsDocumentListingPopupVisible);
            // This case has one policy document.
            Assert.Equal("Policy Contract", Assert.Single(details.DocumentsList).DocumentName);

            await OpenCaseMenu(details, overview);
            TapButton(overview, "Order Policy Promise");
            await WaitUntil(() => details.IsPolicyPromiseOrderDetailsVisible);
            // The agent's address is two lines, with the name first, joined by a newline.
            Assert.Equal("John Smith\n12 Grand Ave, Ames, IA 50010", details.AgentAddress);

            // CLIENT chooses the client's address, and the message tells that mailing waits for
            // the eDelivery to complete.
            details.PolicyPromiseAddressSelectedCommand.Execute("CLIENT");
            Assert.Equal("Your Client’s Policy Promise will be mailed after the eDelivery is completed.", details.PolicyPromiseMessage);
            // Placing the order shows the status popup. Reopening the case then shows the promise
            // as requested, and the status button reopens the popup.
            await TapWhenFree(Find<CustomButton>(Find<NBPolicyPromiseOrder>(CurrentPage), button => button.Text == "PLACE ORDER"), () => details.IsPolicyPromiseStatusPopupVisible);

            NewBusinessPolicyDetailsViewModel again = await OpenCase("L7000303", "Outstanding eDelivery");
            Assert.True(again.IsPolicyPromiseRequested);
            Assert.Equal(("Carla Evans", "Policy Promise Requested!"), (again.SentToPerson, again.PolicyPromiseStatus));
            TapButton(Find<TabbedCarouselView>(CurrentPage).ItemSource[0].CarouselItemTemplate, "Policy Promise Requested!");
            Assert.True(again.IsPolicyPromiseStatusPopupVisible);
        }

        /// <summary>
        /// Opens the case's menu from its banner once the app is no longer busy, as it ignores taps until then.
        /// </summary>
        private static async Task OpenCaseMenu(NewBusinessPolicyDetailsViewModel details, View overview)
        {
            await WaitUntil(() => !details.Navigator.IsBusy);
            TapButton(overview, "•••");
            // The check makes a missing menu entry fail here, rather than at the caller's next
            // tap.
            Assert.Contains("Order Policy Promise", details.NBContextMenuList["Actions"]);
        }

        /// <summary>
        /// Opens an agent's case from the new business list of the home page's quick filter, once it has loaded.
        /// </summary>
        private async Task<NewBusinessPolicyDetailsViewModel> OpenCase(string policyNumber, string quickFilter, string username = "JSMITH", string password = "Agent#2024")
        {
            // Every call signs in again, so the case is reached from a new home page.
            var home = (HomeViewModel)(await fixture.SignInToHome(username, password)).BindingContext;
            // Applying the quick filter navigates to the new business list.
            await ActWhenFree(() => home.ApplyNBQuickFilter(quickFilter), () => CurrentPage is NewBusinessView);
            var newBusiness = (NewBusinessViewModel)CurrentPage.BindingContext;
            // The list may fill in stages, so the wait needs both the wanted policy present and
            // the cards finished loading.
            await WaitUntil(() => newBusiness.NBPolicySummaryList?.Any(policy => policy.PolicyNumber == policyNumber) == true && !newBusiness.IsCardsLoading);

            NBPolicySummary summary = newBusiness.NBPolicySummaryList.First(policy => policy.PolicyNumber == policyNumber);
            View policies = Find<TabbedCarouselView>(CurrentPage).ItemSource[0].CarouselItemTemplate;
            // The card tapped is the one bound to that policy's summary.
            await TapWhenFree(Find<NBPolicyCardTemplate>(policies, card => card.BindingContext == summary), () => CurrentPage is NewBusinessPolicyDetailsView);
            var details = (NewBusinessPolicyDetailsViewModel)CurrentPage.BindingContext;
            // Details are read only once they exist and both loading flags are down.
            await WaitUntil(() => details.NBPolicyDetails != null && !details.IsCardsLoading && !details.IsLoading);
            return details;
        }

        /// <summary>
        /// The texts of the requirement's due or satisfied line, as shown.
        /// </summary>
        private static string[] DueLabels(View overview, NBPolicyRequirement requirement)
        {
            // Within the requirement's template, the first label whose parent is a visible
            // horizontal stack identifies the shown due or satisfied line. All of that stack's
            // children are then read as labels.
            var line = (HorizontalStackLayout)Find<Label>(Find<NBPolicyRequirementTemplate>(overview, template => template.BindingContext == requirement), label => label.Parent is HorizontalStackLayout { IsVisible: true }).Parent;
            return line.Children.Cast<Label>().Select(label => label.Text).ToArray();
        }

        /// <summary>
        /// Taps UPLOAD on the case's requirement and the action sheet's button.
        /// </summary>
        private static Task Upload(string requirement, string choice, Func<bool> done)
        {
            // The template is matched by the name of its bound requirement.
            var template = Find<NBPolicyRequirementTemplate>(Find<TabbedCarouselView>(CurrentPage).ItemSource[0].CarouselItemTemplate, template => (template.BindingContext as NBPolicyRequirement)?.Requirement == requirement);
            return ActWhenFree(() =>
            {
                // NextChoice is set before the tap so the action sheet opened by UPLOAD gets this
                // answer.
                PlatformHost.Device.NextChoice = choice;
                TapButton(template, "UPLOAD");
                // The tap itself is synchronous, and a completed task satisfies ActWhenFree's
                // signature.
                return Task.CompletedTask;
            }, done);
        }

        /// <summary>
        /// A photo in the app's cache folder, as the photo library gives it.
        /// </summary>
        private static string Photo(string name, byte red = 40)
        {
            // Writes a 300×400 PNG in one colour. Only the red channel varies between calls, with
            // green 90 and blue 160.
            string path = Path.Combine(Microsoft.Maui.Storage.FileSystem.CacheDirectory, name);
            using var image = new Image<Rgba32>(300, 400, new Rgba32(red, 90, 160));
            image.SaveAsPng(path);
            return path;
        }
    }
}
