/*
 * Declares commission operations: summaries and gross details by commission type, a calendar by
 * company, month and year, and paged statements.
 */
using NordaVo.Models;

namespace NordaVo.Business
{
    /// <summary>
    /// Contract for the pending and payable gross commissions, calendar and statements.
    /// </summary>
    public interface ICommissionsManager : IBaseManager, IDisposable
    {
        Task<ServiceResponse<CommissionsResponse>> GetCommissions(string commissionType);

        Task<ServiceResponse<CommissionGrossDetailsResponse>> GetCommissionGrossDetails(Filters filters, string companyName, string commissionType, int pageIndex);

        Task<List<ItemCell>> GetCommissionDetailsSearchResults(string searchText, string commissionType);

        Task<ServiceResponse<CommissionCompanyListResponse>> GetCommissionCalendarCompanyList();

        /// <summary>
        /// Month and year are strings, not a DateTime, so callers must format them as the service
        /// expects.
        /// </summary>
        Task<ServiceResponse<CommissionCalendarResponse>> GetCommissionCalendarData(string company, string month, string year);

        Task<ServiceResponse<CommissionStatementResponse>> GetCommissionStatement(Filters filters, int pageIndex);

        /// <summary>
        /// Unlike GetCommissionCalendarCompanyList, returns plain ItemCell entries without a
        /// ServiceResponse, so no error message reaches the caller.
        /// </summary>
        Task<List<ItemCell>> GetCommissionsStatementCompanyList();
    }
}
