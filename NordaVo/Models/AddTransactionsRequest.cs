/*
 * Holds the fields of one transaction request as settable properties. The constructor pre-fills
 * identity, source and policy, so callers set only the fields their request type uses.
 */
using System;

namespace NordaVo.Models
{
    public class AddTransactionsRequest
    {
        /// <summary>
        /// Each instance gets a fresh Guid string, so two requests never share a TransactionId
        /// unless a caller overwrites it. Policy starts as an empty string rather than null.
        /// </summary>
        public AddTransactionsRequest()
        {
            TransactionId = Guid.NewGuid().ToString();
            SourceId = "MOBILEAPP_AGENT";
            Policy = string.Empty;
        }

        public string TransactionId { get; set; }
        public string SourceId { get; set; }
        public string CustomerLoginId { get; set; }
        public string CustomerName { get; set; }
        public string RequestType { get; set; }
        public string Policy { get; set; }
        public string PolicyType { get; set; }

        // Policy Loan
        public string LoanType { get; set; }
        public int LoanAmount { get; set; }

        // Systemic Withdrawal
        public string WithdrawalType { get; set; }

        public string ClaimType { get; set; }
        public string BeneficiaryType { get; set; }
        public string Status { get; set; }
        /// <summary>
        /// These flags are strings, not bools, so they hold whatever text the caller writes.
        /// </summary>
        public string IsStpFlow { get; set; }
        public string IsStpFlowSuccess { get; set; }
        public string StpFailureReason { get; set; }
        public string IsAntiFraudMet { get; set; }
        public string AntiFraudConditions { get; set; }
        public string WithdrawalOption { get; set; }
        public string Description { get; set; }
    }
}
