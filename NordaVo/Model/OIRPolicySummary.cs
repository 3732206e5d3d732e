/*
 * Defines three plain shapes for one policy. The first is a summary with agent, staff and
 * underwriting fields. The second pairs an insured name with a string-keyed dictionary, and the
 * third records one agent's share as a name and a percentage.
 */
using System.Collections.Generic;

namespace NordaVo.Model
{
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
		public string Product { get; set; }
		public string Systemcode { get; set; }
		public string Status { get; set; }
		public string DerivedStatusDescription { get; set; }
		public string MultipleInsuredFlag { get; set; }
		/// <summary>
		/// CTPAmount and the premiums are doubles while FaceAmount is a string. They cannot be
		/// combined arithmetically until FaceAmount is parsed.
		/// </summary>
		public double CTPAmount { get; set; }
		public double AnticipatedAnnualPremium { get; set; }
		public double ModalPremium { get; set; }
		public string FaceAmount { get; set; }
		public int IssueAge { get; set; }
		public string RiderInfo { get; set; }
		public string UnderWritingClass { get; set; }
		public string Rated { get; set; }
		public string UnderwritingDecision { get; set; }
		public string Comments { get; set; }
	}

	public class OIRPolicyDetails
	{
		public string InsuredFullName { get; set; }
		/// <summary>
		/// Stays null unless assigned. Keys and values are both strings, so any number inside must
		/// be parsed first.
		/// </summary>
		public Dictionary<string, string> PolicyDetails { get; set; }
	}

	public class ParticipatingAgent
	{
		public string AgentName { get; set; }
		public string Percentage { get; set; }
	}
}
