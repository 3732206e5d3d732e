/*
 * Declares user activity logging: storing event master data, fetching activity data by event IDs,
 * recording events, and sending activity, login, logout and transaction logs.
 */
using NordaVo.Models;

namespace NordaVo.Business
{
    public interface IUserActivityLogManager
    {
        Task<int> StoreUAEventsMasterData();

        Task<ServiceResponse<List<UserActivityDataResponse>>> GetUserActivityData(List<int> eventIdList);

        /// <summary>
        /// Only eventId is required; the other arguments default to empty strings and null.
        /// </summary>
        void LogUserActivity(int eventId, string eventInfo = "", string policyNumber = "", Dictionary<string, object> additionalInfo = null);

        Task SendUserActivityLog();

        /// <summary>
        /// Returns void rather than a Task, so callers cannot await its completion.
        /// </summary>
        void SendLoginAndDeviceInfo();

        Task SendLogoutInfo();

        Task<ServiceResponse<bool>> SendTransactionsLog(AddTransactionsRequest addTransactionsRequest);
    }
}
