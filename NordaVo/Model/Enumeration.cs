/*
 * Holds the app's enumerations for tabs, keypad return keys, HTTP verbs, backend service calls,
 * network reachability, page names, cell and entry kinds, page transitions, login info kinds and
 * autofill hints. Apart from TransitionType, every enum numbers its members from zero in listed
 * order, so the first member is also the default value of a field of that type.
 */
namespace NordaVo.Model
{
    public enum CarouselViewTab
    {
        Commissions,
        Documents,
        NewBusiness,
        Transactions,
        Transfers
    }

    public enum KeypadReturnType
    {
        Next,
        Done,
        Go
    }

    /// <summary>
    /// Get = 0, Post = 1, Put = 2, so an uninitialised WebServiceRequestType reads as Get.
    /// </summary>
    public enum WebServiceRequestType
    {
        Get,
        Post,
        Put
    }

    /// <summary>
    /// Members are numbered implicitly from zero (AgentOverview = 0, AgentProfile = 1, and so on).
    /// Inserting a member anywhere but the end shifts every later value, so any numeric value
    /// already stored or sent would then map to a different member.
    /// </summary>
    public enum ServiceType
    {
        AgentOverview,
        AgentProfile,
        BlogCard,
        ChangePassword,
        CIActivityFeed,
        CISearchResults,
        ClientInfoList,
        ClientPaperlessPreference,
        ClientPolicyDetails,
        ClientPolicyDocuments,
        ClientPolicyDocumentTypes,
        ClientPolicyInterestCredited,
        ClientPolicyList,
        ClientPolicyPendingAllocations,
        ClientRegistrationStatus,
        Commissions,
        CommissionGrossDetails,
        CommissionDetailsSearch,
        CommissionCalendar,
        CommissionCalendarCompanyList,
        CommissionStatement,
        CommissionStatementCompanyList,
        DownlineAgentInfo,
        DownloadDocument,
        ForgotUsername,
        FpContact,
        FpSendCode,
        FpValidateCode,
        GLIRProjections,
        InboxMessages,
        InboxMessagesUpdate,
        Incentives,
        IncentiveDetails,
        IncentiveDetailsSearch,
        InforceCommissions,
        InforceCaseArchive,
        MailingPreferencesGet,
        MailingPreferencesPost,
        MfaContact,
        MfaSendCode,
        MfaValidateCode,
        M2MAccesssToken,
        NewBusinessCaseTracker,
        NewBusinessNewMessageCaseCount,
        NewBusinessPolicyDetails,
        NewBusinessPolicyDocuments,
        NewBusinessPolicyList,
        NewBusinessPolicyMessages,
        NewBusinessSearch,
        NewBusinessThirdPartyRequirementHistory,
        NewBusinessUnlockResend,
        NewBusinessUnreadStatus,
        NotificationPreferencesGet,
        NotificationPreferencesPost,
        OAuth,
        PolicyPromiseRequest,
        PolicyRole,
        PolicyTransactions,
        PolicyTransactionTypes,
        PreferenceAvailableCheck,
        RegisterForPushNotification,
        ResetPassword,
        SendNewMessage,
        SendNewMessageWithUpload,
        SendTransactionData,
        SendUserActivityData,
        SitecoreAppLevelConfiguration,
        SitecoreUserLevelConfiguration,
        SupportCallback,
        Training,
        TransferOriginReport,
        TransferPolicyDetails,
        TransferReport,
        TransferSearch,
        UpdateAgentProfile,
        UpdateBookmark,
        UploadDocuments,
        UserActivityData,
        UserActivityEvent,
        WritingAgents
    }

    /// <summary>
    /// An unset NetworkStatus is 0, which is NotReachable.
    /// </summary>
    public enum NetworkStatus
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaWiFiNetwork,
    }
    /// <summary>
    /// As with ServiceType, the numeric values follow the listed order, so new pages are safest
    /// appended at the end.
    /// </summary>
    public enum PageName
    {
        ChangePassword,
        ClientActivities,
        ClientDetails,
        ClientInformation,
        ClientIntelligence,
        ClientPolicyDetails,
        CommissionGrossDetails,
        Commissions,
        ContactInformation,
        ForgotPassword,
        ForgotUsername,
        Home,
        Inbox,
        IncentiveDetails,
        Incentives,
        Login,
        MailingPreferences,
        NewBusiness,
        NewBusinessPolicyDetails,
        NewBusinessRequirementHistory,
        PortalContent,
        Preferences,
        PreviewDocument,
        ResetPassword,
        ServiceForms,
        ShowPdf,
        Support,
        Training,
        TransferDetails,
        VideoPlayer,
        WebForms,
        WritingAgents
    }
    public enum ItemCellType
    {
        Category,
        QuickFilter,
        Search,
    }
    public enum CustomEntryType
    {
        Date,
        Password,
        Picker,
        Search,
        Text
    }

    /// <summary>
    /// None is pinned to -1, which makes Default = 0, Fade = 1 and so on up to SlideFromBottom = 7.
    /// As a result, default(TransitionType) is Default, not None.
    /// </summary>
    public enum TransitionType
    {
        None = -1,
        Default,
        Fade,
        Flip,
        Scale,
        SlideFromLeft,
        SlideFromRight,
        SlideFromTop,
        SlideFromBottom
    }
    public enum UserLoginInfoType
    {
        DeviceRegistration,
        Login
    }

    /// <summary>
    /// None is 0 and is therefore the value of an unset AutofillContentType.
    /// </summary>
    public enum AutofillContentType
    {
        None,
        Username,
        Password
    }
}
