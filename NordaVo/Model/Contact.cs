/*
 * Holds a contact entry. An unset ContactEndDate reads as DateTime.MinValue because the type is a
 * non-nullable DateTime.
 */
using System;

namespace NordaVo.Model
{
    public class Contact
    {
        public string ContactId { get; set; }
        public string ContactType { get; set; }
        public string ContactInfo { get; set; }
        public string ContactIdentifier { get; set; }
        public DateTime ContactEndDate { get; set; }
    }
}
