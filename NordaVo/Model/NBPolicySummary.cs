/*
 * Summarises one new-business policy. Three computed properties switch on LineOfBusiness, so one
 * template can show either the insured form or the annuitant form of a case.
 */
using Newtonsoft.Json;



namespace NordaVo.Model
{
	public class NBPolicySummary : BaseModel
    {
		private bool hasUnreadMessages;

		public string PolicyNumber { get; set; }
		public bool IsResonantPolicy { get; set; }
		public string Product { get; set; }
		public string LineOfBusiness { get; set; }
		public string InsuredFullName { get; set; }
		public string StatusCode { get; set; }
		public string Status { get; set; }
		public string EDeliveryStatus { get; set; }
		public string ActionRequired { get; set; }
		public string SubmitDate { get; set; }
		public string MailedDate { get; set; }
		public string LastUpdatedDate { get; set; }
		public string CTPAmount { get; set; }
		public double FaceAmount { get; set; }
		/// <summary>
		/// These JsonProperty names map the service keys onto shorter or differently spelled
		/// property names. Renaming the property therefore leaves the JSON key unchanged.
		/// </summary>
		[JsonProperty("AnticipatedAnnualPremium")]
		public double AAPAmount { get; set; }
		[JsonProperty("Fedex_Tracking_No")]
		public string FedexTrackingNo { get; set; }
		[JsonProperty("Fedex_Tracking_Url")]
		public string FedexTrackingUrl { get; set; }

		/// <summary>
		/// Only the exact value "I" picks the insured form. Any other value, including null or a
		/// lowercase "i", gives "Annuitant", "Anticipated Annual Premium" and AAPAmount.
		/// </summary>
		public string PartyType => LineOfBusiness == "I" ? "Insured" : "Annuitant";
		public string AmountTitle => LineOfBusiness == "I" ? "Face Amount" : "Anticipated Annual Premium";
		public double AmountValue => LineOfBusiness == "I" ? FaceAmount : AAPAmount;
		public string LastUpdatedDateFormatted { get; set; }
		public bool HasUnreadMessages
		{
			get { return hasUnreadMessages; }
			set { hasUnreadMessages = value; OnPropertyChanged(nameof(HasUnreadMessages)); }
		}
	}
}
