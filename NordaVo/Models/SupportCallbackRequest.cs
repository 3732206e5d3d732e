/*
 * Request for a support callback with user name, description, time slot and contact number.
 */
namespace NordaVo.Models
{
    public class SupportCallbackRequest
    {
        public string UserName { get; set; }
        public string Description { get; set; }
        public string TimeSlot { get; set; }
        public string ContactNumber { get; set; }
    }
}
