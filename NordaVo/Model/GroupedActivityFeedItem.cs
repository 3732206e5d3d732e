/*
 * Activity feed entries grouped under one calendar group label.
 */
using System.Collections.Generic;

namespace NordaVo.Model
{
    public class GroupedActivityFeedItem
    {
        public string CalendarGroup { get; set; }
        public List<ActivityFeed> ActivityFeedList { get; set; }
    }
}
