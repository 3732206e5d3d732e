/*
 * Request naming an envelope and policy for an unlock-or-resend call, and a response with a
 * numeric code, a message and an e-mail string.
 */
namespace NordaVo.Models
{
    public class NBUnlockResendRequest
    {
        public string EnvelopeId { get; set; }
        public string PolicyNumber { get; set; }
    }

    public class NBUnlockResendResponse
    {
        public int ResponseCode { get; set; }
        public string ResponseMessage { get; set; }
        public string Email { get; set; }
    }
}
