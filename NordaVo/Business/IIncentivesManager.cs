using NordaVo.Models;

namespace NordaVo.Business
{
    /// <summary>
    /// Contract for the incentives and their credit history.
    /// </summary>
    public interface IIncentivesManager : IBaseManager, IDisposable
    {
        Task<ServiceResponse<IncentivesResponse>> GetIncentives();

        Task<ServiceResponse<IncentiveDetailsResponse>> GetIncentiveCreditHistory(string incentiveName, Filters filters, int pageIndex);

        Task<List<ItemCell>> GetIncentiveDetailsSearchResults(string searchText, string incentiveName);
    }
}
