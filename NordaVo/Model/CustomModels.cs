/*
 * Holds menu items grouped under a title. Each item carries both a light and a dark image source.
 */
using NordaVo.Model.Common;
using System.Collections.Generic;

namespace NordaVo.Model
{
    public class AppMenuItem
    {
        public string Title { get; set; }
        public string ImageSourceLight { get; set; }
        public string ImageSourceDark { get; set; }
        public bool IsSelected { get; set; }
    }

    public class AppMenuGroup
    {
        public string GroupTitle { get; set; }
        public List<AppMenuItem> MenuItemList { get; set; }
        /// <summary>
        /// Stored rather than computed from MenuItemList, so it has to be updated whenever the list
        /// changes.
        /// </summary>
        public double MenuItemListHeight { get; set; }

    }
}
