using Microsoft.Maui.Graphics;
using NordaVo.Models;

namespace NordaVo.Utilities
{
    /// <summary>
    /// Fixed lists and values that the managers, view models and views share.
    /// </summary>
    public static class Constants
    {
        #region Properties

        /// <summary>
        /// Gets the choices of the support callback's best time to call.
        /// </summary>
        public static List<string> SUPPORT_BEST_TIME_TO_CALL_LIST => new() { "Morning (8 AM - 12 PM)", "Afternoon (12 PM - 4 PM)", "Evening (4 PM - 6 PM)" };

        #endregion

        #region Nested classes

        /// <summary>
        /// Status and plan code lists that decide what the screens show.
        /// </summary>
        public static class UI
        {
            /// <summary>
            /// New business statuses whose case tracker is not shown.
            /// </summary>
            public static readonly List<string> CASE_TRACKER_RESTRICTED_STATUS_LIST = new() { "WITHDRAWN", "DECLINED", "POSTPONED", "NOT TAKEN", "INCOMPLETE" };

            /// <summary>
            /// Gets the requirement names that can always be uploaded to a new business policy.
            /// </summary>
            public static List<string> DEFAULT_NB_UPLOAD_REQUIREMENT_LIST => new() { "Application", "Underwriting Evidence", "Policy Delivery Requirements", "Miscellaneous" };

            /// <summary>
            /// Rider statuses for which interest credited projections are not offered.
            /// </summary>
            public static readonly List<string> GLIR_INACTIVE_STATUS_LIST = new() { "TERMINATED", "LAPSED", "SURRENDERED", "EXPIRED" };

            /// <summary>
            /// Plan codes for which interest credited projections are not offered.
            /// </summary>
            public static readonly List<string> GLIR_RESTRICTED_PLAN_CODES = new() { "GLIR01", "GLIR02" };

            /// <summary>
            /// New business statuses (upper case) of an issued policy.
            /// </summary>
            public static readonly List<string> NB_STATUS_ISSUED_LIST = new() { "ISSUED", "INFORCE", "IN FORCE", "DELIVERED" };

            /// <summary>
            /// New business statuses (upper case) of a policy not yet issued.
            /// </summary>
            public static readonly List<string> NB_STATUS_PRE_ISSUE_LIST = new() { "SUBMITTED", "PENDING", "IN UNDERWRITING", "APPROVED", "RECEIVED" };

            /// <summary>
            /// Policy promise order states (upper case) while the order is processed.
            /// </summary>
            public static readonly List<string> POLICY_PROMISE_PROCESSING_STATUS_LIST = new() { "PROCESSING", "IN PROGRESS", "PRINTED" };

            /// <summary>
            /// Policy promise order states (upper case) once the order is mailed.
            /// </summary>
            public static readonly List<string> POLICY_PROMISE_MAILED_STATUS_LIST = new() { "MAILED", "SHIPPED", "DELIVERED" };

            /// <summary>
            /// Policy promise order states (upper case) of an order that failed.
            /// </summary>
            public static readonly List<string> POLICY_PROMISE_ISSUE_STATUS_LIST = new() { "FAILED", "ERROR", "RETURNED", "CANCELLED" };

            /// <summary>
            /// Plan codes whose indexed allocations are not shown.
            /// </summary>
            public static readonly List<string> RESTRICTED_PLAN_CODES = new() { "IUL01", "IUL02" };
        }

        /// <summary>
        /// Agent and client roles.
        /// </summary>
        public static class PartyRole
        {
            /// <summary>
            /// Web roles of a signed-in agent, as against staff and managers.
            /// </summary>
            public static readonly List<string> AGENT_ROLES = new() { "Agent", "Writing Agent" };

            /// <summary>
            /// Agent roles that may not act on new business policies.
            /// </summary>
            public static readonly List<string> AGENT_ROLES_NB_RESTRICTED = new() { "Agent Assistant" };

            /// <summary>
            /// Client roles of an owner.
            /// </summary>
            public static readonly List<string> CLIENT_ROLES_OWNER = new() { "OWN", "OWN-INS" };

            /// <summary>
            /// Client roles of an insured or annuitant.
            /// </summary>
            public static readonly List<string> CLIENT_ROLES_INSURED_ANNUITANT = new() { "INS", "ANN", "OWN-INS" };

            /// <summary>
            /// Every client role shown in the client list.
            /// </summary>
            public static readonly List<string> CLIENT_ROLES = CLIENT_ROLES_OWNER.Union(CLIENT_ROLES_INSURED_ANNUITANT).ToList();

            /// <summary>
            /// Policy statuses of a terminated policy.
            /// </summary>
            public static readonly List<string> TERMINATION_STATUS = new() { "Terminated", "Lapsed", "Surrendered", "Death Claim", "Deceased" };

            /// <summary>
            /// Policy statuses shown as "Deceased".
            /// </summary>
            public static readonly List<string> DECEASED_TERMINATION_STATUS = new() { "Death Claim", "Deceased" };

            /// <summary>
            /// Gets the client type filter of the client list, new each time so that selections do not carry over.
            /// </summary>
            public static List<ItemCell> PARTY_ROLE_FILTER => new() { new("Insured/Annuitant"), new("Individual Owner"), new("Corporate Owner") };
        }

        /// <summary>
        /// Tag colours of the client list.
        /// </summary>
        public static class Color
        {
            /// <summary>
            /// Tag colours of an active policy.
            /// </summary>
            public static readonly NameTagColorSet ACTIVE_POLICY_TAG_COLOR_SET = new() { FillColor = Microsoft.Maui.Graphics.Color.FromArgb("#E3F4E8"), TextColor = Microsoft.Maui.Graphics.Color.FromArgb("#1F7A3A"), DarkModeColor = Microsoft.Maui.Graphics.Color.FromArgb("#4CC27A") };

            /// <summary>
            /// Tag colours of a terminated policy.
            /// </summary>
            public static readonly NameTagColorSet INACTIVE_POLICY_TAG_COLOR_SET = new() { FillColor = Microsoft.Maui.Graphics.Color.FromArgb("#F1F1F1"), TextColor = Microsoft.Maui.Graphics.Color.FromArgb("#616365"), DarkModeColor = Microsoft.Maui.Graphics.Color.FromArgb("#979797") };
        }

        /// <summary>
        /// Notification type and sub type ids of the preferences.
        /// </summary>
        public static class NotificationSettings
        {
            /// <summary>
            /// Sub type ids of the agent's own new business notifications.
            /// </summary>
            public static readonly List<int> NB_OWN_SUB_ID_LIST = new() { 1, 2, 4, 5 };

            /// <summary>
            /// Sub type ids of the downline's new business notifications.
            /// </summary>
            public static readonly List<int> NB_DOWNLINE_SUB_ID_LIST = new() { 6, 7 };

            /// <summary>
            /// Sub type ids of the own life new business notifications that an agent must keep one channel of.
            /// </summary>
            public static readonly List<int> NB_OWN_LIFE_SUB_ID_LIST = new() { 4, 5 };

            /// <summary>
            /// Type ids of the client intelligence, new business and digest categories.
            /// </summary>
            public static readonly List<int> CI_NB_ID_LIST = new() { 1, -2, -1, 5 };

            /// <summary>
            /// Type ids of the summary digest categories.
            /// </summary>
            public static readonly List<int> DIGEST_ID_LIST = new() { -1, 5 };
        }

        /// <summary>
        /// Activity feed grouping.
        /// </summary>
        public static class CalendarGroup
        {
            /// <summary>
            /// Labels of the last three weeks, newest first.
            /// </summary>
            public static readonly List<string> WEEKLY_GROUP_LIST = new() { "Last Week", "2 Weeks Ago", "3 Weeks Ago" };
        }

        /// <summary>
        /// Product classes.
        /// </summary>
        public static class ProductClass
        {
            /// <summary>
            /// Gets the credit type filter of the incentive details, new each time so that selections do not carry over.
            /// </summary>
            public static List<ItemCell> CREDIT_TYPE_LIST => new() { new("Life"), new("Annuity"), new("PIP") };
        }

        /// <summary>
        /// Sign-in service keys.
        /// </summary>
        public static class WebService
        {
            /// <summary>
            /// The redirect address of the sign-in page.
            /// </summary>
            public const string AUTH0_REDIRECT_URI = "nordavo://callback";

            /// <summary>
            /// The name of the audience parameter.
            /// </summary>
            public const string AUDIENCE_KEY = "audience";

            /// <summary>
            /// The name of the authentication context parameter.
            /// </summary>
            public const string ACR_VALUE_KEY = "acr_values";
        }

        #endregion
    }

    /// <summary>
    /// Keys and values of the client details.
    /// </summary>
    public static class AppConstants
    {
        public const string RELATIONSHIP_WITH_MELLELIA = "Relationship with MELLELIA";
        public const string REGISTERED = "Registered";
        public const string EMAIL = "Email";
        public const string YES = "Yes";
        public const string NO = "No";
        public const string ZERO = "0";
        public const string OWNER_PARTY_ROLE = "Owner";
        public const string INSURED_PARTY_ROLE = "Insured";
        public const string ANNUITANT_PARTY_ROLE = "Annuitant";
    }

    /// <summary>
    /// Screen texts.
    /// </summary>
    public static class Strings
    {
        public const string INCENTIVES = "Incentives";
        public const string MARK_ALL_AS_READ = "Mark all as read";
        public const string MESSAGES = "Messages";
        public const string CLIENT_NAME_OR_POLICY_NO = "CLIENT NAME OR POLICY NUMBER";
        public const string DATE_RANGE = "DATE RANGE";
        public const string CREDIT_TYPE = "CREDIT TYPE";
    }

    /// <summary>
    /// Event ids of the things to do cards.
    /// </summary>
    public static class Events
    {
        public const int EVENT_CHECK_LIFE_INSURANCE_NEEDS = 241;
        public const int EVENT_ASK_ABOUT_MSA_GOALS = 242;
        public const int EVENT_VERIFY_DIRECT_DEPOSIT = 234;
        public const int EVENT_COMPLETE_ANNUITY_COURSE = 235;
        public const int EVENT_NEW_BUSINESS_FROM_THINGS_TODO = 232;
    }

    /// <summary>
    /// Event ids of the things to do cards that the activity log completes.
    /// </summary>
    public enum ActivityLogEvents
    {
        HelpTips = 231,
        NewBusiness = 232,
        PreferencesPageViewed = 233,
        CommissionStatement = 234,
        Learning = 235,
        Events = 236
    }

    /// <summary>
    /// User activity event ids.
    /// </summary>
    public enum UserActivityCodes
    {
        ViewTrainings = 301,
        TransferPolicySearchSuccessful = 302,
        ViewDownlineAgentsList = 303,
        SearchDownlineAgentsList = 304
    }

    /// <summary>
    /// User activity event ids.
    /// </summary>
    public static class UserActivityIds
    {
        public const int INBOX_MESSAGES_PAGE = 311;
        public const int INBOX_MESSAGE_ITEM = 312;
        public const int INBOX_MESSAGE_AS_READ = 313;
        public const int INCENTIVES_DETAILS = 314;
    }

    /// <summary>
    /// User activity log constants.
    /// </summary>
    public static class ULAConstant
    {
        /// <summary>
        /// User activity event ids, by what was done.
        /// </summary>
        public static class ActivityIDType
        {
            public const int InFormSectionExpanded = 256;
        }
    }

    /// <summary>
    /// User activity event ids.
    /// </summary>
    public static class UserActivityLogType
    {
        public const int NavigateToPage = 321;
        public const int MiscellaneousActivity = 322;
        public const int UPDATE_CONTACT_INFO_SUCCESSFUL = 323;
    }

    /// <summary>
    /// User activity event ids.
    /// </summary>
    public static class UserActivityType
    {
        public const int SWIPE_CAROUSEL_VIEW = 331;
        public const int Flipped = 332;
    }

    /// <summary>
    /// User activity event ids.
    /// </summary>
    public static class LogEvent
    {
        public const int NBPolicyTabFlip = 333;
    }

    /// <summary>
    /// User activity event ids.
    /// </summary>
    public static class LogCodesActionTypes
    {
        public const int ChangePasswordNext = 341;
        public const int PolicyClientActivity = 342;
    }

    /// <summary>
    /// User activity event ids.
    /// </summary>
    public enum UIControls
    {
        DocumentsClick = 351,
        GLIRCalculateClick = 352,
        GLIRInterestCreditedSearchClick = 353
    }

    /// <summary>
    /// User activity event ids.
    /// </summary>
    public enum UserEvents
    {
        Exception = 361
    }

    /// <summary>
    /// Formats of the services.
    /// </summary>
    public static class AWSConstants
    {
        public const string DATE_AS_IN_SERVICE = "yyyy-MM-dd";
    }

    /// <summary>
    /// Message identifiers.
    /// </summary>
    public static class NotificationString
    {
        public const string UNREAD_MESSAGE = "UNREAD_MESSAGE";
    }

    /// <summary>
    /// Alert texts.
    /// </summary>
    public static class AlertMessages
    {
        public const string OnStop = "We are sorry! Due to technical difficulties, we are unable to process your request at this time. Please try again later.";
    }

    /// <summary>
    /// Keys of the stored configuration items.
    /// </summary>
    public static class ConfigurationItem
    {
        public const string DISMISSED_MARKETTING_BANNER_DATE = "DISMISSED_MARKETTING_BANNER_DATE";
    }
}
