/*
 * Request listing user activity events, serialized with the lowercase JSON keys createdby,
 * request, eventsourceid and eventid.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace NordaVo.Models
{
    public class UserActivityDataRequest
    {
        [JsonProperty("createdby")]
        public string CreatedBy { get; set; }

        [JsonProperty("request")]
        public List<UserActivityEventInfo> Request { get; set; }
    }

    public class UserActivityEventInfo
    {
        [JsonProperty("eventsourceid")]
        public int EventSourceId { get; set; }

        [JsonProperty("eventid")]
        public int EventId { get; set; }

        /// <summary>
        /// The only constructor, so each entry needs both ids up front; Newtonsoft can still use it
        /// when reading, matching parameter names to keys.
        /// </summary>
        public UserActivityEventInfo(int eventSourceId, int eventId)
        {
            EventSourceId = eventSourceId;
            EventId = eventId;
        }
    }
}
