/*
 * Plain data holders for notification preference settings, message-send and document-upload
 * responses, and an app-version configuration. They carry no behaviour beyond two computed
 * properties, and several use Newtonsoft.Json attributes so that their JSON names differ from the
 * C# property names.
 */
using System;
using System.Collections.Generic;

namespace NordaVo.Model
{
    public class NotificationMessage
    {
        public int MessageId { get; set; }
        public string Message { get; set; }
        public string NotificationType { get; set; }
        public bool IsSelected { get; set; }
        public bool IsEmailtype { get; set; }
        /// <summary>
        /// Derived from IsSelected, so changing IsSelected switches the image name; it has no
        /// setter and stores no state of its own.
        /// </summary>
        public string SelectedImageSource => IsSelected ? "checkboxOn.png" : "checkboxOff.png";
    }
    public class NotificationPreferenceDetails
    {
        /// <summary>
        /// Each entry pairs a category name with its own list of messages.
        /// </summary>
        public List<CategoryViseNotificationSettings> CategoryViseNotificationSettingsList { get; set; }
        public string ContactNumber { get; set; }
        public bool IsUserConfirmed { get; set; }
    }
    public class CategoryViseNotificationSettings
    {
        public string NotificationCategory { get; set; }
        public List<NotificationMessage> NotificationMessages { get; set; }
        public bool IsCINotification { get; set; }
    }
    public class NotificationPreferenceServiceBody
    {
        public List<NotificationMessage> NotificationMessages { get; set; }
        public string OldContactNumber { get; set; }
        /// <summary>
        /// Written and read as "MobileNo" rather than "ContactNumber", the same name
        /// PostNotificationRequest uses for its field.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("MobileNo")]
        public string ContactNumber { get; set; }
        /// <summary>
        /// Likewise written and read as "UserConfirmed".
        /// </summary>
        [Newtonsoft.Json.JsonProperty("UserConfirmed")]
        public bool IsUserConfirmed { get; set; }
    }
    class PostNotificationRequest
    {
        public List<NotificationMessage> NotificationMessages { get; set; }
        public string MobileNo { get; set; }
        public bool UserConfirmed { get; set; }
        public string OldContactNumber { get; set; }
    }
    public class SendMessageResponse
    {
        public string MessageId { get; set; }
        public bool SubmitStatus { get; set; }
        public string Description { get; set; }
    }

    class UpdateNotificaionRequest
    {
        public string UserName { get; set; }
        public string Description { get; set; }
        public string TimeSlot { get; set; }
        public string ContactNumber { get; set; }
        public bool SaveContact { get; set; }
    }

    public class UploadDocumentResponse
    {
        public string DocumentName { get; set; }
        public string DocumentHandle { get; set; }
        public int DocumentLength { get; set; }
    }

    public class SitecoreConfiguration
    {
        /// <summary>
        /// Filled from the JSON key "Version".
        /// </summary>
        [Newtonsoft.Json.JsonProperty("Version")]
        public string AppStoreVersion { get; set; }
        public string IsMandatory { get; set; }
        /// <summary>
        /// Computed from IsMandatory and left out of JSON. Surrounding whitespace is ignored, so "
        /// 1 " gives true, while "true", "0", empty or null give false.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public bool IsAppUpgradeMandatory => !string.IsNullOrWhiteSpace(IsMandatory) && IsMandatory.Trim() == "1";
    }
}
