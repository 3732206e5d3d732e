/*
 * An interest-credited query for one policy and system over a date range held as strings. The
 * response gives policy-level totals, a next credited date, and per-fund rows read from the JSON
 * key "LstCreditInterestResponse".
 */
using Newtonsoft.Json;
namespace NordaVo.Models;
public class InterestCreditedRequest
{
    public string PolicyNumber { get; set; }

    public string SystemCode { get; set; }

    public string StartDate { get; set; }

    public string EndDate { get; set; }
}

public class InterestCreditedResponse
{
    public double TotalInterestEarnedPolicylevel { get; set; }

    public double CreditInterestpercentagePolicylevel { get; set; }

    public string NextInterestCreditedDate { get; set; }

    [JsonProperty("LstCreditInterestResponse")]
    public List<FundCreditInterestInfo> FundCreditInterestInfoList { get; set; }
}

public class FundCreditInterestInfo
{
    /// <summary>
    /// FundNumber is an int here, whereas FundInfo keeps it as text and converts it through
    /// FundNumberInt.
    /// </summary>
    public int FundNumber { get; set; }

    public double TotalInterestEarnedFundlevel { get; set; }

    public double CreditInterestPercentageFundlevel { get; set; }
}
