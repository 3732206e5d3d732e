using Newtonsoft.Json;
using SQLite;

namespace NordaVo.Models
{
    /// <summary>
    /// User activity data class
    /// </summary>
    public class UserActivityData : EntityBase
    {
        /// <summary>
        /// Gets or sets the party identifier.
        /// </summary>
        [JsonProperty("partyID")]
        public string PartyId { get; set; }
        /// <summary>
        /// Gets or sets the name of the party.
        /// </summary>
        [JsonProperty("partyName")]
        public string PartyName { get; set; }
        /// <summary>
        /// Gets or sets the role of the party.
        /// </summary>
        [JsonProperty("partyRole")]
        public string PartyRole { get; set; }
        /// <summary>
        /// Gets or sets the policy number.
        /// </summary>
        [JsonProperty("policyNumber")]
        public string PolicyNumber { get; set; }
        /// <summary>
        /// Gets or sets the event identifier.
        /// </summary>
        [JsonProperty("eventID")]
        public int EventId { get; set; }
        /// <summary>
        /// Gets or sets the name of the event.
        /// </summary>
        [JsonProperty("event")]
        public string EventName { get; set; }
        /// <summary>
        /// Gets or sets the created date.
        /// </summary>
        [JsonProperty("createdDate")]
        public string CreatedDate { get; set; }
        /// <summary>
        /// Gets or sets the created by.
        /// </summary>
        [JsonProperty("createdBy")]
        public string CreatedBy { get; set; }
        /// <summary>
        /// Gets or sets the additional info.
        /// </summary>
        public string AdditionalInfo { get; set; }
    }
}
