/*
 * Wraps the list of user activity events read from the JSON key LstEvents.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace NordaVo.Models
{
    public class UserActivityDataEventResponse
    {
        [JsonProperty("LstEvents")]
        public List<UserActivityEvent> UserActivityEvents { get; set; }
    }
}
