/*
 * Maps custom namespaced claims from a token payload onto properties through Newtonsoft.Json, so
 * each JSON key must match its attribute exactly.
 */
using Newtonsoft.Json;

namespace NordaVo.Models
{
    /// <summary>
    /// Auth0 token info.
    /// </summary>
    public class Auth0TokenInfo
    {
        /// <summary>
        /// All four claims stay strings; nothing here parses or checks them.
        /// </summary>
        [JsonProperty("http://mellelia.com/claims/country")]
        public string Country { get; set; }
        [JsonProperty("http://mellelia.com/claims/city")]
        public string City { get; set; }
        [JsonProperty("http://mellelia.com/claims/ip")]
        public string Ip { get; set; }
        [JsonProperty("http://mellelia.com/claims/lastPasswordReset")]
        public string LastPasswordReset { get; set; }
    }
}
