/*
 * Describes tracker stages and their sub-stages. JSON supplies the codes, dates and status flags,
 * while the [JsonIgnore] members, such as images, an index label and a line flag, are never read
 * from or written to JSON.
 */
using Microsoft.Maui.Controls;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace NordaVo.Models
{
    public class NBLorveRousInfo
    {
        public int TrackerStage { get; set; }
        public string StatusCode { get; set; }
        public string PolicyStatus { get; set; }
        public string Description { get; set; }
        public string StatusDate { get; set; }
        public bool IsCompleted { get; set; }
        public bool IsCurrentStatus { get; set; }
        public bool IsRejected { get; set; }
        public bool IsBlocked { get; set; }
        public List<NBCaseSubStatusInfo> SubStatusDetails { get; set; }
        [JsonIgnore]
        public bool HasDescription => !string.IsNullOrWhiteSpace(Description);
        [JsonIgnore]
        public bool HasSubStatusDetails => SubStatusDetails != null && SubStatusDetails.Count > 0;
        [JsonIgnore]
        public string TrackerStageIndex{ get; set; }
        [JsonIgnore]
        public ImageSource StatusImage{ get; set; }
        [JsonIgnore]
        public bool IsProgressLineHidden{ get; set; }
    }

    public class NBCaseSubStatusInfo
    {
        public string SubStatus { get; set; }
        public string SubStatusCode { get; set; }
        public bool IsCompleted { get; set; }
        public bool IsCurrentStatus { get; set; }
        [JsonIgnore]
        public ImageSource SubStatusImage { get; set; }
    }
}
