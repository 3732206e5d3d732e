/*
 * Builds the paged transfer-report request and models its response rows. The constructor sets the
 * report name, the user prompt and, when a grid is given, paging and sort, leaving filters and
 * flags to the caller. TransferReportResponse returns TransferInfo rows with agent, agency and
 * company lists, and TransferInfo maps several differently named JSON keys.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace NordaVo.Models
{
    public class TransferReportRequest
    {
        public string ReportName { get; set; }
        public string UserName { get; set; }
        public RecordSetInfo GridInfo { get; set; }
        public Dictionary<string, string> PromptKeyValue { get; set; }
        public List<string> SearchFilterList { get; set; }
        public List<string> PolicyStatusList { get; set; }
        public List<string> CompanyList { get; set; }
        public bool ShowDownLine { get; set; }
        public bool IsFirstLevel { get; set; }
        public bool IsSubAgent { get; set; }
        public bool FromNBRollupReport { get; set; }
        public bool IsExcelExport { get; set; }
        public bool IsHomePageData { get; set; }

        /// <summary>
        /// A null gridInfo is allowed and stored as null; otherwise paging and sort are overwritten
        /// in place. E.g. username u1 with a grid of PageSize 50 sorted ascending gives ReportName
        /// Pending, UserID mapped to u1, and PageSize 20 sorted by FundReceivedAndExpected
        /// descending.
        /// </summary>
        public TransferReportRequest(string username, RecordSetInfo gridInfo)
        {
            if (gridInfo != null)
            {
                gridInfo.PageSize = 20;
                gridInfo.SortExpression = "FundReceivedAndExpected";
                gridInfo.SortDirection = "Descending";
            }

            UserName = username;
            GridInfo = gridInfo;
            ReportName = "Pending";
            // A new map is built per request holding only UserID, so a caller that assigns a
            // different map drops that entry.
            PromptKeyValue = new Dictionary<string, string>
            {
                {"UserID", username }
            };
        }
    }

    public class TransferReportResponse
    {
        [JsonProperty("AgentTransfer")]
        public List<TransferInfo> TransferList { get; set; }
        public List<string> AgentList { get; set; }
        public List<string> AgencyList { get; set; }
        public List<string> TransferredCompanyList { get; set; }
        public string LastUpdated { get; set; }
        /// <summary>
        /// Read from its own key, independent of how many rows TransferList holds.
        /// </summary>
        public int TotalRecordCount { get; set; }
    }

    public class TransferInfo
    {
        public int SlNo { get; set; }
        public string AgencyName { get; set; }
        public string AgentName { get; set; }
        public string AgentNumber { get; set; }
        public string WritingAgentNumber { get; set; }
        public string WritingAgentName { get; set; }
        public string WritingAgentProducerId { get; set; }
        public string PolicyNumber { get; set; }
        public string InsuredOrAnnuitantName { get; set; }
        public string ReplacedCompany { get; set; }
        public string AccountNumber { get; set; }
        public string ProductName { get; set; }
        public string LineOfBusiness { get; set; }
        public string PlanType { get; set; }
        public string TransferType { get; set; }
        public string MultiTransferCount { get; set; }
        public string PolicyStatus { get; set; }
        /// <summary>
        /// TransferStatus, FundExpected, FundReceived, ReceivedDate and RequestedDate bind to
        /// differently named JSON keys, such as AmountofTransferExpected for FundExpected. Amounts
        /// and dates stay strings as sent.
        /// </summary>
        [JsonProperty("TransferProcessStatus")]
        public string TransferStatus { get; set; }
        [JsonProperty("AmountofTransferExpected")]
        public string FundExpected { get; set; }
        [JsonProperty("AmountofTransferReceived")]
        public string FundReceived { get; set; }
        [JsonProperty("DateMoneyReceived")]
        public string ReceivedDate { get; set; }
        [JsonProperty("DateRequestReceived")]
        public string RequestedDate { get; set; }
        public string DateClosed { get; set; }
        public List<Comment> Comments { get; set; }
        /// <summary>
        /// A map of string maps, keyed twice by strings, read as-is from JSON.
        /// </summary>
        public Dictionary<string, Dictionary<string, string>> TransferDetailsDict { get; set; }
        public string TimePeriod { get; set; }
        public string ClosedReason { get; set; }
        public string TotalAmountExpected { get; set; }
        public string AnticipatedAnnualPremium { get; set; }
        public string TotalAAP { get; set; }
        public string ContactDate { get; set; }
        public string TotalNumberofTransfers { get; set; }
        public string MultiTransferPolicyInd { get; set; }
        public string InforceNBPolicyType { get; set; }
        public string MultiAgentFlag { get; set; }
        public string AgentDisplayFlag { get; set; }
        public string RecordUpdateDate { get; set; }
        public string AdminPolicyNumber { get; set; }
        public string TermConversionFlag { get; set; }
    }
    public class Comment
    {
        public string TransferComments { get; set; }
        /// <summary>
        /// ContactDate parses into DateTime, while CommentDate stays a string. Unlike the same flag
        /// on NotificationCategory, IsSeparatorHidden here has no [JsonIgnore] and takes part in
        /// JSON.
        /// </summary>
        public DateTime ContactDate { get; set; }
        public string CommentBy { get; set; }
        public string CommentDate { get; set; }
        public bool IsSeparatorHidden { get; set; }
    }
}
