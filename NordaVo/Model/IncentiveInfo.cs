/*
 * Holds one incentive's figures and its detail tables. The Is... flags upper-case IncentiveName
 * and look for a fixed phrase, so the match ignores case.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace NordaVo.Model
{
    public class IncentiveInfo
    {
        public string IncentiveName { get; set; }
        /// <summary>
        /// Example: "Chairman's Club Qualifier" gives true. The apostrophe must be the plain ASCII
        /// one, so a curly apostrophe does not match.
        /// </summary>
        public bool IsCharimansClub { get => !string.IsNullOrWhiteSpace(IncentiveName) && IncentiveName.ToUpper().Contains("CHAIRMAN'S CLUB"); }
        public bool IsPresidentsClub { get => !string.IsNullOrWhiteSpace(IncentiveName) && IncentiveName.ToUpper().Contains("PRESIDENT'S CLUB"); }
        public bool IsEarningsRequirement { get => !string.IsNullOrWhiteSpace(IncentiveName) && IncentiveName.ToUpper().Contains("EARNINGS REQUIREMENT"); }
        /// <summary>
        /// The phrase has no trailing S, so "Conference of Champions" also matches.
        /// </summary>
        public bool IsConferenceOfChampions { get => !string.IsNullOrWhiteSpace(IncentiveName) && IncentiveName.ToUpper().Contains("CONFERENCE OF CHAMPION"); }
        /// <summary>
        /// Checks for "AFFILIATED BROKERAGE" in the upper-cased name.
        /// </summary>
        public bool IsDRALENEX { get => !string.IsNullOrWhiteSpace(IncentiveName) && IncentiveName.ToUpper().Contains("AFFILIATED BROKERAGE"); }
        public Color IncentiveColor { get; set; }
        public string Achieved { get; set; }
        public string Target { get; set; }
        public string FreezeNote { get; set; }
        /// <summary>
        /// Whitespace-only notes count as absent.
        /// </summary>
        public bool HasFreezeNote { get => !string.IsNullOrWhiteSpace(FreezeNote); }
        public Dictionary<string, string> IncentiveSummary { get; set; }
        public Dictionary<string, string> CreditsInfo { get; set; }
        public Dictionary<string, string> CreditsAdditionalInfo { get; set; }
        public Dictionary<string, string> QuotaInfo { get; set; }
    }
}
