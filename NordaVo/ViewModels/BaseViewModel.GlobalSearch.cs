/*
 * Starts a new business search and an in-force client search for the same text, waits for both,
 * and keeps the display rows and the policy summaries behind them from each result. The open
 * commands look up a tapped row's policy number in the summaries from the last search, hide the
 * search and open that policy's details page, so rows only resolve to policies after GlobalSearch
 * has filled these lists.
 */
namespace NordaVo.ViewModels
{
    /// <summary>
    /// The search of the page header: the agent's new business and in-force policies whose client name or
    /// policy number match, each leading to its policy.
    /// </summary>
    public partial class BaseViewModel
    {
        #region fieldvariables

        private List<SearchResult> nbGlobalSearchResults, inforceGlobalSearchResults;
        /// <summary>
        /// The summaries are not bound; they are kept only to turn a tapped row back into its
        /// policy.
        /// </summary>
        private List<NBPolicySummary> nbGlobalSearchPolicies;
        private List<InforcePolicySummary> inforceGlobalSearchPolicies;
        private bool isGlobalSearchVisible;
        private ICommand globalSearchCommand, openNBSearchResultCommand, openInforceSearchResultCommand;

        #endregion

        #region Properties

        public bool IsGlobalSearchVisible { get => isGlobalSearchVisible; set => SetProperty(ref isGlobalSearchVisible, value); }

        public List<SearchResult> NBGlobalSearchResults { get => nbGlobalSearchResults; set => SetProperty(ref nbGlobalSearchResults, value); }

        public List<SearchResult> InforceGlobalSearchResults { get => inforceGlobalSearchResults; set => SetProperty(ref inforceGlobalSearchResults, value); }

        /// <summary>
        /// Gets the command that searches the policies for its text.
        /// </summary>
        public ICommand GlobalSearchCommand => globalSearchCommand ??= new Command<string>(async text => await GlobalSearch(text));

        public ICommand OpenNBSearchResultCommand => openNBSearchResultCommand ??= new Command<SearchResult>(async result =>
        {
            // Matches on policy number alone and takes the first summary with that number.
            NBPolicySummary policy = nbGlobalSearchPolicies?.FirstOrDefault(item => item.PolicyNumber == result.PolicyNumber);
            IsGlobalSearchVisible = false;
            await Navigator.NavigateTo(PageName.NewBusinessPolicyDetails, new List<object> { policy });
        });

        public ICommand OpenInforceSearchResultCommand => openInforceSearchResultCommand ??= new Command<SearchResult>(async result =>
        {
            InforcePolicySummary policy = inforceGlobalSearchPolicies?.FirstOrDefault(item => item.PolicyNumber == result.PolicyNumber);
            IsGlobalSearchVisible = false;
            await Navigator.NavigateTo(PageName.ClientPolicyDetails, ClientInfoHandler.GetInforcePolicyInformation(policy));
        });

        #endregion

        #region Public methods

        /// <summary>
        /// Searches the new business and in-force policies for the text.
        /// </summary>
        public async Task GlobalSearch(string searchText)
        {
            // A blank or null text empties both row lists without calling either service, and
            // IsLoading is not touched.
            if (string.IsNullOrWhiteSpace(searchText))
            {
                NBGlobalSearchResults = InforceGlobalSearchResults = new List<SearchResult>();
                return;
            }

            IsLoading = true;
            try
            {
                // Both calls are started before either is awaited, so the two searches run at the
                // same time.
                Task<Dictionary<string, object>> nbSearch = NewBusinessHandler.GetNBGlobalSearchResults(searchText);
                Task<Dictionary<string, object>> inforceSearch = ClientInfoHandler.GetClientSearchResults(searchText, true);
                Dictionary<string, object> nbResults = await nbSearch, inforceResults = await inforceSearch;
                // A missing key or a value of another type gives null through the as cast; the row
                // lists fall back to empty lists while the summary lists stay null.
                nbGlobalSearchPolicies = nbResults?.GetValueOrDefault("PolicySummarySearchResult") as List<NBPolicySummary>;
                inforceGlobalSearchPolicies = inforceResults?.GetValueOrDefault("PolicySummarySearchResult") as List<InforcePolicySummary>;
                NBGlobalSearchResults = nbResults?.GetValueOrDefault("SearchResult") as List<SearchResult> ?? new List<SearchResult>();
                InforceGlobalSearchResults = inforceResults?.GetValueOrDefault("SearchResult") as List<SearchResult> ?? new List<SearchResult>();
            }
            finally
            {
                // Clears the loading flag even when a search throws; the exception still reaches
                // the caller.
                IsLoading = false;
            }
        }

        #endregion
    }
}
