/*
 * Response with a list of MessageDetails and flags for whether messaging and uploading are
 * allowed.
 */
using System.Collections.Generic;

namespace NordaVo.Models
{
    public class TwoWayMessageListResponse
    {
        public List<MessageDetails> CommunicationResponseList { get; set; }
        public bool CommunicationAllowed { get; set; }
        public bool UploadAllowed { get; set; }
    }
}
