/*
 * Models a message and its replies as JSON payload fields plus display-only state. Newtonsoft
 * attributes map the payload keys From, To, BodyText and Custom onto clearer property names.
 * [JsonIgnore] keeps display values such as sender label, colour, time text, parent message and
 * documents out of both reading and writing. Replies nest as further MessageDetails, while body,
 * extra details, attachments and requirement codes are separate types.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace NordaVo.Models
{
    public class MessageDetails
    {
        public string PolicyNumber { get; set; }
        public string HOAssignedAppNumber { get; set; }
        public string RequirementCode { get; set; }
        public string RequirementId { get; set; }
        public string Source { get; set; }
        public string MessageId { get; set; }
        public string ThreadId { get; set; }
        public string InReplyToId { get; set; }
        public string Date { get; set; }
        public string Subject { get; set; }
        public string MessageTitle { get; set; }

        [JsonProperty("From")]
        public string MessageFrom { get; set; }

        [JsonProperty("To")]
        public string MessageTo { get; set; }

        public bool IsRead { get; set; }
        public int AttachmentCount { get; set; }

        /// <summary>
        /// The JSON key BodyText fills MessageBody; Body has no attribute and binds to a key named
        /// Body, and both share the MessageBody shape.
        /// </summary>
        [JsonProperty("BodyText")]
        public MessageBody MessageBody { get; set; }

        public MessageBody Body { get; set; }

        [JsonProperty("Custom")]
        public Custom AdditionalDetails { get; set; }
        public List<Attachment> Attachments { get; set; }
        /// <summary>
        /// Each reply is a full MessageDetails, so replies can nest as deep as the payload goes.
        /// </summary>
        public List<MessageDetails> MessageReplyList { get; set; }

        /// <summary>
        /// Ignored by JSON in both directions, so it stays false after loading until code sets it.
        /// </summary>
        [JsonIgnore]
        public bool IsNewMessage { get; set; }
        /// <summary>
        /// Unlike its ignored neighbours it has no JsonIgnore, so it is read from and written to
        /// JSON.
        /// </summary>
        public bool IsCommunicationAllowed { get; set; }
        [JsonIgnore]
        public bool IsAgentMessage { get; set; }
        [JsonIgnore]
        public bool IsMessageTitleVisible { get; set; }
        [JsonIgnore]
        public bool IsMessageBodyVisible { get; set; }
        [JsonIgnore]
        public bool HasMessageReplies { get; set; }
        [JsonIgnore]
        public bool HasMoreUnreadMessages { get; set; }
        [JsonIgnore]
        public bool IsAttachmentsProcessing { get; set; }

        [JsonIgnore]
        public string MessageSender { get; set; }
        [JsonIgnore]
        public string MessageType { get; set; }
        [JsonIgnore]
        public string MessageTime { get; set; }
        [JsonIgnore]
        public string ReplyCountText { get; set; }
        [JsonIgnore]
        public string AttachmentLinkText { get; set; }
        [JsonIgnore]
        public Color SenderIdentifierColor { get; set; }
        [JsonIgnore]
        public ParentMessage ParentMessage { get; set; }
        [JsonIgnore]
        public List<Document> Documents { get; set; }
        /// <summary>
        /// Serialized, unlike Documents above; each entry pairs an int id with a code, whereas the
        /// message's own RequirementId is a string.
        /// </summary>
        public List<RequirementInfo> RequirementCodeList { get; set; }
    }

    public class MessageBody
    {
        public string HTMLData { get; set; }
        public FormattedString FormattedBodyText { get; set; }
        public string EncodeType { get; set; }
    }

    public class Custom
    {
        public string UserId { get; set; }
        public string UserRole { get; set; }

        public string AgencyNumber { get; set; }
        public string ServicingAgentNumber { get; set; }
        public string ServicingAgentName { get; set; }
        public string InsuredName { get; set; }
        public string OwnerName { get; set; }
        public string SenderName { get; set; }
        public string TransactionType { get; set; }
        public string LineOfBusiness { get; set; }
        public string BusinessArea { get; set; }
    }

    public class Attachment
    {
        public string DocumentName { get; set; }
        public string MimeType { get; set; }
        public string DocumentLength { get; set; }
        public string DocumentContent { get; set; }
        public string DocumentLocation { get; set; }
    }

    /// <summary>
    /// Holds only display fields, the same kind MessageDetails keeps out of JSON, for showing the
    /// message that a reply refers to.
    /// </summary>
    public class ParentMessage
    {
        public string MessageId { get; set; }
        public string MessageSender { get; set; }
        public string MessageType { get; set; }
        public string MessageTitle { get; set; }
        public FormattedString FormattedBodyText { get; set; }
        public bool IsMessageTitleVisible { get; set; }
        public bool IsMessageBodyVisible { get; set; }
        public Color SenderIdentifierColor { get; set; }
    }

    public class RequirementInfo
    {
        public int RequirementId { get; set; }
        public string RequirementCode { get; set; }
    }
}
