using System;

namespace NordaVo.Models
{
    /// <summary>
    /// Contact Class
    /// </summary>
    public class Contact
    {
        /// <summary>
        /// Gets or sets the contact ID.
        /// </summary>
        public string ContactId { get; set; }
        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        public string ContactType { get; set; }
        /// <summary>
        /// Gets or sets the contact information.
        /// </summary>
        public string ContactInfo { get; set; }
        /// <summary>
        /// Gets or sets the contact identifier.
        /// </summary>
        public string ContactIdentifier { get; set; }
        /// <summary>
        /// Gets or sets the contact end date.
        /// </summary>
        public DateTime ContactEndDate { get; set; }
    }
}
