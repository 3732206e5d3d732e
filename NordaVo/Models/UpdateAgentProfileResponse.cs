/*
 * Reads the profile-update reply into public fields, which Newtonsoft fills like properties. The
 * lower-case keys content, status, transactionid, success, message and code map onto them.
 */
using Newtonsoft.Json;

namespace NordaVo.Models
{
    public class UpdateAgentProfileResponse
    {
        [JsonProperty("content")]
        public Content content;
        [JsonProperty("status")]
        public Status status;

    }

    public class Content
    {
        [JsonProperty("transactionid")] 
        public string Transactionid;
        [JsonProperty("success")] 
        public bool Success;
    }

    public class Status
    {
        [JsonProperty("message")] 
        public string Message;

        [JsonProperty("code")] 
        public int Code;
    }
}
