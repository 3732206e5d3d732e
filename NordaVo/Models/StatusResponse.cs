/*
 * Lists of action-required and status values, with a last-updated date kept as a string.
 */
using System.Collections.Generic;

namespace NordaVo.Models
{
    public class StatusResponse
    {
        public List<string> ActionRequired { get; set; }
        public List<string> Status { get; set; }
        public string LastUpdatedDate { get; set; }
    }
}
