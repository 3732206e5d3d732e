/*
 * Declares inbox paging and marking messages as read.
 */
using NordaVo.Models;

namespace NordaVo.Business
{
    /// <summary>
    /// Contract for the inbox messages.
    /// </summary>
    public interface IInboxManager : IBaseManager, IDisposable
    {
        Task<ServiceResponse<InboxMessagesResponse>> GetInboxMessages(int pageIndex);

        /// <summary>
        /// clearAll defaults to false, so callers marking specific ids need not pass it.
        /// </summary>
        Task<bool> UpdateInboxMessagesAsRead(string policyNumber, List<string> messageIdList, bool clearAll = false);
    }
}
