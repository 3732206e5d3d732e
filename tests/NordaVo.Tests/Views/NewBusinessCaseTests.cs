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
    public class NewBusinessCaseTests
    {
        private readonly AppFixture fixture;

        public NewBusinessCaseTests(AppFixture fixture) => this.fixture = fixture;

        [Fact]
        public async Task ACasesRequirementsAreSortedByWhoMustAct()
        {
            NewBusinessPolicyDetailsViewModel details = await OpenCase("L7000101", "Pending New Business");

            NBPolicyRequirement amendment = Assert.Single(details.NBPolicyDetails.ActionRequiredList);
            Assert.Equal("Signed Amendment", amendment.Requirement);
            Assert.True(amendment.CanUploadForms);
            Assert.Equal("Paramedical Exam", Assert.Single(details.NBPolicyDetails.ActionInProgressList).Requirement);
            Assert.Equal("Completed", Assert.Single(details.NBPolicyDetails.ActionCompletedList).ResponsiblePartyText);
            Assert.Equal("Alice Carter", details.ApplicationSummary["Owner Name"]);
        }

        [Fact]
        public async Task AMedicalRequirementsStatusHistoryOpensFromItsCase()
        {
            NewBusinessPolicyDetailsViewModel details = await OpenCase("L7000101", "Pending New Business");
            NBPolicyRequirement exam = details.NBPolicyDetails.ActionInProgressList[0];
            await WaitUntil(() => exam.IsStatusHistoryAvailable);

            var template = Find<NBPolicyRequirementTemplate>(Find<TabbedCarouselView>(CurrentPage).ItemSource[0].CarouselItemTemplate, item => item.BindingContext == exam);
            await TapUntil(Find<CustomButton>(template, button => button.Text == "HISTORY"), () => CurrentPage is NewBusinessRequirementHistoryView);
            var history = (NewBusinessRequirementHistoryViewModel)CurrentPage.BindingContext;
            Assert.Equal(new[] { "11/05/2026", "11/20/2026" }, history.NBRequirementStatusList.Select(status => status.StatusEventDate));
            Assert.Equal(("L7000101", "Exam Partners"), (history.PolicyNumber, history.FacilityName));
        }

        [Fact]
        public async Task TwoPhotosOfARequirementAreUploadedAsOnePdfAndTheRequirementIsReceived()
        {
            NewBusinessPolicyDetailsViewModel details = await OpenCase("A8000202", "Pending New Business");
            Assert.True(Find<NBTransferDetails>(Find<TabbedCarouselView>(CurrentPage).ItemSource[0].CarouselItemTemplate).IsVisible);
            Assert.Equal(new[] { "Fabrikam Life", "Northwind Annuity" }, details.NBPolicyDetails.TransferDetailsList.Select(transfer => transfer.TransferCompany));
            var requirement = Find<NBPolicyRequirementTemplate>(Find<TabbedCarouselView>(CurrentPage).ItemSource[0].CarouselItemTemplate, template => (template.BindingContext as NBPolicyRequirement)?.Requirement == "Transfer Form");
            PlatformHost.Device.NextFile = Photo("first.png");
            await RetryUntil(() =>
            {
                PlatformHost.Device.NextChoice = "Photo Library";
                TapButton(requirement, "UPLOAD");
                return Task.CompletedTask;
            }, () => CurrentPage is PreviewDocumentView);

            var preview = (PreviewDocumentViewModel)CurrentPage.BindingContext;
            PlatformHost.Device.NextFile = Photo("second.png");
            preview.AddPagesCommand.Execute(null);
            preview.AddPagesCommand.Execute(null);
            await WaitUntil(() => preview.DocumentPageList.Count == 3);
            preview.DeletePageCommand.Execute(null);
            TapButton(Find<DeleteDocumentPagePopup>(CurrentPage), "Delete");
            await WaitUntil(() => preview.DocumentPageList.Count == 2);
            preview.DocumentScanContinueCommand.Execute(null);
            await WaitUntil(() => CurrentPage is NewBusinessPolicyDetailsView && details.UploadDocumentList?.Count == 1);

            await details.SendMessage();
            (string policyNumber, string documentName, byte[] pdf) = Assert.Single(fixture.Store.Uploads);
            Assert.Equal(("A8000202", "Transfer Form"), (policyNumber, documentName));
            using PdfSharpCore.Pdf.PdfDocument document = PdfSharpCore.Pdf.IO.PdfReader.Open(new MemoryStream(pdf), PdfSharpCore.Pdf.IO.PdfDocumentOpenMode.ReadOnly);
            Assert.Equal(2, document.PageCount);
            Assert.False(details.HasActionsRequired);
            Assert.False(Assert.Single(details.NBPolicyDetails.ActionInProgressList, item => item.Requirement == "Transfer Form").CanUploadForms);

            PlatformHost.Device.NextFile = Path.Combine(Microsoft.Maui.Storage.FileSystem.CacheDirectory, "form.pdf");
            File.WriteAllBytes(PlatformHost.Device.NextFile, pdf);
            Assert.True(await details.ChooseDocument());
        }

        [Fact]
        public async Task AReplyJoinsItsThreadAndReadingTheCaseLowersTheUnreadCount()
        {
            var newBusiness = DependencyProvider.Instance.GetInstance<INewBusinessManager>();
            NewBusinessPolicyDetailsViewModel details = await OpenCase("L7100404", "Pending New Business", "MWILLIAMS", "Manager#2024");
            Assert.Equal(1, (await newBusiness.GetNBCountWithNewMessages()).Result);

            var messages = Find<TabbedCarouselView>(CurrentPage).ItemSource.First(tab => tab.Title == "MESSAGES").CarouselItemTemplate;
            MessageDetails unread = Assert.Single(details.UnreadNBMessageList);
            Tap(Find<Border>(messages, message => message.BindingContext == unread));
            Assert.True(details.IsNBPolicyMessageThreadVisible);
            details.MessageEntryText = "The client signs it today.";
            await details.SendMessage();

            MessageDetails reply = details.NBMessageList.Concat(details.UnreadNBMessageList).Single(message => message.InReplyToId == "M5");
            Assert.Equal(("You", "The client signs it today."), (reply.MessageSender, reply.MessageBody.HTMLData));
            Assert.Equal(new[] { "M5", reply.MessageId }, details.SelectedMessageThread.Select(message => message.MessageId));

            details.UpdateNewMessagesAsRead();
            await WaitUntil(() => newBusiness.GetNBCountWithNewMessages().Result.Result == 0);

            var topic = Find<Picker>(messages);
            topic.SelectedItem = "Issue Instructions";
            Assert.Equal(new[] { "Change Effective Date", "Other" }, details.NBMessageCategoryList);
            topic.SelectedItem = topic.SelectedIndex == 0 ? "Other" : "Change Effective Date";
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

            Assert.Equal(4, details.CaseTrackerStatusList.Count(stage => stage.IsCompleted));
            Assert.Equal(("Signed by Client", "6/6", "In Process"), (details.CurrentStatus, details.CurrentStatusIndex, details.CurrentStatusDescription));
            Assert.Equal("Resend", details.DeliveryButtonText);
            var overview = Find<TabbedCarouselView>(CurrentPage).ItemSource[0].CarouselItemTemplate;
            Assert.NotNull(Find<Label>(overview, label => label.Text == "6/6"));

            await WaitUntil(() => !details.Navigator.IsBusy);
            TapButton(overview, "Resend");
            await WaitUntil(() => details.IsUnlockResendPopupVisible);
            Assert.Equal(("eDelivery Re-Sent Successfully", "Sent to: carla.evans@mail.example"), (details.UnlockResendTitle, details.SentEmail));

            Tap(Find<UnlockResendPopup>(CurrentPage));
            Assert.False(details.IsUnlockResendPopupVisible);
            await Act(details, "Resend");
            await WaitUntil(() => details.IsUnlockResendPopupVisible);
            Assert.Equal("Too Many Attempts", details.UnlockResendTitle);
        }

        [Fact]
        public async Task APolicyPromiseOrderedForTheClientShowsAsRequestedOnTheCase()
        {
            NewBusinessPolicyDetailsViewModel details = await OpenCase("L7000303", "Outstanding eDelivery");
            await Act(details, "Order Policy Promise");
            await WaitUntil(() => details.IsPolicyPromiseOrderDetailsVisible);
            Assert.Equal("John Smith\n12 Grand Ave, Ames, IA 50010", details.AgentAddress);

            details.PolicyPromiseAddressSelectedCommand.Execute("CLIENT");
            Assert.Equal("Your Client’s Policy Promise will be mailed after the eDelivery is completed.", details.PolicyPromiseMessage);
            await TapUntil(Find<CustomButton>(Find<NBPolicyPromiseOrder>(CurrentPage), button => button.Text == "PLACE ORDER"), () => details.IsPolicyPromiseStatusPopupVisible);

            NewBusinessPolicyDetailsViewModel again = await OpenCase("L7000303", "Outstanding eDelivery");
            Assert.True(again.IsPolicyPromiseRequested);
            Assert.Equal(("Carla Evans", "Policy Promise Requested!"), (again.SentToPerson, again.PolicyPromiseStatus));
        }

        /// <summary>
        /// Taps an action of the case's banner once the app is no longer busy, as it ignores taps until then.
        /// </summary>
        private static async Task Act(NewBusinessPolicyDetailsViewModel details, string action)
        {
            await WaitUntil(() => !details.Navigator.IsBusy);
            details.NBActionCommand.Execute(action);
        }

        /// <summary>
        /// Opens an agent's case from the new business list of the home page's quick filter, once it has loaded.
        /// </summary>
        private async Task<NewBusinessPolicyDetailsViewModel> OpenCase(string policyNumber, string quickFilter, string username = "JSMITH", string password = "Agent#2024")
        {
            var home = (HomeViewModel)(await fixture.SignInToHome(username, password)).BindingContext;
            await RetryUntil(() => home.ApplyNBQuickFilter(quickFilter), () => CurrentPage is NewBusinessView);
            var newBusiness = (NewBusinessViewModel)CurrentPage.BindingContext;
            await WaitUntil(() => newBusiness.NBPolicySummaryList?.Any(policy => policy.PolicyNumber == policyNumber) == true && !newBusiness.IsCardsLoading);

            NBPolicySummary summary = newBusiness.NBPolicySummaryList.First(policy => policy.PolicyNumber == policyNumber);
            await RetryUntil(() => newBusiness.NavigateToNBPolicyDetails(summary), () => CurrentPage is NewBusinessPolicyDetailsView);
            var details = (NewBusinessPolicyDetailsViewModel)CurrentPage.BindingContext;
            await WaitUntil(() => details.NBPolicyDetails != null && !details.IsCardsLoading && !details.IsLoading);
            return details;
        }

        /// <summary>
        /// A photo in the app's cache folder, as the photo library gives it.
        /// </summary>
        private static string Photo(string name)
        {
            string path = Path.Combine(Microsoft.Maui.Storage.FileSystem.CacheDirectory, name);
            using var image = new Image<Rgba32>(300, 400, new Rgba32(40, 90, 160));
            image.SaveAsPng(path);
            return path;
        }
    }
}
