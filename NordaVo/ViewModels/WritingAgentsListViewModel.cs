/*
 * Lists writing agents in pages of 20, filtered by AgentSearchText when it is not blank.
 * FillPageData loads page 1 and replaces the list. FillNextAgentsRecordSet appends further pages
 * until the list reaches recordCount, the total the service reports. The last unfiltered list is
 * kept in searchAgentResults, so ResetAgentList can restore it after a search is cleared.
 */
using CommunityToolkit.Mvvm.Messaging;
using NordaVo.Business;
using NordaVo.Models;
using NordaVo.Utilities;
using System.Collections.ObjectModel;

namespace NordaVo.ViewModels;

public class WritingAgentsListViewModel : BaseViewModel
{
    #region GLOBAL VARIABLES

    /// <summary>
    /// Total number of records, taken from the first key of the last response; paging stops once
    /// the list holds this many.
    /// </summary>
    private int recordCount = 0;

    /// <summary>
    /// Copy of the last unfiltered list, which ResetAgentList restores.
    /// </summary>
    private List<WritingAgent> searchAgentResults;

    public string RollupAgentName
    {
        get { return rollupAgentName; }
        set { SetProperty(ref rollupAgentName, value); }
    }
    private string rollupAgentName;

    #endregion

    #region UI BINDING VARIABLES

    private ObservableCollection<WritingAgent> writingAgentsList;
    public ObservableCollection<WritingAgent> WritingAgentsList
    {
        get { return writingAgentsList; }
        set
        {
            SetProperty(ref writingAgentsList, value);
            // Recomputed only when the collection is assigned, so pages must replace the
            // collection; adding items to it in place would leave this flag stale.
            HasNoSearchResults = !writingAgentsList.HasValidItem();
        }
    }

    private bool hasNoSearchResults;
    public bool HasNoSearchResults
    {
        get { return hasNoSearchResults; }
        set { SetProperty(ref hasNoSearchResults, value); }
    }

    public string AgentSearchText
    {
        // Trimmed, with null read as empty, so a search of only spaces counts as no search.
        get { return agentSearchText?.Trim() ?? string.Empty; }
        set { SetProperty(ref agentSearchText, value); }
    }
    private string agentSearchText;

    private bool isEmptySearchResults;
    public bool IsEmptySearchResults
    {
        get { return isEmptySearchResults; }
        set { SetProperty(ref isEmptySearchResults, value); }
    }
    #endregion

    #region BASE METHODS

    public async override void Init(params object[] args)
    {
        try
        {
            base.Init(args);

            // Setting UI Bindings
            PageTitle = "Switch Role";
            RollupAgentName = BusinessFacade.Instance.LoggedInAgentInfo["LOGGED_IN_AGENT_NAME"];
            IsEmptySearchResults = false;

            await FillPageData();
        }
        catch (Exception ex)
        {
            Logger.LogError(ex);
        }
    }

    public override void OnAppearing()
    {
        base.OnAppearing();

        Navigator.CurrentPage = PageName.WriritingAgentListPage;
        AnalyticsHelper.LogScreenToGoogleAnalytics("Writing_Agent_List");
    }

    #endregion

    #region PRIVATE METHODS

    public async Task FillPageData()
    {
        Animate = IsCardsLoading = true;
        try
        {
            var wAgentsList = await FetchWritingAgentsList();
            WritingAgentsList = new(wAgentsList);

            CacheAgentList();
        }
        catch (Exception ex)
        {
            Logger.LogError(ex);
        }
        finally
        {
            Animate = IsCardsLoading = false;
        }
    }

    public async Task FillNextAgentsRecordSet()
    {
        // Example: with recordCount 45 and 40 rows loaded, the check passes and page 40 / 20 + 1 =
        // 3 is requested.
        if (!WritingAgentsList.HasValidItem() || WritingAgentsList.Count == recordCount || IsLoading) return;

        IsLoading = true;
        try
        {
            // Works on a copy and then assigns a new collection, so the setter updates
            // HasNoSearchResults.
            var currentRecordSet = WritingAgentsList.ToList();

            int pageIndex = (currentRecordSet.Count / 20) + 1;
            var responseRecordSet = await FetchWritingAgentsList(pageIndex);

            if (responseRecordSet.HasValidItem(true))
            {
                currentRecordSet.AddRange(responseRecordSet);
            }

            WritingAgentsList = new(currentRecordSet);

            CacheAgentList();
            await Task.Delay(500);
        }
        catch (Exception ex)
        {
            Logger.LogError(ex);
        }
        finally
        {
            IsLoading = false;
        }
    }

    private async Task<List<WritingAgent>> FetchWritingAgentsList(int pageIndex = 1)
    {
        var serviceResponse = await AgentHandler.GetWritingAgentsList(pageIndex, AgentSearchText);

        // The two error-handling flags are true only for the first page and false for every later
        // one.
        bool isServiceSuccessful = HandleServiceCallErrors(serviceResponse, pageIndex == 1, pageIndex == 1);
        if (!isServiceSuccessful)
        {
            // On failure an empty list comes back, so the first page shows as empty and a later
            // page adds nothing.
            return new List<WritingAgent>();
        }

        if (string.IsNullOrWhiteSpace(AgentSearchText))
        {
            // Log Downline Agents List Action
            UserActivityLogHandler.LogUserActivity((int)UserActivityCodes.ViewDownlineAgentsList, "Downline Agents List");
        }
        else
        {
            // Log Search Downline Agents List Action
            UserActivityLogHandler.LogUserActivity((int)UserActivityCodes.SearchDownlineAgentsList);
        }

        // The result holds the total count as its key and the page as its value; only the first
        // entry is read, and an empty result gives a count of 0.
        recordCount = serviceResponse.Result.Keys.FirstOrDefault();
        var currentRecordSet = serviceResponse.Result.Values.FirstOrDefault();

        return currentRecordSet;
    }

    private void CacheAgentList()
    {
        // Without search text, the list is cached for ResetAgentList. With search text, the cache
        // stays as it was, and an empty result sets IsEmptySearchResults, which only Init sets
        // back to false.
        if (string.IsNullOrWhiteSpace(AgentSearchText))
        {
            searchAgentResults = WritingAgentsList.ToList();
            return;
        }

        if (!WritingAgentsList.HasValidItem())
        {
            IsEmptySearchResults = true;
        }
    }

    public void ResetAgentList()
    {
        if (string.IsNullOrWhiteSpace(AgentSearchText))
        {
            // Needs searchAgentResults to have been filled by an earlier unfiltered load.
            WritingAgentsList = new ObservableCollection<WritingAgent>(searchAgentResults);
        }
    }
    #endregion
}
