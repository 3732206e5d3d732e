/*
 * Carries one banner: several text variants, a notification type, and a string-to-string map read
 * from the JSON key MetaData into DescriptionMetaData.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace NordaVo.Models
{
    public class NBBannerDetails
    {
        public string Description { get; set; }
        public string ShortDescription { get; set; }
        public string AdditonalDescription { get; set; }
        public string NotificationType { get; set; }

        [JsonProperty("MetaData")]
        public Dictionary<string, string> DescriptionMetaData { get; set; }
    }
}
