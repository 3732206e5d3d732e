/*
 * Request body with the agent's preferred name, e-mail, and business, residence and mobile phone
 * numbers.
 */
namespace NordaVo.Models
{
    public class UpdateAgentProfileRequest
    {
        public string PreferredName { get; set; }
        public string Email { get; set; }
        public string BusinessPhone { get; set; }
        public string ResidencePhone { get; set; }
        public string MobilePhone { get; set; }
    }
}
