using System.Collections.Generic;

namespace NordaVo.Models
{
    /// <summary>
    /// Portal content menu.
    /// </summary>
    public class PortalContentMenu : BaseModel
    {
        private bool isSubMenuVisible;
        private List<PortalContentMenu> subMenu;

        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// Gets or sets the link.
        /// </summary>
        public string Link { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is link.
        /// </summary>
        public bool IsLink { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is sub menu visible.
        /// </summary>
        public bool IsSubMenuVisible
        {
            get => isSubMenuVisible;
            set
            {
                // Toggling this doesn't touch nested submenus; each level keeps its own flag.
                isSubMenuVisible = value;
                OnPropertyChanged(nameof(IsSubMenuVisible));
            }
        }
        /// <summary>
        /// Gets or sets the sub menu.
        /// </summary>
        public List<PortalContentMenu> SubMenu
        {
            get => subMenu;
            set
            {
                subMenu = value;
                // Notifies only when the list is replaced. Adding to or removing from the existing
                // List raises nothing.
                OnPropertyChanged(nameof(SubMenu));
            }
        }
    }
}
