/*
 * Models an OIR policy summary with underwriting, premium, rider and insured fields. A separate
 * details type pairs an insured name with a string-to-string dictionary.
 */
using System.Collections.Generic;

namespace NordaVo.Models;

public class OIRPolicySummary
{
    public string AgentNumber { get; set; }
    public string AgencyNumber { get; set; }
    public string InsuredFullName { get; set; }
    public string OwnerFullName { get; set; }
    public string CaseManager { get; set; }
    public string Underwriter { get; set; }
    public string CaseManagerEMailID { get; set; }
    public string UnderWriterEMailID { get; set; }
    public string UnderWritingClass { get; set; }
    public string UnderwritingDecision { get; set; }
    public string Product { get; set; }
    public string Systemcode { get; set; }
    public string Status { get; set; }
    public string DerivedStatusDescription { get; set; }
    public string MultipleInsuredFlag { get; set; }
    /// <summary>
    /// Premium amounts are doubles, while FaceAmount, DOB and the rider fields are strings, so only
    /// the doubles can be summed or compared without parsing.
    /// </summary>
    public double CTPAmount { get; set; }
    public double AnticipatedAnnualPremium { get; set; }
    public double ModalPremium { get; set; }
    public string FaceAmount { get; set; }
    public int IssueAge { get; set; }
    public string RiderInfo { get; set; }
    public string RiderCode { get; set; }
    public string RiderRoleCode { get; set; }
    public string RiderDuration { get; set; }
    public string Rated { get; set; }
    public string Comments { get; set; }
    public string DOB { get; set; }
    public string Gender { get; set; }
}

public class OIRPolicyDetails
{
    public string InsuredFullName { get; set; }

    /// <summary>
    /// Null unless set by a caller or the deserializer, and it cannot hold two entries with the
    /// same key.
    /// </summary>
    public Dictionary<string, string> PolicyDetails { get; set; }
}
