/*
 * Request carrying a user name, user type, contact and the verification code to be checked.
 */
namespace NordaVo.Models
{
    public class ValidatePasscodeRequest
    {
        public string Username { get; set; }

        public string UserType { get; set; }

        public string Contact { get; set; }

        public string VerificationCode { get; set; }
    }
}
