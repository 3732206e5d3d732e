/*
 * A node in a menu tree. Each node can hold a SubMenu of the same type, so menus nest to any
 * depth. IsSubMenuVisible notifies, so expanding or collapsing shows in the view.
 */
using NordaVo.Model.Common;
using System.Collections.Generic;

namespace NordaVo.Model
{
    public class PortalContentMenu : BaseModel
    {
        private bool isSubMenuVisible;

        public string Title { get; set; }
        public string Link { get; set; }
        public bool IsLink { get; set; }

        public bool IsSubMenuVisible
        {
            get
            {
                return isSubMenuVisible;
            }
            set
            {
                isSubMenuVisible = value;
                OnPropertyChanged("IsSubMenuVisible");
            }
        }

        private List<PortalContentMenu> subMenu;
        /// <summary>
        /// Replacing the whole list notifies. Adding to or removing from the same List does not,
        /// because List&lt;T&gt; raises no change events.
        /// </summary>
        public List<PortalContentMenu> SubMenu 
        { 
            get
            {
                return subMenu;
            }
            set
            {
                subMenu = value;
                OnPropertyChanged("SubMenu");
            }
        }
    }
}
