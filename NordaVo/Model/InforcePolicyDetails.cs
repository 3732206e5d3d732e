/*
 * InforcePolicyDetails holds a policy's product and rider fields plus a list of FundInformation.
 * Its AccumulatedValue parses the cash value string. FundInformation maps camelCase JSON names
 * onto properties and derives FundNumber, FundTitle and IsBasicStrategy from them. Its other
 * display flags, colours and strings are set by callers.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace NordaVo.Model
{
    public class InforcePolicyDetails
    {
        public string ProductClass { get; set; }
        public string ProductLine { get; set; }
        public string SystemCode { get; set; }
        public string PolicyIssueState { get; set; }
        public string InterestType { get; set; }
        public string ContractType { get; set; }
        public string PlanCode { get; set; }
        public string GlirMinAge { get; set; }
        public string RBStatus { get; set; }
        public string BenefitResponsiveRiderIndicator { get; set; }
        public string RestrictionCode { get; set; }
        public string IncomeBaseAmount { get; set; }
        public string RiderName { get; set; }
        public string RBGWPEligibleDate { get; set; }
        public string AccumulatedCashValue { get; set; }
        /// <summary>
        /// Uses double.TryParse with the current culture. Example: "1234.56" gives 1234.56, while
        /// null, empty or "N/A" give 0. A result of 0 therefore cannot tell a real zero from a
        /// missing value.
        /// </summary>
        public double AccumulatedValue { 
            get 
            {
                double result;
                return double.TryParse(AccumulatedCashValue, out result) ? result : 0;
            }
        }
        
        public string NextInterestCreditedDate { get; set; }
        public int TotalNumberOfLoans { get; set; }
        public List<FundInformation> FundInfo { get; set; }
    }

    public class FundInformation
    {
        [JsonProperty("fundNumber")]
        public string FundNumberString { get; set; }

        [JsonProperty("fundName")]
        public string FundName { get; set; }

        /// <summary>
        /// The JSON field fundCreditMeth feeds FundDesc, which FundTitle appends.
        /// </summary>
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

        public int FundNumber
        {
            get
            {
                // Null gives 0. Otherwise Convert.ToInt16 parses the string: "07" gives 7. Empty
                // or non-numeric text throws FormatException, and values outside -32768..32767
                // throw OverflowException.
                if (FundNumberString == null)
                    return 0;
                else
                    return Convert.ToInt16(FundNumberString);
            }
        }

        /// <summary>
        /// Example: FundName "Fixed" with FundDesc "Annual" gives "Fixed Annual". A blank FundDesc
        /// gives just "Fixed", and a null FundName with "Annual" gives " Annual".
        /// </summary>
        public string FundTitle { get => FundName + (!string.IsNullOrWhiteSpace(FundDesc) ? " " + FundDesc : string.Empty); }
        public string FundAllocation { get; set; }
        public string RequestedAllocation { get; set; }
        public string InterestEarned { get; set; }
        public string CreditedInterest { get; set; }
        public bool IsInterestCreditedAvailable { get; set; }
        public bool IsRequestedAllocationVisible { get; set; }
        /// <summary>
        /// A fund with no name is not the basic strategy.
        /// </summary>
        public bool IsBasicStrategy { get => FundName?.ToUpper().Contains("BASIC STRATEGY") ?? false; }
        /// <summary>
        /// The display flags are plain properties set by callers. None of them is derived from the
        /// fund data.
        /// </summary>
        public bool IsBasicStrategyDescVisible { get; set; }
        public bool IsFundUnitsVisible { get; set; }
        public Color IdentifierColor { get; set; }
        public bool IsAnnuity { get; set; }
        public Dictionary<string,string> AnnuityFundDetails { get; set; }
    }
}
