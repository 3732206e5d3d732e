/*
 * Combines case messages and document uploads in one request. Each SendMessageRequest holds a
 * MessageRequest with a transaction reference, SourceInfo and MessageDetails, and the response
 * returns a message id, a submit flag and a description.
 */
using System.Collections.Generic;

namespace NordaVo.Models
{
    public class SendCaseCommunicationRequest
    {
        public List<SendMessageRequest> CaseCommunicationMessages { get; set; }
        public List<UploadDocumentRequest> DocHandleRequest { get; set; }
    }

    public class SendCaseCommunicationResponse
    {
        public string MessageId { get; set; }
        public bool SubmitStatus { get; set; }
        public string Description { get; set; }
    }

    public class SendMessageRequest
    {
        public MessageRequest EmailRequest { get; set; }
    }

    public class MessageRequest
    {
        public string TransRefGUID { get; set; }
        public SourceInfo SourceInfo { get; set; }
        public MessageDetails Email { get; set; }
    }

    public class SourceInfo
    {
        /// <summary>
        /// Creation date and time are separate strings, so their format is whatever the caller
        /// writes.
        /// </summary>
        public string CreationDate { get; set; }
        public string CreationTime { get; set; }
        public string SourceInfoName { get; set; }
    }
}
