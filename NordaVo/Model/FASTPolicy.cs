/*
 * Holds a flat policy snapshot with its fund strategies. Nearly all values, including dates,
 * amounts and rates, are strings, so callers must parse them before comparing or computing.
 * Several fields are typed object and need a runtime type check. FundInfo holds one FASTFundInfo
 * per strategy.
 */
using System.Collections.Generic;

namespace NordaVo.Model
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
        /// Typed object, unlike the other address lines, which are strings.
        /// </summary>
        public object OwnerAddressLine3 { get; set; }
        public string OwnerAddressCity { get; set; }
        public string OwnerState { get; set; }
        public string OwnerCountry { get; set; }
        public string OwnerZip { get; set; }
        public object OwnerAddrZipDL { get; set; }
        public object OwnerAddrFrgn { get; set; }
        public string ServicingAgency { get; set; }
        public string CoverageEffectiveDate { get; set; }
        public string CoverageTypeOfContract { get; set; }
        public string PolicyEffectiveDate { get; set; }
        public string IssueDate { get; set; }
        /// <summary>
        /// Monetary values are strings. A value such as "1,250.00" must be parsed before any
        /// arithmetic.
        /// </summary>
        public string NetDeathBenefit { get; set; }
        public object DividentOption { get; set; }
        public string EffectiveDate { get; set; }
        public string AccumulatedValue { get; set; }
        public string SurrenderPenalty { get; set; }
        public string CashSurrenderValue { get; set; }
        public string ValueAvailableforCashLoan { get; set; }
        public string CurrentLoanInterestRate { get; set; }
        /// <summary>
        /// A plain list with no default, so it stays null unless assigned.
        /// </summary>
        public List<FASTFundInfo> FundInfo { get; set; }
        public string NextScheduledPaymentDate { get; set; }
        public string AmountOfNextScheduledPayment { get; set; }
        public string BillingMode { get; set; }
        public string BillingMethod { get; set; }
        public string AnnualPremAmount { get; set; }
    }

    /// <summary>
    /// One fund strategy row. Its value and percent are strings, like the policy fields.
    /// </summary>
    public class FASTFundInfo
    {
        public string StrategyName { get; set; }
        public string StrategyValue { get; set; }
        public string StrategyPercent { get; set; }
    }
}
