namespace NordaVo.Models;
/// <summary>
/// Names of the companies the agent can view commissions for.
/// </summary>
public class CommissionCompanyListResponse
{
    /// <summary>
    /// Company List
    /// </summary>
    public List<string> CompanyList { get; set; }
}
