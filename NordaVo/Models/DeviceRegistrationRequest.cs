/*
 * Registers a device handle for a user on a named platform.
 */
namespace NordaVo.Models;
public class DeviceRegistrationRequest
{
    public string Platform { get; set; }

    public string UserId { get; set; }

    public string DeviceHandle { get; set; }
}
