/*
 * Shows one transfer passed in as navigation arguments. Its comments and detail dictionary are
 * taken straight from the TransferInfo, and then, after a fixed three-second wait, the transfer
 * companies are fetched by its policy number and numbered. ViewPolicyCommand fetches the policy
 * and opens the inforce or new-business summary, or the matching not-found page. transferDetails
 * and transferStatus, set in Init, feed both paths.
 */
using NordaVo.Models;
using NordaVo.Utilities;
using System.Windows.Input;

namespace NordaVo.ViewModels;

public class TransferDetailsViewModel : BaseViewModel
{
    #region GLOBAL VARIABLES

    /// <summary>
    /// Second navigation argument, sent to the service as the TransferStatus filter.
    /// </summary>
    private string transferStatus;

    #endregion

    #region BINDING PROPERTIES

    /// <summary>
    /// First navigation argument; the source of comments, details, policy numbers and policy type.
    /// </summary>
    private TransferInfo transferDetails;

    private List<Comment> transferCommentsList;
    private int commentsCount;
    private bool hasComments;

    private bool isTransferCompaniesLoading;
    private List<TransferInfo> transferCompanyList;

    private Dictionary<string, Dictionary<string, string>> transferDetailsDict;

    public List<Comment> TransferCommentsList
    {
        get { return transferCommentsList; }
        set { SetProperty(ref transferCommentsList, value); }
    }

    public int CommentsCount
    {
        get { return commentsCount; }
        set { SetProperty(ref commentsCount, value); }
    }

    public bool HasComments
    {
        get { return hasComments; }
        set { SetProperty(ref hasComments, value); }
    }

    public bool IsTransferCompaniesLoading
    {
        get { return isTransferCompaniesLoading; }
        set { SetProperty(ref isTransferCompaniesLoading, value); }
    }

    public List<TransferInfo> TransferCompanyList
    {
        get { return transferCompanyList; }
        set { SetProperty(ref transferCompanyList, value); }
    }

    public Dictionary<string, Dictionary<string, string>> TransferDetailsDict
    {
        get { return transferDetailsDict; }
        set { SetProperty(ref transferDetailsDict, value); }
    }

    #endregion

    #region BASE METHODS

    /// <summary>
    /// Expects args[0] to be a TransferInfo and args[1] a string. With no valid arguments, or a
    /// null transfer, the page keeps only its title and back button.
    /// </summary>
    public override async void Init(params object[] args)
    {
        base.Init(args);

        HasBackNavigation = true;
        PageTitle = "Transfer Details";

        // Check for Parameter Availability
        if (!args.HasValidItem(true)) return;

        // Set Parameter Values
        transferDetails = (TransferInfo)args[0];
        transferStatus = (string)args[1];

        if (transferDetails == null) return;
        await FillTransferTabs();
    }

    public override void OnAppearing()
    {
        base.OnAppearing();

        Navigator.CurrentPage = PageName.TransferDetailsPage;
        AnalyticsHelper.LogScreenToGoogleAnalytics("Transfer_Details");
    }

    #endregion

    #region PRIVATE METHODS

    private async Task FillTransferTabs()
    {
        try
        {
            // Without comments, CommentsCount and HasComments keep their defaults of 0 and false.
            if (transferDetails.Comments.HasValidItem(true))
            {
                TransferCommentsList = transferDetails.Comments;
                CommentsCount = TransferCommentsList.Count;
                HasComments = true;
            }

            TransferDetailsDict = transferDetails.TransferDetailsDict;

            // The indicator covers both the wait and the request, and the finally block clears it
            // on every exit.
            IsTransferCompaniesLoading = true;

            await Task.Delay(3000);

            // Get Transfer Company Details
            Dictionary<string, string> baseFilters = TransferHandler.GetBaseFilters();
            // Searches by this transfer's PolicyNumber alone, with the status from Init and the
            // base filters from TransferHandler.
            TransferFilters moduleFilters = new TransferFilters
            {
                SearchFilterList = new() { transferDetails.PolicyNumber },
                TransferStatus = transferStatus,
                MoreFilters = baseFilters
            };

            var serviceResponse = await TransferHandler.GetNBTransferReport(moduleFilters, 0);
            bool isServiceSuccessful = HandleServiceCallErrors(serviceResponse, true, true);

            // On a failed call TransferCompanyList keeps its previous value.
            if (!isServiceSuccessful) return;

            if (!serviceResponse.Result.TransferList.HasValidItem())
            {
                DisplayAlertPopup("", "");
                return;
            }

            // Sl No.
            var transferResult = serviceResponse.Result.TransferList;
            // Numbers the rows from 1 in service order, changing the items themselves before
            // binding; three items get 1, 2 and 3.
            int counter = 1;
            foreach (var item in transferResult)
            {
                item.SlNo = counter;
                counter++;
            }

            TransferCompanyList = transferResult;
        }
        catch (Exception ex)
        {
            Logger.LogError(ex);
        }
        finally
        {
            IsTransferCompaniesLoading = false;
        }
    }

    #endregion

    #region COMMAND METHODS

    /// <summary>
    /// Created on first access and then reused.
    /// </summary>
    public ICommand ViewPolicyCommand => viewPolicyCommand ??= new Microsoft.Maui.Controls.Command(async () => await ExecuteViewPolicyCommand());
    private ICommand viewPolicyCommand;

    private async Task ExecuteViewPolicyCommand()
    {
        // Navigator.IsBusy blocks a second tap while any navigation is running; it is set together
        // with IsLoading and both are cleared in finally.
        if (Navigator.IsBusy) return;
        AnalyticsHelper.LogEventsToGoogleAnalytics("Transfer Details", "ViewPolicyCommand", "Transfer Details - View Policy");

        Navigator.IsBusy = IsLoading = true;
        try
        {
            var serviceResponse = await TransferHandler.GetTransferPolicyDetails(transferDetails);

            if (serviceResponse.Result == null ||
                !serviceResponse.Result.PolicyDetails.HasValidItem())
            {
                // Only the exact value "Inforce" counts as inforce; any other type is treated as
                // new business.
                PageName pageName = transferDetails.InforceNBPolicyType == "Inforce" ? PageName.PolicyNotFoundPage : PageName.NBPolicyNotFoundPage;
                await Navigator.NavigateTo(pageName);
                return;
            }

            // Redirect to Policy Details
            if (transferDetails.InforceNBPolicyType == "Inforce")
            {
                var inforceSummary = ClientInfoHandler.GetInforcePolicyInformation(serviceResponse.Result.PolicyDetails);
                // The inforce summary is given AdminPolicyNumber, while the new-business branch
                // uses PolicyNumber and passes its details wrapped in a list.
                inforceSummary.PolicyNumber = transferDetails.AdminPolicyNumber;

                await Navigator.NavigateTo(PageName.InforceSummaryPage, inforceSummary);
                AnalyticsHelper.LogEventsToGoogleAnalytics("Transfer Details", "Navigated to Inforce Policy", "Inforce Details");
            }
            else
            {
                var policyDetails = NewBusinessHandler.GetNBPolicyInformation(serviceResponse.Result.PolicyDetails);
                policyDetails.PolicyNumber = transferDetails.PolicyNumber;

                await Navigator.NavigateTo(PageName.NewBizDetailsPage, new List<object> { policyDetails});
                AnalyticsHelper.LogEventsToGoogleAnalytics("Transfer Details", "Navigated to NewBusiness Policy", "NewBusiness Details");
            }

            // User Activity Log
            UserActivityLogHandler.LogUserActivity((int)UserActivityCodes.TransferPolicySearchSuccessful, transferDetails.PolicyNumber);
        }
        catch (Exception ex)
        {
            Logger.LogError(ex);
        }
        finally
        {
            Navigator.IsBusy = IsLoading = false;
        }
    }

    #endregion


}
