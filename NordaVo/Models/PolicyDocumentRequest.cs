/*
 * Request body pairing a policy number with a system code for a policy document call.
 */
namespace NordaVo.Models
{
    public class PolicyDocumentRequest
    {
        public string PolicyNumber { get; set; }
        public string SystemCode { get; set; }
    }
}
