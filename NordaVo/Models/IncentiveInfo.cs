using System;
using System.Collections.Generic;
using Microsoft.Maui.Graphics;

namespace NordaVo.Models
{
    /// <summary>
    /// Incentive info.
    /// </summary>
    public class IncentiveInfo
    {
        /// <summary>
        /// Gets or sets the name of the incentive.
        /// </summary>
        public string IncentiveName { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is charimans club.
        /// </summary>
        public bool IsCharimansClub => !string.IsNullOrWhiteSpace(IncentiveName) && IncentiveName.ToUpper().Contains("CHAIRMAN'S CLUB");
        /// <summary>
        /// Gets or sets a value indicating whether this instance is presidents club.
        /// </summary>
        public bool IsPresidentsClub => !string.IsNullOrWhiteSpace(IncentiveName) && IncentiveName.ToUpper().Contains("PRESIDENT'S CLUB");
        /// <summary>
        /// Gets or sets a value indicating whether this instance is earnings requirement.
        /// </summary>
        public bool IsEarningsRequirement => !string.IsNullOrWhiteSpace(IncentiveName) && IncentiveName.ToUpper().Contains("EARNINGS REQUIREMENT");
        /// <summary>
        /// Gets or sets a value indicating whether this instance is conference of champions.
        /// </summary>
        public bool IsConferenceOfChampions => !string.IsNullOrWhiteSpace(IncentiveName) && IncentiveName.ToUpper().Contains("CONFERENCE OF CHAMPION");
        /// <summary>
        /// Gets a value indicating whether the incentive is an NLFC program.
        /// </summary>
        public bool IsNLFC => !string.IsNullOrWhiteSpace(IncentiveName) && IncentiveName.ToUpper().Contains("NLFC");
        /// <summary>
        /// Gets or sets a value indicating whether this instance is DRALENEX.
        /// </summary>
        public bool IsDRALENEX => !string.IsNullOrWhiteSpace(IncentiveName) && IncentiveName.ToUpper().Contains("AFFILIATED BROKERAGE");
        /// <summary>
        /// Gets or sets the color of the incentive.
        /// </summary>
        public Color IncentiveColor { get; set; }
        /// <summary>
        /// Gets or sets the achieved.
        /// </summary>
        public string Achieved { get; set; }
        /// <summary>
        /// Gets or sets the target.
        /// </summary>
        public string Target { get; set; }
        /// <summary>
        /// Gets or sets the freeze note.
        /// </summary>
        public string FreezeNote { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether this instance has freeze note.
        /// </summary>
        public bool HasFreezeNote => !string.IsNullOrWhiteSpace(FreezeNote);
        /// <summary>
        /// Gets or sets the incentive summary.
        /// </summary>
        public Dictionary<string, string> IncentiveSummary { get; set; }
        /// <summary>
        /// Gets or sets the credits info.
        /// </summary>
        public Dictionary<string, string> CreditsInfo { get; set; }
        /// <summary>
        /// Gets or sets the credits additional info.
        /// </summary>
        public Dictionary<string, string> CreditsAdditionalInfo { get; set; }
        /// <summary>
        /// Gets or sets the quota info.
        /// </summary>
        public Dictionary<string, string> QuotaInfo { get; set; }
    }
}
