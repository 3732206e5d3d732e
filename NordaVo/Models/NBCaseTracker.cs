/*
 * A case tracker request by user, policy, system and status code. The response holds status rows
 * plus delivery and banner details.
 */
using Newtonsoft.Json;

namespace NordaVo.Models
{
    public class NBCaseTrackerRequest
    {
        public string UserId { get; set; }

        public string PolicyNumber { get; set; }

        public string SystemCode { get; set; }

        public string StatusCode { get; set; }
    }

    public class NBCaseTrackerResponse
    {
        public List<NBLorveRousInfo> CaseTrackerStatusDetails { get; set; }

        /// <summary>
        /// These two properties are renamed from the JSON keys "eDeliveryDetails" and
        /// "NBBannerDetails".
        /// </summary>
        [JsonProperty("eDeliveryDetails")]
        public DeliveryDetails DeliveryStatusDetails { get; set; }

        [JsonProperty("NBBannerDetails")]
        public NBBannerDetails DeliveryBannerDetails { get; set; }
    }
}
