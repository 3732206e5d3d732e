/*
 * Declares client and in-force policy lookups; paged calls take a start index, and
 * GetInforcePolicyInformation has two overloads, one from a summary and one from a dictionary of
 * string parameters.
 */
using NordaVo.Models;

namespace NordaVo.Business
{
    /// <summary>
    /// Contract for the client list, client search, client details and in-force policy information.
    /// </summary>
    public interface IClientInformationManager : IBaseManager, IDisposable
    {
        Task<ServiceResponse<InforceClientListResponse>> GetClientInformation(Filters filters, int startIndex);

        /// <summary>
        /// Returns a nullable dictionary, so callers must check for null before reading it;
        /// isGlobalSearch defaults to false.
        /// </summary>
        Task<Dictionary<string, object>?> GetClientSearchResults(string searchText, bool isGlobalSearch = false);

        List<KeyValueItem> GetClientInfoDetailsList(ClientInformation clientInfo);

        Task<ServiceResponse<Dictionary<List<InforcePolicyInformation>, bool>>> GetClientPolicyList(string clientName, DateTime clientDob, int startIndex);

        InforcePolicyInformation GetInforcePolicyInformation(InforcePolicySummary summary);

        InforcePolicyInformation GetInforcePolicyInformation(Dictionary<string, string> parameterDict);

        Task<bool> GetRegistrationStatus(string policyNumber);

        Task<bool> GetPaperlessPreference(string policyNumber);
    }
}
