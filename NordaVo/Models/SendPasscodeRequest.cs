/*
 * Request to send a passcode, naming the user and a UserContactInfo destination.
 */
namespace NordaVo.Models
{
    public class SendPasscodeRequest
    {
        public string Username { get; set; }
        public string Email { get; set; }
        public string UserType { get; set; }
        public UserContactInfo DeliverTo { get; set; }
    }

}
