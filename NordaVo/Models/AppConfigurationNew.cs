/*
 * Describes per-user configuration as one root object. It groups message categories for new
 * business messages, content suppression match strings, task cards with a display duration,
 * contact lookups, marketing tiles and featured videos. Tiles and videos each carry an int RuleId
 * next to their display fields.
 */
using System.Collections.Generic;

namespace NordaVo.Models
{
    public class SitecoreUserLevelConfiguration
    {
        public NewBusinessConfiguration NewBusinessConfiguration { get; set; }

        public PortalContentSuppression PageSuppressionConfiguration { get; set; }

        public ThingsToDoConfiguration ThingsToDoConfiguration { get; set; }

        public ServiceContactConfiguration Contacts { get; set; }

        public List<MarketingData> MarketingWidgetConfiguration { get; set; }

        public List<FeaturedVideo> FeaturedVideos { get; set; }
    }

    public class MarketingData
    {
        public string Title { get; set; }

        public string ShortDescription { get; set; }

        public string Link { get; set; }

        public string PublishDate { get; set; }

        public string StartColor { get; set; }

        public string EndColor { get; set; }

        public string IconURL { get; set; }

        public int RuleId { get; set; }
    }

    public class NewBusinessConfiguration
    {
        public string SendMessageSuccessTitle { get; set; }

        public string SendMessageSuccessDescription { get; set; }

        public List<MessageCategory> MessageCategories { get; set; }
    }

    public class MessageCategory
    {
        public string Category { get; set; }

        public List<string> SubCategories { get; set; }
    }

    public class PortalContentSuppression
    {
        public string Pattern { get; set; }

        public string ExactMatch { get; set; }

        public string ExactURLMatch { get; set; }
    }

    public class ThingsToDoConfiguration
    {
        public int DisplayDuration { get; set; }

        public List<ThingsToDoItem> ThingsToDoCardItems { get; set; }
    }

    public class ThingsToDoItem
    {
        public string EventId { get; set; }

        public string PageEventId { get; set; }

        /// <summary>
        /// The JSON key "Description" fills Title, and "CardBackText" below fills Description, so
        /// the C# names differ from the payload keys; renaming either side stops these values from
        /// loading.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("Description")]
        public string Title { get; set; }

        [Newtonsoft.Json.JsonProperty("CardBackText")]
        public string Description { get; set; }

        /// <summary>
        /// Read from the JSON key "Icon"; the complete, light, dark and disabled icon properties
        /// have no attribute and bind by their own names.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("Icon")]
        public string IconUrl { get; set; }

        public string IconCompleteUrl { get; set; }

        public string LightModeIconSource { get; set; }

        public string DarkModeIconSource { get; set; }

        public string DisabledIconSource { get; set; }

        /// <summary>
        /// Has no attribute, so Newtonsoft fills it from a matching JSON key when one is present
        /// and otherwise leaves it false.
        /// </summary>
        public bool IsCardCompleted { get; set; }
    }

    public class ServiceContactConfiguration
    {
        /// <summary>
        /// Each map takes string keys to string values, and the payload decides which keys exist;
        /// lookups by a missing key throw with the indexer.
        /// </summary>
        public Dictionary<string, string> DiamondClubPhone { get; set; }

        public Dictionary<string, string> DiamondClubEmail { get; set; }
    }

    public class FeaturedVideo
    {
        public string VideoDescription { get; set; }

        public string VideoLink { get; set; }

        public string VideoImageURL { get; set; }

        public int RuleId { get; set; }
    }
}
