/*
 * An incentive summary: per-program detail rows, a list of incentive infos, the last update time,
 * and freeze information given as a Y/N string plus two booleans read from "MidyearIncentiveFlag"
 * and "AnnualIncentiveFlag". HasFreezeNote is computed from those two booleans only and never
 * reads the Y/N string. For example, mid-year true and annual false gives true, and both false
 * gives false.
 */
using Newtonsoft.Json;
namespace NordaVo.Models;

public class IncentivesResponse
{
    /// <summary>
    /// List of Incentive Details
    /// </summary>
    public List<IncentiveDetail> IncentiveDetails { get; set; }

    /// <summary>
    /// All Incentive Infos
    /// </summary>
    public List<IncentiveInfo> IncentivesList { get; set; }

    /// <summary>
    /// Last Updated Date Time
    /// </summary>
    public string LastUpdatedDateTime { get; set; }

    /// <summary>
    /// Incentive Freeze Flag : Y/N
    /// </summary>
    public string IncentiveFreezeFlag { get; set; }

    /// <summary>
    /// MidYear Incentive Freeze Flag
    /// </summary>
    [JsonProperty("MidyearIncentiveFlag")]
    public bool MidYearIncentiveFreezeFlag { get; set; }

    /// <summary>
    /// EndOfYear Incentive Freeze Flag
    /// </summary>
    [JsonProperty("AnnualIncentiveFlag")]
    public bool EndOfYearIncentiveFreezeFlag { get; set; }

    /// <summary>
    /// Has no JsonProperty, so it binds to a JSON key with its own name.
    /// </summary>
    public string IncentiveFreezeValue { get; set; }

    /// <summary>
    /// Flag to show/hide Freeze note in UI.
    /// </summary>
    public bool HasFreezeNote { get { return MidYearIncentiveFreezeFlag || EndOfYearIncentiveFreezeFlag; } }

}

/// <summary>
/// One program's row. Most figures arrive as preformatted strings, while the extra-night quotas,
/// life requirement and percentages achieved are numeric.
/// </summary>
public class IncentiveDetail
{
    public string IncentiveProgramName { get; set; }

    /// <summary>
    /// PercentageAchieved and Requirement are text, so any arithmetic on them needs parsing first.
    /// </summary>
    public string PercentageAchieved { get; set; }
    public string Requirement { get; set; }
    public string LifeCredits { get; set; }
    public string AnnuityCredits { get; set; }
    public string PIPAnnuityCredits { get; set; }
    public string TotalCredits { get; set; }
    public string EarnedthisPeriod { get; set; }
    public string AdditionalText { get; set; }
    public string NewPolicyQuota { get; set; }
    public string NewPolicyCount { get; set; }
    public string BusinessClass { get; set; }
    public string PlatinumElite { get; set; }
    public string CC20QualifiedFlag { get; set; }
    public string ExtraNights { get; set; }
    /// <summary>
    /// ShowFreezeNote is a string here, unlike the boolean freeze flags on IncentivesResponse.
    /// </summary>
    public string ShowFreezeNote { get; set; }
    public string FreezeNote { get; set; }
    public string LifeQuota { get; set; }
    public double LifeRequirement { get; set; }
    public string ProgramStartDate { get; set; }
    public string ProgramEndDate { get; set; }
    /// <summary>
    /// The extra-night quotas are ints and their matching percentages achieved are doubles, so they
    /// can be used in calculations without parsing.
    /// </summary>
    public int ExtraNightTotalQuota { get; set; }
    public int ExtraNightLifeQuota { get; set; }
    public double ExtraNightLifePctAchieved { get; set; }
    public double ExtraNightTotalPctAchieved { get; set; }
    public double BusinessPctAchieved { get; set; }
    public string BusinessQuotas { get; set; }
}
