/*
 * Request by policy number and type; the response returns the details as a flat string-to-string
 * map.
 */
using System.Collections.Generic;

namespace NordaVo.Models
{ 
    public class TransferPolicyDetailsRequest
    {
        public string PolicyNumber { get; set; }
        public string PolicyType { get; set; }
    }

    public class TransferPolicyDetailsResponse
    {
        public Dictionary<string, string> PolicyDetails { get; set; }
    }
}
