/*
 * Holds one correspondence document for listing, including its date, an int handle, related names
 * and a viewed status.
 */
using System;

namespace NordaVo.Model
{
    public class CorrespondenceDocument
    {
        public string DocumentIcon { get; set; }
        public string DocumentCategory { get; set; }
        public string DocumentType { get; set; }
        public DateTime DocumentDate { get; set; }
        /// <summary>
        /// Kept separately from DocumentDate and not derived from it, so both must be set.
        /// </summary>
        public string DocumentDateFormatted { get; set; }
        public int DocumentHandle { get; set; }
        public string UserId { get; set; }
        public string PolicyNumber { get; set; }
        public string AgentName { get; set; }
        public string Annuitant { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public int ViewedStatus { get; set; }
    }
}
