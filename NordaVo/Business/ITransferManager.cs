/*
 * Declares transfer report operations: an origin report, a filtered report paged by index,
 * category filters and search results as ItemCell collections, per-transfer policy details, and a
 * base set of string filters.
 */
using NordaVo.Models;

namespace NordaVo.Business
{
    public interface ITransferManager : IBaseManager, IDisposable
    {
        Task<ServiceResponse<Dictionary<string, object>>> GetNBTransferOriginReport();

        Task<ServiceResponse<TransferReportResponse>> GetNBTransferReport(TransferFilters filters, int pageIndex);

        Task<Dictionary<string, List<ItemCell>>> GetTransferCategoryFiltersList();

        Task<List<ItemCell>> GetTransferSearchResults(string searchText);

        Task<ServiceResponse<TransferPolicyDetailsResponse>> GetTransferPolicyDetails(TransferInfo transferDetails);

        Dictionary<string, string> GetBaseFilters();
    }
}
