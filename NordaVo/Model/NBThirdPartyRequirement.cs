/*
 * Holds one status event for a policy requirement reported by a provider, with every field, the
 * dates included, kept as a string.
 */
namespace NordaVo.Model
{
	public class NBThirdPartyRequirement
	{
		public string PolicyNumber { get; set; }
		public string RequirementCode { get; set; }
		public string RequirementStatus { get; set; }
		public string RequiredInsuredName { get; set; }
		public string ProviderEventCode { get; set; }
		public string StatusEventCode { get; set; }
		public string StatusEventDetail { get; set; }
		public string StatusEventDateTime { get; set; }
		public string StatusEventDate { get; set; }
	}
}
