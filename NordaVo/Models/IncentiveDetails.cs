/*
 * Paged incentive credit history. The request names a program, agent numbers, a page index and a
 * Filters value. The response gives a record count, the program name, totals as doubles, and
 * credit rows read from the JSON key "lstIncentiveClickinfo".
 */
using Newtonsoft.Json;
namespace NordaVo.Models;

public class IncentiveDetailsRequest
{
    public string IncentiveProgramName { get; set; }

    public List<string> AgentNumbers { get; set; }

    public int PageIndex { get; set; }

    public Filters Filter { get; set; }
}

public class IncentiveDetailsResponse
{
    public int CountOfRecords { get; set; }
    public string IncentiveProgramName { get; set; }
    public double TotalCredits { get; set; }
    public double NewPolicies { get; set; }

    [JsonProperty("lstIncentiveClickinfo")]
    public List<IncentiveCreditInfo> IncentiveCreditHistory { get; set; }
}

public class IncentiveCreditInfo
{
    public string InsuredOrAnnuitantName { get; set; }

    public string PolicyNumber { get; set; }

    public bool HasClientPolicyInfo { get; set; }

    public string Products { get; set; }

    /// <summary>
    /// Each credit row keeps its date twice: CreditDate as a DateTime and CreditInfoDate as text.
    /// Credits and NewPolicies are text here, while the response-level totals are doubles.
    /// </summary>
    public DateTime CreditDate { get; set; }

    public string CreditInfoDate { get; set; }

    public string Credits { get; set; }

    public string NewPolicies { get; set; }
}

public class IncentiveDetailsSearchRequest
{
    public List<string> AgentNumbers { get; set; }

    public string IncentiveProgramName { get; set; }

    public string SearchString { get; set; }
}
