namespace NordaVo.Models;

/// <summary>
/// Commission summary for each company, with an overall total formatted by the service.
/// </summary>
public class CommissionsResponse
{
    /// <summary>
    /// List of Commissions
    /// </summary>
    public List<Commission> Commissions { get; set; }

    /// <summary>
    /// Kept as a string exactly as the service formats it, so do not parse it here.
    /// </summary>
    public string TotalGrossCommissions { get; set; }

    public string LastUpdatedDateTime { get; set; }

}

public class Commission
{
    /// <summary>
    /// Company Name
    /// </summary>
    public string CompanyName { get; set; }

    /// <summary>
    /// Payment Date
    /// </summary>
    public string PaymentDate { get; set; }

    /// <summary>
    /// Gross Amount
    /// </summary>
    public string GrossAmount { get; set; }

    /// <summary>
    /// Flag to show Policy Details Available or not.
    /// One policy in one company.
    /// </summary>
    public string PolicyDetailsAvailableFlag { get; set; }

    /// <summary>
    /// No Commission available or not
    /// </summary>
    public bool HasNoCommission { get; set; }
}
