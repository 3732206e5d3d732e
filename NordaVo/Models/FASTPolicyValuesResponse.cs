/*
 * An internal response, deriving from BaseResponse, whose JSON "elements" array fills the policy
 * list.
 */
using Newtonsoft.Json;
namespace NordaVo.Models;

internal class FASTPolicyValuesResponse : BaseResponse
{
    [JsonProperty("elements")]
    public List<FASTPolicy> FASTPolicyList { get; set; }
}
