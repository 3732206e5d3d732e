/*
 * Represents one new-business policy requirement. Data fields bind from JSON, while JsonIgnore
 * members hold display state that callers compute and that never goes through serialization. The
 * four action flags keep backing fields and call BaseModel's OnPropertyChanged on every set, so
 * they can change after the item is shown; the other display members raise no notification.
 */
using Microsoft.Maui.Graphics;
using Newtonsoft.Json;

namespace NordaVo.Models;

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

    public string ResonantRequirementId { get; set; }

    public string Requirement { get; set; }

    public string RequiredDate { get; set; }

    public string ReceivedDate { get; set; }

    public string SatisfiedDate { get; set; }

    public string ResponsibleParty { get; set; }

    public string Status { get; set; }

    public string DocumentUrl { get; set; }

    /// <summary>
    /// IsDocFormAvailable and ReplyFlag arrive as strings, whereas IsMedicalRequirement is a bool.
    /// </summary>
    public string IsDocFormAvailable { get; set; }
    public string ReplyFlag { get; set; }
    public bool IsMedicalRequirement { get; set; }

    /// <summary>
    /// These are plain auto-properties, so changing one later calls no OnPropertyChanged. Set them
    /// before the item is bound.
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

    /// <summary>
    /// The setter does not compare values first, so it notifies even when the new value equals the
    /// old one.
    /// </summary>
    [JsonIgnore]
    public bool CanReply
    {
        get => canReply;
        set
        {
            canReply = value;
            OnPropertyChanged(nameof(CanReply));
        }
    }

    [JsonIgnore]
    public bool CanUploadForms
    {
        get => canUploadForms;
        set
        {
            canUploadForms = value;
            OnPropertyChanged(nameof(CanUploadForms));
        }
    }

    [JsonIgnore]
    public bool CanDownloadForms
    {
        get => canDownloadForms;
        set
        {
            canDownloadForms = value;
            OnPropertyChanged(nameof(CanDownloadForms));
        }
    }

    [JsonIgnore]
    public bool IsStatusHistoryAvailable
    {
        get => isStatusHistoryAvailable;
        set
        {
            isStatusHistoryAvailable = value;
            OnPropertyChanged(nameof(IsStatusHistoryAvailable));
        }
    }
}
