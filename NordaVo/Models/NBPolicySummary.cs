/*
 * Summarizes one new-business policy. LineOfBusiness picks the party label, the amount title and
 * the amount shown, and HasUnreadMessages notifies on change.
 */
using Newtonsoft.Json;

namespace NordaVo.Models;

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

    public string Informal { get; set; }

    public string CTPAmount { get; set; }

    public double FaceAmount { get; set; }

    /// <summary>
    /// Binds the JSON key AnticipatedAnnualPremium. The Fedex pair likewise binds
    /// underscore-separated keys.
    /// </summary>
    [JsonProperty("AnticipatedAnnualPremium")]
    public double AAPAmount { get; set; }

    [JsonProperty("Fedex_Tracking_No")]
    public string FedexTrackingNo { get; set; }

    [JsonProperty("Fedex_Tracking_Url")]
    public string FedexTrackingUrl { get; set; }

    /// <summary>
    /// Only an exact "I" chooses the insured wording and FaceAmount. Any other value, null
    /// included, falls to the annuitant wording and AAPAmount, so "A" shows Anticipated Annual
    /// Premium.
    /// </summary>
    public string PartyType => (LineOfBusiness == "I") ? "Insured" : "Annuitant";

    public string AmountTitle => (LineOfBusiness == "I") ? "Face Amount" : "Anticipated Annual Premium";

    public double AmountValue => (LineOfBusiness == "I") ? FaceAmount : AAPAmount;

    public string LastUpdatedDateFormatted { get; set; }

    public bool HasUnreadMessages
    {
        get => hasUnreadMessages;
        set
        {
            hasUnreadMessages = value;
            OnPropertyChanged(nameof(HasUnreadMessages));
        }
    }
}
