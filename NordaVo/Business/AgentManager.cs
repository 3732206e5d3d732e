/*
 * Wraps the agent-related backend calls. Each method fills a ServiceUrlInfo with an operation, an
 * HTTP verb and an encrypted user id read from the BusinessFacade singleton, then passes it with a
 * relative path to the inherited InvokeWebService. News feeds and training events instead go
 * through WebServiceHandler.RequestRSSFeed, and the JSON text that comes back is parsed here. Most
 * calls target the current agent, which is the downline agent when one is selected, while the
 * downline count and the writing-agent list use the logged-in agent. IsNewAgent and
 * IsESIPhoneNumber read the cached AgentProfile, so that profile must already be loaded when they
 * run.
 */
using Newtonsoft.Json;
using NordaVo.Models;
using NordaVo.Utilities;
using System.Net;
using System.Text.RegularExpressions;

namespace NordaVo.Business;

/// <summary>
/// Class AgentManager.
/// Implements the <see cref="NordaVo.Business.BaseManager" />
/// Implements the <see cref="NordaVo.Business.IAgentManager" />
/// </summary>
/// <seealso cref="NordaVo.Business.BaseManager" />
/// <seealso cref="NordaVo.Business.IAgentManager" />
public class AgentManager : BaseManager, IAgentManager
{
    /// <summary>
    /// Gets the agent profile.
    /// </summary>
    /// <returns>Task&lt;ServiceResponse&lt;AgentProfileResponse&gt;&gt;.</returns>
    public async Task<ServiceResponse<AgentProfileResponse>> GetAgentProfile()
    {
        // The current agent id resolves to the selected downline agent when one is set, so the
        // profile returned can belong to someone other than the logged-in user.
        ServiceUrlInfo serviceInfo = new()
        {
            Operation = ServiceType.GetAgentProfile,
            RequestType = WebServiceRequestType.GET,
            UserId = BusinessFacade.Instance.CurrentAgentEncryptedUserId
        };

        return await InvokeWebService<AgentProfileResponse>(serviceInfo, $"app-agent-enterprise/v1/agentprofileinfo");
    }

    /// <summary>
    /// Gets the downline agents count
    /// </summary>
    /// <returns>
    /// Task&lt;System.Int32&gt;.
    /// </returns>
    public async Task<int> GetDownlineAgentsCount()
    {
        // Uses the logged-in agent, not the current agent, so the count stays the same while a
        // downline agent is being viewed.
        ServiceUrlInfo serviceInfo = new()
        {
            Operation = ServiceType.GetDownlineAgentsCount,
            RequestType = WebServiceRequestType.GET,
            UserId = BusinessFacade.Instance.LoggedInAgentEncryptedUserId
        };

        ServiceResponse<DownlineAgentInfoResponse> serviceResponse = await InvokeWebService<DownlineAgentInfoResponse>(serviceInfo, $"app-agent-enterprise/v1/downlineagentinfo");

        // A failed call and an empty result are both reported as zero, so a caller cannot tell "no
        // downline agents" apart from "request failed".
        if (!serviceResponse.IsSuccess || serviceResponse.Result == null)
        {
            return 0;
        }

        return serviceResponse.Result.DownlineAgentsCount;
    }

    /// <summary>
    /// Gets the agent overview data.
    /// </summary>
    /// <returns>Task&lt;ServiceResponse&lt;AgentOverviewResponse&gt;&gt;.</returns>
    public async Task<ServiceResponse<AgentOverviewResponse>> GetAgentOverviewData()
    {
        // The landing-page endpoint is tagged with the GetHomePageData operation and runs for the
        // current agent.
        ServiceUrlInfo serviceInfo = new()
        {
            Operation = ServiceType.GetHomePageData,
            RequestType = WebServiceRequestType.GET,
            UserId = BusinessFacade.Instance.CurrentAgentEncryptedUserId
        };

        return await InvokeWebService<AgentOverviewResponse>(serviceInfo, $"app-agent-enterprise/v1/landingpagedata");
    }

    /// <summary>
    /// Determines whether [is new agent] [the specified has inforce cases].
    /// </summary>
    /// <param name="hasInforceCases">if set to <c>true</c> [has inforce cases].</param>
    /// <returns>Task&lt;System.Boolean&gt;.</returns>
    public async Task<bool> IsNewAgent(bool hasInforceCases)
    {
        // Reads the cached profile directly, so AgentProfile and its ProfileInfo must have been
        // populated by an earlier GetAgentProfile result.
        string agentRole = BusinessFacade.Instance.AgentProfile.WebRole;
        string agentOnboardingDate = BusinessFacade.Instance.AgentProfile.ProfileInfo.RecCreatedDate;
        SitecoreUserLevelConfiguration sitecoreConfiguration = await ConfigurationHandler.GetSitecoreUserLevelConfiguration();
        // A configured DisplayDuration is used only when it is positive. A missing configuration,
        // a missing ThingsToDo section, or a value of zero or less all fall back to 6 months.
        int thingsToDoDurationInMonths = sitecoreConfiguration?.ThingsToDoConfiguration != null && sitecoreConfiguration.ThingsToDoConfiguration.DisplayDuration > 0 ? sitecoreConfiguration.ThingsToDoConfiguration.DisplayDuration : 6;

        // All three conditions must hold: the role must equal "Agent" exactly (case-sensitive),
        // there must be no inforce cases, and onboarding must fall inside the window. With a
        // duration of 6 and today at 15 Sep, an agent created on 20 Mar qualifies, while one
        // created on 10 Mar does not.
        return agentRole == "Agent" && !hasInforceCases && agentOnboardingDate.ToDate() >= DateTime.Now.AddMonths(-thingsToDoDurationInMonths);
    }

    /// <summary>
    /// Gets the writing agents list.
    /// </summary>
    /// <param name="pageIndex">Index of the page.</param>
    /// <param name="searchText">The search text.</param>
    /// <returns>Task&lt;ServiceResponse&lt;Dictionary&lt;System.Int32, List&lt;WritingAgent&gt;&gt;&gt;&gt;.</returns>
    public async Task<ServiceResponse<Dictionary<int, List<WritingAgent>>>> GetWritingAgentsList(int pageIndex, string searchText = "")
    {
        // Prepared up front so that the failure path and the catch block return the same
        // user-facing message with IsSuccess left at its default.
        ServiceResponse<Dictionary<int, List<WritingAgent>>> errorResponse = new()
        {
            ErrorMessage = "We are sorry! Due to technical difficulties, we are unable to process your request at this time."
        };

        try
        {
            ServiceResponse<WritingAgentsResponse> serviceResponse = await FetchWritingAgentsList(pageIndex, searchText);

            if (!serviceResponse.IsSuccess || serviceResponse.Result == null)
            {
                return errorResponse;
            }

            // A null list becomes an empty one, so a successful response always carries a list.
            List<WritingAgent> writingAgentsList = serviceResponse.Result.WritingAgentList ?? new List<WritingAgent>();
            // If the total cannot be converted, the resulting exception is caught below and the
            // generic error is returned.
            int totalNumberOfRecords = Convert.ToInt32(serviceResponse.Result.TotalNumberOfRecords);
            // The dictionary holds a single entry whose key is the server's total record count and
            // whose value is the current page of agents. Callers read the total from the key, for
            // example {42: [25 agents]}.
            Dictionary<int, List<WritingAgent>> responseResult = new Dictionary<int, List<WritingAgent>>()
            {
                { totalNumberOfRecords, writingAgentsList}
            };

            return new ServiceResponse<Dictionary<int, List<WritingAgent>>>
            {
                IsSuccess = true,
                Result = responseResult
            };
        }
        catch (Exception ex)
        {
            Logger.LogError(ex);
            return errorResponse;
        }
    }

    /// <summary>
    /// Fetches the writing agents list.
    /// </summary>
    /// <param name="pageIndex">Index of the page.</param>
    /// <param name="searchText">The search text.</param>
    /// <returns>Task&lt;ServiceResponse&lt;WritingAgentsResponse&gt;&gt;.</returns>
    private async Task<ServiceResponse<WritingAgentsResponse>> FetchWritingAgentsList(int pageIndex, string? searchText)
    {
        ServiceUrlInfo serviceInfo = new()
        {
            Operation = ServiceType.GetWritingAgentsList,
            RequestType = WebServiceRequestType.GET,
            UserId = BusinessFacade.Instance.LoggedInAgentEncryptedUserId
        };

        // Results are sorted by last name ascending. The search text is trimmed and URL-encoded,
        // and a null search text interpolates as an empty filterText value.
        return await InvokeWebService<WritingAgentsResponse>(serviceInfo, $"app-agent-enterprise/v1/writingagents?sort=LastName&&direction=asc&pageindex={pageIndex}&filterText={searchText?.Trim().UrlEncode()}");
    }

    /// <summary>
    /// Invokes the callback request.
    /// </summary>
    /// <param name="request">The request.</param>
    /// <returns>Task&lt;ServiceResponse&lt;string&gt;&gt;.</returns>
    public async Task<ServiceResponse<string>> InvokeCallbackRequest(SupportCallbackRequest request)
    {
        // A callback carries two ids: the current agent as UserId and the selected downline agent
        // as WritingAgentUserId.
        ServiceUrlInfo serviceInfo = new()
        {
            Operation = ServiceType.InvokeCallbackRequest,
            RequestType = WebServiceRequestType.POST,
            UserId = BusinessFacade.Instance.CurrentAgentEncryptedUserId,
            WritingAgentUserId = BusinessFacade.Instance.DownlineAgentEncryptedUserId
        };

        return await InvokeWebService<string>(serviceInfo, $"app-agent-appservice/v1/callbacknotifications/updatenotification", request);
    }

    /// <summary>
    /// Determines whether [is phone number associated with ESI agent].
    /// </summary>
    /// <returns>bool.</returns>
    public bool IsESIPhoneNumber()
    {
        bool isCelltrustEnabled = BusinessFacade.Instance.AgentProfile.IsCelltrustEnabled;
        string? primaryAffiliation = BusinessFacade.Instance.AgentProfile.PrimaryAffiliation;
        string? secondaryAffiliation = BusinessFacade.Instance.AgentProfile.SecondaryAffiliation;

        // Both conditions are required: the flag must be enabled and at least one affiliation must
        // equal "esi" in any letter case. A null affiliation compares as not equal, so an agent
        // with neither affiliation set returns false.
        return isCelltrustEnabled && (primaryAffiliation?.ToLower() == "esi" || secondaryAffiliation?.ToLower() == "esi");
    }

    /// <summary>
    /// Gets the agent blog new feeds.
    /// </summary>
    /// <param name="page">The page.</param>
    /// <param name="getPinnedFeeds">if set to <c>true</c> [get pinned feeds].</param>
    /// <returns>Task&lt;ServiceResponse&lt;List&lt;NewsFeed&gt;&gt;&gt;.</returns>
    public async Task<ServiceResponse<List<NewsFeed>>> GetAgentBlogNewsFeeds(int page, bool getPinnedFeeds)
    {
        ServiceResponse<List<NewsFeed>> errorResponse = new()
        {
            ErrorMessage = "We are sorry! Due to technical difficulties, we are unable to process your request at this time."
        };

        try
        {
            ServiceUrlInfo serviceInfo = new()
            {
                DNS = "agentblog.example",
                Operation = ServiceType.GetNewsFeed
            };

            // When pinned feeds are requested, only sticky posts are fetched and the page argument
            // is ignored. Otherwise the given page of posts is requested.
            string requestPageData = getPinnedFeeds ? "wp-json/wp/v2/posts/?sticky=1" :
                                     string.Format("wp-json/wp/v2/posts/?page={0}", page);

            string serviceResponse = await WebServiceHandler.RequestRSSFeed(requestPageData, serviceInfo);

            // A blank body, or one that parses entirely as an integer, is treated as a failure
            // rather than JSON, so it never reaches the deserializer.
            if (string.IsNullOrWhiteSpace(serviceResponse) || int.TryParse(serviceResponse, out _))
            {
                return errorResponse;
            }

            List<NewsFeed>? newsFeedResponse = JsonConvert.DeserializeObject<List<NewsFeed>>(serviceResponse);

            if (newsFeedResponse == null)
            {
                return errorResponse;
            }

            // Titles are HTML-decoded, so entities such as "&amp;" display as "&".
            newsFeedResponse.ForEach(item =>
            {
                if (item.Title != null && item.Title.Text != null)
                {
                    item.Title.Text = WebUtility.HtmlDecode(item.Title.Text);
                }

                // Uses the first image's URL when the image list passes HasValidItem(true) and
                // that URL is non-blank. Otherwise it falls back to the bundled "newsfeed.png"
                // asset.
                item.ImageSource = item.ImageObject != null &&
                                   item.ImageObject.ImageList.HasValidItem(true) &&
                                   !string.IsNullOrWhiteSpace(item.ImageObject.ImageList[0].Url) ? item.ImageObject.ImageList[0].Url : "newsfeed.png";
            });

            return new ServiceResponse<List<NewsFeed>>
            {
                IsSuccess = true,
                Result = newsFeedResponse
            };
        }
        catch (Exception ex)
        {
            Logger.LogError(ex);
            return errorResponse;
        }
    }

    /// <summary>
    /// Gets the training events list.
    /// </summary>
    /// <param name="filters">The filters.</param>
    /// <param name="pageIndex">Index of the page.</param>
    /// <param name="rowCount">The row count.</param>
    /// <returns>Task&lt;ServiceResponse&lt;Dictionary&lt;string, object&gt;&gt;&gt;.</returns>
    public async Task<ServiceResponse<Dictionary<string, object>>> GetTrainingEventsList(Filters filters, int pageIndex, int rowCount)
    {
        // This error response is shared by the non-JSON, null-parse and exception paths.
        ServiceResponse<Dictionary<string, object>> errorResponse = new()
        {
            ErrorMessage = "We are sorry! Due to technical difficulties, we are unable to process your request at this time."
        };

        try
        {
            ServiceUrlInfo serviceInfo = new()
            {
                DNS = "agentblog.example",
                Operation = ServiceType.GetTrainingEvents
            };

            // For example, pageIndex 2 with rowCount 10 requests "...events/?page=2&per_page=10".
            string requestPageData = string.Format("wp-json/tribe/events/v1/events/?page={0}&per_page={1}", pageIndex, rowCount);

            // Start and end dates are appended only when non-blank, and they are added as given
            // without any encoding or reformatting.
            if (filters != null)
            {
                if (!string.IsNullOrWhiteSpace(filters.StartDate))
                {
                    requestPageData += "&start_date=" + filters.StartDate;
                }

                if (!string.IsNullOrWhiteSpace(filters.EndDate))
                {
                    requestPageData += "&end_date=" + filters.EndDate;
                }
            }

            string serviceResponse = await WebServiceHandler.RequestRSSFeed(requestPageData, serviceInfo);

            // Uses the same guard as the news feed: a blank body or a purely numeric body is
            // treated as an error.
            if (string.IsNullOrWhiteSpace(serviceResponse) || int.TryParse(serviceResponse, out _))
            {
                return errorResponse;
            }

            TrainingEventsResponse trainingEventsResponse = JsonConvert.DeserializeObject<TrainingEventsResponse>(serviceResponse);

            if (trainingEventsResponse == null)
            {
                return errorResponse;
            }

            // If TrainingEventsList is null, the call throws. The catch block then logs the
            // exception and returns the generic error.
            trainingEventsResponse.TrainingEventsList.ForEach(item =>
            {
                if (!string.IsNullOrWhiteSpace(item.Title))
                {
                    item.Title = WebUtility.HtmlDecode(item.Title);
                }

                if (!string.IsNullOrWhiteSpace(item.Description))
                {
                    // The non-greedy pattern removes each tag on its own, so "<p>Join
                    // <b>us</b></p>" becomes "Join us".
                    item.Description = Regex.Replace(item.Description, @"<.*?>", string.Empty);
                }

                // The display fields are derived from StartDate using the current culture. For
                // example, a 5 March start gives "05" and "MAR".
                item.TrainingDay = item.StartDate.ToString("dd");
                item.TrainingMonth = item.StartDate.ToString("MMM").ToUpper();
                // Both times use the single TimeZone value, for example "9:00 AM (EST) - 10:30 AM
                // (EST)".
                item.TrainingTime = $"{item.StartDate.ToString("h:mm tt")} ({item.TimeZone}) - {item.EndDate.ToString("h:mm tt")} ({item.TimeZone})";
            });

            // HasMoreRecords is the string "TRUE" or "FALSE", not a bool. With TotalPages 3, page
            // 2 gives "TRUE" and page 3 gives "FALSE".
            Dictionary<string, object> result = new()
            {
                { "TrainingList", trainingEventsResponse.TrainingEventsList },
                { "HasMoreRecords", trainingEventsResponse.TotalPages > pageIndex ? "TRUE" : "FALSE" }
            };

            return new ServiceResponse<Dictionary<string, object>>
            {
                IsSuccess = true,
                Result = result
            };
        }
        catch (Exception ex)
        {
            Logger.LogError(ex);
            return errorResponse;
        }
    }

    /// <summary>
    /// Gets the grouped training events list.
    /// </summary>
    /// <param name="trainingList">The training list.</param>
    /// <returns>Dictionary&lt;System.String, List&lt;TrainingEvent&gt;&gt;.</returns>
    public Dictionary<string, List<TrainingEvent>> GetGroupedTrainingEventsList(List<TrainingEvent> trainingList)
    {
        Dictionary<string, List<TrainingEvent>> groupedTrainingList = new();

        try
        {
            // Groups are keyed only by full month name, so events from the same month of different
            // years share one group. Groups appear in the order their month first appears in the
            // list.
            trainingList.Select(item => item.StartDate.ToString("MMMM")).Distinct().ToList().ForEach(month =>
            {
                // Keys are uppercased, for example "MARCH", while matching still uses the original
                // month name. Distinct months never collide when added.
                groupedTrainingList.Add(month.ToUpper(), trainingList.Where(item => item.StartDate.ToString("MMMM") == month).ToList());
            });
        }
        catch (Exception ex)
        {
            // On any exception, including a null trainingList, the error is logged and whatever
            // groups were already built are returned.
            Logger.LogError(ex);
        }

        return groupedTrainingList;
    }

    /// <summary>
    /// Updates the agent profile.
    /// </summary>
    /// <param name="agentProfileRequest">The agent profile request.</param>
    /// <returns>Task&lt;ServiceResponse&lt;UpdateAgentProfileResponse&gt;&gt;.</returns>
    public async Task<ServiceResponse<UpdateAgentProfileResponse>> UpdateAgentProfile(UpdateAgentProfileRequest agentProfileRequest)
    {
        // The connectivity check runs first, so no request is built when the device is offline and
        // the caller receives a dedicated error message.
        if (!Helpers.IsNetworkAvailable())
        {
            return new ServiceResponse<UpdateAgentProfileResponse>
            {
                ErrorMessage = "No Network Available."
            };
        }
        ServiceUrlInfo serviceInfo = new()
        {
            Operation = ServiceType.UpdateAgentProfile,
            RequestType = WebServiceRequestType.POST,
            UserId = BusinessFacade.Instance.CurrentAgentEncryptedUserId
        };

        return await InvokeWebService<UpdateAgentProfileResponse>(serviceInfo, $"app-agent-enterprise/v1/updateagentprofile", agentProfileRequest);
    }
}
