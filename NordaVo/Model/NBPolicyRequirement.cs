/*
 * Describes one requirement on a new-business policy for display. The JSON-mapped fields come from
 * the service, while the JsonIgnore group holds screen state such as text, colour and visibility
 * flags. Four of those flags store into private fields and call BaseModel's OnPropertyChanged
 * after each assignment. Every other property is a plain auto-property that raises nothing from
 * this class.
 */
using Newtonsoft.Json;


using Xamarin.Forms;

namespace NordaVo.Model
{
	public class NBPolicyRequirement : BaseModel
    {
		private bool canReply;
		private bool canUploadForms;
		private bool canDownloadForms;
		private bool isStatusHistoryAvailable;

		public string RequiredInsuredName { get; set; }
		public string MultipleInsuredFlag { get; set; }
		public string RequirementCategory { get; set; }
		public string RequirementCode { get; set; }
		public int RequirementId { get; set; }
		public string Requirement { get; set; }
		public string RequiredDate { get; set; }
		public string ReceivedDate { get; set; }
		public string SatisfiedDate { get; set; }
		public string ResponsibleParty { get; set; }
		public string Status { get; set; }
		public string DocumentUrl { get; set; }
		public string IsDocFormAvailable { get; set; }
		public string ReplyFlag { get; set; }
        public bool IsMedicalRequirement { get; set; }


        /// <summary>
        /// JsonIgnore keeps these display values out of both serialization and deserialization, so
        /// they hold their defaults until something assigns them after loading.
        /// </summary>
        [JsonIgnore]
		public string ResponsiblePartyText { get; set; }
		[JsonIgnore]
		public bool HasResponsibleParty { get; set; }
		[JsonIgnore]
		public Color ResponsiblePartyColor { get; set; }
		[JsonIgnore]
		public string DueText { get; set; }
		[JsonIgnore]
		public string DueDays { get; set; }
		[JsonIgnore]
		public bool IsOutstanding { get; set; }
		[JsonIgnore]
		public bool IsDueDateVisible { get; set; }
		[JsonIgnore]
		public bool ShowInsuredName { get; set; }
		[JsonIgnore]
		public bool CanReply
		{
			get { return canReply; }
			// The field is written before OnPropertyChanged runs, so a listener that reads
			// CanReply during the notification sees the new value. The three setters below follow
			// the same order.
			set { canReply = value; OnPropertyChanged(nameof(CanReply)); }
		}
		[JsonIgnore]
		public bool CanUploadForms
		{
			get { return canUploadForms; }
			set { canUploadForms = value; OnPropertyChanged(nameof(CanUploadForms)); }
		}
		[JsonIgnore]
		public bool CanDownloadForms
		{
			get { return canDownloadForms; }
			set { canDownloadForms = value; OnPropertyChanged(nameof(CanDownloadForms)); }
		}
		[JsonIgnore]
		public bool IsStatusHistoryAvailable
		{
			get { return isStatusHistoryAvailable; }
			set { isStatusHistoryAvailable = value; OnPropertyChanged(nameof(IsStatusHistoryAvailable)); }
		}
	}
}
