/*
 * Summarizes one inforce policy with identity, product, party and status fields, plus a status tag
 * color set.
 */
using System;

namespace NordaVo.Models;

public class InforcePolicyInformation
{
	public string PolicyNumber { get; set; }

	public string PolicyStatus { get; set; }

	public string ProductLine { get; set; }

	public string ProductClass { get; set; }

	public string ProductName { get; set; }

	public string ProductCode { get; set; }

	public string SystemCode { get; set; }

	public string CompanyCode { get; set; }

	public string InsuredFullName { get; set; }

	public string OwnerFullName { get; set; }

	public DateTime PolicyIssueDate { get; set; }

	public DateTime LastStatusChangeDate { get; set; }

	public string PartyRole { get; set; }

	public string RestrictionCode { get; set; }

	/// <summary>
	/// Exact, case-sensitive match of SystemCode against LSWVTG. A null code compares as empty and
	/// gives false.
	/// </summary>
	public bool IsAnnuity => ((SystemCode ?? "") == "LSWVTG");

	public bool IsInactivePolicy { get; set; }

	public NameTagColorSet StatusTagColorSet { get; set; }
}
