/*
 * Models per-agent mailing preferences: agent, agency and user, an override flag, an agent address
 * and a MailingOption.
 */
using Newtonsoft.Json;
namespace NordaVo.Models
{
    public class MailingPreference
    {
        public string AgentNumber { get; set; }

        public string AgencyNumber { get; set; }

        public string User { get; set; }

        public bool IsOverride { get; set; }

        /// <summary>
        /// Maps the JSON key "MailingPreference" onto Preference, because C# does not let a member
        /// share its enclosing class's name.
        /// </summary>
        [JsonProperty("MailingPreference")]
        public MailingOption Preference { get; set; }

        public Address AgentAddress { get; set; }
    }

    public class MailingOption
    {
        public string MailingOptionId { get; set; }

        public string LineOfBusiness { get; set; }

        public bool Display { get; set; }
    }
}
