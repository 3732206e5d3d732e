/*
 * Holds one activity feed entry for display. The phone and email flags are computed on each read
 * from the stored contact strings. Only CategoryColorSet and IsBookMarked call OnPropertyChanged
 * from their setters, so only changes to those two reach bindings after the item is shown; every
 * other property is a plain value.
 */
using NordaVo.Common;
using NordaVo.Model.Common;
using Xamarin.Forms;

namespace NordaVo.Model
{
    public class ActivityFeed : BaseModel
    {
        public string CaseId { get; set; }
        public string Category { get; set; }
        public string ClientName { get; set; }
        public string AgentName { get; set; }
        public string PolicyNumber { get; set; }
        public string Details { get; set; }
        public System.DateTime ActivityDateTime { get; set; }
        /// <summary>
        /// ActivityDate is a separate string and is not computed from ActivityDateTime, so callers
        /// must keep the two consistent.
        /// </summary>
        public string ActivityDate { get; set; }
        public string ClientPhone { get; set; }
        public string ClientEmail { get; set; }
        /// <summary>
        /// False for null, empty or whitespace, and for the exact text "No Phone on File". The
        /// comparison is case-sensitive, so "no phone on file" counts as available.
        /// </summary>
        public bool IsPhoneAvailable { get => !string.IsNullOrWhiteSpace(ClientPhone) && ClientPhone != "No Phone on File"; }
        public bool IsEmailAvailable { get => !string.IsNullOrWhiteSpace(ClientEmail) && ClientEmail != "No Email on File"; }

        private NameTagColorSet categoryColorSet;
        public NameTagColorSet CategoryColorSet {
            get
            {
                return categoryColorSet;
            }
            set
            {
                categoryColorSet = value;
                OnPropertyChanged("CategoryColorSet");
            }
        }

        private bool isBookMarked;
        public bool IsBookMarked
        {
            get
            {
                return isBookMarked;
            }
            set
            {
                isBookMarked = value;
                // The name string must match the property name exactly, or bindings on
                // IsBookMarked will not update.
                OnPropertyChanged("IsBookMarked");
            }
        }
        public bool IsNew { get; set; }
        public string CallReason { get; set; }
    }
}
