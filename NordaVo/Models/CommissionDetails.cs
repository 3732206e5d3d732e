/*
 * Request and response shapes for gross commission details. The search request narrows by agent
 * numbers, commission type and a search string. The gross-details request pages by PageIndex with
 * a Filters value. The response pairs a record count with a list of per-policy rows whose amounts
 * and rates are doubles.
 */
namespace NordaVo.Models;

public class CommissionDetailsSearchRequest
{
    public List<string> AgentNumbers { get; set; }

    public string CommissionsType { get; set; }

    public string SearchString { get; set; }
}

public class CommissionGrossDetailsRequest
{
    public string UserId { get; set; }

    public List<string> AgentNumbers { get; set; }

    public string CompanyName { get; set; }

    public int PageIndex { get; set; }

    public Filters Filter { get; set; }
}

public class CommissionGrossDetailsResponse
{
    public int CountOfRecords { get; set; }
    public List<CommissionGrossDetails> PoliciesCommissionDetails { get; set; }
}

public class CommissionGrossDetails
{
    public string InsuredOrAnnuitantName { get; set; }

    public string PolicyNumber { get; set; }

    public string PaymentDate { get; set; }

    public string ProcessDate { get; set; }

    public double Premium { get; set; }

    public double CommissionRate { get; set; }

    public double PartPercent { get; set; }

    public double GrossPaid { get; set; }

}
