/*
 * Declares the agent operations that AgentManager-style managers implement; most calls return a
 * task wrapping a ServiceResponse, and the contract also carries IBaseManager's web service call
 * and IDisposable.
 */
using NordaVo.Models;

namespace NordaVo.Business
{
    /// <summary>
    /// Contract for the agent profile, overview, downline agents, writing agents, news, training and support.
    /// </summary>
    public interface IAgentManager : IBaseManager, IDisposable
    {
        /// <summary>
        /// AuthenticationManager.Authenticate calls this right after getting tokens; a failed or
        /// empty result there clears BusinessFacade.AuthenticationInfo and fails the sign-in.
        /// </summary>
        Task<ServiceResponse<AgentProfileResponse>> GetAgentProfile();

        Task<int> GetDownlineAgentsCount();

        Task<ServiceResponse<AgentOverviewResponse>> GetAgentOverviewData();

        Task<bool> IsNewAgent(bool hasInforceCases);

        Task<ServiceResponse<Dictionary<int, List<WritingAgent>>>> GetWritingAgentsList(int pageIndex, string searchText = "");

        Task<ServiceResponse<string>> InvokeCallbackRequest(SupportCallbackRequest request);

        bool IsESIPhoneNumber();

        Task<ServiceResponse<List<NewsFeed>>> GetAgentBlogNewsFeeds(int page, bool getPinnedFeeds);

        Task<ServiceResponse<Dictionary<string, object>>> GetTrainingEventsList(Filters filters, int pageIndex, int rowCount);

        Dictionary<string, List<TrainingEvent>> GetGroupedTrainingEventsList(List<TrainingEvent> trainingList);

        Task<ServiceResponse<UpdateAgentProfileResponse>> UpdateAgentProfile(UpdateAgentProfileRequest agentProfileRequest);
    }
}
