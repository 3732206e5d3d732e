using System;
using Microsoft.Maui.Graphics;

namespace NordaVo.Models
{
    /// <summary>
    /// Hold Activity Feed detail
    /// </summary>
    public class ActivityFeed : BaseModel
    {
        /// <summary>
        /// Only CategoryColorSet and IsBookMarked raise change notifications. The other properties,
        /// including IsPhoneAvailable and IsEmailAvailable, don't refresh bound views when changed
        /// after binding. Those two treat the exact placeholder texts as missing, so "No Phone on
        /// File" gives false but "no phone on file" gives true.
        /// </summary>
        private NameTagColorSet categoryColorSet;
        private bool isBookMarked;

        /// <summary>
        /// Gets or sets the case id.
        /// </summary>
        public string CaseId { get; set; }
        /// <summary>
        /// Gets or sets the activity categeory.
        /// </summary>
        public string Category { get; set; }
        /// <summary>
        /// Gets or sets the name of the client.
        /// </summary>
        public string ClientName { get; set; }
        /// <summary>
        /// Gets or sets the agent.
        /// </summary>
        public string AgentName { get; set; }
        /// <summary>
        /// Gets or sets the policy number.
        /// </summary>
        public string PolicyNumber { get; set; }
        /// <summary>
        /// Gets or sets the details.
        /// </summary>
        public string Details { get; set; }
        /// <summary>
        /// Gets or sets the activity date and time.
        /// </summary>
        public DateTime ActivityDateTime { get; set; }
        /// <summary>
        /// Gets or sets the activity date.
        /// </summary>
        public string ActivityDate { get; set; }
        /// <summary>
        /// Gets or sets the client phone.
        /// </summary>
        public string ClientPhone { get; set; }
        /// <summary>
        /// Gets or sets the client email.
        /// </summary>
        public string ClientEmail { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is phone available.
        /// </summary>
        public bool IsPhoneAvailable => !string.IsNullOrWhiteSpace(ClientPhone) && ClientPhone != "No Phone on File";
        /// <summary>
        /// Gets or sets a value indicating whether this instance is email available.
        /// </summary>
        public bool IsEmailAvailable => !string.IsNullOrWhiteSpace(ClientEmail) && ClientEmail != "No Email on File";
        /// <summary>
        /// Gets or sets the category color set.
        /// </summary>
        public NameTagColorSet CategoryColorSet
        {
            get => categoryColorSet;
            set
            {
                categoryColorSet = value;
                // Raised on every set, even when the new color set is the same as the old one.
                OnPropertyChanged(nameof(CategoryColorSet));
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is book marked.
        /// </summary>
        public bool IsBookMarked
        {
            get => isBookMarked;
            set
            {
                isBookMarked = value;
                // Raised on every set, so setting the same value again still notifies bindings.
                OnPropertyChanged(nameof(IsBookMarked));
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is new.
        /// </summary>
        public bool IsNew { get; set; }
        /// <summary>
        /// Gets or sets the call reason.
        /// </summary>
        public string CallReason { get; set; }
    }
}
