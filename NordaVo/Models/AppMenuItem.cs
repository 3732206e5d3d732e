using System.Collections.Generic;

namespace NordaVo.Models
{
    /// <summary>
    /// Content menu item
    /// </summary>
    public class AppMenuItem
    {
        #region Public Properties

        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// Gets or sets the image source light.
        /// </summary>
        public string ImageSourceLight { get; set; }
        /// <summary>
        /// Gets or sets the image source dark.
        /// </summary>
        public string ImageSourceDark { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is selected.
        /// </summary>
        public bool IsSelected { get; set; } 
        #endregion
    }

    ///<Summary>
    /// AppMenuItems List
    /// </Summary>

    public class AppMenuGroup
    {
        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        public string GroupTitle { get; set; }
        /// <summary>
        /// Gets or sets the menu item list.
        /// </summary>
        public List<AppMenuItem> MenuItemList { get; set; }
        /// <summary>
        /// MenuItemListHeight is not derived from MenuItemList here, so whoever changes the list
        /// must update it. AppMenuItem does not notify either, so a changed IsSelected won't
        /// refresh a bound view.
        /// </summary>
        public double MenuItemListHeight { get; set; }
    }
}
