/*
 * Holds app-wide settings: an update section whose mandatory flag arrives as a string, and a
 * maintenance alert with plain and formatted text, an image, and start and end dates kept as
 * strings.
 */
using Microsoft.Maui.Controls;

namespace NordaVo.Models
{
    public class SitecoreAppLevelConfiguration
    {
        public AppUpdateConfiguration AppUpdate { get; set; }

        public AppMaintenanceConfiguration AppMaintenance { get; set; }
    }

    public class AppUpdateConfiguration
    {
        public string AppStoreVersion { get; set; }

        public string IsMandatory { get; set; }

        /// <summary>
        /// True only when the trimmed flag equals "1", so " 1 " gives true, while null, blank, "0"
        /// or "true" give false.
        /// </summary>
        public bool IsAppUpgradeMandatory =>
            !string.IsNullOrWhiteSpace(IsMandatory) && IsMandatory.Trim() == "1";
    }

    public class AppMaintenanceConfiguration
    {
        public string AlertText { get; set; }

        public FormattedString FormattedAlert { get; set; }

        public string AlertImage { get; set; }

        public string StartDate { get; set; }

        public string EndDate { get; set; }
    }
}
