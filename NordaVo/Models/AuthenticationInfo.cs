/*
 * Holds a token response read through Newtonsoft.Json, mapping its snake_case keys onto properties
 * of a BaseModel.
 */
using Newtonsoft.Json;

namespace NordaVo.Models
{
    /// <summary>
    /// Service Authentication Info
    /// </summary>
    public class AuthenticationInfo : BaseModel
    {
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }
        [JsonProperty("refresh_token")]
        public string RefreshToken { get; set; }
        [JsonProperty("id_token")]
        public string IdToken { get; set; }
        /// <summary>
        /// Kept as a string, so callers must parse the expiry before doing any time arithmetic.
        /// </summary>
        [JsonProperty("expires_in")]
        public string Expiry { get; set; }
        [JsonProperty("token_type")]
        public string TokenType { get; set; }
    }
}
