/*
 * Returns three independent string lists: customer names, policy numbers and call categories.
 */
namespace NordaVo.Models;

public class CustomerPolicySearchResponse
{
    public List<string> CustomerNames { get; set; }

    public List<string> PolicyNumbers { get; set; }

    public List<string> CiCallCategories { get; set; }
}
