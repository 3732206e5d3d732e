/*
 * Describes a message both as it arrives in JSON and as it is prepared for display. MessageDetails
 * carries the wire fields and nests replies as further MessageDetails. It also adds JsonIgnore
 * properties for view state, such as visibility flags, sender text and colours, which
 * Newtonsoft.Json neither reads nor writes. ParentMessage repeats a subset of those display fields
 * for an earlier message. The remaining classes are payload pieces: custom metadata, attachments,
 * requirement codes and a user's contact delivery methods.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Xamarin.Forms;
namespace NordaVo.Model
{
    public class MessageDetails
    {
        #region	Summary Properties

        public String PolicyNumber { get; set; }

        public String HOAssignedAppNumber { get; set; }

        public String RequirementCode { get; set; }

        public String RequirementId { get; set; }

        public String Source { get; set; }

        public String MessageId { get; set; }

        public String ThreadId { get; set; }

        public String InReplyToId { get; set; }

        public String Date { get; set; }

        public String Subject { get; set; }

        public String MessageTitle { get; set; }

        /// <summary>
        /// Newtonsoft.Json maps the payload's From and To fields onto MessageFrom and MessageTo.
        /// </summary>
        [JsonProperty("From")]
        public String MessageFrom { get; set; }

        [JsonProperty("To")]
        public String MessageTo { get; set; }

        public Boolean IsRead { get; set; }

        public Int32 AttachmentCount { get; set; }

        /// <summary>
        /// The payload's BodyText field fills MessageBody, while Body keeps its own name, so one
        /// response can populate either or both with the same MessageBody shape.
        /// </summary>
        [JsonProperty("BodyText")]
        public MessageBody MessageBody { get; set; }

        public MessageBody Body { get; set; }

        /// <summary>
        /// The payload's Custom object is read into AdditionalDetails.
        /// </summary>
        [JsonProperty("Custom")]
        public Custom AdditionalDetails { get; set; }

        public List<Attachment> Attachments { get; set; }

        /// <summary>
        /// Replies use the same MessageDetails type, so a thread nests recursively and each reply
        /// can hold its own replies.
        /// </summary>
        public List<MessageDetails> MessageReplyList { get; set; }

        /// <summary>
        /// JsonIgnore makes Newtonsoft.Json skip a property in both directions, so these values
        /// stay at their defaults (false or null) until code sets them.
        /// </summary>
        [JsonIgnore]
        public Boolean IsNewMessage { get; set; }
        /// <summary>
        /// Unlike its neighbours, this flag has no JsonIgnore, so it is read from and written to
        /// JSON.
        /// </summary>
        public bool IsCommunicationAllowed { get; set; }

        [JsonIgnore]
        public Boolean IsAgentMessage { get; set; }

        [JsonIgnore]
        public Boolean IsMessageTitleVisible { get; set; }

        [JsonIgnore]
        public Boolean IsMessageBodyVisible { get; set; }

        [JsonIgnore]
        public Boolean HasMessageReplies { get; set; }

        [JsonIgnore]
        public Boolean HasMoreUnreadMessages { get; set; }

        [JsonIgnore]
        public Boolean IsAttachmentsProcessing { get; set; }

        [JsonIgnore]
        public String MessageSender { get; set; }

        [JsonIgnore]
        public String MessageType { get; set; }

        [JsonIgnore]
        public String MessageTime { get; set; }

        [JsonIgnore]
        public String ReplyCountText { get; set; }

        [JsonIgnore]
        public String AttachmentLinkText { get; set; }

        [JsonIgnore]
        public Color SenderIdentifierColor { get; set; }

        [JsonIgnore]
        public ParentMessage ParentMessage { get; set; }

        [JsonIgnore]
        public List<Document> Documents { get; set; }

        /// <summary>
        /// Each entry pairs an integer RequirementId with its code, whereas the summary
        /// RequirementId above is a string.
        /// </summary>
        public List<RequirementInfo> RequirementCodeList { get; set; }
        #endregion
    }

    public class MessageBody
    {
        public String HTMLData { get; set; }

        /// <summary>
        /// FormattedBodyText is a Xamarin.Forms FormattedString, the styled-text type that labels
        /// display, held next to the raw HTMLData and its EncodeType.
        /// </summary>
        public FormattedString FormattedBodyText { get; set; }
        public String EncodeType { get; set; }
    }

    public class Custom
    {
        public String UserId { get; set; }
        public String UserRole { get; set; }
        public String AgencyNumber { get; set; }
        public String ServicingAgentNumber { get; set; }
        public String ServicingAgentName { get; set; }
        public String InsuredName { get; set; }
        public String OwnerName { get; set; }
        public String SenderName { get; set; }
        public String TransactionType { get; set; }
        public String LineOfBusiness { get; set; }
        public String BusinessArea { get; set; }
    }

    public class Attachment
    {
        public String DocumentName { get; set; }
        public String MimeType { get; set; }
        /// <summary>
        /// DocumentLength is kept as a string, not a number, so any arithmetic on it needs a parse
        /// first.
        /// </summary>
        public String DocumentLength { get; set; }
        public string DocumentContent { get; set; }
        public string DocumentLocation { get; set; }
    }

    /// <summary>
    /// Holds only the display fields of an earlier message (id, sender, type, title, styled body,
    /// visibility flags and colour), without its JSON-mapped content.
    /// </summary>
    public class ParentMessage
    {
        public String MessageId { get; set; }
        public String MessageSender { get; set; }
        public String MessageType { get; set; }
        public String MessageTitle { get; set; }
        public FormattedString FormattedBodyText { get; set; }
        public Boolean IsMessageTitleVisible { get; set; }
        public Boolean IsMessageBodyVisible { get; set; }
        public Color SenderIdentifierColor { get; set; }
    }

    public class RequirementInfo
    {
        public int RequirementId { get; set; }
        public string RequirementCode { get; set; }
    }

    /// <summary>
    /// Derives from BaseModel. IsSelected is an int rather than a bool, and DeliveryMethod holds
    /// the user's contact entries.
    /// </summary>
    public class UserContactInfo : BaseModel
    {
        public int IsSelected { get; set; }
        public List<ContactInfo> DeliveryMethod { get; set; }
    }

    public class ContactInfo
    {
        public string Id { get; set; }
        public string Type { get; set; }
        public string Contact { get; set; }
        /// <summary>
        /// The hashed form of a contact is held beside the plain Contact value in the same entry.
        /// </summary>
        public string HashedContact { get; set; }

    }
}
