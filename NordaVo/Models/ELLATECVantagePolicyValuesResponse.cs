/*
 * An internal response, deriving from BaseResponse, whose JSON "elements" array fills the policy
 * list.
 */
using Newtonsoft.Json;
namespace NordaVo.Models;

internal class ELLATECVantagePolicyValuesResponse : BaseResponse
{
    [JsonProperty("elements")]
    public List<ELLATECVantagePolicy> ELLATECVantagePolicyList { get; set; }
}
