/*
 * A flat summary of one in-force policy. It holds status, plan and product descriptors, the
 * servicing agent and agency, and system, company, product and restriction codes. These are
 * followed by parallel blocks of insured and owner details, then the agent number and issue date.
 */
namespace NordaVo.Models;
public class InforcePolicySummary
{
    public string PolicyNumber { get; set; }

    public string PolicyStatus { get; set; }

    public string PlanCode { get; set; }

    public string ProductLine { get; set; }

    public string ProductClass { get; set; }

    public string ProductName { get; set; }

    public string ProductMarketingName { get; set; }

    public string BaseClass { get; set; }

    public string ServicingAgentName { get; set; }

    public string ServicingAgency { get; set; }

    public string ServicingAgencyName { get; set; }

    public string Rating { get; set; }

    public string OwnerSignatureCode { get; set; }

    public string GroupTrustNumber { get; set; }

    public string SystemCode { get; set; }

    public string CompanyCode { get; set; }

    public string ProductCode { get; set; }

    public string RestrictionCode { get; set; }

    public string LineofBusiness { get; set; }

    /// <summary>
    /// The DateTime fields here are non-nullable, so a key absent from the JSON leaves
    /// DateTime.MinValue.
    /// </summary>
    public DateTime LastStatusChangeDate { get; set; }

    /// <summary>
    /// Client IDs are ints, so an absent key leaves 0.
    /// </summary>
    public int InsuredClientID { get; set; }

    public string InsuredClientName { get; set; }

    public string InsuredClientFirstName { get; set; }

    public string InsuredClientLastName { get; set; }

    public string InsuredClientMiddleName { get; set; }

    /// <summary>
    /// The insured block holds SSN, type, date of birth, gender, three phone numbers, email and a
    /// single full-address string.
    /// </summary>
    public string InsuredClientSSN { get; set; }

    public string InsuredClientType { get; set; }

    public DateTime InsuredClientDOB { get; set; }

    public string InsuredGender { get; set; }

    public string InsuredDayPhone { get; set; }

    public string InsuredEveningPhone { get; set; }

    public string InsuredCellPhone { get; set; }

    public string InsuredEmail { get; set; }

    public string InsuredFullAddress { get; set; }

    /// <summary>
    /// The owner block mirrors the insured block field for field and in the same order.
    /// </summary>
    public int OwnerClientID { get; set; }

    public string OwnerClientName { get; set; }

    public string OwnerClientFirstName { get; set; }

    public string OwnerClientLastName { get; set; }

    public string OwnerClientMiddleName { get; set; }

    public string OwnerClientSSN { get; set; }

    public string OwnerClientType { get; set; }

    public DateTime OwnerClientDOB { get; set; }

    public string OwnerGender { get; set; }

    public string OwnerDayPhone { get; set; }

    public string OwnerEveningPhone { get; set; }

    public string OwnerCellPhone { get; set; }

    public string OwnerEmail { get; set; }

    public string OwnerFullAddress { get; set; }

    public string AgentNumber { get; set; }

    /// <summary>
    /// Held as a DateTime, whereas GLIRProjectionsRequest takes its issue date as a string, so
    /// passing it there needs formatting.
    /// </summary>
    public DateTime PolicyIssueDate { get; set; }

}
