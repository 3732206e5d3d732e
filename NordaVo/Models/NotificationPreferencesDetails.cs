/*
 * Models a user's notification settings read from JSON: categories, their items, and per-item
 * option flags. NotificationOption derives from BaseModel and calls OnPropertyChanged whenever a
 * selection or daily/weekly flag is set. Column widths, those daily and weekly flags, and the
 * category display flags carry [JsonIgnore] and never travel in JSON.
 */
using Microsoft.Maui.Controls;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace NordaVo.Models
{
    public class NotificationPreferencesDetails
    {
        public NotificationPreferences NotificationPreferences { get; set; }
        public string Email { get; set; }
        public string MobileNo { get; set; }
        public bool EmailToAgent { get; set; }
        public bool UserConfirmed { get; set; }
    }

    public class NotificationPreferences
    {
        [JsonProperty("Category")]
        public List<NotificationCategory> CategoryList { get; set; }
    }

    public class NotificationCategory
    {
        public int NotificationTypeId { get; set; }

        /// <summary>
        /// The JSON keys NotificationType and NotificationSubCategory map to the title and the item
        /// list.
        /// </summary>
        [JsonProperty("NotificationType")]
        public string CategoryTitle { get; set; }

        [JsonProperty("NotificationSubCategory")]
        public List<NotificationItem> NotificationList { get; set; }

        [JsonIgnore]
        public bool HasEmailOption { get; set; }

        [JsonIgnore]
        public bool HasSMSOption { get; set; }

        [JsonIgnore]
        public bool IsSeparatorHidden { get; set; }
    }

    public class NotificationItem
    {
        public int NotificationSubTypeId { get; set; }
        public string NotificationTitle { get; set; }

        /// <summary>
        /// Reads the JSON key NotificationSubType.
        /// </summary>
        [JsonProperty("NotificationSubType")]
        public string Notification { get; set; }
        public string NotificationText { get; set; }
        public string NotificationSubText { get; set; }

        public NotificationOption Optin { get; set; }
    }

    public class NotificationOption : BaseModel
    {
        public bool ShowEmail { get; set; }
        public bool ShowSMS { get; set; }
        /// <summary>
        /// Serialized as a plain int. IsDaily and IsWeekly are [JsonIgnore], and nothing in this
        /// class derives them from it, so the two can disagree.
        /// </summary>
        public int Frequency { get; set; }

        private bool isEmailSelected = false;
        public bool IsEmailSelected
        {
            get { return isEmailSelected; }
            set
            {
                // OnPropertyChanged runs on every set, even when the value is unchanged, because
                // there is no equality check.
                isEmailSelected = value;
                OnPropertyChanged(nameof(IsEmailSelected));
            }
        }

        private bool isSMSSelected = false;
        public bool IsSMSSelected
        {
            get { return isSMSSelected; }
            set
            {
                isSMSSelected = value;
                OnPropertyChanged(nameof(IsSMSSelected));
            }
        }

        /// <summary>
        /// Layout values that JSON never fills; they stay 0 until set.
        /// </summary>
        [JsonIgnore]
        public double EmailColumnWidth { get; set; }

        [JsonIgnore]
        public double SMSColumnWidth { get; set; }

        private bool isDaily = false;

        [JsonIgnore]
        public bool IsDaily
        {
            get { return isDaily; }
            set
            {
                isDaily = value;
                OnPropertyChanged(nameof(IsDaily));
            }
        }

        private bool isWeekly = false;
        [JsonIgnore]
        public bool IsWeekly
        {
            get { return isWeekly; }
            set
            {
                isWeekly = value;
                OnPropertyChanged(nameof(IsWeekly));
            }
        }
    }
}
