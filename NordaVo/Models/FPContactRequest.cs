/*
 * A form payload with a user name, email, captcha and user type.
 */
namespace NordaVo.Models;

public class FpContactRequest
{
    public string UserName { get; set; }

    public string Email { get; set; }

    public string Captcha { get; set; }

    public string UserType { get; set; }
}
