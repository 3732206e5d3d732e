/*
 * Maps the snake_case fields of a token response, such as access_token and refresh_token, onto
 * properties through JsonProperty.
 */
using Newtonsoft.Json;
using NordaVo.Model.Common;

namespace NordaVo.Model
{
    public class AuthenticationInfo : BaseModel
    {
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        [JsonProperty("refresh_token")]
        public string RefreshToken { get; set; }

        [JsonProperty("id_token")]
        public string IdToken { get; set; }

        /// <summary>
        /// expires_in is kept as a string, so it must be parsed before any arithmetic on it.
        /// </summary>
        [JsonProperty("expires_in")]
        public string Expiry { get; set; }

		[JsonProperty("token_type")]
        public string TokenType { get; set; }
    }
}
