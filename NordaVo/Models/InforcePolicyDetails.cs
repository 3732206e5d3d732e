/*
 * Holds in-force policy details as strings and exposes AccumulatedValue, a numeric view of
 * AccumulatedCashValue that is parsed again on each read.
 */
using System.Collections.Generic;
using NordaVo.Models;

namespace NordaVo.Models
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
        public double AccumulatedValue
        {
            get
            {
                // TryParse leaves result at 0 for null, empty or non-numeric text, so 0 means
                // either a real zero or a failed parse; "1250.75" gives 1250.75, "N/A" gives 0.
                double.TryParse(AccumulatedCashValue, out double result);
                return result;
            }
        }
        public string NextInterestCreditedDate { get; set; }
        public int TotalNumberOfLoans { get; set; }
        public List<FundInformation> FundInfo { get; set; }
    }
}
