/*
 * A list of writing agents by name and user id, with the total record count held as a string.
 */
using System.Collections.Generic;

namespace NordaVo.Models
{
    public class WritingAgentsResponse
    {
        public List<WritingAgent> WritingAgentList { get; set; }

        public string TotalNumberOfRecords { get; set; }
    }

    public class WritingAgent
    {
        public string FullName { get; set; }

        public string UserId { get; set; }
    }
}
