/*
 * Models notification choices: an int selection flag and a list of contacts, each with id, type,
 * plain and hashed value.
 */
using System.Collections.Generic;

namespace NordaVo.Models
{
    public class UserContactInfo : BaseModel
    {
        public int IsSelected { get; set; }
        public List<ContactInfo> DeliveryMethod { get; set; }
    }

    public class ContactInfo
    {
        public string Id { get; set; }
        public string Type { get; set; }
        public string Contact { get; set; }
        public string HashedContact { get; set; }
    }
}
