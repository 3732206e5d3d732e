/*
 * Flat record of one policy's details, mostly strings, with its fund strategy rows held in
 * FundInfo. Dates and money amounts stay unparsed text, so callers must convert them before
 * comparing, sorting or summing.
 */
using System.Collections.Generic;

namespace NordaVo.Models
{
    public class FASTPolicy
    {
        public string ProductType { get; set; }
        public string PolicyNumber { get; set; }
        public string CompanyCode { get; set; }
        public string InsuredName { get; set; }
        public string PolicyStatusCode { get; set; }
        public string PolicyStatus { get; set; }
        public string CoverageContractNumber { get; set; }
        public string Insured { get; set; }
        public string OwnerName { get; set; }
        public string ServicingAgentName { get; set; }
        public string OwnerAddressLine1 { get; set; }
        public string OwnerAddressLine2 { get; set; }
        /// <summary>
        /// Typed as object rather than string like the other address lines, so readers must cast it
        /// or call ToString before using it as text.
        /// </summary>
        public object OwnerAddressLine3 { get; set; }
        public string OwnerAddressCity { get; set; }
        public string OwnerState { get; set; }
        public string OwnerCountry { get; set; }
        public string OwnerZip { get; set; }
        /// <summary>
        /// This and the next property are also object-typed, so the same casting rule applies.
        /// </summary>
        public object OwnerAddrZipDL { get; set; }
        public object OwnerAddrFrgn { get; set; }
        public string ServicingAgency { get; set; }
        public string CoverageEffectiveDate { get; set; }
        public string CoverageTypeOfContract { get; set; }
        public string PolicyEffectiveDate { get; set; }
        public string IssueDate { get; set; }
        public string NetDeathBenefit { get; set; }
        /// <summary>
        /// Object-typed as well, so it is not plain text.
        /// </summary>
        public object DividentOption { get; set; }
        public string EffectiveDate { get; set; }
        public string AccumulatedValue { get; set; }
        public string SurrenderPenalty { get; set; }
        public string CashSurrenderValue { get; set; }
        public string ValueAvailableforCashLoan { get; set; }
        public string CurrentLoanInterestRate { get; set; }
        /// <summary>
        /// No list is created here, so this stays null unless it is set and must be checked before
        /// iterating.
        /// </summary>
        public List<FASTFundInfo> FundInfo { get; set; }
        public string NextScheduledPaymentDate { get; set; }
        public string AmountOfNextScheduledPayment { get; set; }
        public string BillingMode { get; set; }
        public string BillingMethod { get; set; }
        public string AnnualPremAmount { get; set; }
    }
}
