/*
 * Reads the client list from JSON "elements". RecordCount is never deserialized, so it must be set
 * in code.
 */
using Newtonsoft.Json;
namespace NordaVo.Models;

public class InforceClientListResponse
{
    [JsonProperty("elements")]
    public List<ClientInformation> ClientInfoList { get; set; }

    [JsonIgnore]
    public int RecordCount { get; set; }
}
