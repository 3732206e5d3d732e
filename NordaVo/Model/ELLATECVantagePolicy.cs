/*
 * Carries one policy's values as a flat set of properties: input codes, issue and billing data,
 * money amounts as double, a list of funds, and rider data under the RB prefix. Dates arrive as
 * int, except LastPrmeiumDate, which is a string. No conversion or validation happens here, so
 * readers must interpret the values themselves.
 */
using System.Collections.Generic;

namespace NordaVo.Model
{
    public class ELLATECVantagePolicy
    {
        public string InputOperationCode { get; set; }
        public string InputCompanyCode { get; set; }
        public string InputUserID { get; set; }
        public string PolicyNumber { get; set; }
        /// <summary>
        /// InputEffectiveDate and the other int dates hold 0 when absent, since an int cannot be
        /// null. A zero must therefore be treated as missing, not as a real date.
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
        public string RMDFlag { get; set; }
        public string ContractType { get; set; }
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
        /// Stays null unless assigned, so code that walks the funds must check for null before
        /// iterating. Each item is one ELLATECFundInfo.
        /// </summary>
        public List<ELLATECFundInfo> FundInfo { get; set; }

        // Rider Info
        public string RBStatus { get; set; }
        /// <summary>
        /// Rider dates use the same int form as the policy dates above. RBStatus and RBPlanCode are
        /// the only rider strings, and RBIssueAge is a plain int.
        /// </summary>
        public int RBIssueAge { get; set; }
        public int RBGWPEligibleDate { get; set; }
        public int RBEarliestCancelDate { get; set; }
        public int RBTerminationDate { get; set; }
        public int RBNextChargeDate { get; set; }
        public int RBEffectiveDate { get; set; }
        public int RBAccumEndDate { get; set; }
        public string RBPlanCode { get; set; }
    }
}
