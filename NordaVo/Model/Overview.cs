/*
 * Models the agent overview response as one root object. It holds new-business, inforce, transfer
 * and commission summaries plus a list of incentive programs. Only Commissions and
 * IncentiveSummary compute anything: formatted date pieces and a program-name check.
 */
using NordaVo.Helpers;

using System;
using System.Collections.Generic;
using System.Linq;

namespace NordaVo.Model
{
	public class AgentOverviewResponse
	{
		public NewBusiness AgentNewBusinessCases { get; set; }
		public Inforce AgentInforceCases { get; set; }
		public Transfer Transfer { get; set; }
		public Commissions Commissions { get; set; }
		public List<IncentiveSummary> IncentiveSummaryList { get; set; }
	}

	public class NewBusiness
	{
		public int TotalNumberOfCases { get; set; }
		public double TotalAnnualPremium { get; set; }
		public double TotalModalPremium { get; set; }
		public int TotalPendingNbCount { get; set; }
		public int TotalBusinessAtRiskCount { get; set; }
		public int TotalPendingRequirementsCount { get; set; }
		public int TotalPendingeDeliveryCount { get; set; }
		public int TotalPendingEFTCount { get; set; }
	}

	public class Inforce
	{
		public double TotalAnnualPremium { get; set; }
		public int TotalCases { get; set; }
	}

	public class Transfer
	{
		public int TransferCases { get; set; }
		public double TotalAAP { get; set; }
		public double TotalAmountExpected { get; set; }
		public int MultiTransferPolicyCount { get; set; }
		public int TransfersOver90DayCount { get; set; }
		public int TransfersBelow30DayCount { get; set; }
		public int InternalExchangeTransferCount { get; set; }
		public int TermConversionCount { get; set; }
	}

	public class Commissions
	{
		public double TotalPendingCommission { get; set; }
		public double TotalPayableCommission { get; set; }
		/// <summary>
		/// PaymentDate and CutOffDate are DateTime, so a value that never arrives stays
		/// DateTime.MinValue. That value formats as day "01".
		/// </summary>
		public DateTime PaymentDate { get; set; }
		public DateTime CutOffDate { get; set; }

		/// <summary>
		/// These format strings use the current culture. "dd" pads to two digits, so day 7 gives
		/// "07". The month-year text is upper-cased, so a March date gives a value that starts with
		/// "MAR, ".
		/// </summary>
		public string PaymentDateDay => PaymentDate.ToString("dd");
		public string PaymentDateMonthYear => PaymentDate.ToString("MMM, yyyy").ToUpper();
		public string CutOffDateDay => CutOffDate.ToString("dd");
		public string CutOffDateMonthYear => CutOffDate.ToString("MMM, yyyy").ToUpper();
	}

	public class IncentiveSummary
	{
		public string ProgramName { get; set; }
		public double PercentageAchieved { get; set; }
		public double LifeQuota { get; set; }
		public double Quotas { get; set; }
		public double LifeCredits { get; set; }
		public double AnnuityCredits { get; set; }
		public double TotalCredits { get; set; }
		/// <summary>
		/// A null or blank name gives false. Otherwise the check is a case-insensitive substring
		/// match, so "Annual President's Club" is true, but a name with a curly apostrophe does not
		/// match.
		/// </summary>
		public bool IsPresidentsClub => !string.IsNullOrWhiteSpace(ProgramName) && ProgramName.ToUpper().Contains("PRESIDENT'S CLUB");
	}
}
