/*
 * Requests mailing preferences for a user, an agency and agent numbers. The response returns the
 * agency's number, name and address with a list of MailingPreference entries.
 */
namespace NordaVo.Models;
public class MailingPreferenceRequest
{
    public string UserId { get; set; }

    public string AgencyNumber { get; set; }

    public List<string> AgentNumbers { get; set; }
}

public class MailingPreferenceResponse
{
    public string AgencyNumber { get; set; }

    public string AgencyName { get; set; }

    public Address AgencyAddress { get; set; }

    public List<MailingPreference> Preferences { get; set; }
}
