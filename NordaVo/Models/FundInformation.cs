/*
 * Describes one fund in a policy. The JsonProperty fields bind service data, and computed
 * properties derive a number, a title and a strategy flag from them. The remaining settable
 * strings, flags and color are filled by callers for display.
 */
using System;
using System.Collections.Generic;
using Microsoft.Maui.Graphics;
using Newtonsoft.Json;

namespace NordaVo.Models;

public class FundInformation
{
	[JsonProperty("fundNumber")]
	public string FundNumberString { get; set; }

	[JsonProperty("fundName")]
	public string FundName { get; set; }

	[JsonProperty("fundCreditMeth")]
	public string FundDesc { get; set; }

	[JsonProperty("fundMgr")]
	public string FundManager { get; set; }

	[JsonProperty("fundIndicator")]
	public string FundIndicator { get; set; }

	[JsonProperty("fundValue")]
	public double FundValue { get; set; }

	[JsonProperty("fundAllocPct")]
	public double FundAllocationPercentage { get; set; }

	[JsonProperty("fundUnits")]
	public double FundUnits { get; set; }

	[JsonProperty("fundUnitValue")]
	public double FundUnitValue { get; set; }

	[JsonProperty("participationRate")]
	public double ParticipationRate { get; set; }

	[JsonProperty("indexCapRate")]
	public double IndexCapRate { get; set; }

	[JsonProperty("indexFloorRate")]
	public double IndexFloorRate { get; set; }

	[JsonProperty("threshold")]
	public double Threshold { get; set; }

	/// <summary>
	/// Parsed with Convert.ToInt16 on each read: null gives 0 and "0042" gives 42. An empty or
	/// non-numeric string throws FormatException, and a value outside the Int16 range throws
	/// OverflowException.
	/// </summary>
	public int FundNumber => ((FundNumberString == null) ? 0 : Convert.ToInt16(FundNumberString));

	/// <summary>
	/// A blank FundDesc adds nothing, so "Fund A" with no description stays "Fund A". Otherwise a
	/// single space joins the name and description.
	/// </summary>
	public string FundTitle => FundName + (string.IsNullOrWhiteSpace(FundDesc) ? string.Empty : (" " + FundDesc));

	public string FundAllocation { get; set; }

	public string RequestedAllocation { get; set; }

	public string InterestEarned { get; set; }

	public string CreditedInterest { get; set; }

	public bool IsInterestCreditedAvailable { get; set; }

	public bool IsRequestedAllocationVisible { get; set; }

	/// <summary>
	/// Case-insensitive substring test; a null FundName yields false.
	/// </summary>
	public bool IsBasicStrategy => FundName?.ToUpper().Contains("BASIC STRATEGY") ?? false;

	public bool IsBasicStrategyDescVisible { get; set; }

	public bool IsFundUnitsVisible { get; set; }

	public Color IdentifierColor { get; set; }

	public bool IsAnnuity { get; set; }

	public Dictionary<string, string> AnnuityFundDetails { get; set; }
}
