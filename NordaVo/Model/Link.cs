/*
 * Maps the JSON rel, href and title fields onto a link's properties.
 */
using Newtonsoft.Json;

namespace NordaVo.Model
{
    public class Link
    {
		[JsonProperty("rel")]
		public string Rel { get; set; }

        [JsonProperty("href")]
        public string Href { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }
    }
}
