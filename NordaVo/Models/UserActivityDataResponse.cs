/*
 * One recorded user activity: int event and source ids, a source name, policy, party id and
 * creation date as a string.
 */
namespace NordaVo.Models
{
    public class UserActivityDataResponse
    {
        public int EventID { get; set; }

        public int EventSourceID { get; set; }

        public string EventSource { get; set; }

        public string PolicyNumber { get; set; }

        public string PartyID { get; set; }

        public string CreatedDate { get; set; }
    }
}
