using System.Collections.Generic;

namespace NordaVo.Models
{
    /// <summary>
    /// GroupedActivityFeed Item
    /// </summary>
    public class GroupedActivityFeedItem
    {
        #region Public Properties
        /// <summary>
        /// Gets or sets the calendar group.
        /// </summary>
        public string CalendarGroup { get; set; }
        /// <summary>
        /// Gets or sets the activity feed list.
        /// </summary>
        public List<ActivityFeed> ActivityFeedList { get; set; }
        #endregion
    }
}
