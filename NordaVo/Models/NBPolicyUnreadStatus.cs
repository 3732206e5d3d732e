/*
 * Request and response for unread-message status. The request pairs a user id with policy numbers,
 * and the response holds NBPolicyUnreadStatus items, each with a policy number, a count and an
 * unread flag.
 */
using System.Collections.Generic;

namespace NordaVo.Models
{
    public class NBPolicyUnreadStatusRequest
    {
        public string UserId { get; set; }
        public List<string> PolicyNumbers { get; set; }
    }

    public class NBPolicyUnreadStatusResponse
    {
        public List<NBPolicyUnreadStatus> PolicyUnreadMessageStatus { get; set; }
    }

    public class NBPolicyUnreadStatus
    {
        public string PolicyNumber { get; set; }
        public int TotalCount { get; set; }
        public bool HasUnreadMessage { get; set; }
    }
}
