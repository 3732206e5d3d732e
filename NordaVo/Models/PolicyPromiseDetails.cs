/*
 * Holds one policy order record: ids, recipient name, request source and state, and date and
 * shipping fields as strings. It has a single Address and Contact, unlike the lists of each that
 * Role holds.
 */
namespace NordaVo.Models
{
    public class PolicyPromiseDetails
    {
        public int OrderId { get; set; }
        public string PolicyNumber { get; set; }
        public string UserId { get; set; }
        public string RequestType { get; set; }
		public string RecipientFirstName { get; set; }
        public string RecipientLastName { get; set; }
		public string RequestedSource { get; set; }
		public string RequestedState { get; set; }
		public string OrderCreationDate { get; set; }
        public string RecordCreatedDate { get; set; }
		public string ShippingDate { get; set; }
		public string ShippingMethod { get; set; }
		public string TrackingNumber { get; set; }
		public Address Address { get; set; }
		public Contact Contact { get; set; }
	}
}
