/*
 * A lookup payload with last name, email, captcha and user type.
 */
namespace NordaVo.Models;

public class ForgotUsernameRequest
{
    public string LastName { get; set; }

    public string Email { get; set; }

    public string Captcha { get; set; }

    public string UserType { get; set; }
}
