/*
 * A pending fund allocation response. FundValues wraps a list of FundInfo with number, amount and
 * percent held as text.
 */
namespace NordaVo.Models;

public class InforcePendingAllocationsResponse
{
    public string FutureLEChange { get; set; }

    public string EffectiveDate { get; set; }

    public string TotalFundPercent { get; set; }

    public FundValue FundValues { get; set; }
}

public class FundValue
{
    public List<FundInfo> FundInfo { get; set; }
}

public class FundInfo
{
    public string FundNumber { get; set; }

    /// <summary>
    /// Converts FundNumber to a number on each read: null gives 0 and "12" gives 12. Non-numeric
    /// text throws FormatException, and values outside the Int16 range throw OverflowException.
    /// </summary>
    public int FundNumberInt
    {
        get
        {
            if (FundNumber == null)
            {
                return 0;
            }
            return Convert.ToInt16(FundNumber);
        }
    }

    public string FundAmount { get; set; }

    public string FundPercent { get; set; }

}
