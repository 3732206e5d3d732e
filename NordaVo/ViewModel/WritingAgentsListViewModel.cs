/*
 * Lists the writing agents available to the logged-in agent, 20 per page, optionally narrowed by
 * search text. FetchWritingAgentsList returns one page and records the total record count from the
 * response. FillNextAgentsRecordSet appends pages until the list reaches that count. The
 * unsearched list is cached so ResetAgentList can restore it after a search without another call.
 */
using NordaVo.Business;
using NordaVo.Model;
using NordaVo.Utility;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace NordaVo.ViewModel
{
    public class WritingAgentsListViewModel : BaseViewModel
    {
        #region Private Members
        /// <summary>
        /// Total matching records from the latest response. Paging stops when the shown list
        /// reaches this count.
        /// </summary>
        private int recordCount;
        /// <summary>
        /// Holds the last list loaded with no search text, not search results.
        /// </summary>
        private List<WritingAgent> searchAgentResults;

        #endregion

        #region Public Members

        private string rollupAgentName;
        public string RollupAgentName
        {
            get => this.rollupAgentName;
            set => this.SetProperty(ref this.rollupAgentName, value, nameof(RollupAgentName));
        }

        private ObservableCollection<WritingAgent> writingAgentsList;
        public ObservableCollection<WritingAgent> WritingAgentsList
        {
            get => this.writingAgentsList;
            set
            {
                this.SetProperty(ref this.writingAgentsList, value, nameof(WritingAgentsList));
                // The flag is recomputed on every assignment, so changes must replace the
                // collection, not add to it.
                this.HasNoSearchResults = !WritingAgentsList.HasValidItem();
            }
        }

        private bool hasNoSearchResults;
        public bool HasNoSearchResults
        {
            get => this.hasNoSearchResults;
            set => this.SetProperty(ref this.hasNoSearchResults, value, nameof(HasNoSearchResults));
        }

        private string agentSearchText;
        public string AgentSearchText
        {
            // Trimmed on read, with null read as empty, so whitespace-only input counts as no
            // search.
            get => this.agentSearchText?.Trim() ?? string.Empty;
            set => this.SetProperty(ref this.agentSearchText, value, nameof(AgentSearchText));

        }

        /// <summary>
        /// Set to true only in CacheAgentList and reset only in Init.
        /// </summary>
        private bool isEmptySearchResults;
        public bool IsEmptySearchResults
        {
            get => this.isEmptySearchResults;
            set => this.SetProperty(ref this.isEmptySearchResults, value, nameof(IsEmptySearchResults));
        }

        #endregion

        #region Public methods

        public async override void Init(params object[] args)
        {
            try
            {
                base.Init(args);
                this.PageTitle = "Switch Role";
                this.RollupAgentName = BusinessFacade.Instance.LoggedInAgentInfo["LOGGED_IN_AGENT_NAME"];
                this.IsEmptySearchResults = false;
                await this.FillPageData();
            }
            catch (Exception) { }
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            this.Navigator.CurrentPage = PageName.WRITING_AGENT_LIST;
            AnalyticsService.LogScreenToGoogleAnalytics("Writing_Agent_List");
        }

        public async Task FillPageData()
        {
            this.Animate = this.IsCardsLoading = true;

            try
            {
                var agentsList = await this.FetchWritingAgentsList();

                this.WritingAgentsList = new ObservableCollection<WritingAgent>(agentsList);

                this.CacheAgentList();
            }
            catch (Exception)
            {
                return;
            }
            finally
            {
                this.Animate = this.IsCardsLoading = false;
            }
        }

        public async Task FillNextAgentsRecordSet()
        {
            // Skips paging when the list is empty, everything is already loaded, or a page is in
            // flight.
            if (!this.WritingAgentsList.HasValidItem() || WritingAgentsList.Count == this.recordCount || IsLoading)
                return;

            this.IsLoading = true;

            try
            {
                // Copies the items and builds a new collection so the WritingAgentsList setter
                // runs.
                var currentRecordSet = this.WritingAgentsList.ToList();
                // For example, 20 rows held gives 20 / 20 + 1 = page 2.
                int pageIndex = (currentRecordSet.Count / 20) + 1;

                var resultsList = await this.FetchWritingAgentsList(pageIndex);
                if (resultsList.HasValidItem(true))
                    currentRecordSet.AddRange(resultsList);

                this.WritingAgentsList = new ObservableCollection<WritingAgent>(currentRecordSet);

                this.CacheAgentList();

                await Task.Delay(500);   //Wait for view rendering
            }
            catch (Exception)
            {
                return;
            }
            finally
            {
                this.IsLoading = false;
            }
        }

        private async Task<List<WritingAgent>> FetchWritingAgentsList(int pageIndex = 1)
        {
            var response = await AgentHandler.GetWritingAgentsList(pageIndex, this.AgentSearchText);

            // Both flags are true only for page 1. Later pages pass false and fall back to an
            // empty list on error.
            if (!HandleServiceCallErrors(response, (pageIndex == 1), (pageIndex == 1)))
                return new List<WritingAgent>();

            //Log user activity
            if (string.IsNullOrWhiteSpace(this.AgentSearchText))
                UserActivityLogHandler.LogUserActivity((int)UserActivity.ROLLUP_AGENT_LIST, "Downline Agents List");
            else
                UserActivityLogHandler.LogUserActivity((int)UserActivity.AGENT_SEARCH_RESULTS);

            // The response is read as a count-to-list dictionary. Its first key is the total
            // record count and its first value is this page's agents.
            this.recordCount = response.Result.Keys.FirstOrDefault();
            return response.Result.Values.FirstOrDefault();
        }

        private void CacheAgentList()
        {
            // With no search text the current list becomes the cache used by ResetAgentList.
            if (string.IsNullOrWhiteSpace(this.AgentSearchText))
            {
                this.searchAgentResults = this.WritingAgentsList.ToList();
                return;
            }

            // Throw Empty search error message, only when the search results are empty
            if (!this.WritingAgentsList.HasValidItem())
                this.IsEmptySearchResults = true;

        }

        /// <summary>
        /// Restores the cached list only once the search text is empty.
        /// </summary>
        public void ResetAgentList()
        {
            if (string.IsNullOrWhiteSpace(this.AgentSearchText))
                this.WritingAgentsList = new ObservableCollection<WritingAgent>(this.searchAgentResults);
        }

        #endregion
    }
}
