/*
 * Mirrors one policy record and its per-fund breakdown: input codes, dates, money values, flags
 * and a list of fund entries. No logic runs here; values pass through as deserialized.
 */
using System.Collections.Generic;

namespace NordaVo.Models
{
    public class ELLATECVantagePolicy
    {
        public string InputOperationCode { get; set; }
        public string InputCompanyCode { get; set; }
        public string InputUserID { get; set; }
        public string PolicyNumber { get; set; }
        /// <summary>
        /// Date fields typed int, such as InputEffectiveDate, PolicyIssueDate and the RB dates,
        /// carry whatever integer the source sends. Nothing converts them to DateTime, and absent
        /// values stay 0.
        /// </summary>
        public int InputEffectiveDate { get; set; }
        public int PolicyIssueDate { get; set; }
        public string PlanType { get; set; }
        public int PolicyIssueAge { get; set; }
        public string PolicyIssueState { get; set; }
        public string CollateralAssignIndicator { get; set; }
        public int LastAnnualStatementDate { get; set; }
        public int AnnuityCommencementDate { get; set; }
        public string BillOptionCode { get; set; }
        public string BillingClientName { get; set; }
        public string BillingFrequency { get; set; }
        public int LastBillingDate { get; set; }
        public double ModalPremium { get; set; }
        public string BenefitResponsiveRiderIndicator { get; set; }
        public double GWPAmount { get; set; }
        public double AccumulationValue { get; set; }
        public double WithdrawalCharge { get; set; }
        public double PremiumTax { get; set; }
        public double TotalLoanPayoff { get; set; }
        public double CashValue { get; set; }
        public double TotalPremiumsToDate { get; set; }
        public double TotalWithdrawalsToDate { get; set; }
        public double FreeWithdrawalAmount { get; set; }
        public double UnvestedBonusValue { get; set; }
        public string WithdrawalChargeDiscl { get; set; }
        public double HighestLoanBalance { get; set; }
        public double RMDAmount { get; set; }
        /// <summary>
        /// Flags and indicators here are strings, not bools, so their meaning depends on the codes
        /// the source uses.
        /// </summary>
        public string RMDFlag { get; set; }
        public string ContractType { get; set; }
        /// <summary>
        /// LastPrmeiumDate is a string while the other dates are ints. It and LastPremiumAmout bind
        /// by their exact names, so renaming either changes the JSON key it matches.
        /// </summary>
        public string LastPrmeiumDate { get; set; }
        public double LastPremiumAmout { get; set; }
        public double MaxLoanableAmount { get; set; }
        public double MVAAmount { get; set; }
        public double HWMP { get; set; }
        public string HWMP_AAP_X { get; set; }
        public string PremiumPaymentFlag { get; set; }
        public string LoanPaymentFlag { get; set; }
        public double MaxPremiumAmount { get; set; }
        /// <summary>
        /// FundInfo stays null unless the source includes the list.
        /// </summary>
        public List<ELLATECFundInfo> FundInfo { get; set; }
        public string RBStatus { get; set; }
        public int RBIssueAge { get; set; }
        public int RBGWPEligibleDate { get; set; }
        public int RBEarliestCancelDate { get; set; }
        public int RBTerminationDate { get; set; }
        public int RBNextChargeDate { get; set; }
        public int RBEffectiveDate { get; set; }
        public int RBAccumEndDate { get; set; }
        public string RBPlanCode { get; set; }
    }

    /// <summary>
    /// These properties use snake_case names without JsonProperty attributes, so they match keys
    /// such as fund_value directly.
    /// </summary>
    public class ELLATECFundInfo
    {
        public string fund_number { get; set; }
        public string fund_name { get; set; }
        public string fund_credit_meth_desc { get; set; }
        public double fund_value { get; set; }
        public double allocation_pct { get; set; }
    }
}
