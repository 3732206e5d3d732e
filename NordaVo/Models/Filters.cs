using System.Collections.Generic;

namespace NordaVo.Models
{
    /// <summary>
    /// Filters
    /// </summary>
    public class Filters
    {
        /// <summary>
        /// Gets or sets the category filter.
        /// </summary>
        public List<string> CategoryFilter { get; set; }
        /// <summary>
        /// Like CategoryFilter, this stays null until assigned. Dates and the commission and
        /// follow-up flags are held as text, not DateTime or bool. MinPremium and MaxPremium
        /// default to zero when not set.
        /// </summary>
        public List<string> SearchFilter { get; set; }
        /// <summary>
        /// Gets or sets the start date.
        /// </summary>
        public string StartDate { get; set; }
        /// <summary>
        /// Gets or sets the end date.
        /// </summary>
        public string EndDate { get; set; }
        /// <summary>
        /// Gets or sets the minimum premium.
        /// </summary>
        public double MinPremium { get; set; }
        /// <summary>
        /// Gets or sets the max premium.
        /// </summary>
        public double MaxPremium { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is commission impacted.
        /// </summary>
        public string IsCommissionImpacted { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is follow up flag.
        /// </summary>
        public string FollowUpFlag { get; set; }
    }
}
