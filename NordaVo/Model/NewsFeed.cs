/*
 * Maps one news item, whose title arrives nested under "rendered". Derives a short date label and
 * a border colour that marks pinned items.
 */
using Newtonsoft.Json;
using System;
using Xamarin.Forms;

namespace NordaVo.Model
{
	public class NewsFeed
	{
		[JsonProperty("title")]
		public TitleObject Title { get; set; }
		[JsonProperty("date")]
		public DateTime Date { get; set; }
		/// <summary>
		/// ToLocalTime treats a DateTime with Unspecified Kind as UTC. Day 5 of March then formats
		/// as "05 Mar" under an English culture.
		/// </summary>
		public string FeedDate => Date.ToLocalTime().ToString("dd MMM");
		[JsonProperty("jetpack_featured_media_url")]
		public string ImageSource { get; set; }
		[JsonProperty("link")]
		public string Link { get; set; }
		[JsonProperty("sticky")]
		public bool IsPinned { get; set; }
		public Color UIBorderColor => IsPinned ? Color.FromHex("#8E27BD") : Color.Transparent;
	}

	public class TitleObject
	{
		[JsonProperty("rendered")]
		public string Text { get; set; }
	}
}
