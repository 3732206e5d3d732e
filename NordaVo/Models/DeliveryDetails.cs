/*
 * Holds one delivery record for a policy envelope as read from JSON by Newtonsoft. Dates and
 * statuses stay as strings, with nested promise details and a list of NBLorveRousInfo tracker
 * stages.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace NordaVo.Models
{
    public class DeliveryDetails
    {
        public string EnvelopeID { get; set; }
        public string EnvelopeCreatedDate { get; set; }
        public string PrimaryAgentNumber { get; set; }
        public string PolicyNumber { get; set; }
        public string NBPolicyNumber { get; set; }
        public string PolicyType { get; set; }
        public string AnnuityType { get; set; }
        public string PolicyIssueDate { get; set; }
        public string PolicyStatus { get; set; }
        public PolicyPromiseDetails PolicyPromiseDetails { get; set; }

        /// <summary>
        /// The JSON key differs from the property name, so this attribute is what binds the stage
        /// list. The status description below is bound the same way.
        /// </summary>
        [JsonProperty("eDeliveryCaseTrackerStatusDetails")]
        public List<NBLorveRousInfo> EDeliveryStatusDetails { get; set; }

        [JsonProperty("DerivedStatusDescrption")]
        public string DerivedStatusDescription { get; set; }
    }
}
