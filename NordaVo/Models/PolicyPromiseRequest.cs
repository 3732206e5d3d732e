/*
 * Request to place a policy order for a named recipient with an address, contact and source, and a
 * response holding only a status string.
 */
namespace NordaVo.Models
{
    public class PolicyPromiseRequest
    {
        public string PolicyNumber { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public Address Address { get; set; }
        public string RequestorType { get; set; }
        public string UserId { get; set; }
        public Contact Contact { get; set; }
        public string RequestSource { get; set; }
    }

    public class PolicyPromiseResponse
    {
        public string Status { get; set; }
    }
}
