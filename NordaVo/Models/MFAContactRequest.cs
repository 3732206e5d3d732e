/*
 * A two-field request: a user identifier and a user type.
 */
namespace NordaVo.Models;

public class MfaContactRequest
{
    public string Uid { get; set; }

    public string UserType { get; set; }
}
