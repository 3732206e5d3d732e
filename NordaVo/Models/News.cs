using Microsoft.Maui.Graphics;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace NordaVo.Models
{
    public class NewsFeed
    {
        [JsonProperty("title")]
        public TitleObject Title { get; set; }

        [JsonProperty("yoast_head_json")]
        public ImageObject ImageObject { get; set; }

        /// <summary>
        /// ImageSource has no JsonProperty and is separate from ImageObject.
        /// </summary>
        public string ImageSource { get; set; }

        [JsonProperty("date")]
        public DateTime Date { get; set; }

        /// <summary>
        /// Converts to local time first, so a feed time near midnight can show the neighbouring
        /// day. The format gives e.g. "07 Mar".
        /// </summary>
        public string FeedDate => Date.ToLocalTime().ToString("dd MMM");

        /// <summary>
        /// The time the post was updated, as the news list shows it.
        /// </summary>
        public DateTime Updated => Date;

        /// <summary>
        /// The post's text in the news list: its title.
        /// </summary>
        public string Body => Title?.Text;

        /// <summary>
        /// The tap after the post's text that opens the post.
        /// </summary>
        public string TapContinueText => " Continue reading";

        [JsonProperty("link")]
        public string Link { get; set; }

        [JsonProperty("sticky")]
        public bool IsPinned { get; set; }

        /// <summary>
        /// Pinned posts get a fixed border colour; all others are transparent.
        /// </summary>
        public Color UIBorderColor => IsPinned ? Color.FromArgb("#8E27BD") : Colors.Transparent;
    }

    public class TitleObject
    {
        [JsonProperty("rendered")]
        public string Text { get; set; }
    }

    public class ImageObject
    {
        [JsonProperty("og_image")]
        public List<ImageData> ImageList { get; set; }
    }

    public class ImageData
    {
        [JsonProperty("url")]
        public string Url { get; set; }
    }
}
