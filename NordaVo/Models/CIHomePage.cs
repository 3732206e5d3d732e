/*
 * Carries home-screen counts and per-category totals. The JsonProperty names bind the differently
 * cased JSON keys, and each category's TotalCount arrives as a string.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace NordaVo.Models
{
    public class CIHomeScreenDataResponse
    {
        [JsonProperty("Clientcount")]
        public int ClientCount { get; set; }
        [JsonProperty("TotalEventcount")]
        public int TotalEventCount { get; set; }
        public List<CICategoryInfo> CategoryList { get; set; }
    }

    public class CICategoryInfo
    {
        public string Category { get; set; }
        public string TotalCount { get; set; }
    }
}
