/*
 * Defines the request and response shapes for the policy detail, filter-suggestion and paged
 * policy-list calls. NBPolicyDetailsResponse keeps amounts and dates as received strings and
 * splits requirements into four lists, and a few derived flags read its contact fields.
 * NBPolicyListRequest sends a page index with NewBusinessFilters, and NBPolicyListResponse returns
 * NBPolicySummary items with a total count.
 */
using Microsoft.Maui.Controls;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace NordaVo.Models
{
    public class NBPolicyDetailsResponse
    {
        public string AgentName { get; set; }
        public string AgentNumber { get; set; }
        public string AgencyNumber { get; set; }
        public string HoAssignedAppNumber { get; set; }
        public string Product { get; set; }
        public string AnticipatedAnnualPremium { get; set; }
        public string CTPAmount { get; set; }
        public string ModalPremium { get; set; }
        public string FaceAmount { get; set; }
        public string OwnerFullName { get; set; }
        public string InsuredFullName { get; set; }
        public string MultipleInsuredFlag { get; set; }
        public string CaseManager { get; set; }
        public string Underwriter { get; set; }
        public string UnderWritingClass { get; set; }
        public string UnderwritingDecision { get; set; }

        /// <summary>
        /// Binds to the JSON key CaseManagerEMailID; the e-mail checks below read this property.
        /// </summary>
        [JsonProperty("CaseManagerEMailID")]
        public string CaseManagerEmailId { get; set; }

        [JsonProperty("UnderWriterEMailID")]
        public string UnderWriterEmailId { get; set; }
        public string Status { get; set; }
        public string StatusChangeDate { get; set; }
        public string SubmitDate { get; set; }
        public string MailedDate { get; set; }
        public string RiderInfo { get; set; }
        /// <summary>
        /// The only numeric member of this class; a missing key leaves it at 0.
        /// </summary>
        public int IssueAge { get; set; }
        public string RewriteIndicator { get; set; }
        public string RateLockDate { get; set; }

        [JsonProperty("Fedex_Tracking_No")]
        public string FedexTrackingNo { get; set; }

        [JsonProperty("Fedex_Tracking_Url")]
        public string FedexTrackingUrl { get; set; }

        /// <summary>
        /// Outstanding and satisfied requirements come from the JSON keys OutstandingRequirement
        /// and SatisfiedRequirement, while the required and in-progress lists bind by their own
        /// names.
        /// </summary>
        [JsonProperty("OutstandingRequirement")]
        public List<NBPolicyRequirement> ActionOutstandingList { get; set; }
        public List<NBPolicyRequirement> ActionRequiredList { get; set; }
        public List<NBPolicyRequirement> ActionInProgressList { get; set; }

        [JsonProperty("SatisfiedRequirement")]
        public List<NBPolicyRequirement> ActionCompletedList { get; set; }

        [JsonProperty("TransferStatus")]
        public List<TransferDetails> TransferDetailsList { get; set; }
        public List<ParticipatingAgent> ParticipatingAgents { get; set; }
        public List<OIRPolicySummary> OIRPolicyList { get; set; }
        public List<OIRPolicyDetails> OIRPolicyDetailsList { get; set; }
        public List<CaseManagerContactInformation> CaseManagerContactInformation { get; set; }
        public string Contact1Title { get; set; }
        /// <summary>
        /// True when either the name or the e-mail is non-blank, e.g. a blank CaseManager with any
        /// non-blank e-mail gives true. Being get-only, Newtonsoft skips it when reading JSON but
        /// writes it when serializing.
        /// </summary>
        public bool IsCaseManagerAvailable => !string.IsNullOrWhiteSpace(CaseManager) || !string.IsNullOrWhiteSpace(CaseManagerEmailId);
        /// <summary>
        /// Unlike the neighbouring flags, this one is settable and not derived from
        /// UnderWriterEmailId, so it stays false unless JSON or code sets it.
        /// </summary>
        public bool IsUnderwriterAvailable { get; set; }
        public bool IsCaseManagerEmailAvailable => !string.IsNullOrWhiteSpace(CaseManagerEmailId);
        public bool IsUnderwriterEmailAvailable => !string.IsNullOrWhiteSpace(UnderWriterEmailId);
    }

    public class NBPolicyFilterSearchRequest
    {
        public List<string> AgentNumbers { get; set; }
        public string SearchString { get; set; }
    }

    public class NBPolicyFilterSearchResponse
    {
        /// <summary>
        /// The JSON keys LstClientname and Policylist map to these lists; the other three lists
        /// bind by their own names.
        /// </summary>
        [JsonProperty("LstClientname")]
        public List<string> ClientnameList { get; set; }

        [JsonProperty("Policylist")]
        public List<string> PolicyNumberlist { get; set; }
        public List<string> StatusList { get; set; }
        public List<string> DeliveryStatusList { get; set; }
        public List<string> CompanyCodeList { get; set; }
    }

    public class NBPolicyListRequest
    {
        public string UserId { get; set; }
        public List<string> AgentNumbers { get; set; }
        /// <summary>
        /// This model sets no default, so an unset value goes out as 0.
        /// </summary>
        public int PageIndex { get; set; }
        public NewBusinessFilters Filters { get; set; }
    }

    public class NewBusinessFilters
    {
        public string GlobalSearch { get; set; }
        public List<string> SearchString { get; set; }
        public List<string> PolicyStatus { get; set; }
        public List<string> DeliveryStatus { get; set; }
        public List<string> CompanyCodes { get; set; }
        public string ActionRequired { get; set; }
        public bool IsBusinessAtRiskFlag { get; set; }
        public bool HasUnreadMessages { get; set; }

        /// <summary>
        /// The range bounds go out under the JSON keys MinAnticipatedAnnualPremium and
        /// MaxAnticipatedAnnualPremium, and both default to 0.
        /// </summary>
        [JsonProperty("MinAnticipatedAnnualPremium")]
        public double MinAmount { get; set; }

        [JsonProperty("MaxAnticipatedAnnualPremium")]
        public double MaxAmount { get; set; }
    }

    public class NBPolicyListResponse
    {
        [JsonProperty("lstFilterResponse")]
        public List<NBPolicySummary> NBPolicyList { get; set; }
        /// <summary>
        /// Read from its own key, independent of how many items NBPolicyList holds.
        /// </summary>
        public int TotalRecordCount { get; set; }
    }
}
