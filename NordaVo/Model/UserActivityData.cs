/*
 * A SQLite row recording one user activity event, inheriting its auto-increment Id from
 * EntityBase, which JsonIgnore keeps out of JSON. The JsonProperty attributes map camelCase JSON
 * names onto the properties. AdditionalInfo has no attribute.
 */
using Newtonsoft.Json;
using NordaVo.Model.Common;

namespace NordaVo.Model
{
    public class UserActivityData : EntityBase
    {
        #region Properties

        [JsonProperty("partyID")]
        public string PartyId { get; set; }

        [JsonProperty("partyName")]
        public string PartyName { get; set; }

        [JsonProperty("partyRole")]
        public string PartyRole { get; set; }

        [JsonProperty("policyNumber")]
        public string PolicyNumber { get; set; }

        /// <summary>
        /// The JSON field eventID maps onto an int. The event name comes from a separate field.
        /// </summary>
        [JsonProperty("eventID")]
        public int EventId { get; set; }

        [JsonProperty("event")]
        public string EventName { get; set; }

        /// <summary>
        /// Kept as the raw string and not parsed into a date.
        /// </summary>
        [JsonProperty("createdDate")]
        public string CreatedDate { get; set; }

        [JsonProperty("createdBy")]
        public string CreatedBy { get; set; }

        #endregion

        /// <summary>
        /// Gets or sets the additional information.
        /// </summary>
        /// <value>The additional information.</value>
        public string AdditionalInfo { get; set; }
    }
}
