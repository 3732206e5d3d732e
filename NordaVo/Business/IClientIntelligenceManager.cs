/*
 * Declares client intelligence operations; GetCIActivityDetails fetches a page of feeds, while the
 * synchronous GroupActivityFeeds and GetCategoryViseBookmarks reshape lists the caller already
 * holds.
 */
using System.Collections.ObjectModel;
using NordaVo.Models;

namespace NordaVo.Business.Interfaces
{
    /// <summary>
    /// Contract for the client intelligence counts, activity feeds and bookmarks.
    /// </summary>
    public interface IClientIntelligenceManager : IBaseManager, IDisposable
    {
        Task<Dictionary<string, int>> GetCIHomeScreenData();

        Task<List<ItemCell>> GetCISearchResults(string searchText = "");

        Task<ServiceResponse<Dictionary<int, List<ActivityFeed>>>> GetCIActivityDetails(Filters filters, int pageIndex, bool returnBookmarks);

        List<GroupedActivityFeedItem> GroupActivityFeeds(List<ActivityFeed> activityFeedList);

        Dictionary<string, ObservableCollection<ActivityFeed>> GetCategoryViseBookmarks(List<ActivityFeed> bookmarkFeeds);

        /// <summary>
        /// Takes the wanted bookmark state rather than toggling, so repeating a call with the same
        /// isBookmarked asks for the same state.
        /// </summary>
        Task<ServiceResponse<bool>> UpdateBookmark(string caseId, bool isBookmarked);
    }
}
