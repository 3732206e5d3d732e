/*
 * Wraps the agent commissions web service. Each public method builds a ServiceUrlInfo that carries
 * the encrypted logged-in and downline agent ids from the BusinessFacade.Instance singleton, picks
 * a path under app-agent-commissions/v1, and hands both, plus an optional request body, to the
 * inherited InvokeWebService. The commission summary is reformatted in place by
 * UpdateCommissionsData before it is returned. The detail search and the statement company list
 * are flattened into ItemCell lists, and their exceptions are logged rather than thrown.
 */
using NordaVo.Models;
using NordaVo.Utilities;

namespace NordaVo.Business;
public class CommissionsManager : BaseManager, ICommissionsManager
{

    public async Task<ServiceResponse<CommissionsResponse>> GetCommissions(string commissionType)
    {
        var serviceUrlInfo = new ServiceUrlInfo
        {
            Operation = ServiceType.GetCommissions,
            RequestType = WebServiceRequestType.Get,
            UserId = BusinessFacade.Instance.LoggedInAgentEncryptedUserId,
            WritingAgentUserId = BusinessFacade.Instance.DownlineAgentEncryptedUserId
        };
        // commissionType goes into the path as given, so a value of "abc" yields
        // app-agent-commissions/v1/abc.
        string uri = string.Format("app-agent-commissions/v1/{0}", commissionType);
        var response = await InvokeWebService<CommissionsResponse>(serviceUrlInfo, uri, null);
        // UpdateCommissionsData changes response.Result in place, and this same response is
        // returned, so callers receive the formatted strings. A null Result is skipped inside that
        // method.
        UpdateCommissionsData(response.Result);
        return response;
    }

    public async Task<ServiceResponse<CommissionGrossDetailsResponse>> GetCommissionGrossDetails(Filters filters, string companyName, string commissionType, int pageIndex)
    {
        var serviceUrlInfo = new ServiceUrlInfo
        {
            Operation = ServiceType.GetCommissionGrossDetails,
            RequestType = WebServiceRequestType.Post,
            UserId = BusinessFacade.Instance.LoggedInAgentEncryptedUserId,
            WritingAgentUserId = BusinessFacade.Instance.DownlineAgentEncryptedUserId
        };
        var request = new CommissionGrossDetailsRequest
        {
            AgentNumbers = BusinessFacade.Instance.AgentProfile.ActiveAgentNumbers,
            CompanyName = companyName,
            Filter = filters ?? new Filters(),
            PageIndex = pageIndex,
            UserId = BusinessFacade.Instance.LoggedInAgentUserId
        };

        string uri = $"app-agent-commissions/v1/{commissionType}/policiesdetails";
        return await InvokeWebService<CommissionGrossDetailsResponse>(serviceUrlInfo, uri, request);
    }

    public async Task<List<ItemCell>> GetCommissionDetailsSearchResults(string searchText, string commissionType)
    {
        var filterList = new List<ItemCell>();
        try
        {
            var response = await FetchCommissionDetailsSearchResults(searchText, commissionType);
            // A failed call or a null result gives an empty list instead of an exception.
            if (!response.IsSuccess || response.Result == null)
            {
                return filterList;
            }

            // Customer names are added before policy numbers, and that order is kept in the
            // output. Duplicates across the two lists are not removed.
            var searchResults = new List<string>();
            if (response.Result.CustomerNames.HasValidItem(true))
            {
                searchResults.AddRange(response.Result.CustomerNames);
            }
            if (response.Result.PolicyNumbers.HasValidItem(true))
            {
                searchResults.AddRange(response.Result.PolicyNumbers);
            }

            foreach (var item in searchResults)
            {
                // Every search result starts out selected.
                filterList.Add(new ItemCell { Text = item, IsSelected = true });
            }
        }
        catch (Exception ex)
        {
            // After an exception, the returned list holds whatever was added before it; it is
            // empty if the fetch itself threw.
            Logger.LogError(ex);
        }

        return filterList;
    }

    public async Task<ServiceResponse<CommissionCompanyListResponse>> GetCommissionCalendarCompanyList()
    {
        var serviceUrlInfo = new ServiceUrlInfo
        {
            Operation = ServiceType.GetCommissionCalendarCompanyList,
            RequestType = WebServiceRequestType.Get,
            UserId = BusinessFacade.Instance.LoggedInAgentEncryptedUserId,
            WritingAgentUserId = BusinessFacade.Instance.DownlineAgentEncryptedUserId
        };
        string uri = $"app-agent-commissions/v1/calendar/companies";
        return await InvokeWebService<CommissionCompanyListResponse>(serviceUrlInfo, uri, null);
    }

    public async Task<ServiceResponse<CommissionCalendarResponse>> GetCommissionCalendarData(string company, string month, string year)
    {
        var serviceUrlInfo = new ServiceUrlInfo
        {
            Operation = ServiceType.GetCommissionCalendar,
            RequestType = WebServiceRequestType.Get,
            UserId = BusinessFacade.Instance.LoggedInAgentEncryptedUserId,
            WritingAgentUserId = BusinessFacade.Instance.DownlineAgentEncryptedUserId
        };
        // Only the company is passed through Encrypt. The month and year go into the query string
        // unchanged.
        string companyName = company.Encrypt();
        string uri = $"app-agent-commissions/v1/calendar?company={companyName}&month={month}&year={year}";
        return await InvokeWebService<CommissionCalendarResponse>(serviceUrlInfo, uri, null);
    }

    public async Task<ServiceResponse<CommissionStatementResponse>> GetCommissionStatement(Filters filters, int pageIndex)
    {
        var serviceUrlInfo = new ServiceUrlInfo
        {
            Operation = ServiceType.GetCommissionStatement,
            RequestType = WebServiceRequestType.Post,
            UserId = BusinessFacade.Instance.LoggedInAgentEncryptedUserId,
            WritingAgentUserId = BusinessFacade.Instance.DownlineAgentEncryptedUserId
        };
        var request = new CommissionStatementRequest
        {
            GlobalIdList = BusinessFacade.Instance.AgentProfile.PayrollGlobalAgentId,
            PageIndex = pageIndex
        };
        // When filters is null, CompanyList, StartDate and EndDate keep whatever defaults
        // CommissionStatementRequest gives them.
        if (filters != null)
        {
            // If CategoryFilter does not pass HasValidItem(false), an empty list is sent in its
            // place.
            request.CompanyList = filters.CategoryFilter.HasValidItem(false) ? filters.CategoryFilter : [];
            request.StartDate = filters.StartDate;
            request.EndDate = filters.EndDate;
        }
        string uri = $"app-agent-commissions/v1/statementinfo";
        return await InvokeWebService<CommissionStatementResponse>(serviceUrlInfo, uri, request);
    }

    public async Task<List<ItemCell>> GetCommissionsStatementCompanyList()
    {
        var filterList = new List<ItemCell>();
        try
        {
            var serviceUrlInfo = new ServiceUrlInfo
            {
                Operation = ServiceType.GetCommissionStatementCompanyList,
                RequestType = WebServiceRequestType.Get,
                UserId = BusinessFacade.Instance.LoggedInAgentEncryptedUserId,
                WritingAgentUserId = BusinessFacade.Instance.DownlineAgentEncryptedUserId
            };
            string uri = $"app-agent-commissions/v1/statement/companies";
            var response = await InvokeWebService<CommissionCompanyListResponse>(serviceUrlInfo, uri, null);
            // Unlike the search method, this one does not check IsSuccess. Only a non-null Result
            // with a valid CompanyList produces items, and IsSelected keeps its default.
            if (response.Result != null && response.Result.CompanyList.HasValidItem(false))
            {
                response.Result.CompanyList.ForEach(item =>
                {
                    filterList.Add(new ItemCell { Text = item });
                });
            }
        }
        catch (Exception ex)
        {
            Logger.LogError(ex);
        }

        return filterList;
    }

    /// <summary>
    /// Normalises the display strings of a commissions summary. The total and each row's
    /// GrossAmount become formatted amounts or "$0.00", and a blank PaymentDate becomes "-".
    /// </summary>
    private void UpdateCommissionsData(CommissionsResponse grossCommissions)
    {
        try
        {
            if (grossCommissions == null) return;

            // For example, "1234.5" parses to 1234.5 and is reformatted by ToAmountFormat, while
            // null or "abc" becomes "$0.00".
            grossCommissions.TotalGrossCommissions = grossCommissions.TotalGrossCommissions != null && double.TryParse(
                grossCommissions.TotalGrossCommissions, out double totalCommissions) ? totalCommissions.ToAmountFormat() : "$0.00";

            if (!grossCommissions.Commissions.HasValidItem(false)) return;

            grossCommissions.Commissions.ForEach(item =>
            {
                double commissionAmount = 0;
                // A row counts as having no commission when the amount is null, cannot be parsed,
                // or parses to zero. For example, "0.00" parses to 0, so HasNoCommission is true
                // and the amount is shown as "$0.00". Negative amounts are kept and formatted.
                item.HasNoCommission = item.GrossAmount == null || !double.TryParse(item.GrossAmount, out commissionAmount) || commissionAmount == 0;

                item.GrossAmount = item.HasNoCommission ? "$0.00" : commissionAmount.ToAmountFormat();
                item.PaymentDate = string.IsNullOrWhiteSpace(item.PaymentDate) ? "-" : item.PaymentDate;
            });
        }
        catch (Exception ex)
        {
            // If an exception occurs partway through the loop, earlier rows are already formatted
            // and later rows keep their raw strings.
            Logger.LogError(ex);
        }
    }

    /// <summary>
    /// Sends the search text to the search endpoint as a POST, together with the active agent
    /// numbers and the commission type. GetCommissionDetailsSearchResults then flattens the result.
    /// </summary>
    private async Task<ServiceResponse<CustomerPolicySearchResponse>> FetchCommissionDetailsSearchResults(string searchText, string commissionType)
    {
        var serviceUrlInfo = new ServiceUrlInfo
        {
            Operation = ServiceType.GetCommissionDetailsSearch,
            RequestType = WebServiceRequestType.Post,
            UserId = BusinessFacade.Instance.LoggedInAgentEncryptedUserId,
            WritingAgentUserId = BusinessFacade.Instance.DownlineAgentEncryptedUserId
        };
        var request = new CommissionDetailsSearchRequest
        {
            AgentNumbers = BusinessFacade.Instance.AgentProfile.ActiveAgentNumbers,
            CommissionsType = commissionType,
            SearchString = searchText
        };

        return await InvokeWebService<CustomerPolicySearchResponse>(serviceUrlInfo, "app-agent-commissions/v1/search", request);
    }
}
