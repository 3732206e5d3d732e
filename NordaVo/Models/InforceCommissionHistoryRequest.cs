/*
 * Commission history query and result. The request bundles a user name, a policy key/value
 * dictionary and a RecordSetInfo grid. The response returns commission rows with a record total, a
 * commissions total and a start and end date.
 */
using Newtonsoft.Json;
namespace NordaVo.Models;

public class InforceCommissionHistoryRequest
{
    /// <summary>
    /// The constructor changes the passed gridInfo in place. It forces a page size of 20, sorted by
    /// "PaymentDate" in "Descending" order, and overwrites any values the caller set. That same
    /// object, not a copy, becomes GridInfo, and a null gridInfo throws NullReferenceException
    /// before any property is assigned.
    /// </summary>
    public InforceCommissionHistoryRequest(string username,
        Dictionary<string, string> policyDetails,
        RecordSetInfo gridInfo)
    {
        gridInfo.PageSize = 20;
        gridInfo.SortExpression = "PaymentDate";
        gridInfo.SortDirection = "Descending";
        UserName = username;
        GridInfo = gridInfo;
        // The dictionary reference is stored as given, so later edits to policyDetails show in
        // PromptKeyValue.
        PromptKeyValue = policyDetails;
    }

    /// <summary>
    /// UserName
    /// </summary>
    public string UserName { get; set; }
    /// <summary>
    /// GridInfo
    /// </summary>
    public RecordSetInfo GridInfo { get; set; }

    /// <summary>
    /// PromptKeyValue
    /// </summary>
    public Dictionary<string, string> PromptKeyValue { get; set; }
}

/// <summary>
/// The JSON key "MostRecentCommissionDate" fills CommissionEndDate, which pairs with
/// CommissionStartDate as a date range.
/// </summary>
public class InforceCommissionHistoryResponse
{
    /// <summary>
    /// CommissionPolicySearchResult
    /// </summary>
    public List<InforceCommissionInfo> CommissionPolicySearchResult { get; set; }

    /// <summary>
    /// TotalRecords
    /// </summary>
    public int TotalRecords { get; set; }

    /// <summary>
    /// CommissionsTotal
    /// </summary>
    public double CommissionsTotal { get; set; }

    /// <summary>
    /// CommissionStartDate
    /// </summary>
    public string CommissionStartDate { get; set; }

    /// <summary>
    /// MostRecentCommissionDate
    /// </summary>
    [JsonProperty("MostRecentCommissionDate")]
    public string CommissionEndDate { get; set; }
}

public class InforceCommissionInfo
{
    public string WritingAgentNumber { get; set; }

    public string WritingAgentName { get; set; }

    public string PaymentDate { get; set; }

    public string CommissionPaid { get; set; }

    public string PremiumAmount { get; set; }

    public string CommissionRate { get; set; }

    public string PartPercentage { get; set; }

    /// <summary>
    /// Holds extra per-row details as string pairs beside the fixed columns.
    /// </summary>
    public Dictionary<string, string> CommissionDetails { get; set; }
}
