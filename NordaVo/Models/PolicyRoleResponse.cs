/*
 * Request by policy number and a response made of a name, links and Element items. Each Element
 * carries contract and policy numbers and Role entries with party data and Address and Contact
 * lists.
 */
using System.Collections.Generic;

namespace NordaVo.Models
{
    public class PolicyRoleRequest
    {
        public string PolicyNumber { get; set; }
    }

    public class PolicyRoleResponse
    {
        /// <summary>
        /// Lower-case names match the JSON keys directly; Newtonsoft also matches other casings
        /// when reading.
        /// </summary>
        public string name { get; set; }
        public List<Element> elements { get; set; }
        public List<Link> links { get; set; }
    }

    public class Role
    {
        public string PartyIdentifier { get; set; }
        public string PartyType { get; set; }
        public string ContractPartyRole { get; set; }
        public string ContractRoleAssignmentIdentifier { get; set; }
        public string RoleSequenceNumber { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string MiddleName { get; set; }
        public string FullName { get; set; }
        /// <summary>
        /// Typed as object, so it takes whatever JSON value arrives, whether a string, a number or
        /// a nested object.
        /// </summary>
        public object Status { get; set; }
        public List<Address> Address { get; set; }
        public List<Contact> Contact { get; set; }
    }

    public class Element
    {
        public string ContractIdentifier { get; set; }
        public string PolicyNumber { get; set; }
        public string NBPolicyNumber { get; set; }
        public List<Role> Roles { get; set; }
    }
}
