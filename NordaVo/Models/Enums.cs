/*
 * Declares the shared model enums and one entity interface. A member with no initializer takes the
 * previous member's value plus one, starting from zero, so most values here follow declaration
 * order. PageName and WebServiceRequestType also have alias members whose initializers name an
 * earlier member, which gives several names the same number. Code that compares, stores or
 * switches on these enums sees only the number, not the name.
 */
namespace NordaVo.Models
{
    /// <summary>
    /// Declaration order sets the underlying values; reordering changes any stored or compared
    /// numbers.
    /// </summary>
    public enum AutofillContentType
    {
        /// <summary>
        /// None is 0, so a field of this type that is never assigned reads as None.
        /// </summary>
        None,
        Username,
        Password
    }

    /// <summary>
    /// Tabs are numbered 0 to 4, from Commissions to Transfers, so a field left at its default
    /// selects Commissions.
    /// </summary>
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
        /// <summary>
        /// Email is 0, the default value, so an unset ContactType reads as Email rather than as no
        /// choice.
        /// </summary>
        Email,
        Mobile
    }

    public enum CustomEntryType
    {
        Date,
        Password,
        Picker,
        Search,
        Text,
        /// <summary>
        /// CompletePicker comes after the alphabetical run from Date to Text and takes the value 5;
        /// placing it at the end keeps Date to Text at 0 to 4.
        /// </summary>
        CompletePicker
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
        /// <summary>
        /// Category is 0, so it is the value of an unset cell type.
        /// </summary>
        Category,
        QuickFilter,
        Search,
        Options,
        MoreFilterCell
    }

    public enum NetworkStatus
    {
        /// <summary>
        /// NotReachable is 0, so an unassigned status reads as no network rather than as connected.
        /// </summary>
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
        /// <summary>
        /// Counting from ChangePassword at 0, WritingAgents is 31, and the pages below run from
        /// NewBusinessContactsPage at 32 to MSA at 36.
        /// </summary>
        WritingAgents,
        // Pages that the view models name and no view serves yet.
        NewBusinessContactsPage,
        PolicyNotFoundPage,
        NBPolicyNotFoundPage,
        BusinessProtection,
        MSA,
        // The other spellings of the same pages, as NavigationService and the view models name them.
        CHANGE_PASSWORD = ChangePassword, ChangePasswordPage = ChangePassword, SettingsChangePassword = ChangePassword,
        CLIENT_ACTIVITIES = ClientActivities,
        CLIENT_DETAILS = ClientDetails, ClientInformationDetails = ClientDetails,
        CLIENT_INFORMATION = ClientInformation,
        CLIENT_INTELLIGENCE = ClientIntelligence, ClientIntelligenceCategory = ClientIntelligence, ClientIntelligencePage = ClientIntelligence,
        CLIENT_POLICY_DETAILS = ClientPolicyDetails, PolicyDetailsClientView = ClientPolicyDetails, InforceSummaryPage = ClientPolicyDetails,
        COMMISSION_GROSS_DETAILS = CommissionGrossDetails, CommissionGrossDetailsPage = CommissionGrossDetails,
        COMMISSIONS = Commissions, CommissionsPage = Commissions,
        CONTACT_INFORMATION = ContactInformation, ContactInformationPage = ContactInformation, EditContactInformationPage = ContactInformation,
        FORGOT_PASSWORD = ForgotPassword, ForgotPasswordPage = ForgotPassword,
        FORGOT_USERNAME = ForgotUsername, ForgotUserNamePage = ForgotUsername, ForgotUsernamePage = ForgotUsername,
        HOME = Home,
        INBOX_MESSAGES = Inbox, InboxMessagesPage = Inbox, InboxPage = Inbox,
        INCENTIVE_DETAILS = IncentiveDetails, IncentiveDetailsPage = IncentiveDetails,
        INCENTIVES = Incentives, IncentivesPage = Incentives, Incentive = Incentives,
        LOGIN = Login,
        MAILING_PREFERENCES = MailingPreferences, PolicyDelivery = MailingPreferences, PolicyDeliveryPage = MailingPreferences,
        NEW_BUSINESS = NewBusiness, NewBusinessPage = NewBusiness, SearchPolicies = NewBusiness,
        /// <summary>
        /// All five names here resolve to NewBusinessPolicyDetails, so code keyed by the value
        /// cannot tell a messages page from a details page.
        /// </summary>
        NEW_BUSINESS_POLICY_DETAILS = NewBusinessPolicyDetails, NewBusinessPolicyDetailsPage = NewBusinessPolicyDetails, NBPolicyDetailsPage = NewBusinessPolicyDetails, NBMessagesPage = NewBusinessPolicyDetails, NewBizDetailsPage = NewBusinessPolicyDetails,
        NEW_BUSINESS_REQUIREMENT_HISTORY = NewBusinessRequirementHistory, NewBusinessRequirementStatusPage = NewBusinessRequirementHistory,
        PORTAL_CONTENT = PortalContent,
        PREFERENCES = Preferences,
        /// <summary>
        /// UploadRequirementPage and PreviewDocument share one value, so anything that picks a view
        /// by value shows the same page for both.
        /// </summary>
        PREVIEW_DOCUMENT = PreviewDocument, PreviewDocumentPage = PreviewDocument, UploadRequirementPage = PreviewDocument,
        RESET_PASSWORD = ResetPassword, ResetPasswordPage = ResetPassword,
        SERVICE_FORMS = ServiceForms, ServiceFormsPage = ServiceForms,
        SHOW_PDF = ShowPdf, ShowPdfPage = ShowPdf, DocumentViewPage = ShowPdf,
        SUPPORT = Support, SupportPage = Support,
        TRAINING = Training, TrainingListPage = Training,
        TRANSFER_DETAILS = TransferDetails, TransferDetailsPage = TransferDetails, NewBusinessTransferDetailsPage = TransferDetails,
        VIDEO_PLAYER = VideoPlayer, VideoPlayerPage = VideoPlayer,
        WEB_FORMS = WebForms, WebFormsPage = WebForms,
        /// <summary>
        /// A page added after this line with no initializer would take WritingAgents plus one,
        /// which is 32, and collide with NewBusinessContactsPage. New pages belong before the alias
        /// block or need an explicit value.
        /// </summary>
        WRITING_AGENTS_LIST = WritingAgents, WriritingAgentListPage = WritingAgents
    }

    /// <summary>
    /// One entry per backend endpoint; the numeric values shift if entries are inserted or
    /// reordered.
    /// </summary>
    public enum ServiceType
    {
        /// <summary>
        /// AgentOverview is 0. Counting on from there, WritingAgents is 80 and CiCaseListing below
        /// it is 81.
        /// </summary>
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
        /// <summary>
        /// Commissions is 16, while GetCommissions further down is 97. They are separate values, so
        /// a map keyed by one finds nothing for the other.
        /// </summary>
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
        WritingAgents,
        // The names the managers use.
        CiCaseListing,
        CiHpPageCount,
        CiSearch,
        CorrespondenceDocumentTypes,
        CorrespondenceDocuments,
        DeviceRegister,
        FetchGLIRProjections,
        FetchNewBusinessSearchResults,
        GetAgentProfile,
        GetCommissionCalendar,
        GetCommissionCalendarCompanyList,
        GetCommissionDetailsSearch,
        GetCommissionGrossDetails,
        GetCommissionStatement,
        GetCommissionStatementCompanyList,
        GetCommissions,
        GetDownlineAgentsCount,
        GetHomePageData,
        GetIncentives,
        GetInforceCaseArchive,
        GetMailingPreference,
        GetNBCaseTracker,
        GetNBCountWithNewMessages,
        GetNBMessages,
        GetNBPolicyDetails,
        GetNBPolicyDocuments,
        GetNBPolicyList,
        GetNBPolicyUnreadStatus,
        GetNBThirdPartyRequirementHistory,
        GetNewsFeed,
        GetPreferences,
        GetSitecoreAppConfiguration,
        GetTrainingEvents,
        GetTransferOriginsReport,
        GetTransferPolicyReport,
        GetTransferReport,
        GetTransferSearchResults,
        GetUserContacts,
        GetWritingAgentsList,
        InForcePolicyDetails,
        IncentivesCreditInfo,
        IncentivesSearchResults,
        InterestCredited,
        InvokeCallbackRequest,
        IsPreferenceAvailable,
        MELLELIA_APP_CLIENT_INFORMATION,
        MELLELIA_APP_CUSTOMER_POLICY_SEARCH,
        MELLELIA_CORE_SERVICE,
        MELLELIA_GET_PAPERLESS_PREFERENCE,
        MarkMessageAsRead,
        NBUnlockOrResendReqeust,
        PendingAllocation,
        PostNBMessage,
        PostNBMessageWithUpload,
        RequestPolicyPromise,
        RequestPolicyRole,
        TransactionTypes,
        UpdateMailingPreference,
        UpdatePreferences,
        /// <summary>
        /// UplineCommission is the last member, with the value 141; adding entries after it leaves
        /// every earlier value unchanged.
        /// </summary>
        UplineCommission
    }

    /// <summary>
    /// User activity event ids that the view models log by name.
    /// </summary>
    public enum UserActivityTypeEnum
    {
        /// <summary>
        /// Customer relations callback requested (support).
        /// </summary>
        crc = 305,
        /// <summary>
        /// File preview viewed (document upload preview).
        /// </summary>
        flpv = 306
    }

    /// <summary>
    /// HTTP verb that is used to send a service request.
    /// </summary>
    public enum WebServiceRequestType
    {
        /// <summary>
        /// Get is 0, so an unset request type means Get.
        /// </summary>
        Get,
        Post,
        Put,
        /// <summary>
        /// GET and POST are aliases of Get and Post and compare equal to them, so a switch cannot
        /// have separate cases for both spellings.
        /// </summary>
        GET = Get,
        POST = Post,
        PostWithString
    }
}
