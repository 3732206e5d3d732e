/*
 * Models a sectioned profile payload read with Newtonsoft.Json. A Section holds Fields and
 * SubSections, and each Field may carry a single value, a list of value dictionaries and a
 * tooltip. Properties marked JsonIgnore are never read from or written to JSON, so code sets them
 * after deserialization for display. SubSection derives from BaseModel and raises change
 * notifications, so expanding it updates whether its foot note shows in bound UI.
 */
using Newtonsoft.Json;
namespace NordaVo.Models;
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

    [JsonIgnore]
    public List<string> FootNotes { get; set; }

    [JsonIgnore]
    public bool HasFootNotes { get; set; }

    [JsonIgnore]
    public int Index { get; set; }
}

public class SubSection : BaseModel
{
    [JsonProperty("title")]
    public string Title { get; set; }

    [JsonProperty("fields")]
    public List<Field> Fields { get; set; }

    [JsonProperty("hidden")]
    public bool Hidden { get; set; }

    [JsonIgnore]
    public string FootNote { get; set; }

    bool hasFootNote = false;

    /// <summary>
    /// Has Foot Note
    /// </summary>
    [JsonIgnore]
    public bool HasFootNote
    {
        get { return hasFootNote; }
        set { hasFootNote = value; OnPropertyChanged(nameof(HasFootNote)); }
    }

    bool isExpanded;

    /// <summary>
    /// Is Expanded
    /// </summary>
    [JsonIgnore]
    public bool IsExpanded
    {
        get { return isExpanded; }
        set
        {
            isExpanded = value;
            // HasFootNote becomes true only while the subsection is expanded and FootNote has
            // non-whitespace text. For example, FootNote "x" with value false gives false, and a
            // blank FootNote with value true also gives false. Assigning IsExpanded raises two
            // notifications in order: HasFootNote first, then IsExpanded.
            HasFootNote = !string.IsNullOrWhiteSpace(FootNote) && value;
            OnPropertyChanged(nameof(IsExpanded));
        }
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
    public bool HasTooltip { get { return ShowTooltip && !string.IsNullOrWhiteSpace(Tooltip); } }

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
