/*
 * Maps four namespaced claim names from token JSON onto string properties through JsonProperty
 * attributes.
 */
using Newtonsoft.Json;

namespace NordaVo.Model
{
    public class Auth0TokenInfo
    {
        [JsonProperty("http://mellelia.com/claims/country")]
        public string Country { get; set; }

        [JsonProperty("http://mellelia.com/claims/city")]
        public string City { get; set; }

        [JsonProperty("http://mellelia.com/claims/ip")]
        public string Ip { get; set; }

        /// <summary>
        /// Kept as the raw claim string and not parsed into a date.
        /// </summary>
        [JsonProperty("http://mellelia.com/claims/lastPasswordReset")]
        public string LastPasswordReset { get; set; }
    }
}
