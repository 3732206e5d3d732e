namespace NordaVo.Model
{
    /// <summary>
    /// Data for one featured video: its description, link, image URL and an integer rule id.
    /// </summary>
    public class FeaturedVideo
    {
        public string VideoDescription { get; set; }
        public string VideoLink { get; set; }
        public string VideoImageURL { get; set; }
        public int RuleId { get; set; }
    }
}
