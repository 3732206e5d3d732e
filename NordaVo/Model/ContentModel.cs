/*
 * Plain data shapes for portal content suppression rules and for a things-to-do card list with a
 * display duration. ThingsToDoItem renames several JSON fields through Newtonsoft.Json attributes.
 */
using System;
namespace NordaVo.Model
{
    public class PortalContentSuppression
    {
        public String Pattern { get; set; }
        public String ExactMatch { get; set; }
        public String ExactURLMatch { get; set; }
    }

    public class ThingsToDoConfiguration
    {
        public int DisplayDuration { get; set; }
        public System.Collections.Generic.List<ThingsToDoItem> ThingsToDoCardItems { get; set; }
    }

    public class ThingsToDoItem
    {
        public string EventId { get; set; }
        public string PageEventId { get; set; }
        /// <summary>
        /// The JSON field named Description fills Title, and the JSON field CardBackText fills
        /// Description, so the C# names do not match the payload names.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("Description")]
        public string Title { get; set; }
        [Newtonsoft.Json.JsonProperty("CardBackText")]
        public string Description { get; set; }
        /// <summary>
        /// The JSON Icon field lands in IconUrl, while IconCompleteUrl, IconSource and
        /// DisabledIconSource keep their own names.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("Icon")]
        public string IconUrl { get; set; }
        public string IconCompleteUrl { get; set; }
        public string IconSource { get; set; }
        public string DisabledIconSource { get; set; }
        public bool IsCardCompleted { get; set; }
    }
}
