/*
 * Declares the in-force policy operations: details, the checks that decide whether the GLIR and
 * allocations tabs show, and paged documents, transactions and commissions.
 */
using NordaVo.Models;

namespace NordaVo.Business
{
    /// <summary>
    /// Contract for the in-force policy details, documents, transactions, projections, allocations and commissions.
    /// </summary>
    public interface IClientPolicyManager : IBaseManager, IDisposable
    {
        Task<ServiceResponse<ClientPolicyDetailsResponse>> GetClientPolicyDetails(InforcePolicyInformation policyInfo);

        bool IsGlirTabRequired(InforcePolicyDetails policyDetails);

        bool IsAllocationsTabRequired(InforcePolicyDetails policyDetails);

        Task<ServiceResponse<Dictionary<List<CorrespondenceDocument>, bool>>> GetCorrespondenceDocuments(Filters filters, string policyNumber, string systemCode, int pageIndex);

        Task<List<ItemCell>> GetCorrespondenceDocumentTypes(string policyNumber);

        Task<ServiceResponse<Dictionary<List<PolicyTransaction>, bool>>> GetPolicyTransactions(Filters filters, string policyNumber, int pageIndex);

        Task<List<ItemCell>> GetTransactionTypes(string policyNumber);

        Dictionary<string, List<PolicyTransaction>> GetGroupedTransactionsList(List<PolicyTransaction> transactionList);

        Task<ServiceResponse<GLIRProjectionsResponse>> GetProjectionsData(GLIRProjectionsRequest projectionsRequest);

        Task<List<FundInformation>> GetFundAllocationsList(InforcePolicyDetails policyDetails, string policyNumber, string productCode);

        /// <summary>
        /// Takes the list GetFundAllocationsList returns, so allocations are fetched before the
        /// chart is built.
        /// </summary>
        List<ChartData> GetAllocationsChartData(List<FundInformation> fundInfoList);

        /// <summary>
        /// Needs both the policy details and the fund list, so it is called after
        /// GetFundAllocationsList.
        /// </summary>
        bool IsEligibleForInterestCredited(InforcePolicyDetails policyDetails, List<FundInformation> fundInfoList);

        Task<ServiceResponse<InterestCreditedResponse>> FetchInterestCreditedInformation(InterestCreditedRequest interestCreditedRequest);

        /// <summary>
        /// Returns a FundInformation; the signature doesn't show whether it is the same instance as
        /// fund, so callers use the returned value.
        /// </summary>
        FundInformation UpdateFundLevelInterestCreditedInfo(FundInformation fund, List<FundCreditInterestInfo> fundLevelInterestCreditedList, string systemCode);

        Task<ServiceResponse<Dictionary<string, object>>> GetCommissions(Filters filters, string policyNumber, int pageIndex);

        /// <summary>
        /// One overload fetches by document id, the other by a full Uri; both give the file as a
        /// MemoryStream inside a ServiceResponse.
        /// </summary>
        Task<ServiceResponse<MemoryStream>> DownloadDocument(string documentId);

        Task<ServiceResponse<MemoryStream>> DownloadDocument(Uri uri);
    }
}
