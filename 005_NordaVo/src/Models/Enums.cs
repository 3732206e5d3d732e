namespace NordaVo.Models
{
    /// <summary>
    /// Declaration order sets the underlying values; reordering changes any stored or compared
    /// numbers.
    /// </summary>
    public enum AutofillContentType
    {
        None,
        Username,
        Password
    }

    public enum CarouselViewTab
    {
        Commissions,
        Documents,
        NewBusiness,
        Transactions,
        Transfers
    }

    public enum ContactType
    {
        Email,
        Mobile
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
    /// SQLite-net entities expose an int Id through this interface.
    /// </summary>
    public interface IEntityBase
    {
        int Id { get; set; }
    }

    public enum ItemCellType
    {
        Category,
        QuickFilter,
        Search,
    }

    public enum NetworkStatus
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaWiFiNetwork
    }

    /// <summary>
    /// Values are in alphabetical order; new names should be added at the end if the numbers are
    /// stored or sent anywhere.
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

    /// <summary>
    /// One entry per backend endpoint; the numeric values shift if entries are inserted or
    /// reordered.
    /// </summary>
    public enum ServiceType
    {
        AgentOverview,
        AgentProfile,
        BlogCard,
        ChangePassword,
        CIActivityFeed,
        CIHomeScreenData,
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
    /// HTTP verb that is used to send a service request.
    /// </summary>
    public enum WebServiceRequestType
    {
        Get,
        Post,
        Put
    }
}
