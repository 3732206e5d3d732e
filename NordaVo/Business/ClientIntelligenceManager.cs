/*
 * Calls client-intelligence web services and reshapes their responses for display: home-screen
 * counts, selectable search items, and activity feeds with formatted dates and category colours.
 * Each public fetch method delegates to a private Fetch method, which builds a POST ServiceUrlInfo
 * from the agent ids on BusinessFacade.Instance and sends a request body through InvokeWebService.
 * GroupActivityFeeds sorts feeds into buckets in three steps: days of the current week, three
 * earlier weeks, then whole months. A running count of placed feeds is passed through these steps
 * so grouping stops once the list is used up. Most public methods log exceptions and return null,
 * an empty result or a prepared error response instead of throwing.
 */
using Microsoft.Maui.Graphics;
using NordaVo.Business.Interfaces;
using NordaVo.Models;
using NordaVo.Utilities;
using System.Collections.ObjectModel;

namespace NordaVo.Business;

public class ClientIntelligenceManager : BaseManager, IClientIntelligenceManager
{
    /// <summary>
    /// Sent as CallReasons when the search text is blank, so the search service returns categories
    /// instead of matches.
    /// </summary>
    private const string CATEGORY = "CATEGORY";

    #region public methods

    /// <summary>
    /// Returns null when the call fails, the result is missing, or the category list fails
    /// HasValidItem, so callers must check for null. The two fixed totals come first, followed by
    /// one entry per category. A category name that repeats, or that equals one of the fixed keys,
    /// makes Add throw; the exception is logged and null is returned.
    /// </summary>
    public async Task<Dictionary<string, int>> GetCIHomeScreenData()
    {
        try
        {
            var serviceResponse = await FetchCIHomeScreenData();
            if (!serviceResponse.IsSuccess || serviceResponse.Result == null || !serviceResponse.Result.CategoryList.HasValidItem())
            {
                return default;
            }

            var ciDataList = new Dictionary<string, int>
                {
                    {"Client Count", serviceResponse.Result.ClientCount },
                    {"Total Event Count", serviceResponse.Result.TotalEventCount }
                };
            serviceResponse.Result.CategoryList.ForEach(item =>
            {
                // Counts arrive as strings. For example, "12" is added as 12, while "0", a
                // negative value or non-numeric text is left out of the dictionary.
                if (int.TryParse(item.TotalCount, out int totalCount) && totalCount > 0)
                {
                    ciDataList.Add(item.Category, totalCount);
                }
            });

            return ciDataList;
        }
        catch (Exception ex)
        {
            Logger.LogError(ex);
        }

        return default;
    }

    /// <summary>
    /// With blank text the result holds the service's call categories, unselected. With search text
    /// it holds customer names followed by policy numbers, all selected. On a failed call or an
    /// exception the list stays empty.
    /// </summary>
    public async Task<List<ItemCell>> GetCISearchResults(string searchText = "")
    {
        var filterList = new List<ItemCell>();

        try
        {
            var serviceResponse = await FetchCISearchResults(searchText);
            if (!serviceResponse.IsSuccess || serviceResponse.Result == null)
            {
                return filterList;
            }

            var filters = new List<string>();
            // If the text is blank but no categories come back, control falls through to the else
            // branch and names and policy numbers are used instead.
            if (string.IsNullOrWhiteSpace(searchText) && serviceResponse.Result.CiCallCategories.HasValidItem())
            {
                filters.AddRange(serviceResponse.Result.CiCallCategories);
            }
            else
            {
                if (serviceResponse.Result.CustomerNames.HasValidItem())
                {
                    filters.AddRange(serviceResponse.Result.CustomerNames);
                }

                if (serviceResponse.Result.PolicyNumbers.HasValidItem())
                {
                    filters.AddRange(serviceResponse.Result.PolicyNumbers);
                }
            }

            filters.ForEach(item =>
            {
                // Items are marked selected only when the user typed something, so results for a
                // real search appear already chosen.
                filterList.Add(new ItemCell
                {
                    Text = item,
                    IsSelected = !string.IsNullOrWhiteSpace(searchText)
                });
            });
        }
        catch (Exception ex)
        {
            Logger.LogError(ex);
        }

        return filterList;
    }

    public async Task<ServiceResponse<Dictionary<int, List<ActivityFeed>>>> GetCIActivityDetails(Filters filters, int pageIndex, bool returnBookmarks)
    {
        // The same response is returned for a failed call and for any exception, including one
        // thrown while mapping items; IsSuccess is never set on it.
        var errorResponse = new ServiceResponse<Dictionary<int, List<ActivityFeed>>>()
        {
            ErrorMessage = "We are sorry! Due to technical difficulties, we are unable to process your request at this time."
        };

        try
        {
            // FetchCICaseDetails may set a follow-up flag on the caller's Filters object, so that
            // object changes after this call.
            var serviceResponse = await FetchCICaseDetails(filters, pageIndex, returnBookmarks);
            if (!serviceResponse.IsSuccess || serviceResponse.Result == null)
            {
                return errorResponse;
            }

            var ciCaseDetailsList = new List<ActivityFeed>();
            (serviceResponse.Result.CaseDetailsList ?? []).ForEach(item =>
            {
                ciCaseDetailsList.Add(FillActivityFeed(item));
            });

            var ciActionItemsList = new List<ActivityFeed>();
            (serviceResponse.Result.CaseDetailsActionItemsList ?? []).ForEach(item =>
            {
                ciActionItemsList.Add(FillActivityFeed(item));
            });

            // The case list is keyed by the server's total count, which the caller can read from
            // the key for paging. The action items sit under the fixed key -1.
            var responseDictionary = new Dictionary<int, List<ActivityFeed>>
            {
                { serviceResponse.Result.TotalCount, ciCaseDetailsList },
                { -1, ciActionItemsList }
            };

            return new ServiceResponse<Dictionary<int, List<ActivityFeed>>>
            {
                IsSuccess = true,
                Result = responseDictionary
            };
        }
        catch (Exception ex)
        {
            Logger.LogError(ex);
            return errorResponse;
        }
    }

    /// <summary>
    /// The three fill steps must run in this order. Each step adds groups after the previous ones
    /// and passes its running count to the next. For example, 10 feeds of which 4 fall in this week
    /// and 6 in the weekly windows reach 10 before the monthly step adds anything.
    /// </summary>
    public List<GroupedActivityFeedItem> GroupActivityFeeds(List<ActivityFeed> activityFeedList)
    {
        var groupedActivityFeeds = new List<GroupedActivityFeedItem>();
        if (!activityFeedList.HasValidItem())
        {
            return groupedActivityFeeds;
        }

        try
        {
            int currentCount = FillCurrentWeekFeedGroups(groupedActivityFeeds, activityFeedList);
            currentCount = FillWeeklyFeedGroups(groupedActivityFeeds, activityFeedList, currentCount);
            FillMonthlyFeedGroups(groupedActivityFeeds, activityFeedList, currentCount);
        }
        catch (Exception ex)
        {
            Logger.LogError(ex);
        }

        return groupedActivityFeeds;
    }

    /// <summary>
    /// Categories become keys in alphabetical order, converted to upper case, and each key holds
    /// that category's feeds in their original order. Two categories differing only in case produce
    /// the same key, so Add throws. A null category or a null list also throws. In each case the
    /// exception is logged and the dictionary is returned holding only the groups added before the
    /// failure.
    /// </summary>
    public Dictionary<string, ObservableCollection<ActivityFeed>> GetCategoryViseBookmarks(List<ActivityFeed> bookmarkFeeds)
    {
        var catViseBookmarks = new Dictionary<string, ObservableCollection<ActivityFeed>>();

        try
        {
            foreach (var category in bookmarkFeeds.Select(item => item.Category).Distinct().OrderBy(item => item))
            {
                var feedListByCategory = bookmarkFeeds.Where(item => item.Category == category);
                catViseBookmarks.Add(category.ToUpper(), new ObservableCollection<ActivityFeed>(feedListByCategory));
            }
        }
        catch (Exception ex)
        {
            Logger.LogError(ex);
        }


        return catViseBookmarks;
    }

    /// <summary>
    /// Unlike the other public methods this has no try/catch, so exceptions from InvokeWebService
    /// reach the caller. The URL info carries the encrypted ids, while the body carries
    /// CurrentAgentUserId.
    /// </summary>
    public async Task<ServiceResponse<bool>> UpdateBookmark(string caseId, bool isBookmarked)
    {
        var serviceUrlInfo = new ServiceUrlInfo
        {
            Operation = ServiceType.UpdateBookmark,
            RequestType = WebServiceRequestType.POST,
            UserId = BusinessFacade.Instance.LoggedInAgentEncryptedUserId,
            WritingAgentUserId = BusinessFacade.Instance.DownlineAgentEncryptedUserId
        };

        var updateBookmarkRequest = new UpdateBookmarkRequest
        {
            UserId = BusinessFacade.Instance.CurrentAgentUserId,
            CaseID = caseId,
            IsBookMark = isBookmarked
        };

        return await InvokeWebService<bool>(serviceUrlInfo, "app-agent-appservice/v1/addupdatebookmark", updateBookmarkRequest);
    }

    #endregion


    #region private methods

    async Task<ServiceResponse<CIHomeScreenDataResponse>> FetchCIHomeScreenData()
    {
        var serviceUrlInfo = new ServiceUrlInfo
        {
            Operation = ServiceType.CiHpPageCount,
            RequestType = WebServiceRequestType.POST,
            UserId = BusinessFacade.Instance.LoggedInAgentEncryptedUserId,
            WritingAgentUserId = BusinessFacade.Instance.DownlineAgentEncryptedUserId
        };

        // The home-page counts request carries only the current agent's user id.
        var ciHomeRequest = new
        {
            UserId = BusinessFacade.Instance.CurrentAgentUserId
        };

        return await InvokeWebService<CIHomeScreenDataResponse>(serviceUrlInfo, "app-agent-appservice/v1/getcihomepagecounts", ciHomeRequest);
    }

    async Task<ServiceResponse<CustomerPolicySearchResponse>> FetchCISearchResults(string searchText)
    {
        var serviceUrlInfo = new ServiceUrlInfo
        {
            Operation = ServiceType.CiSearch,
            RequestType = WebServiceRequestType.POST,
            UserId = BusinessFacade.Instance.LoggedInAgentEncryptedUserId,
            WritingAgentUserId = BusinessFacade.Instance.DownlineAgentEncryptedUserId
        };

        // The request carries the active agent numbers, and CallReasons holds either the typed
        // text or the CATEGORY marker.
        var ciSearchRequest = new
        {
            UserId = BusinessFacade.Instance.CurrentAgentUserId,
            AgentNumbers = BusinessFacade.Instance.AgentProfile.ActiveAgentNumbers,
            CallReasons = string.IsNullOrWhiteSpace(searchText) ? CATEGORY : searchText
        };

        return await InvokeWebService<CustomerPolicySearchResponse>(serviceUrlInfo, "app-agent-appservice/v1/cicasesearch", ciSearchRequest);
    }

    async Task<ServiceResponse<CICaseDetailsResponse>> FetchCICaseDetails(Filters filters, int pageIndex, bool returnBookmarks)
    {
        var serviceUrlInfo = new ServiceUrlInfo
        {
            Operation = ServiceType.CiCaseListing,
            RequestType = WebServiceRequestType.POST,
            UserId = BusinessFacade.Instance.LoggedInAgentEncryptedUserId,
            WritingAgentUserId = BusinessFacade.Instance.DownlineAgentEncryptedUserId
        };

        // A null filter is replaced so the request always has a Filters object.
        filters ??= new Filters();
        // The flag is set only when bookmarks are requested, and then it is always "true".
        // Otherwise it keeps whatever value the caller gave it.
        if (returnBookmarks)
        {
            filters.FollowUpFlag = returnBookmarks ? "true" : "false";
        }

        var ciCaseDetailsRequest = new CICaseDetailsRequest()
        {
            UserId = BusinessFacade.Instance.CurrentAgentUserId,
            AgencyNumbers = BusinessFacade.Instance.AgentProfile.AgencyNumbers,
            AgentNumbers = BusinessFacade.Instance.AgentProfile.ActiveAgentNumbers,
            Filters = filters,
            PageIndex = pageIndex
        };

        return await InvokeWebService<CICaseDetailsResponse>(serviceUrlInfo, "app-agent-appservice/v1/cicaselisting", ciCaseDetailsRequest);
    }

    /// <summary>
    /// Maps one service item to a feed entry. A null Category or Description throws here, and
    /// GetCIActivityDetails turns that into its error response.
    /// </summary>
    ActivityFeed FillActivityFeed(CaseDetailsItem item)
    {
        // These use 12-hour time and the current culture. A case at 2:05 PM gives "02:05pm, "
        // followed by the month/day/year date. In a culture with no AM/PM designator the "tt" part
        // is empty.
        var time = item.CaseDate.ToString("hh:mm");
        var amPm = item.CaseDate.ToString("tt").ToLower();
        var date = item.CaseDate.ToString("MM/dd/yyyy");
        var colorSet = GetCICategoryColorSet(item.Category.ToUpper());

        return new ActivityFeed
        {
            CaseId = item.CaseDetailsId.ToString(),
            PolicyNumber = item.PolicyNumber,
            AgentName = item.AgentName,
            ClientName = item.CustomerName,
            Category = item.Category,
            CallReason = item.CallReason,
            Details = item.Description.Replace("<br/>", string.Empty),
            ClientPhone = item.PhoneNumber,
            ClientEmail = item.EmailAddress,
            ActivityDateTime = item.CaseDate,
            ActivityDate = time + amPm + ", " + date,
            CategoryColorSet = colorSet
        };
    }

    /// <summary>
    /// Matching is exact on the upper-case name, so spelling and spacing must agree with the
    /// service. Any other category, including an empty one, gets the default pair.
    /// </summary>
    static NameTagColorSet GetCICategoryColorSet(string category)
    {
        NameTagColorSet colorSet;

        switch (category)
        {
            case "CLAIMS":
                colorSet = new NameTagColorSet { FillColor = Color.FromArgb("#FFF6CC"), TextColor = Color.FromArgb("#836B01") };
                break;
            case "CLIENT SERVICE":
                colorSet = new NameTagColorSet { FillColor = Color.FromArgb("#FCF1E9"), TextColor = Color.FromArgb("#AE5719") };
                break;
            case "CONSERVATION":
                colorSet = new NameTagColorSet { FillColor = Color.FromArgb("#FDF5F0"), TextColor = Color.FromArgb("#D04A11") };
                break;
            case "DISBURSEMENTS":
                colorSet = new NameTagColorSet { FillColor = Color.FromArgb("#EBE4EE"), TextColor = Color.FromArgb("#78468F") };
                break;
            case "LIFE EVENT":
                colorSet = new NameTagColorSet { FillColor = Color.FromArgb("#F2F7CC"), TextColor = Color.FromArgb("#677500") };
                break;
            case "NEW BUSINESS":
                colorSet = new NameTagColorSet { FillColor = Color.FromArgb("#EAF3EB"), TextColor = Color.FromArgb("#337A39") };
                break;
            case "PAYMENTS":
                colorSet = new NameTagColorSet { FillColor = Color.FromArgb("#E8EAEE"), TextColor = Color.FromArgb("#1D355E") };
                break;
            default:
                colorSet = new NameTagColorSet { FillColor = Color.FromArgb("#F9E5F1"), TextColor = Color.FromArgb("#CC0077") };
                break;
        }

        return colorSet;
    }

    /// <summary>
    /// Walks back from today to Sunday, since DayOfWeek counts Sunday as 0. On a Wednesday (3), i
    /// runs 3, 2, 1, 0 and gives TODAY, YESTERDAY, MONDAY and SUNDAY. On a Sunday only TODAY is
    /// checked. Only days with feeds get a group. The return value is the number of feeds placed.
    /// </summary>
    int FillCurrentWeekFeedGroups(List<GroupedActivityFeedItem> groupedActivityFeeds, List<ActivityFeed> activityFeedList)
    {
        var totalFeeds = 0;
        var dayOfWeek = (int)DateTime.Today.DayOfWeek;
        for (var i = dayOfWeek; i >= 0; --i)
        {
            // Stops as soon as every feed has been placed, so no empty work is done for earlier
            // days.
            if (totalFeeds >= activityFeedList.Count)
            {
                return totalFeeds;
            }

            // i - dayOfWeek is 0 for today and goes down to -dayOfWeek for this week's Sunday.
            var day = DateTime.Today.AddDays(i - dayOfWeek);
            var currentDay = i == dayOfWeek ? "TODAY" : i == dayOfWeek - 1 ? "YESTERDAY" : day.DayOfWeek.ToString().ToUpper();
            var feedsToAdd = activityFeedList.Where(item => item.ActivityDateTime.Date == day.Date).ToList();
            if (feedsToAdd.Count > 0)
            {
                totalFeeds += feedsToAdd.Count;
                groupedActivityFeeds.Add(new GroupedActivityFeedItem { CalendarGroup = currentDay, ActivityFeedList = feedsToAdd });
            }
        }

        return totalFeeds;
    }

    /// <summary>
    /// Adds up to three 7-day groups running backwards from this week's Sunday. On a Wednesday, i =
    /// 0 covers the dates 10 to 4 days back: endDate is inclusive and startDate exclusive. Labels
    /// come from WEEKLY_GROUP_LIST by index, so that list needs at least three entries.
    /// </summary>
    int FillWeeklyFeedGroups(List<GroupedActivityFeedItem> groupedActivityFeeds, List<ActivityFeed> activityFeedList, int feedCountSoFar)
    {
        var dayOfWeek = (int)DateTime.Today.DayOfWeek;
        for (var i = 0; i < 3; ++i)
        {
            if (feedCountSoFar >= activityFeedList.Count)
            {
                return feedCountSoFar;
            }

            var startDate = DateTime.Today.AddDays(-dayOfWeek - 7 * i);
            var endDate = DateTime.Today.AddDays(-dayOfWeek - 7 * i - 7);

            // Comparing the full date-time with endDate works like comparing dates, because
            // endDate falls at midnight.
            var feedsToAdd = activityFeedList.Where(item => item.ActivityDateTime.Date < startDate && item.ActivityDateTime >= endDate).ToList();
            if (feedsToAdd.Count > 0)
            {
                feedCountSoFar += feedsToAdd.Count;
                groupedActivityFeeds.Add(new GroupedActivityFeedItem { CalendarGroup = Constants.CalendarGroup.WEEKLY_GROUP_LIST[i], ActivityFeedList = feedsToAdd });
            }
        }

        return feedCountSoFar;
    }

    void FillMonthlyFeedGroups(List<GroupedActivityFeedItem> groupedActivityFeeds, List<ActivityFeed> activityFeedList, int feedCountSoFar)
    {
        var dayOfWeek = (int)DateTime.Today.DayOfWeek;
        var month = 1;
        // The oldest feed date gives the loop a stopping point even when some feeds never fall
        // into any group.
        var oldestFeedDate = activityFeedList.Min(item => item.ActivityDateTime.Date);
        // The loop ends when the running count reaches the list size or the month examined ends
        // before the oldest feed, so feeds that fit no group do not keep it running.
        while (feedCountSoFar < activityFeedList.Count)
        {
            // These are the first and last days of the month that lies "month" months back. From
            // the 31st of March with month = 1: 1 March less one month gives 1 February, and a month
            // on from that, less one day, gives the last day of February.
            var firstDayOfMonth = DateTime.Today.AddDays(1 - DateTime.Today.Day).AddMonths(-month).Date;
            var lastDayOfMonth = firstDayOfMonth.AddMonths(1).AddDays(-1);
            if (lastDayOfMonth < oldestFeedDate)
            {
                break;
            }

            var filteredFeeds = activityFeedList.Where(item => item.ActivityDateTime.Date >= firstDayOfMonth && item.ActivityDateTime.Date <= lastDayOfMonth);
            if (filteredFeeds.HasValidItem())
            {
                // Last month can overlap the weekly windows, which reach back to dayOfWeek + 21
                // days. Only feeds older than that cutoff are added here, so no feed is counted
                // twice.
                if (month == 1)
                {
                    var lastMonthFeeds = filteredFeeds.Where(item => item.ActivityDateTime.Date < DateTime.Today.AddDays(-dayOfWeek - 21).Date).ToList();
                    if (lastMonthFeeds.Count > 0)
                    {
                        feedCountSoFar += lastMonthFeeds.Count;
                        groupedActivityFeeds.Add(new GroupedActivityFeedItem { CalendarGroup = "LAST MONTH", ActivityFeedList = lastMonthFeeds });
                    }
                }
                else
                {
                    feedCountSoFar += filteredFeeds.Count();
                    // Older months get the month name and year in upper case, formatted in the
                    // current culture. All of that month's feeds are placed here with no overlap
                    // filter.
                    groupedActivityFeeds.Add(new GroupedActivityFeedItem { CalendarGroup = DateTime.Today.AddMonths(-month).ToString("MMMM yyyy").ToUpper(), ActivityFeedList = filteredFeeds.ToList() });
                }
            }

            // Moves one month further back each pass, until the count is reached or the month ends
            // before the oldest feed.
            month++;
        }
    }

    #endregion
}
