/*
 * Shows one transfer record passed in as navigation arguments. Comments and the details dictionary
 * are read straight from the TransferInfo. The transfer-company list is fetched from the service
 * by policy number and transfer status, then numbered for display. ViewPolicyCommand fetches
 * policy details and opens the inforce or new-business detail page based on InforceNBPolicyType.
 * When no details come back, it opens the matching summary page instead.
 */
using NordaVo.Business;
using NordaVo.Model;
using NordaVo.Utility;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace NordaVo.ViewModel
{
    public class TransferDetailsViewModel : BaseViewModel
    {
        #region Private members

        /// <summary>
        /// Taken from args[1] and used only as the status filter for the transfer-company report.
        /// </summary>
        private string transferStatus;
        private TransferInfo transferDetails;
        private List<Comment> transferCommentsList;
        private int commentsCount;
        private bool hasComments;
        private bool isTransferCompaniesLoading;
        private List<TransferInfo> transferCompanyList;
        /// <summary>
        /// Comes unchanged from the TransferInfo passed in; nothing here fetches it.
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> transferDetailsDict;

        #endregion

        #region Public members

        public List<Comment> TransferCommentsList
        {
            get => this.transferCommentsList;
            set => this.SetProperty(ref this.transferCommentsList, value, nameof(TransferCommentsList));
        }

        public int CommentsCount
        {
            get => this.commentsCount;
            set => this.SetProperty(ref this.commentsCount, value, nameof(CommentsCount));
        }

        public bool HasComments
        {
            get => this.hasComments;
            set => this.SetProperty(ref this.hasComments, value, nameof(HasComments));
        }

        public bool IsTransferCompaniesLoading
        {
            get => this.isTransferCompaniesLoading;
            set => this.SetProperty(ref this.isTransferCompaniesLoading, value, nameof(IsTransferCompaniesLoading));
        }

        public List<TransferInfo> TransferCompanyList
        {
            get => this.transferCompanyList;
            set => this.SetProperty(ref this.transferCompanyList, value, nameof(TransferCompanyList));
        }

        public Dictionary<string, Dictionary<string, string>> TransferDetailsDict
        {
            get => this.transferDetailsDict;
            set => this.SetProperty(ref this.transferDetailsDict, value, nameof(TransferDetailsDict));
        }

        /// <summary>
        /// Expects args[0] to be a TransferInfo and args[1] a status string.
        /// </summary>
        public override async void Init(params object[] args)
        {
            base.Init(args);
            this.HasBackNavigation = true;
            this.PageTitle = "Transfer Details";

            // Stops before the casts when the arguments fail the validity check, leaving the tabs
            // empty.
            if (!args.HasValidItem(true))
                return;

            this.transferDetails = (TransferInfo)args[0];
            this.transferStatus = (string)args[1];

            if (this.transferDetails is null)
                return;

            await FillTransferTabs();
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            this.Navigator.CurrentPage = PageName.TRANSFER_DETAILS;
            AnalyticsService.LogScreenToGoogleAnalytics("Transfer_Details");
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Fills the comment and details tabs from memory first, then loads companies, so those
        /// tabs are ready while the spinner shows.
        /// </summary>
        private async Task FillTransferTabs()
        {
            try
            {
                //Show comments list
                if (this.transferDetails.Comments.HasValidItem(true))
                {
                    this.TransferCommentsList = this.transferDetails.Comments;
                    this.CommentsCount = this.TransferCommentsList.Count;
                    this.HasComments = true;
                }

                //Populate Policy Details tab data => These will already available in the transferDetails object. 
                this.TransferDetailsDict = this.transferDetails.TransferDetailsDict;

                //Show progress while the Transfer Companies records get fetched
                this.IsTransferCompaniesLoading = true;
                // Keeps the spinner visible for a fixed three seconds before the service call
                // starts.
                await Task.Delay(3000);

                //Get Transfer Companies list => These will need to be fetched through a web service call.
                Dictionary<string, string> baseFilters = TransferHandler.GetBaseFilters();
                // Searches by this transfer's single policy number together with the shared base
                // filters.
                TransferFilters transferFilters = new TransferFilters()
                {
                    SearchFilterList = new List<string>() { transferDetails.PolicyNumber },
                    TransferStatus = this.transferStatus,
                    MoreFilters = baseFilters
                };

                var response = await TransferHandler.GetNBTransferReport(transferFilters, 0);
                // On a reported error the method returns, and the finally block still hides the
                // spinner.
                if (!HandleServiceCallErrors(response, true, true))
                    return;

                if (!response.Result.TransferList.HasValidItem())
                {
                    this.DisplayAlertPopup("", "");
                    return;
                }

                // Numbers rows from 1 in the service's order, so three transfers get 1, 2 and 3.
                int slno = 1;
                foreach (var transferItem in response.Result.TransferList)
                {
                    transferItem.SlNo = slno;
                    slno++;
                }

                this.TransferCompanyList = response.Result.TransferList;
            }
            catch (Exception)
            {
                return;
            }
            finally
            {
                // Runs on every exit, including the early returns and caught exceptions.
                this.IsTransferCompaniesLoading = false;
            }
        }

        #endregion

        #region Commands

        private ICommand viewPolicyCommand;
        /// <summary>
        /// The command is created on first access and reused afterwards.
        /// </summary>
        public ICommand ViewPolicyCommand => this.viewPolicyCommand ?? (this.viewPolicyCommand = new Command(async () => await this.ExecuteViewPolicyCommand()));

        private async Task ExecuteViewPolicyCommand()
        {
            // IsBusy is shared through Navigator, so a second tap, or any navigation in progress,
            // is ignored.
            if (Navigator.IsBusy)
                return;

            AnalyticsService.LogEventsToGoogleAnalytics("Transfer Details", "ViewPolicyCommand", "Transfer Details - View Policy");

            this.Navigator.IsBusy = this.IsLoading = true;

            try
            {
                var response = await TransferHandler.GetTransferPolicyDetails(this.transferDetails);

                // With no policy details, it still navigates to the summary page that matches the
                // policy type.
                if (response.Result is null || !response.Result.PolicyDetails.HasValidItem())
                {
                    await Navigator.NavigateTo(this.transferDetails.InforceNBPolicyType == "Inforce" ? PageName.INFORCE_POLICY_SUMMARY : PageName.NB_POLICY_SUMMARY);
                    return;
                }

                if (this.transferDetails.InforceNBPolicyType == "Inforce")
                {
                    var inforcePolicyInfo = ClientInfoHandler.GetInforcePolicyInformation(response.Result.PolicyDetails);
                    // Inforce pages get AdminPolicyNumber, while the new-business branch uses
                    // PolicyNumber.
                    inforcePolicyInfo.PolicyNumber = this.transferDetails.AdminPolicyNumber;

                    await this.Navigator.NavigateTo(PageName.INFORCE_POLICY_DETAILS, inforcePolicyInfo);

                    AnalyticsService.LogEventsToGoogleAnalytics("Transfer Details", "Navigated to Inforce Policy", "Inforce Details");
                }
                else
                {
                    var nbPolicyInfo = NewBusinessHandler.GetNBPolicyInformation(response.Result.PolicyDetails);
                    nbPolicyInfo.PolicyNumber = this.transferDetails.PolicyNumber;

                    // The new-business page receives its argument wrapped in a List<object>, while
                    // the inforce page gets the object directly.
                    await this.Navigator.NavigateTo(PageName.NB_POLICY_DETAILS, new List<object>() { nbPolicyInfo });

                    AnalyticsService.LogEventsToGoogleAnalytics("Transfer Details", "Navigated to NewBusiness Policy", "NewBusiness Details");
                }

                // Logged only after a detail page is opened, not on the summary fallback.
                UserActivityLogHandler.LogUserActivity((int)UserActivity.TRANSFER_VIEW_POLICY, transferDetails.PolicyNumber);
            }
            catch (Exception)
            {
                return;
            }
            finally
            {
                this.Navigator.IsBusy = this.IsLoading = false;
            }
        }

        #endregion
    }
}
