/*
 * Request body for a password reset, carrying the user name, e-mail, new password, verification
 * code and user type.
 */
namespace NordaVo.Models
{
    public class ResetPasswordRequest
    {
        public string Username { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
        public string VerificationCode { get; set; }
        public string UserType { get; set; }
    }
}
