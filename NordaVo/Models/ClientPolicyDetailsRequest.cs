/*
 * Defines the policy-details request and its response. camelCase JsonProperty names fix the wire
 * keys for the policy identifiers, while AgentNumbers and AgentRole keep their own names.
 */
using System.Collections.Generic;

namespace NordaVo.Models
{
    public class ClientPolicyDetailsRequest
    {
        public List<string> AgentNumbers { get; set; }

        public string AgentRole { get; set; }

        [Newtonsoft.Json.JsonProperty("policyNumber")]
        public string PolicyNumber { get; set; }

        [Newtonsoft.Json.JsonProperty("systemCode")]
        public string SystemCode { get; set; }

        [Newtonsoft.Json.JsonProperty("companyCode")]
        public string CompanyCode { get; set; }

        [Newtonsoft.Json.JsonProperty("productCode")]
        public string ProductCode { get; set; }
    }

    public class ClientPolicyDetailsResponse
    {
        /// <summary>
        /// The JSON "metadata" object fills PolicyDetails, and "sections" fills the Section list.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("metadata")]
        public InforcePolicyDetails PolicyDetails { get; set; }
        [Newtonsoft.Json.JsonProperty("sections")]
        public List<Section> Sections { get; set; }
    }
}
