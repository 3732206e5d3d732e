/*
 * Builds the body that records one customer request. The constructor fills the identity and source
 * defaults, so a caller sets only the request-specific fields. Most of those fields are strings,
 * including the Is... flags.
 */
using System;

namespace NordaVo.Model
{
	public class AddTransactionsRequest
	{
		public string TransactionId { get; set; }
		public string SourceId { get; set; }
		public string CustomerLoginId { get; set; }
		public string CustomerName { get; set; }
		public string RequestType { get; set; }
		public string Policy { get; set; }
		public string PolicyType { get; set; }
		public string LoanType { get; set; }
		public int LoanAmount { get; set; }
		public string WithdrawalType { get; set; }
		public string ClaimType { get; set; }
		public string BeneficiaryType { get; set; }
		public string Status { get; set; }
		public string IsStpFlow { get; set; }
		public string IsStpFlowSuccess { get; set; }
		public string StpFailureReason { get; set; }
		public string IsAntiFraudMet { get; set; }
		public string AntiFraudConditions { get; set; }
		public string WithdrawalOption { get; set; }
		public string Description { get; set; }

		/// <summary>
		/// Object initializers run after this body, so any default set here can still be
		/// overridden. Each instance gets a fresh GUID string of 36 characters with hyphens.
		/// LoanAmount stays 0 unless it is assigned.
		/// </summary>
		public AddTransactionsRequest()
		{
			this.TransactionId = Guid.NewGuid().ToString();
			this.SourceId = "MOBILEAPP_AGENT";
			this.Policy = string.Empty;
		}
	}
}
