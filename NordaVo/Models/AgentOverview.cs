/*
 * Shapes the agent overview payload: a response groups new-business, inforce, transfer and
 * commission totals with a list of incentive summaries. Commissions and IncentiveSummary add
 * read-only properties that derive display text and a flag from the stored values, so views can
 * bind to them without formatting of their own.
 */
using System;
using System.Collections.Generic;

namespace NordaVo.Models;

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

	public DateTime PaymentDate { get; set; }

	public DateTime CutOffDate { get; set; }

	/// <summary>
	/// Two-digit day of PaymentDate, so the 5th gives "05". An unset date stays DateTime.MinValue
	/// and gives "01".
	/// </summary>
	public string PaymentDateDay
	{
		get
		{
			return PaymentDate.ToString("dd");
		}
	}

	public string PaymentDateMonthYear
	{
		get
		{
			// Abbreviated month, a comma and the four-digit year, upper-cased. Month names follow
			// the current culture, so an English culture yields text such as "JAN, " followed by
			// the year.
			return PaymentDate.ToString("MMM, yyyy").ToUpper();
		}
	}

	public string CutOffDateDay
	{
		get
		{
			// Same formats as the payment-date pair, applied to CutOffDate.
			return CutOffDate.ToString("dd");
		}
	}

	public string CutOffDateMonthYear
	{
		get
		{
			return CutOffDate.ToString("MMM, yyyy").ToUpper();
		}
	}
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

	public bool IsPresidentsClub
	{
		get
		{
			// Upper-casing makes the match case-insensitive. A null, empty or blank name returns
			// false instead of reaching ToUpper and throwing.
			if (!string.IsNullOrWhiteSpace(ProgramName))
			{
				return ProgramName.ToUpper().Contains("PRESIDENT'S CLUB");
			}

			return false;
		}
	}
}
