/*
 * Reads the JSON "elements" array into a list of policy summaries.
 */
using Newtonsoft.Json;
namespace NordaVo.Models;
public class InforcePolicyListResponse
{
    [JsonProperty("elements")]
    public List<InforcePolicySummary> InforcePolicyList { get; set; }
}
