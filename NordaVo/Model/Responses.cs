/*
 * Holds the request and response shapes for authentication, password change, case lookup,
 * policy-detail and commission calls. Policy details arrive as sections holding fields and
 * subsections. The JsonIgnore members on those types carry display state that is assigned after
 * loading, and SubSection ties footnote visibility to its expanded state. Where a JsonProperty is
 * set, the JSON key differs from the property name; elsewhere the property name is the key.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace NordaVo.Model
{
	public class AuthenticationRequest
	{
		/// <summary>
		/// Keys are snake_case, as grant_type and client_id show. Unset strings stay null, and
		/// whether null members are written depends on the serializer settings in use.
		/// </summary>
		[JsonProperty("username")]
		public string Username { get; set; }
		[JsonProperty("password")]
		public string Password { get; set; }
		[JsonProperty("refresh_token")]
		public string RefreshToken { get; set; }
		[JsonProperty("grant_type")]
		public string GrantType { get; set; }
		[JsonProperty("audience")]
		public string Audience { get; set; }
		[JsonProperty("scope")]
		public string Scope { get; set; }
		[JsonProperty("realm")]
		public string Realm { get; set; }
		[JsonProperty("client_id")]
		public string ClientId { get; set; }
		[JsonProperty("client_secret")]
		public string ClientSecret { get; set; }
	}

	/// <summary>
	/// With no access modifier, this class is internal and usable only inside its assembly.
	/// </summary>
	class BaseResponse
	{
		[JsonProperty("name")]
		public string Name { get; set; }
		[JsonProperty("links")]
		public List<Link> Links { get; set; }
	}

	public class ChangePasswordRequest
	{
		public string Username { get; set; }
		public string EmailId { get; set; }
		public string CurrentPassword { get; set; }
		public string NewPassword { get; set; }
		public string UserType { get; set; }
	}

	public class CICaseDetailsRequest
	{
		public string UserId { get; set; }
		public List<string> AgentNumbers { get; set; }
		/// <summary>
		/// The Filters type is shared with CommissionGrossDetailsRequest, which names its property
		/// Filter. That request therefore sends the key "Filter", not "Filters".
		/// </summary>
		public Filters Filters { get; set; }
		public string SearchString { get; set; }
		public bool ReturnBookmarked { get; set; }
		public int PageIndex { get; set; }
	}

	public class CICaseDetailsResponse
	{
		public int RecordCount { get; set; }
		/// <summary>
		/// Both lists use the same item type. Their keys differ from the property names, so
		/// renaming a property here does not change the JSON key.
		/// </summary>
		[JsonProperty("lstCaseDetails")]
		public List<CaseDetailsItem> CaseDetailsList { get; set; }
        [JsonProperty("lstCaseDetailsByCategory")]
        public List<CaseDetailsItem> CaseDetailsActionItemsList { get; set; }
    }

	public class CaseDetailsItem
	{
		public string CaseDetailsID { get; set; }
		public string PartyID { get; set; }
		public string PolicyNumber { get; set; }
		public string AgencyNumber { get; set; }
		public string AgentNumber { get; set; }
		public string AgentName { get; set; }
		/// <summary>
		/// CaseDate is a DateTime, while IsFollowUp and CovidFlag are string flags that must be
		/// compared as text, not as bools.
		/// </summary>
		public DateTime CaseDate { get; set; }
		public string CaseDescription { get; set; }
		public string CategoryMapping { get; set; }
		public string CustomerName { get; set; }
		public string CustomerPhoneNumber { get; set; }
		public string CustomerEmailAddress { get; set; }
		public string SystemCode { get; set; }
		public string CompanyCode { get; set; }
		public string IsFollowUp { get; set; }
		public string CovidFlag { get; set; }
		public string CallReason { get; set; }
	}

	public class ClientPolicyDetailsRequest
	{
		public List<string> AgentNumbers { get; set; }
		public string AgentRole { get; set; }
		/// <summary>
		/// AgentNumbers and AgentRole carry no attribute and use their own names as keys. The other
		/// four map to camelCase keys.
		/// </summary>
		[JsonProperty("policyNumber")]
		public string PolicyNumber { get; set; }
		[JsonProperty("systemCode")]
		public string SystemCode { get; set; }
		[JsonProperty("companyCode")]
		public string CompanyCode { get; set; }
		[JsonProperty("productCode")]
		public string ProductCode { get; set; }
	}

	public class ClientPolicyDetailsResponse
	{
		/// <summary>
		/// The "metadata" key fills PolicyDetails, and "sections" gives the list of sections.
		/// </summary>
		[JsonProperty("metadata")]
		public InforcePolicyDetails PolicyDetails { get; set; }
		[JsonProperty("sections")]
		public List<Section> Sections { get; set; }
	}

	public class Section
	{
		[JsonProperty("title")]
		public string Title { get; set; }
		[JsonProperty("fields")]
		public List<Field> Fields { get; set; }
		[JsonProperty("subsections")]
		public List<SubSection> SubSections { get; set; }
		[JsonProperty("hidden")]
		public bool Hidden { get; set; }
		/// <summary>
		/// These three are never read from JSON. Index and HasFootNotes keep 0 and false until
		/// assigned.
		/// </summary>
		[JsonIgnore]
		public List<string> FootNotes { get; set; }
		[JsonIgnore]
		public bool HasFootNotes { get; set; }
		[JsonIgnore]
		public int Index { get; set; }
	}

	public class SubSection : BaseModel
	{
		private bool hasFootNote;
		private bool isExpanded;

		[JsonProperty("title")]
		public string Title { get; set; }
		[JsonProperty("fields")]
		public List<Field> Fields { get; set; }
		[JsonProperty("hidden")]
		public bool Hidden { get; set; }
		[JsonIgnore]
		public string FootNote { get; set; }
		[JsonIgnore]
		public bool HasFootNote
		{
			get { return hasFootNote; }
			set { hasFootNote = value; OnPropertyChanged(nameof(HasFootNote)); }
		}
		[JsonIgnore]
		public bool IsExpanded
		{
			get { return isExpanded; }
			// isExpanded is stored first, then HasFootNote, then IsExpanded is notified, so
			// listeners hear HasFootNote before IsExpanded. Collapsing always clears HasFootNote,
			// and expanding sets it only when FootNote has non-blank text. A later change to
			// FootNote has no effect until IsExpanded is set again. For these bools the & gives
			// the same result as &&.
			set { isExpanded = value; HasFootNote = !string.IsNullOrWhiteSpace(FootNote) & value; OnPropertyChanged(nameof(IsExpanded)); }
		}
	}

	public class Field
	{
		[JsonProperty("label")]
		public string FieldName { get; set; }
		[JsonProperty("value")]
		public string FieldValue { get; set; }
        [JsonProperty("values")]
		public List<Dictionary<string, object>> FieldValueDictionaryList { get; set; }
		[JsonProperty("tooltip")]
		public string Tooltip { get; set; }
		[JsonProperty("showTooltip")]
		public bool ShowTooltip { get; set; }
		[JsonProperty("hidden")]
		public bool Hidden { get; set; }
		[JsonIgnore]
		public bool HasTooltip => ShowTooltip && !string.IsNullOrWhiteSpace(Tooltip);
		[JsonIgnore]
		public string ValueTitle { get; set; }
		[JsonIgnore]
		public bool HasMultipleValues { get; set; }
		[JsonIgnore]
		public List<KeyValueListItem> KeyValueListCollection { get; set; }
	}

	public class KeyValueListItem
	{
		public List<KeyValueItem> KeyValueList { get; set; }
	}

	public class CommissionCalendarResponse
    {
		public List<CommissionCalender> CommissionCalenders { get; set; }
    }

	/// <summary>
	/// The dates here are strings, unlike the DateTime dates in Commissions.
	/// </summary>
	public class CommissionCalender
    {
		public string Company { get; set; }
		public string CommissionCutOffDate { get; set; }
		public string CommissionPayDate { get; set; }
    }

	public class CommissionCompanyListResponse
	{
		public List<string> CompanyList { get; set; }
	}

	public class CommissionDetailsSearchRequest
	{
		public List<string> AgentNumbers { get; set; }
		public string CommissionsType { get; set; }			
		public string SearchString { get; set; }
	}

	public class CommissionGrossDetailsRequest
	{
		public List<string> AgentNumbers { get; set; }			
		public string CompanyName { get; set; }
        public int PageIndex { get; set; }
        public Filters Filter { get; set; }
        public string UserId { get; set; }
    }

	public class CommissionGrossDetailsResponse
	{
		/// <summary>
		/// CountOfRecords is a separate value, not derived from the length of the list.
		/// </summary>
		public int CountOfRecords { get; set; }
		public List<CommissionGrossDetails> PoliciesCommissionDetails { get; set; }
	}

	public class CommissionGrossDetails
	{
		public string InsuredOrAnnuitantName { get; set; }
		public string PolicyNumber { get; set; }
		public string PaymentDate { get; set; }
		public string ProcessDate { get; set; }
		public double Premium { get; set; }
		public double CommissionRate { get; set; }
		public double PartPercent { get; set; }
		public double GrossPaid { get; set; }
	}
}
