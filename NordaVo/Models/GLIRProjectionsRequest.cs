/*
 * Inputs for an income projection: policy and company codes, monthly income, retirement age, and
 * issue date, state and plan code.
 */
using Newtonsoft.Json;
namespace NordaVo.Models;

public class GLIRProjectionsRequest
{
    public string PolicyNumber { get; set; }

    public string CompanyCode { get; set; }

    public double MonthlyIncome { get; set; }

    /// <summary>
    /// Serialized under the JSON key "Retirementage", spelled with a lower-case a.
    /// </summary>
    [JsonProperty("Retirementage")]
    public int RetirementAge { get; set; }

    public string PolicyIssueDate { get; set; }

    public string PolicyIssueState { get; set; }

    public string RBPlanCode { get; set; }
}
