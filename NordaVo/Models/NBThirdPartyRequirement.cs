/*
 * Holds one third-party requirement status event for a policy, keyed by policy number and
 * requirement code or ID. Every value is a string, including the event date and date-time.
 */
namespace NordaVo.Models;

public class NBThirdPartyRequirement
{
    public string PolicyNumber { get; set; }

    public string RequirementCode { get; set; }

    public string ResonantRequirementId { get; set; }

    public string RequirementStatus { get; set; }

    public string RequiredInsuredName { get; set; }

    public string FacilityName { get; set; }

    public string ProviderEventCode { get; set; }

    public string StatusEventCode { get; set; }

    public string StatusEventDetail { get; set; }

    public string StatusEventDateTime { get; set; }

    public string StatusEventDate { get; set; }
}
