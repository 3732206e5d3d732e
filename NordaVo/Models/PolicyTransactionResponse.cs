/*
 * Builds the paged transaction-history request and models its response. The constructor fixes
 * paging and sort on the caller's RecordSetInfo before storing it. Each PolicyTransaction carries
 * typed dates and amounts beside preformatted strings.
 */
using System;
using System.Collections.Generic;

namespace NordaVo.Models
{
    public class PolicyTransactionsRequest
    {
        public string PolicyNumber { get; set; }
        public RecordSetInfo GridInfo { get; set; }
        public Dictionary<string, string> FilterValues { get; set; }

        /// <summary>
        /// gridInfo must not be null, since it is written to first. Its settings are overwritten in
        /// place, e.g. a grid passed with PageSize 50 leaves with 20 sorted by PostingDate
        /// descending, and the caller's object changes too.
        /// </summary>
        public PolicyTransactionsRequest(string policyNumber, Dictionary<string, string> filters, RecordSetInfo gridInfo)
        {
            gridInfo.PageSize = 20;
            gridInfo.SortExpression = "PostingDate";
            gridInfo.SortDirection = "Descending";

            PolicyNumber = policyNumber;
            GridInfo = gridInfo;
            FilterValues = filters;
        }
    }

    public class PolicyTransactionsResponse
    {
        public List<PolicyTransaction> TransactionHistoryDetails { get; set; }
    }

    public class PolicyTransaction
    {
        public string PolicyNumber { get; set; }
        public DateTime PostingDate { get; set; }
        public DateTime EffectiveDate { get; set; }
        public string PaymentMethod { get; set; }
        public double AmountFrom { get; set; }
        public double AmountTo { get; set; }
        public string InBalanceFlag { get; set; }
        public string ToolTipFlag { get; set; }
        public string PaymentAmount { get; set; }
        public bool IsAmountFrom { get; set; }
        public bool IsReturnedPayment { get; set; }
        public string PostingDateFormatted { get; set; }
    }
}
