/*
 * Drives the new-business policy details page. Init receives a policy summary from navigation.
 * FillPageData loads the overview (case tracker, delivery banner, policy details, requirement
 * history) and then either the messages tab or the contacts tab. Commands and message methods then
 * work on that loaded state: NBPolicyInfo, NBPolicyDetails, policyDeliveryInfo, the status lists
 * and the document fields, so they assume loading has run first. Two background tasks, one for
 * policy documents and one for third-party requirement history, write private fields off the UI
 * thread, and the banner menu is rebuilt once the documents task finishes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Media;
using Microsoft.Maui.Storage;
using NordaVo.Business;
using NordaVo.Models;
using NordaVo.Utilities;

namespace NordaVo.ViewModels
{
    /// <summary>
    /// A view-model class providing base UI level properties and functionalities to a page.
    /// Implements <see cref="NordaVo.ViewModels.BaseViewModel" />
    /// </summary>
    /// <seealso cref="NordaVo.ViewModels.BaseViewModel" />
    public class NewBusinessPolicyDetailsViewModel : BaseViewModel
    {
        #region Constants

        /// <summary>
        /// Keys and item texts for the banner and requirement menus. ExecuteNBActionCommand's
        /// switch matches against these same strings, so renaming a menu text also changes which
        /// case it reaches.
        /// </summary>
        private const string ACTIONS = "Actions";
        private const string CONTACT = "Contact";
        private const string DOCUMENTS = "Documents";
        private const string TRACK = "Track";
        /// <summary>
        /// Matched case-insensitively (via ToUpper) against
        /// policyDeliveryInfo.DerivedStatusDescription to decide whether the Unlock action applies.
        /// </summary>
        private const string LOCKED = "Locked";
        private const string RESEND = "Resend";
        /// <summary>
        /// Both UNLOCK and RESEND lead to UnlockOrResend, which chooses its branch from isLocked
        /// and isResend, not from which of the two was tapped.
        /// </summary>
        private const string UNLOCK = "Unlock";
        private const string ORDER_POLICY_PROMISE = "Order Policy Promise";
        private const string VIEW_POLICY_PROMISE = "View Policy Promise";
        private const string VIEW_POLICY_DOCUMENTS = "View Policy Documents";
        private const string DOWNLOAD_FORMS = "Download Form(s)";
        /// <summary>
        /// These two are delivery status values compared case-insensitively with
        /// DerivedStatusDescription, not menu texts. Either one enables the Resend menu item, but
        /// only RESEND_CLIENT can also put Resend on the banner button.
        /// </summary>
        private const string RESEND_CLIENT = "eDelivery with Client";
        private const string RESEND_AGENT = "eDelivery with Agent";
        /// <summary>
        /// Compared exactly (case-sensitive) with the PolicyStatus of the current eDelivery item,
        /// to choose between the two unlock success messages.
        /// </summary>
        private const string LOCKED_OUT_BY_AGENT = "Locked out by Agent";

        /// <summary>
        /// Popup texts chosen by UnlockOrResend from the service ResponseCode: 200 gives an unlock
        /// or resend success text, 204 gives the wait message, and any other code gives the generic
        /// failure.
        /// </summary>
        private const string UNLOCK_SUCCESS_TITLE = "eDelivery Unlocked Successfully";
        private const string UNLOCK_SUCCESS_AGENT_MESSAGE = "You will receive a new notification from DocuSign and can access the policy using your passcode.";
        private const string UNLOCK_SUCCESS_CUSTOMER_MESSAGE = "We have sent a new eDelivery notification. Please assist your client to complete DocuSign eDelivery.";
        private const string RESEND_SUCCESS_TITLE = "eDelivery Re-Sent Successfully";
        private const string RESEND_SUCCESS_CUSTOMER_MESSAGE = "We have sent a new eDelivery notification. Please assist your client to complete DocuSign eDelivery.";
        private const string RESEND_SUCCESS_AGENT_MESSAGE = "We have sent a new eDelivery email and you can access the policy using your passcode.";
        private const string RESEND_UNLOCK_GENERIC_FAILED_TITLE = "Action Failed";
        private const string RESEND_UNLOCK_FAILED_TITLE = "Too Many Attempts";
        private const string RESEND_UNLOCK_FAILED_GENERAL_CUSTOMER_MESSAGE = "We were unable to process your request. Please try again later.";
        private const string RESEND_UNLOCK_FAILED_TIME_MESSAGE = "Your request was already processed. Please wait 15 minutes before trying again.";

        /// <summary>
        /// Shown by UpdateUploadDocumentList: the single-file check uses 30 * 1024 * 1024 =
        /// 31,457,280 bytes, and the total check uses 100 * 1024 * 1024 = 104,857,600 bytes.
        /// </summary>
        private const string UPLOAD_LIMIT_SINGLE_FILE_ERROR = "Your file is a bit too large. Please choose a file that's 30MB or smaller.";
        private const string UPLOAD_LIMIT_MULTIPLE_FILE_ERROR = "Total attachments size cannot exceed 100MB.";

        /// <summary>
        /// Static menu shared by all instances. SetContextMenu hands out a Clone of it when the
        /// context is "Requirement", not the shared instance itself.
        /// </summary>
        private static readonly Dictionary<string, List<string>> requirementActionMenuList = new Dictionary<string, List<string>>() {
            {DOCUMENTS, new List<string>() {DOWNLOAD_FORMS} }
        };

        #endregion

        #region Properties Definitions

        #region Status

        /// <summary>
        /// Set by FillPageData when the navigation list carries more than the policy summary. It is
        /// checked at the end of loading to flip to the messages tab.
        /// </summary>
        private bool navigateToMessagesTab;
        /// <summary>
        /// Guards UpdateNewMessagesAsRead. It becomes true only when the background inbox update
        /// returns true, so a failed update allows another attempt.
        /// </summary>
        private bool unreadMessagesMarkedAsRead;
        /// <summary>
        /// Computed in FillNBDeliveryBanner. Both require the primary agent to be one of the
        /// logged-in profile's active agent numbers. They drive the banner button, the menu, and
        /// the branch UnlockOrResend takes, and a successful unlock or resend clears the matching
        /// flag.
        /// </summary>
        private bool isLocked;
        private bool isResend;

        /// <summary>
        /// Filled by SetAgentAddress and SetClientAddress when the Order Policy Promise panel
        /// opens. SetPolicyPromiseMessage copies one pair into SentToPerson and SelectedAddress,
        /// according to IsAgentSelected.
        /// </summary>
        private string agentname;
        private string agentAddressString;
        private string clientName;
        private string clientAddressString;

        /// <summary>
        /// URL opened in the in-app viewer when the Download Form(s) menu item is chosen.
        /// </summary>
        public string formsUrl;

        /// <summary>
        /// Handle to the background policy-documents fetch. SetBannerContextMenuList checks it to
        /// schedule a rebuild once the fetch completes.
        /// </summary>
        private Task nbPolicyDocumentsTask;
        /// <summary>
        /// Rebuilt from scratch on every SetBannerContextMenuList call. SetContextMenu publishes a
        /// clone of it to NBContextMenuList.
        /// </summary>
        private Dictionary<string, List<string>> bannerActionMenuList;

        /// <summary>
        /// First address of the agent profile and of the chosen client role. RequestPolicyPromise
        /// sends a Clone of whichever one is selected.
        /// </summary>
        private Address agentAddressObj;
        private Address clientAddressObj;

        /// <summary>
        /// DeliveryStatusDetails from the case tracker response. The banner flags, client role
        /// choice, unlock/resend request and policy promise request all read it, so those paths
        /// need the tracker to have loaded.
        /// </summary>
        private DeliveryDetails policyDeliveryInfo;
        private Role clientRoleInfo;
        /// <summary>
        /// Both written by the FetchNBPolicyDocuments continuation on a thread-pool thread. They
        /// stay at their previous values (null on first load) when the fetch fails or returns no
        /// documents.
        /// </summary>
        private Document policyPromiseDocument;

        /// <summary>
        /// Written by the background continuation in GetThirdPartyRequirementHistory, then read by
        /// CheckStatusHistoryAvailability and ViewRequirementStatusHistory.
        /// </summary>
        private List<NBThirdPartyRequirement> thirdpartyRequirementHistory;
        private List<Document> policyDocumentList;
        /// <summary>
        /// Raw message list from the last successful GetNBMessages call with items. Thread display
        /// and refresh look up parent messages in it by MessageId.
        /// </summary>
        private List<MessageDetails> nbMessageDetailsList;
        /// <summary>
        /// Categories fetched in FillMessagesTab. The primary list shows their Category texts, and
        /// FillSecondaryMessageCategoryList reads their SubCategories.
        /// </summary>
        private List<MessageCategory> newMessageCategoryList;

        private NBPolicySummary nbPolicyInfo;
        private bool setupCommunicationTab;
        public NBPolicySummary NBPolicyInfo { get => nbPolicyInfo; set => SetProperty(ref nbPolicyInfo, value); }
        public bool SetupCommunicationTab { get => setupCommunicationTab; set => SetProperty(ref setupCommunicationTab, value); }

        #endregion

        #region Case Tracker

        private bool isCaseTrackerLoading;
        private bool isCaseTrackerVisible;
        private bool isCaseTrackerExpanded;
        private List<NBLorveRousInfo> caseTrackerStatusList;
        private List<NBLorveRousInfo> eDeliveryStatusList;
        private bool isEDelivered;
        /// <summary>
        /// Reset to four placeholder colours at the start of each load. FillNewPolicyCaseTracker
        /// replaces them with NewBusinessHandler.GetStatusIndicatorColors once tracker data
        /// arrives.
        /// </summary>
        private List<Color> statusIconColorList;
        private int collapsedCardHeight;

        public bool IsCaseTrackerLoading { get => isCaseTrackerLoading; set => SetProperty(ref isCaseTrackerLoading, value); }
        public bool IsCaseTrackerVisible { get => isCaseTrackerVisible; set => SetProperty(ref isCaseTrackerVisible, value); }
        public bool IsCaseTrackerExpanded { get => isCaseTrackerExpanded; set => SetProperty(ref isCaseTrackerExpanded, value); }
        public List<NBLorveRousInfo> CaseTrackerStatusList { get => caseTrackerStatusList; set => SetProperty(ref caseTrackerStatusList, value); }
        public List<NBLorveRousInfo> EDeliveryStatusList { get => eDeliveryStatusList; set => SetProperty(ref eDeliveryStatusList, value); }
        public bool IsEDelivered { get => isEDelivered; set => SetProperty(ref isEDelivered, value); }
        public List<Color> StatusIconColorList { get => statusIconColorList; set => SetProperty(ref statusIconColorList, value); }
        public int CollapsedCardHeight { get => collapsedCardHeight; set => SetProperty(ref collapsedCardHeight, value); }

        #endregion

        #region Banner

        private string currentStatus;
        private string currentStatusIndex;
        private string currentStatusDescription;
        private bool isPolicyDelivered;
        private Color bannerColor;
        private Color bannerBorderColor;
        private FormattedString bannerDescription;
        private FormattedString bannerShortDescription;
        private FormattedString bannerAdditionalDescription;
        private string deliveryButtonText;
        /// <summary>
        /// Holds a clone of either the banner or the requirement menu, set by SetContextMenu. Keys
        /// are section headers and values are item texts.
        /// </summary>
        private Dictionary<string, List<string>> nbContextMenuList;
        private NBBannerDetails bannerDetails;
        /// <summary>
        /// True only when both the main and the additional banner descriptions have text.
        /// </summary>
        private bool hasAdditionalDescription;

        public string CurrentStatus { get => currentStatus; set => SetProperty(ref currentStatus, value); }
        public string CurrentStatusIndex { get => currentStatusIndex; set => SetProperty(ref currentStatusIndex, value); }
        public string CurrentStatusDescription { get => currentStatusDescription; set => SetProperty(ref currentStatusDescription, value); }
        public bool IsPolicyDelivered { get => isPolicyDelivered; set => SetProperty(ref isPolicyDelivered, value); }
        public Color BannerColor { get => bannerColor; set => SetProperty(ref bannerColor, value); }
        public Color BannerBorderColor { get => bannerBorderColor; set => SetProperty(ref bannerBorderColor, value); }
        public FormattedString BannerDescription { get => bannerDescription; set => SetProperty(ref bannerDescription, value); }
        public FormattedString BannerShortDescription { get => bannerShortDescription; set => SetProperty(ref bannerShortDescription, value); }
        public FormattedString BannerAdditionalDescription { get => bannerAdditionalDescription; set => SetProperty(ref bannerAdditionalDescription, value); }
        public string DeliveryButtonText { get => deliveryButtonText; set => SetProperty(ref deliveryButtonText, value); }
        public Dictionary<string, List<string>> NBContextMenuList { get => nbContextMenuList; set => SetProperty(ref nbContextMenuList, value); }
        public NBBannerDetails BannerDetails { get => bannerDetails; set => SetProperty(ref bannerDetails, value); }
        public bool HasAdditionalDescription { get => hasAdditionalDescription; set => SetProperty(ref hasAdditionalDescription, value); }

        #endregion

        #region Policy Details

        private NBPolicyDetailsResponse nbPolicyDetails;
        private Dictionary<string, string> applicationSummary;
        private bool isRateLockCardVisible;
        private bool hasTransferDetails;
        private bool hasOIRDetails;
        private bool hasActionsRequired;
        private bool hasActionsInProgress;
        private bool hasActionsCompleted;
        /// <summary>
        /// ShowHideCompletedActionItemsCommand sets this flag and HasActionsCompleted to opposite
        /// values.
        /// </summary>
        private bool isCompletedActionsVisible;

        public NBPolicyDetailsResponse NBPolicyDetails { get => nbPolicyDetails; set => SetProperty(ref nbPolicyDetails, value); }
        public Dictionary<string, string> ApplicationSummary { get => applicationSummary; set => SetProperty(ref applicationSummary, value); }
        public bool IsRateLockCardVisible { get => isRateLockCardVisible; set => SetProperty(ref isRateLockCardVisible, value); }
        public bool HasTransferDetails { get => hasTransferDetails; set => SetProperty(ref hasTransferDetails, value); }
        public bool HasOIRDetails { get => hasOIRDetails; set => SetProperty(ref hasOIRDetails, value); }
        public bool HasActionsRequired { get => hasActionsRequired; set => SetProperty(ref hasActionsRequired, value); }
        public bool HasActionsInProgress { get => hasActionsInProgress; set => SetProperty(ref hasActionsInProgress, value); }
        public bool HasActionsCompleted { get => hasActionsCompleted; set => SetProperty(ref hasActionsCompleted, value); }
        public bool IsCompletedActionsVisible { get => isCompletedActionsVisible; set => SetProperty(ref isCompletedActionsVisible, value); }

        #endregion

        #region Contacts

        private bool isContactsAvailable;
        private bool isContactSeparatorVisible;
        private List<string> contactTopicList;
        private string contactTopic;
        private string contactTopicError;

        public bool IsContactsAvailable { get => isContactsAvailable; set => SetProperty(ref isContactsAvailable, value); }
        public bool IsContactSeparatorVisible { get => isContactSeparatorVisible; set => SetProperty(ref isContactSeparatorVisible, value); }
        public List<string> ContactTopicList { get => contactTopicList; set => SetProperty(ref contactTopicList, value); }
        public string ContactTopic { get => contactTopic; set => SetProperty(ref contactTopic, value); }
        public string ContactTopicError { get => contactTopicError; set => SetProperty(ref contactTopicError, value); }

        #endregion

        #region Policy Promise

        private bool isAgentAddressAvailable;
        private bool isClientAddressAvailable;
        private bool isNoDeliveryAddressAvailable;
        private string agentAddress;
        private string clientAddress;
        /// <summary>
        /// Chooses the recipient of a policy promise order. It starts true whenever the agent
        /// address is valid, and the address selection command can change it.
        /// </summary>
        private bool isAgentSelected;
        private string policyPromiseMessage;
        /// <summary>
        /// Set true after any handled menu action and back to false in the finally block, so
        /// bindings see a short true-then-false change.
        /// </summary>
        private bool dismissContextMenu;
        private bool isPolicyPromiseRequested;
        private string policyPromiseStatus;
        private string policyPromiseStatusDescription;
        private string policyPromiseRequestedDate;
        private string sentToPerson;
        private string selectedAddress;
        private bool isPolicyPromiseStatusPopupVisible;

        public bool IsAgentAddressAvailable { get => isAgentAddressAvailable; set => SetProperty(ref isAgentAddressAvailable, value); }
        public bool IsClientAddressAvailable { get => isClientAddressAvailable; set => SetProperty(ref isClientAddressAvailable, value); }
        public bool IsNoDeliveryAddressAvailable { get => isNoDeliveryAddressAvailable; set => SetProperty(ref isNoDeliveryAddressAvailable, value); }
        public string AgentAddress { get => agentAddress; set => SetProperty(ref agentAddress, value); }
        public string ClientAddress { get => clientAddress; set => SetProperty(ref clientAddress, value); }
        public bool IsAgentSelected { get => isAgentSelected; set => SetProperty(ref isAgentSelected, value); }
        public string PolicyPromiseMessage { get => policyPromiseMessage; set => SetProperty(ref policyPromiseMessage, value); }
        public bool DismissContextMenu { get => dismissContextMenu; set => SetProperty(ref dismissContextMenu, value); }
        public bool IsPolicyPromiseRequested { get => isPolicyPromiseRequested; set => SetProperty(ref isPolicyPromiseRequested, value); }
        public string PolicyPromiseStatus { get => policyPromiseStatus; set => SetProperty(ref policyPromiseStatus, value); }
        public string PolicyPromiseStatusDescription { get => policyPromiseStatusDescription; set => SetProperty(ref policyPromiseStatusDescription, value); }
        public string PolicyPromiseRequestedDate { get => policyPromiseRequestedDate; set => SetProperty(ref policyPromiseRequestedDate, value); }
        public string SentToPerson { get => sentToPerson; set => SetProperty(ref sentToPerson, value); }
        public string SelectedAddress { get => selectedAddress; set => SetProperty(ref selectedAddress, value); }

        public bool IsPolicyPromiseStatusPopupVisible
        {
            get => isPolicyPromiseStatusPopupVisible;
            set
            {
                // Every popup property in this class also writes the base DisplayPopup flag with
                // the same value, so opening or closing any of them sets that shared flag to
                // match.
                SetProperty(ref isPolicyPromiseStatusPopupVisible, value);
                DisplayPopup = value;
            }
        }

        #endregion

        #region Messages

        private bool isPolicyPromiseOrderDetailsVisible;
        private bool isCommunicationAllowed;
        private bool isUploadAllowed;
        private bool isRequirementReply;
        private ObservableCollection<DocumentInfo> uploadDocumentList;
        private double uploadDocumentListHeight;
        private bool isNBPolicyUploadDetailsVisible;
        private bool isNBNewMessageLayoutVisible;
        private ObservableCollection<MessageDetails> nbMessageList;
        private bool hasReadMessages;
        private ObservableCollection<MessageDetails> unreadNBMessageList;
        private bool hasUnreadMessages;
        private bool hasReadAndUnreadMessages;
        private ObservableCollection<MessageDetails> selectedMessageThread;
        private bool isNBPolicyMessageThreadVisible;
        private List<string> nbMessageCategoryList;
        private bool isPrimaryMessageCategory;
        private string selectedPrimaryMessageCategory;
        private string selectedMessageCategory;
        private NBPolicyRequirement selectedRequirementItem;
        private string messageEntryText;
        private string messageEntryPlaceholder;
        private bool scrollToEnd;
        private bool isMessageEntryFocused;
        private bool flipToMessagesTab;
        private bool isNBPolicyUploadErrorPopupVisible;

        public bool IsPolicyPromiseOrderDetailsVisible { get => isPolicyPromiseOrderDetailsVisible; set => SetProperty(ref isPolicyPromiseOrderDetailsVisible, value); }
        public bool IsCommunicationAllowed { get => isCommunicationAllowed; set => SetProperty(ref isCommunicationAllowed, value); }
        public bool IsUploadAllowed { get => isUploadAllowed; set => SetProperty(ref isUploadAllowed, value); }
        public bool IsRequirementReply { get => isRequirementReply; set => SetProperty(ref isRequirementReply, value); }
        public ObservableCollection<DocumentInfo> UploadDocumentList { get => uploadDocumentList; set => SetProperty(ref uploadDocumentList, value); }
        public double UploadDocumentListHeight { get => uploadDocumentListHeight; set => SetProperty(ref uploadDocumentListHeight, value); }
        public bool IsNBPolicyUploadDetailsVisible { get => isNBPolicyUploadDetailsVisible; set => SetProperty(ref isNBPolicyUploadDetailsVisible, value); }
        public bool IsNBNewMessageLayoutVisible { get => isNBNewMessageLayoutVisible; set => SetProperty(ref isNBNewMessageLayoutVisible, value); }
        public ObservableCollection<MessageDetails> NBMessageList { get => nbMessageList; set => SetProperty(ref nbMessageList, value); }
        public bool HasReadMessages { get => hasReadMessages; set => SetProperty(ref hasReadMessages, value); }
        public ObservableCollection<MessageDetails> UnreadNBMessageList { get => unreadNBMessageList; set => SetProperty(ref unreadNBMessageList, value); }
        public bool HasUnreadMessages { get => hasUnreadMessages; set => SetProperty(ref hasUnreadMessages, value); }
        public bool HasReadAndUnreadMessages { get => hasReadAndUnreadMessages; set => SetProperty(ref hasReadAndUnreadMessages, value); }
        public ObservableCollection<MessageDetails> SelectedMessageThread { get => selectedMessageThread; set => SetProperty(ref selectedMessageThread, value); }
        public bool IsNBPolicyMessageThreadVisible { get => isNBPolicyMessageThreadVisible; set => SetProperty(ref isNBPolicyMessageThreadVisible, value); }
        public List<string> NBMessageCategoryList { get => nbMessageCategoryList; set => SetProperty(ref nbMessageCategoryList, value); }
        public bool IsPrimaryMessageCategory { get => isPrimaryMessageCategory; set => SetProperty(ref isPrimaryMessageCategory, value); }
        public string SelectedPrimaryMessageCategory { get => selectedPrimaryMessageCategory; set => SetProperty(ref selectedPrimaryMessageCategory, value); }
        public string SelectedMessageCategory { get => selectedMessageCategory; set => SetProperty(ref selectedMessageCategory, value); }
        public NBPolicyRequirement SelectedRequirementItem { get => selectedRequirementItem; set => SetProperty(ref selectedRequirementItem, value); }
        /// <summary>
        /// Any change to the message text, including the resets in FillMessagesTab and
        /// RefreshSelectedMessageThread, also clears ErrorText, so a validation message disappears
        /// as soon as the user edits.
        /// </summary>
        public string MessageEntryText { get => messageEntryText; set { SetProperty(ref messageEntryText, value); ErrorText = string.Empty; } }
        public string MessageEntryPlaceholder { get => messageEntryPlaceholder; set => SetProperty(ref messageEntryPlaceholder, value); }
        public bool ScrollToEnd { get => scrollToEnd; set => SetProperty(ref scrollToEnd, value); }
        public bool IsMessageEntryFocused { get => isMessageEntryFocused; set => SetProperty(ref isMessageEntryFocused, value); }
        public bool FlipToMessagesTab { get => flipToMessagesTab; set => SetProperty(ref flipToMessagesTab, value); }

        public bool IsNBPolicyUploadErrorPopupVisible
        {
            get => isNBPolicyUploadErrorPopupVisible;
            set
            {
                SetProperty(ref isNBPolicyUploadErrorPopupVisible, value);
                DisplayPopup = value;
            }
        }

        #endregion

        #region Unlock/Resend

        private string unlockResendImageSource;
        private string unlockResendTitle;
        private string unlockResendMessage;
        /// <summary>
        /// Backs SentEmail, which holds the whole "Sent to: ..." label (or empty), not the bare
        /// address.
        /// </summary>
        private string email;
        private bool isUnlockResendPopupVisible;

        public string UnlockResendImageSource { get => unlockResendImageSource; set => SetProperty(ref unlockResendImageSource, value); }
        public string UnlockResendTitle { get => unlockResendTitle; set => SetProperty(ref unlockResendTitle, value); }
        public string UnlockResendMessage { get => unlockResendMessage; set => SetProperty(ref unlockResendMessage, value); }
        public string SentEmail { get => email; set => SetProperty(ref email, value); }

        public bool IsUnlockResendPopupVisible
        {
            get => isUnlockResendPopupVisible;
            set
            {
                SetProperty(ref isUnlockResendPopupVisible, value);
                DisplayPopup = value;
            }
        }

        #endregion

        #region Services

        private IAppPermissionService appPermissionHandler;

        /// <summary>
        /// Resolved from DependencyProvider on first access and cached in the field after that.
        /// </summary>
        private IAppPermissionService AppPermissionHandler => appPermissionHandler ?? (appPermissionHandler = DependencyProvider.Instance.GetInstance<IAppPermissionService>());

        #endregion

        #endregion

        #region Commands

        /// <summary>
        /// Each command is created lazily on the first read of its property and reused afterwards.
        /// </summary>
        private ICommand nbActionCommand;
        private ICommand policyPromiseAddressSelectedCommand;
        private ICommand viewPolicyPromiseStatusCommand;
        private ICommand closePolicyPromiseStatusPopupCommand;
        private ICommand caseTrackerExpandCollapseCommand;
        private ICommand viewTransferDetailsCommand;
        private ICommand showHideCompletedActionItemsCommand;
        private ICommand retryUploadCommand;

        #endregion

        #region Overrides

        /// <summary>
        /// Initialize the view model with values and object sent by the navigation call.
        /// </summary>
        /// <param name="args">Variable set of parameter data sent by the page navigation call.</param>
        public override async void Init(params object[] args)
        {
            // Any exception during setup or the first load is logged and swallowed, so the page
            // stays open with whatever state was set before the failure.
            try
            {
                base.Init(args);
                // Set before validating args, so even an invalid navigation call leaves a back
                // button.
                HasBackNavigation = true;

                // Expects args[0] to be a List<object> whose first item is an NBPolicySummary
                // (FillPageData casts it). Any further items in that list request the messages
                // tab.
                if (!args.HasValidItem(true) || !(args[0] is List<object>))
                {
                    //Invalid navigation call
                    return;
                }

                await FillPageData((List<object>)args[0]);

                //Refresh Details page on Messaging Availability Features
                if (NBPolicyInfo.IsResonantPolicy)
                {
                    // WeakReferenceMessenger throws when the same recipient registers twice for
                    // one message type, so this removes every registration the instance holds
                    // before adding the two handlers. It lets Init run again on the same view
                    // model.
                    WeakReferenceMessenger.Default.UnregisterAll(this);
                    WeakReferenceMessenger.Default.Register<ObjectCollectionValueChangedMessage>(this, async (r, m) =>
                    {
                        // A reload message is acted on only when its first item is a policy
                        // summary whose number differs from the one in PageTitle. A reload for the
                        // policy already shown is ignored.
                        if (m.Identifier == "RELOAD_NB_POLICY")
                        {
                            List<object> args = m.Value;
                            if (args != null && PageTitle != ((NBPolicySummary)args[0]).PolicyNumber)
                            {
                                await FillPageData(args);
                            }
                        }
                    });

                    WeakReferenceMessenger.Default.Register<StringValueChangedMessage>(this, async (r, m) =>
                    {
                        if (m.Identifier == "UPLOAD_DOCUMENT")
                        {
                            // Waits 500 ms, then resolves the PDF location for the message value
                            // and adds it as an attachment through the same size checks as picked
                            // files.
                            await Task.Delay(500);

                            string result = PlatformHelper.GetPdfFileLocation(m.Value);
                            UpdateUploadDocumentList(m.Value, result);
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
        }

        /// <summary>
        /// Triggered when the app appears on the screen.
        /// </summary>
        public override void OnAppearing()
        {
            base.OnAppearing();
            // Marks this page as current in the navigator each time it appears and logs the screen
            // view to analytics.
            Navigator.CurrentPage = PageName.NewBusinessPolicyDetailsPage;
            AnalyticsHelper.LogScreenToGoogleAnalytics("New_Business_Policy_Details");
        }

        #endregion

        #region Methods - Tab Details Filling

        /// <summary>
        /// Resets every section flag, loads the overview, then loads the messages tab for Resonant
        /// policies or the contacts tab otherwise. The finally block always turns all loading
        /// indicators off, even when a step throws.
        /// </summary>
        private async Task FillPageData(List<object> args)
        {
            try
            {
                IsCardsLoading = Animate = IsCaseTrackerLoading = true; //Start Progress View
                // Requirement and transfer sections start as present and completed/in-progress
                // start as absent. FillPolicyDetails replaces these values, and if that call fails
                // the defaults remain.
                HasActionsRequired = HasTransferDetails = true;
                HasActionsCompleted = IsCompletedActionsVisible = IsEDelivered = HasActionsInProgress = false;
                IsContactSeparatorVisible = IsContactsAvailable = true;
                HasUnreadMessages = HasReadMessages = false;
                // Four identical placeholder colours, shown until the case tracker returns the
                // real indicator colours.
                StatusIconColorList = new List<Color>(4) { Color.FromArgb("#D4D8E1"), Color.FromArgb("#D4D8E1"), Color.FromArgb("#D4D8E1"), Color.FromArgb("#D4D8E1") };

                //Read policy info and Policy owner information
                NBPolicyInfo = (NBPolicySummary)args[0];
                // For example, a list of [summary, anything] sets the flag, while [summary] alone
                // does not. The flag is never cleared here, so one navigation of this kind keeps
                // later reloads flipping to messages.
                if (args.Count > 1)
                {
                    navigateToMessagesTab = true;
                }

                PageTitle = NBPolicyInfo.PolicyNumber;
                SetupCommunicationTab = true;
                // The tracker is hidden for informal cases (Informal == "Y") and for status codes
                // in CASE_TRACKER_RESTRICTED_STATUS_LIST. FillNewPolicyCaseTracker returns at once
                // when this is false.
                IsCaseTrackerVisible = NBPolicyInfo.Informal != "Y" && !Constants.UI.CASE_TRACKER_RESTRICTED_STATUS_LIST.Contains(NBPolicyInfo.StatusCode);

                // Must run first: both tabs read NBPolicyDetails, and the messages tab reads the
                // Has* action flags, all of which are set by the overview load.
                await FillOverviewTab();
                IsCardsLoading = Animate = IsCaseTrackerLoading = false;
                // The card skeletons stop here and a general loading indicator covers the slower
                // tab load that follows.
                IsLoading = true;
                //Fill Messages tab for Resonant Policies
                if (NBPolicyInfo.IsResonantPolicy)
                {
                    await FillMessagesTab();
                }
                else
                {
                    FillCaseCommunicationTab();
                }

                //Open messages tab, when the app is navigated from My Inbox
                if (navigateToMessagesTab)
                {
                    // Raised after both tabs are filled, so the messages tab is populated when the
                    // view switches to it.
                    FlipToMessagesTab = true;
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
            finally
            {
                IsCardsLoading = Animate = IsCaseTrackerLoading = IsLoading = false; //End Progress View
            }
        }

        #region Overview Tab

        /// <summary>
        /// Order matters: the case tracker sets the banner and starts the document fetch,
        /// FillPolicyDetails sets NBPolicyDetails, and the requirement history check needs
        /// NBPolicyDetails and the Has* flags from that step.
        /// </summary>
        private async Task FillOverviewTab()
        {
            await FillNewPolicyCaseTracker();
            await FillPolicyDetails();
            GetThirdPartyRequirementHistory();
        }

        private async Task FillNewPolicyCaseTracker()
        {
            // Skips the service call entirely for policies whose tracker is hidden, so banner,
            // delivery info and eDelivery lists stay unset for them.
            if (!IsCaseTrackerVisible)
            {
                return;
            }

            try
            {
                //Get NB Case Status Tracker details
                string lobIndicator = NBPolicyInfo.LineOfBusiness == "I" ? "NBN" : "NBU";
                var serviceResponse = await NewBusinessHandler.GetNBCaseTracker(NBPolicyInfo.PolicyNumber, lobIndicator, NBPolicyInfo.StatusCode);
                // Any failed call, empty result or empty stage list hides the tracker and returns
                // before the banner is filled. The document fetch is then never started for this
                // load.
                if (!HandleServiceCallErrors(serviceResponse, true) || !serviceResponse.IsSuccess
                    || serviceResponse.Result == null || !serviceResponse.Result.CaseTrackerStatusDetails.HasValidItem())
                {
                    IsCaseTrackerVisible = false;
                    return;
                }

                // Starts the documents request without awaiting it, so it runs while the banner is
                // being prepared. SetBannerContextMenuList builds its menu again once this task
                // has finished.
                FetchNBPolicyDocuments();
                BannerDetails = serviceResponse.Result.DeliveryBannerDetails;
                CaseTrackerStatusList = serviceResponse.Result.CaseTrackerStatusDetails;
                policyDeliveryInfo = serviceResponse.Result.DeliveryStatusDetails;
                EDeliveryStatusList = serviceResponse.Result.DeliveryStatusDetails.EDeliveryStatusDetails;
                PolicyPromiseDetails policyPromiseDetails = serviceResponse.Result.DeliveryStatusDetails.PolicyPromiseDetails;
                // A policy promise counts as requested only when details exist and OrderId is
                // positive. An OrderId of 0 keeps Order Policy Promise available on the banner.
                IsPolicyPromiseRequested = policyPromiseDetails != null && policyPromiseDetails.OrderId > 0;
                if (IsPolicyPromiseRequested)
                {
                    SetPolicyPromiseStatus(policyPromiseDetails);
                }

                // eDelivery applies only when the delivery details carry eDelivery stages. Many
                // later checks use this flag to decide whether the eDelivery list is consulted at
                // all.
                IsEDelivered = EDeliveryStatusList.HasValidItem();
                NBLorveRousInfo currentStatusDetails;
                // While the case is not fully complete, the current status is the last item
                // flagged IsCurrentStatus. The eDelivery list is preferred whenever one of its
                // items carries the flag; otherwise the tracker list is used.
                if (!IsCaseSucceeded)
                {
                    currentStatusDetails = IsEDelivered && EDeliveryStatusList.Any(item => item.IsCurrentStatus)
                                        ? EDeliveryStatusList.LastOrDefault(item => item.IsCurrentStatus)
                                        : CaseTrackerStatusList.LastOrDefault(item => item.IsCurrentStatus);
                }
                else
                {
                    // Once every stage is complete, the last stage is shown: the last eDelivery
                    // item when eDelivery applies, otherwise the last tracker item.
                    currentStatusDetails = IsEDelivered ? EDeliveryStatusList.LastOrDefault() : CaseTrackerStatusList.LastOrDefault();
                }

                CurrentStatus = currentStatusDetails.PolicyStatus;
                CurrentStatusIndex = currentStatusDetails.TrackerStageIndex;
                CurrentStatusDescription = GetCurrentStatusDescription();
                // Indicator colours are computed from both lists together, after the current
                // status has been chosen.
                StatusIconColorList = NewBusinessHandler.GetStatusIndicatorColors(CaseTrackerStatusList, EDeliveryStatusList);
                // Runs last because the banner reads IsEDelivered, IsPolicyPromiseRequested,
                // BannerDetails and policyDeliveryInfo, all set above.
                FillNBDeliveryBanner();
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
            finally
            {
                // Always clears the tracker spinner, including after an early return or an
                // exception.
                IsCaseTrackerLoading = false;
            }
        }

        /// <summary>
        /// Checks run in order, so a fully completed eDelivery reports "eDelivery Complete" even
        /// when a tracker stage is rejected. A rejection yields an empty description, and a case
        /// that is neither rejected nor fully complete reads "In Process".
        /// </summary>
        private string GetCurrentStatusDescription()
        {
            if (IsEDelivered && EDeliveryStatusList.All(Item => Item.IsCompleted))
            {
                return "eDelivery Complete";
            }
            else if (IsPolicyRejected)
            {
                return string.Empty;
            }
            else if (!IsCaseSucceeded)
            {
                return "In Process";
            }
            else
            {
                return "Complete";
            }
        }

        private void FetchNBPolicyDocuments()
        {
            // The continuation runs on a thread-pool thread, not the UI thread. It only writes
            // private fields; the banner menu reads them once this task has finished.
            nbPolicyDocumentsTask = Task.Factory
                    .StartNew(() => NewBusinessHandler.GetNBPolicyDocuments(NBPolicyInfo.PolicyNumber, "").Result)
                    .ContinueWith((serviceResponse) =>
                    {
                        ServiceResponse<CorrespondenceDocs> response = serviceResponse.Result;
                        // A service error or an empty document set leaves policyPromiseDocument
                        // and policyDocumentList unchanged. The menu then drops the matching View
                        // items.
                        if (!HandleServiceCallErrors(response, true, true))
                        {
                            return;
                        }

                        if (!response.Result.Documents.HasValidItem(checkForNull: true))
                        {
                            return;
                        }

                        // Picks the first folder whose title is "POLICY" in any case and that has
                        // documents. With no such folder both fields below come from an empty
                        // list.
                        DocumentRoot policyFolder = response.Result.Documents.FirstOrDefault(item => item.Title?.ToUpper() == "POLICY" && item.Docs.HasValidItem(checkForNull: true));
                        List<Document> policyLetters = policyFolder?.Docs ?? new List<Document>();
                        // The document typed exactly "POLICY PROMISE" becomes the promise
                        // document, and every other document in the folder becomes a policy
                        // document. With two promise documents, the first is kept and the second
                        // is dropped from both.
                        policyPromiseDocument = policyLetters.FirstOrDefault(item => item.DocumentType == "POLICY PROMISE");
                        policyDocumentList = policyLetters.Where(item => item.DocumentType != "POLICY PROMISE").ToList();
                    });
        }

        private void FillNBDeliveryBanner()
        {
            // The banner appears only when eDelivery stages exist or a shipment tracking number is
            // present. Otherwise all banner fields and flags keep their earlier values.
            IsPolicyDelivered = IsEDelivered || !string.IsNullOrWhiteSpace(NBPolicyInfo.FedexTrackingNo);
            if (!IsPolicyDelivered)
            {
                return;
            }

            // NotificationType "Error" selects the error fill and border colours; any other value,
            // including null, selects the success pair.
            BannerColor = Color.FromArgb(BannerDetails.NotificationType == "Error" ? "#F6CCD1" : "#EBF5EA");
            BannerBorderColor = Color.FromArgb(BannerDetails.NotificationType == "Error" ? "#CA454A" : "#3D9B35");
            // Each text is formatted with the same DescriptionMetaData. The main and additional
            // texts use size 14 and the short text uses size 12, each with its own text colour.
            BannerDescription = BannerDetails.Description.GetFormattedText(BannerDetails.DescriptionMetaData, 14, "#3F403C");
            BannerShortDescription = BannerDetails.ShortDescription.GetFormattedText(BannerDetails.DescriptionMetaData, 12, "#616365");
            BannerAdditionalDescription = BannerDetails.AdditonalDescription.GetFormattedText(BannerDetails.DescriptionMetaData, 14, "#3F403C");
            HasAdditionalDescription = !string.IsNullOrWhiteSpace(BannerDetails.Description) && !string.IsNullOrWhiteSpace(BannerDetails.AdditonalDescription);

            //Set action buttons and context menu items
            isLocked = policyDeliveryInfo.DerivedStatusDescription?.ToUpper() == LOCKED.ToUpper()
                        && BusinessFacade.Instance.AgentProfile.ActiveAgentNumbers.Contains(policyDeliveryInfo.PrimaryAgentNumber);
            // Resend applies for either the agent or the client eDelivery status, under the same
            // primary-agent condition.
            isResend = (policyDeliveryInfo.DerivedStatusDescription?.ToUpper() == RESEND_AGENT.ToUpper() || policyDeliveryInfo.DerivedStatusDescription?.ToUpper() == RESEND_CLIENT.ToUpper())
                        && BusinessFacade.Instance.AgentProfile.ActiveAgentNumbers.Contains(policyDeliveryInfo.PrimaryAgentNumber);
            // Computed after both flags, since the button text depends on them.
            DeliveryButtonText = SetBannerActionButtonText();
            SetBannerContextMenuList();
        }

        /// <summary>
        /// Returns the first matching label in priority order: Unlock, Resend (client resend only),
        /// Contact when any stage is rejected, Order Policy Promise when eDelivered and not yet
        /// ordered, Track when a tracking number exists, and otherwise an empty string.
        /// </summary>
        private string SetBannerActionButtonText()
        {
            if (isLocked)
            {
                return UNLOCK;
            }

            // An agent-side resend gives no button; Resend is then offered only in the menu. For
            // example, DerivedStatusDescription "eDelivery with Agent" with a matching agent sets
            // isResend but skips this branch.
            if (isResend && policyDeliveryInfo.DerivedStatusDescription?.ToUpper() != RESEND_AGENT.ToUpper())
            {
                return RESEND;
            }

            if (IsCaseFailed)
            {
                return CONTACT;
            }

            if (IsEDelivered && !IsPolicyPromiseRequested)
            {
                return ORDER_POLICY_PROMISE;
            }

            if (!string.IsNullOrWhiteSpace(NBPolicyInfo.FedexTrackingNo))
            {
                return TRACK;
            }

            return string.Empty;
        }

        private void SetBannerContextMenuList()
        {
            // While the background document fetch runs, the menu is built again on the main
            // thread once it has finished, so that policyPromiseDocument and policyDocumentList
            // are set by then. Without that, View Policy Promise could stay removed only because
            // the fetch had not finished yet.
            if (nbPolicyDocumentsTask is not null && !nbPolicyDocumentsTask.IsCompleted)
            {
                // The rebuild is scheduled on the main thread for after the fetch, but this call
                // still builds the menu now from whatever the fields hold.
                nbPolicyDocumentsTask.ContinueWith(_ => MainThread.BeginInvokeOnMainThread(SetBannerContextMenuList));
            }

            // Starts with every item and removes those that do not apply, so the order of items
            // left is the order written here.
            bannerActionMenuList = new Dictionary<string, List<string>>() {
                { ACTIONS, new List<string>() { ORDER_POLICY_PROMISE, TRACK, CONTACT, UNLOCK, RESEND } },
                { DOCUMENTS, new List<string>() { VIEW_POLICY_DOCUMENTS, VIEW_POLICY_PROMISE } }
            };

            // Ordering a policy promise needs eDelivery that is not rejected and no existing
            // order.
            if (!IsEDelivered || IsEDeliveryRejected || IsPolicyPromiseRequested)
            {
                bannerActionMenuList[ACTIONS].Remove(ORDER_POLICY_PROMISE);
            }

            if (string.IsNullOrWhiteSpace(NBPolicyInfo.FedexTrackingNo))
            {
                bannerActionMenuList[ACTIONS].Remove(TRACK);
            }

            // Unlock and Resend stay only when FillNBDeliveryBanner, or a later successful action,
            // left the matching flag set.
            if (!isLocked)
            {
                bannerActionMenuList[ACTIONS].Remove(UNLOCK);
            }

            if (!isResend)
            {
                bannerActionMenuList[ACTIONS].Remove(RESEND);
            }

            if (!policyDocumentList.HasValidItem())
            {
                bannerActionMenuList[DOCUMENTS].Remove(VIEW_POLICY_DOCUMENTS);
            }

            // The promise document is offered only for eDelivered policies, even if a promise
            // document was fetched.
            if (!IsEDelivered || policyPromiseDocument is null)
            {
                bannerActionMenuList[DOCUMENTS].Remove(VIEW_POLICY_PROMISE);
            }

            // An empty Documents section is dropped entirely. The Actions section is always kept,
            // even when every item was removed.
            if (bannerActionMenuList[DOCUMENTS].Count == 0)
            {
                bannerActionMenuList.Remove(DOCUMENTS);
            }
        }

        private void SetPolicyPromiseStatus(PolicyPromiseDetails policyPromiseDetails)
        {
            // Each name part is trimmed and a null part becomes empty, so a first name "A" with a
            // null last name yields "A ".
            SentToPerson = policyPromiseDetails.RecipientFirstName?.Trim() + " " + policyPromiseDetails.RecipientLastName?.Trim();
            SelectedAddress = Helpers.GetFullAddress(policyPromiseDetails.Address);
            // The order creation date is preferred; when it is blank, the record creation date is
            // shown.
            PolicyPromiseRequestedDate = !string.IsNullOrWhiteSpace(policyPromiseDetails.OrderCreationDate)
                                         ? policyPromiseDetails.OrderCreationDate : policyPromiseDetails.RecordCreatedDate;

            string orderState = policyPromiseDetails.RequestedState;
            // A blank state or "INITIATED" in any case counts as just requested. Other states are
            // upper-cased and looked up in the processing, mailed and issue lists, in that order.
            if (string.IsNullOrWhiteSpace(orderState) || orderState.ToUpper() == "INITIATED")
            {
                PolicyPromiseStatus = "Policy Promise Requested!";
                PolicyPromiseStatusDescription = "Your Policy Promise request has been received.";
            }
            else if (Constants.UI.POLICY_PROMISE_PROCESSING_STATUS_LIST.Contains(orderState.ToUpper()))
            {
                PolicyPromiseStatus = "Policy Promise Order Processing!";
                PolicyPromiseStatusDescription = "Your Policy Promise order is processing.";
            }
            else if (Constants.UI.POLICY_PROMISE_MAILED_STATUS_LIST.Contains(orderState.ToUpper()))
            {
                PolicyPromiseStatus = "Policy Promise Mailed!";
                PolicyPromiseStatusDescription = "Your Policy Promise order has been mailed.";
            }
            else if (Constants.UI.POLICY_PROMISE_ISSUE_STATUS_LIST.Contains(orderState.ToUpper()))
            {
                PolicyPromiseStatus = "Processing Issue";
                PolicyPromiseStatusDescription = "Your Policy Promise order was unable to be processed. Please call us to reorder.";
            }
        }

        /// <summary>
        /// True when every tracker stage is completed and, where eDelivery applies, every eDelivery
        /// stage is too. All() on an empty list returns true.
        /// </summary>
        private bool IsCaseSucceeded => CaseTrackerStatusList.All(item => item.IsCompleted) && (!IsEDelivered || EDeliveryStatusList.All(item => item.IsCompleted));
        /// <summary>
        /// IsCaseFailed counts any rejected eDelivery stage. IsPolicyRejected uses
        /// IsEDeliveryRejected, which ignores rejected stages that are also blocked, so a stage
        /// that is both rejected and blocked fails the case without marking the policy rejected.
        /// </summary>
        private bool IsCaseFailed => CaseTrackerStatusList.Any(Item => Item.IsRejected) || (IsEDelivered && EDeliveryStatusList.Any(Item => Item.IsRejected));
        private bool IsPolicyRejected => CaseTrackerStatusList.Any(Item => Item.IsRejected) || IsEDeliveryRejected;
        private bool IsEDeliveryRejected => IsEDelivered ? EDeliveryStatusList.Any(Item => Item.IsRejected && !Item.IsBlocked) : false;

        /// <summary>
        /// On a service error returns without touching any field, leaving NBPolicyDetails and the
        /// flags from FillPageData's defaults or from the previous load.
        /// </summary>
        private async Task FillPolicyDetails()
        {
            var serviceResponse = await NewBusinessHandler.GetNBPolicyDetails(NBPolicyInfo);
            if (!HandleServiceCallErrors(serviceResponse, true, true))
            {
                return;
            }

            NBPolicyDetails = serviceResponse.Result;
            // The rate-lock card shows only when RateLockDate has text.
            IsRateLockCardVisible = !string.IsNullOrWhiteSpace(NBPolicyDetails.RateLockDate);
            ApplicationSummary = NewBusinessHandler.GetNBPolicySummary(NBPolicyDetails);
            // Each Has* flag is recomputed here. Later code uses these flags as the guard before
            // reading the matching list.
            HasTransferDetails = NBPolicyDetails.TransferDetailsList.HasValidItem(true);
            HasOIRDetails = NBPolicyDetails.OIRPolicyDetailsList.HasValidItem(true);
            HasActionsRequired = NBPolicyDetails.ActionRequiredList.HasValidItem(true);
            HasActionsInProgress = NBPolicyDetails.ActionInProgressList.HasValidItem(true);
            HasActionsCompleted = NBPolicyDetails.ActionCompletedList.HasValidItem(true);
        }

        private void GetThirdPartyRequirementHistory()
        {
            // Skips the history call unless at least one of the three requirement lists both
            // exists (per its Has* flag) and contains a medical requirement.
            if ((!HasActionsRequired || !NBPolicyDetails.ActionRequiredList.Any(item => item.IsMedicalRequirement))
            && (!HasActionsInProgress || !NBPolicyDetails.ActionInProgressList.Any(item => item.IsMedicalRequirement))
            && (!HasActionsCompleted || !NBPolicyDetails.ActionCompletedList.Any(item => item.IsMedicalRequirement)))
            {
                //No medical requirements to check status
                return;
            }

            //Do not need to block the Overview page loading,
            Task.Factory
                    .StartNew(() => NewBusinessHandler.GetNBThirdPartyRequirementHistory(NBPolicyInfo.PolicyNumber).Result)
                    .ContinueWith(response =>
                    {
                        // Runs on a thread-pool thread after the overview is already shown. It
                        // stores the history and then sets IsStatusHistoryAvailable on every
                        // requirement in all three lists, not only the medical ones.
                        thirdpartyRequirementHistory = response.Result;
                        NBPolicyDetails.ActionRequiredList?.ForEach(item => CheckStatusHistoryAvailability(item));
                        NBPolicyDetails.ActionInProgressList?.ForEach(item => CheckStatusHistoryAvailability(item));
                        NBPolicyDetails.ActionCompletedList?.ForEach(item => CheckStatusHistoryAvailability(item));
                    });
        }

        private void CheckStatusHistoryAvailability(NBPolicyRequirement requirement)
        {
            // Only medical requirements can show history. An entry must match both RequirementCode
            // and ResonantRequirementId; a matching code with a different id does not count.
            requirement.IsStatusHistoryAvailable = requirement.IsMedicalRequirement && thirdpartyRequirementHistory.Any
                (
                    r => r.RequirementCode == requirement.RequirementCode && r.ResonantRequirementId == requirement.ResonantRequirementId
                );
        }

        #endregion

        #region Contacts Tab

        private void FillCaseCommunicationTab()
        {
            // Contacts show when either a case manager or an underwriter is available. The
            // separator between them shows only when both are.
            IsContactsAvailable = NBPolicyDetails.IsCaseManagerAvailable || NBPolicyDetails.IsUnderwriterAvailable;
            IsContactSeparatorVisible = NBPolicyDetails.IsCaseManagerAvailable && NBPolicyDetails.IsUnderwriterAvailable;
            // Without case manager contact entries, the topic list keeps its previous value.
            if (!NBPolicyDetails.CaseManagerContactInformation.HasValidItem())
            {
                return;
            }

            List<string> topicList = new List<string>();
            // Topics are the CaseInformation texts in service order. ExecuteEmailClientCommand
            // compares ContactTopic against one of these texts.
            NBPolicyDetails.CaseManagerContactInformation.ForEach(item => topicList.Add(item.CaseInformation));
            ContactTopicList = topicList;
        }

        #endregion

        #region Messages Tab

        private async Task FillMessagesTab()
        {
            //Set Message Entry Layout
            MessageEntryPlaceholder = "Write a message...";
            // Resets the entry, which also clears ErrorText through the property setter.
            MessageEntryText = "";

            //Fetch message category list
            newMessageCategoryList = await NewBusinessHandler.GetNewMessageCategoryList(NBPolicyDetails);
            // The category list is filled before the messages call, so categories are available
            // even when fetching messages fails.
            FillPrimaryMessageCategoryList();

            //Fetch Message list and Convert them to threaded models
            var serviceResponse = await NewBusinessHandler.GetNBMessages(NBPolicyInfo.PolicyNumber);
            // A failed message fetch leaves the permission flags and message lists at their
            // previous values.
            if (!HandleServiceCallErrors(serviceResponse, true) || serviceResponse.Result == null)
            {
                return;
            }

            // Permissions are computed per call from the service flags and the logged-in agent's
            // role, as IsMessagingAllowed describes.
            IsCommunicationAllowed = IsMessagingAllowed(serviceResponse.Result.CommunicationAllowed);
            IsUploadAllowed = IsMessagingAllowed(serviceResponse.Result.UploadAllowed);

            //Enable or Disable Reply and Upload buttons on requirements
            if (HasActionsRequired)
            {
                // The &= can only switch a requirement's upload or reply button off, never on. A
                // requirement the service marked non-uploadable stays that way even when uploads
                // are allowed.
                NBPolicyDetails.ActionRequiredList.ForEach(item => { item.CanUploadForms &= IsUploadAllowed; item.CanReply &= IsCommunicationAllowed; });
            }

            if (HasActionsInProgress)
            {
                NBPolicyDetails.ActionInProgressList.ForEach(item => { item.CanUploadForms &= IsUploadAllowed; item.CanReply &= IsCommunicationAllowed; });
            }

            // With no messages the method returns here, leaving NBMessageList and the unread list
            // from any previous load. HasReadMessages and HasUnreadMessages stay false from
            // FillPageData's reset only on a full page load.
            if (!serviceResponse.Result.CommunicationResponseList.HasValidItem())
            {
                return;
            }

            nbMessageDetailsList = serviceResponse.Result.CommunicationResponseList;
            // The same raw list is threaded twice: once for all threads and once, with the extra
            // true argument, for the unread view. Both depend on IsCommunicationAllowed.
            List<MessageDetails> messageList = NewBusinessHandler.CreateMessageThreadList(nbMessageDetailsList, IsCommunicationAllowed);
            NBMessageList = new ObservableCollection<MessageDetails>(messageList);
            HasReadMessages = NBMessageList.HasValidItem();

            List<MessageDetails> unreadMessageList = NewBusinessHandler.CreateMessageThreadList(nbMessageDetailsList, IsCommunicationAllowed, true);
            UnreadNBMessageList = new ObservableCollection<MessageDetails>(unreadMessageList);
            HasUnreadMessages = UnreadNBMessageList.HasValidItem();
            // True only when both lists have items, so the view can show both sections together.
            HasReadAndUnreadMessages = HasReadMessages && HasUnreadMessages;
        }

        public async Task DisplayNewFeatureHighlightForMessageCategories()
        {
            // The highlight is shown once per stored configuration. Only the exact text "TRUE"
            // suppresses it, and the flag is saved right after the highlight becomes visible.
            string IsFeatureHighlightShown = ConfigurationHandler.GetConfigurationItemValue("NEW_FEATURE_HIGHLIGHT_FOR_NB_MESSAGE_CATEGORY_SHOWN");
            if (IsFeatureHighlightShown == "TRUE")
            {
                return;
            }

            NewFeatureTitleImage = "messagecategoryhighlight.png";
            NewFeatureTitle = "New Messaging Feature";
            NewFeatureMessage = "Select a category before typing out your message, helping us get it to the right person the first time.";
            // A 100 ms pause comes before the highlight is made visible.
            await Task.Delay(100);
            IsNewFeatureHighlightVisible = true;
            ConfigurationHandler.SaveConfigurationItem("NEW_FEATURE_HIGHLIGHT_FOR_NB_MESSAGE_CATEGORY_SHOWN", "TRUE");
        }

        private static bool IsMessagingAllowed(bool allowedInPMT)
        {
            string role = BusinessFacade.Instance.LoggedInAgentInfo["LOGGED_IN_AGENT_ROLE"];
            // Allowed when any of three holds: the demo user id (any case), the service flag, or a
            // logged-in role outside AGENT_ROLES_NB_RESTRICTED. Only a restricted role with the
            // service flag false is denied.
            return (BusinessFacade.Instance.LoggedInAgentUserId.Equals("AGENTDEMO", StringComparison.CurrentCultureIgnoreCase)
                     || allowedInPMT || !Constants.PartyRole.AGENT_ROLES_NB_RESTRICTED.Contains(role));
        }

        public void UpdateNewMessagesAsRead()
        {
            if (unreadMessagesMarkedAsRead)
            {
                return;
            }

            // Unread ids are taken from the raw list as it is now. The inbox update runs on a
            // thread-pool thread and does not block the caller.
            List<string> unreadMessageIds = NewBusinessHandler.GetUnreadMessageIds(nbMessageDetailsList);
            Task.Factory
                .StartNew(() => InboxHandler.UpdateInboxMessagesAsRead(NBPolicyInfo.PolicyNumber, unreadMessageIds).Result)
                .ContinueWith(response => unreadMessagesMarkedAsRead = response.Result);
        }

        public void FillPrimaryMessageCategoryList()
        {
            // Replaces whatever list is showing, including a sub-category list, with the top-level
            // categories in service order.
            NBMessageCategoryList = newMessageCategoryList.Select(item => item.Category).ToList();
            IsPrimaryMessageCategory = true;
        }

        public bool FillSecondaryMessageCategoryList(string selectedCategory)
        {
            // An unknown category becomes an empty MessageCategory. Both that case and a category
            // with no sub-categories return false and leave the current list as it is.
            MessageCategory categoryObj = newMessageCategoryList.FirstOrDefault(item => item.Category == selectedCategory) ?? new MessageCategory();
            if (!categoryObj.SubCategories.HasValidItem())
            {
                return false;
            }

            SelectedPrimaryMessageCategory = selectedCategory;
            NBMessageCategoryList = categoryObj.SubCategories;
            IsPrimaryMessageCategory = false;
            return true;
        }

        public void SetupNewMessageEntryLayout(string selectedCategory)
        {
            // The category text is first matched to an outstanding requirement, so that
            // requirement's name is used for subject matching.
            NBPolicyRequirement requirement = GetRequirementObject(selectedCategory);
            string subjectMatch = requirement != null ? requirement.Requirement : selectedCategory;
            // Looks for an existing thread for this subject, preferring the most recent unread one
            // and then the most recent of all. If one is found, it opens that thread instead of a
            // new message.
            MessageDetails matchedThread = UnreadNBMessageList?.LastOrDefault(item => IsMessageCategorySubjectMatch(item, subjectMatch));
            matchedThread ??= NBMessageList?.LastOrDefault(item => IsMessageCategorySubjectMatch(item, subjectMatch));
            if (matchedThread != null)
            {
                //Selected Category has preceding thread, so setting up them up instead of New message entry
                DisplaySelectedMessageThread(matchedThread, true);
                return;
            }

            SelectedMessageCategory = selectedCategory;
            // A new message starts with no attachments and the scan counter back at 0.
            UploadDocumentList = new ObservableCollection<DocumentInfo>();
            ScannedDocumentSNo = 0;
            ErrorText = string.Empty;

            // Only one detail panel is visible at a time: the new-message layout here, with the
            // upload, policy promise and thread panels hidden.
            IsNBPolicyUploadDetailsVisible = IsPolicyPromiseOrderDetailsVisible = IsNBPolicyMessageThreadVisible = false;
            OpenDetailContent = IsNBNewMessageLayoutVisible = true;
        }

        /// <summary>
        /// For example, subjectMatch "X" matches subjects "X", "Replied To X" and "Uploaded X", and
        /// nothing else.
        /// </summary>
        private static bool IsMessageCategorySubjectMatch(MessageDetails item, string subjectMatch) => item.Subject == subjectMatch || item.Subject == "Replied To " + subjectMatch || item.Subject == "Uploaded " + subjectMatch;

        public void DisplaySelectedMessageThread(MessageDetails latestMessageInThread, bool isFocused)
        {
            //If the selected thread is a parent and has replies, show all replies also
            if (latestMessageInThread.HasMessageReplies)
            {
                // A threaded reply is expanded to its parent, looked up in the raw list by the
                // parent's MessageId, followed by all of that parent's replies in list order.
                var messageThread = nbMessageDetailsList.FirstOrDefault(item => item.MessageId == latestMessageInThread.ParentMessage.MessageId);
                List<MessageDetails> replyThreadList = new List<MessageDetails>() { messageThread };
                replyThreadList.AddRange(messageThread.MessageReplyList);
                // Each message in the thread passes through NewBusinessHandler.UpdateNBMessage
                // before being shown.
                replyThreadList.ForEach(message => NewBusinessHandler.UpdateNBMessage(message, null, true));
                SelectedMessageThread = new ObservableCollection<MessageDetails>(replyThreadList);
            }
            else
            {
                SelectedMessageThread = new ObservableCollection<MessageDetails>() { latestMessageInThread };
            }

            //Set Message Entry Layout
            MessageEntryPlaceholder = "Reply...";
            IsNBPolicyUploadDetailsVisible = IsPolicyPromiseOrderDetailsVisible = IsNBNewMessageLayoutVisible = false;
            OpenDetailContent = IsNBPolicyMessageThreadVisible = true;
            IsMessageEntryFocused = isFocused;
        }

        #endregion

        #endregion

        #region Methods - Commands

        public void SetContextMenu(string context = "")
        {
            // Any context other than "Requirement", including the default empty one, shows the
            // banner menu built by SetBannerContextMenuList.
            NBContextMenuList = (context == "Requirement" ? requirementActionMenuList : bannerActionMenuList).Clone();
        }

        public ICommand NBActionCommand => nbActionCommand ?? (nbActionCommand = new Command(async (obj) => await ExecuteNBActionCommand(obj)));

        private async Task ExecuteNBActionCommand(object obj)
        {
            // Navigator.IsBusy is shared with other commands, so a tap while any of them runs is
            // ignored.
            if (Navigator.IsBusy)
            {
                return;
            }

            Navigator.IsBusy = IsLoading = true;
            try
            {
                switch (obj)
                {
                    case CONTACT:
                        AnalyticsHelper.LogEventsToGoogleAnalytics("New Business",
                                "ExecuteNBActionCommand", "Context Menu - Contact tapped", 0);
                        await Navigator.NavigateTo(PageName.NewBusinessContactsPage);
                        // The numeric codes passed to LogUserActivity are used as given; each
                        // action logs its own code.
                        UserActivityLogHandler.LogUserActivity(255);
                        break;
                    case ORDER_POLICY_PROMISE:
                        AnalyticsHelper.LogEventsToGoogleAnalytics("New Business",
                                "ExecuteNBActionCommand", "Order Policy Promise tapped", 0);
                        await OnOrderPolicyPromiseTapped();
                        break;
                    case TRACK:
                        AnalyticsHelper.LogEventsToGoogleAnalytics("New Business",
                                "ExecuteNBActionCommand", "Track tapped", 0);
                        OpenInAppWebViewer(NBPolicyInfo.FedexTrackingUrl);
                        UserActivityLogHandler.LogUserActivity(256);
                        break;
                    case VIEW_POLICY_DOCUMENTS:
                        AnalyticsHelper.LogEventsToGoogleAnalytics("New Business",
                                "ExecuteNBActionCommand", "Context Menu - View Policy Documents tapped", 0);
                        DocumentListingPopupTitle = "Choose Policy Document";
                        // Shows the documents from the background fetch. The menu offers this item
                        // only when that list has items.
                        DocumentsList = policyDocumentList;
                        IsDocumentListingPopupVisible = true;
                        UserActivityLogHandler.LogUserActivity(253);
                        break;
                    case VIEW_POLICY_PROMISE:
                        AnalyticsHelper.LogEventsToGoogleAnalytics("New Business",
                                "ExecuteNBActionCommand", "Context Menu - View Policy Promise tapped", 0);
                        // Opens the promise document through the base ViewDocumentCommand.
                        ViewDocumentCommand.Execute(policyPromiseDocument);
                        UserActivityLogHandler.LogUserActivity(254);
                        break;
                    case DOWNLOAD_FORMS:
                        AnalyticsHelper.LogEventsToGoogleAnalytics("New Business",
                                "ExecuteNBActionCommand", "Download Form(s) tapped", 0);
                        OpenInAppWebViewer(formsUrl);
                        break;
                    case UNLOCK:
                    case RESEND:
                        await UnlockOrResend();
                        break;
                }

                // Set only when the action finishes without an exception. The finally block sets
                // it back to false either way.
                DismissContextMenu = true;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
            finally
            {
                DismissContextMenu = Navigator.IsBusy = IsLoading = false;
            }
        }

        private async Task<bool> OnOrderPolicyPromiseTapped()
        {
            try
            {
                //Set Agent and Client address
                IsAgentAddressAvailable = SetAgentAddress();
                // The client address needs a service call for the policy roles, while the agent
                // address comes from the local profile.
                bool isClientAddressAvailable = await SetClientAddress();
                IsClientAddressAvailable = isClientAddressAvailable;
                // The agent is preselected whenever its address is valid; otherwise the client is
                // selected.
                IsAgentSelected = IsAgentAddressAvailable;
                // When neither address is valid, the view can show a no-address state instead of
                // the choice.
                IsNoDeliveryAddressAvailable = !IsAgentAddressAvailable && !IsClientAddressAvailable;

                //Create Policy Promise Message
                SetPolicyPromiseMessage();
                UserActivityLogHandler.LogUserActivity(251);

                // Shows the policy promise panel as the only visible detail panel.
                IsNBPolicyUploadDetailsVisible = IsNBPolicyMessageThreadVisible = IsNBNewMessageLayoutVisible = false;
                OpenDetailContent = IsPolicyPromiseOrderDetailsVisible = true;
                return true;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                return false;
            }
        }

        private bool SetAgentAddress()
        {
            // Only the profile's first address is considered. If it fails Helpers.IsValidAddress,
            // the agent option is unavailable even when later addresses would pass.
            if (!BusinessFacade.Instance.AgentProfile.Addresses.HasValidItem(true))
            {
                return false;
            }

            agentAddressObj = BusinessFacade.Instance.AgentProfile.Addresses[0];
            if (!Helpers.IsValidAddress(agentAddressObj))
            {
                return false;
            }

            // A missing profile info block becomes an empty PersonalDetails, so the name is built
            // from empty parts instead of failing.
            var agentInfo = BusinessFacade.Instance.AgentProfile.ProfileInfo ?? new PersonalDetails();
            agentname = Helpers.GetFullName(agentInfo.FirstName, agentInfo.MiddleName, agentInfo.LastName);
            agentAddressString = Helpers.GetFullAddress(agentAddressObj);
            // AgentAddress is name and address on two lines. The separate name and address fields
            // feed SentToPerson and SelectedAddress.
            AgentAddress = agentname + "\n" + agentAddressString;
            return true;
        }

        private async Task<bool> SetClientAddress()
        {
            var policyRoleResult = await RequestPolicyRole();
            // Needs at least one element with at least one role; otherwise no client address is
            // offered.
            if (policyRoleResult == null || !policyRoleResult.elements.HasValidItem(true) || !policyRoleResult.elements[0].Roles.HasValidItem(true))
            {
                return false;
            }

            var roles = policyRoleResult.elements[0].Roles;
            // For annuity type "A", the first role whose ContractPartyRole is "Annuitant" is used
            // when there is one; in every other case the first role is used.
            clientRoleInfo = policyDeliveryInfo.AnnuityType == "A" && roles.Any(item => item.ContractPartyRole == "Annuitant")
                                ? roles.FirstOrDefault(item => item.ContractPartyRole == "Annuitant") : policyRoleResult.elements[0].Roles[0];
            if (!clientRoleInfo.Address.HasValidItem(true))
            {
                return false;
            }

            // As with the agent, only the first address of the chosen role is considered.
            clientAddressObj = clientRoleInfo.Address[0];
            if (!Helpers.IsValidAddress(clientAddressObj))
            {
                return false;
            }

            clientName = Helpers.GetFullName(clientRoleInfo.FirstName, clientRoleInfo.MiddleName, clientRoleInfo.LastName);
            clientAddressString = Helpers.GetFullAddress(clientAddressObj);
            ClientAddress = clientName + "\n" + clientAddressString;
            return true;
        }

        /// <summary>
        /// Returns null both on a service error and on an exception, and SetClientAddress treats
        /// both as no client address.
        /// </summary>
        private async Task<PolicyRoleResponse> RequestPolicyRole()
        {
            try
            {
                PolicyRoleRequest request = new PolicyRoleRequest() { PolicyNumber = NBPolicyInfo.PolicyNumber };
                var serviceResponse = await NewBusinessHandler.RequestPolicyRole(request);
                if (!HandleServiceCallErrors(serviceResponse, true, true))
                {
                    return null;
                }

                return serviceResponse.Result;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                return null;
            }
        }

        public ICommand PolicyPromiseAddressSelectedCommand => policyPromiseAddressSelectedCommand ?? (policyPromiseAddressSelectedCommand = new Command(obj => ExecutePolicyPromiseAddressSelectedCommand(obj)));

        private void ExecutePolicyPromiseAddressSelectedCommand(object obj)
        {
            string role = (string)obj;
            // "AGENT" selects the agent address; any other string selects the client.
            IsAgentSelected = role == "AGENT";
            AnalyticsHelper.LogEventsToGoogleAnalytics("New Business", "PolicyPromiseAddressSelectedCommand", $"Policy promise {role} Address tapped", 0);
            SetPolicyPromiseMessage();
        }

        private void SetPolicyPromiseMessage()
        {
            SentToPerson = IsAgentSelected ? agentname : clientName;
            SelectedAddress = IsAgentSelected ? agentAddressString : clientAddressString;
            // The delay message applies only to a client order while eDelivery still has
            // incomplete stages. For example, a client selected with one of three eDelivery stages
            // incomplete gets the "after the eDelivery is completed" text; an agent selection
            // always gets the processing-time text.
            PolicyPromiseMessage = !IsAgentSelected && IsEDelivered && !EDeliveryStatusList.All(item => item.IsCompleted)
                                    ? "Your Client’s Policy Promise will be mailed after the eDelivery is completed."
                                    : "This may take 7-10 business days to process";
        }

        public async Task RequestPolicyPromise()
        {
            // Ignores the request while another navigator action is in progress.
            if (Navigator.IsBusy)
            {
                return;
            }

            Navigator.IsBusy = IsLoading = true;
            try
            {
                //Framing input object
                string requestorType = "";
                string firstName = "";
                string lastName = "";
                Contact contact = new Contact();
                Address address = new Address();
                // Recipient details come from the agent profile or the chosen client role. The
                // first contact entry is used, or an empty Contact when there is none.
                if (IsAgentSelected)
                {
                    requestorType = "Agent";
                    firstName = BusinessFacade.Instance.AgentProfile.ProfileInfo.FirstName;
                    lastName = BusinessFacade.Instance.AgentProfile.ProfileInfo.LastName;
                    contact = BusinessFacade.Instance.AgentProfile.Contacts.HasValidItem() ? BusinessFacade.Instance.AgentProfile.Contacts[0] : new Contact();
                    // The request carries a Clone of the stored address object. An AddressId
                    // generated below is set on that object.
                    address = agentAddressObj.Clone();
                }
                else
                {
                    requestorType = "Client";
                    firstName = clientRoleInfo.FirstName;
                    lastName = clientRoleInfo.LastName;
                    contact = clientRoleInfo.Contact.HasValidItem() ? clientRoleInfo.Contact[0] : new Contact();
                    address = clientAddressObj.Clone();
                }

                // A blank AddressId gets a new GUID string, so the request always carries an id.
                if (string.IsNullOrWhiteSpace(address?.AddressId))
                {
                    address.AddressId = Guid.NewGuid().ToString();
                }

                PolicyPromiseRequest policyPromiseRequest = new PolicyPromiseRequest()
                {
                    RequestSource = "Agent App",
                    RequestorType = requestorType,
                    UserId = BusinessFacade.Instance.LoggedInAgentUserId,
                    PolicyNumber = policyDeliveryInfo.PolicyNumber,
                    FirstName = firstName,
                    LastName = lastName,
                    Contact = contact,
                    Address = address
                };

                //Requesting Policy Promise
                var serviceResponse = await NewBusinessHandler.RequestPolicyPromise(policyPromiseRequest);
                // A null Status in the result counts as failure, the same as a service error, and
                // shows the processing issue alert.
                if (!HandleServiceCallErrors(serviceResponse, true, true) || serviceResponse.Result.Status == null)
                {
                    //Send Alert for Failure
                    DisplayAlertPopup("Processing Issue", "Your Policy Promise order was unable to be processed. Please call us to reorder.");
                    return;
                }

                //Show Policy Promise Status popup
                PolicyPromiseStatus = "Policy Promise Requested!";
                PolicyPromiseStatusDescription = "Your Policy Promise request has been received.";
                // The requested date is set locally to today rather than read back from the
                // service.
                PolicyPromiseRequestedDate = DateTime.Today.ToDateString();
                IsPolicyPromiseStatusPopupVisible = IsPolicyPromiseRequested = true;
                // The banner button is cleared and the menu rebuilt, so Order Policy Promise
                // disappears now that IsPolicyPromiseRequested is true.
                DeliveryButtonText = string.Empty;
                SetBannerContextMenuList();
                UserActivityLogHandler.LogUserActivity(252);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
            finally
            {
                Navigator.IsBusy = IsLoading = false;
            }
        }

        public ICommand ViewPolicyPromiseStatusCommand => viewPolicyPromiseStatusCommand ??
        (viewPolicyPromiseStatusCommand = new Command(() =>
        {
            IsPolicyPromiseStatusPopupVisible = true;
            AnalyticsHelper.LogEventsToGoogleAnalytics("New Business", "ViewPolicyPromiseStatusCommand", $"Policy Promise Status - View details", 0);
        }));

        public ICommand ClosePolicyPromiseStatusPopupCommand => closePolicyPromiseStatusPopupCommand ??
        (closePolicyPromiseStatusPopupCommand = new Command(() =>
        {
            IsPolicyPromiseStatusPopupVisible = false;
            AnalyticsHelper.LogEventsToGoogleAnalytics("New Business", "ClosePolicyPromiseStatusPopupCommand", $"PolicyPromiseStatusPopup - Close", 0);
        }));

        private async Task UnlockOrResend()
        {
            // The request identifies the eDelivery envelope from the tracker's delivery details
            // together with the policy number.
            NBUnlockResendRequest request = new NBUnlockResendRequest() { EnvelopeId = policyDeliveryInfo.EnvelopeID, PolicyNumber = NBPolicyInfo.PolicyNumber };
            var serviceResponse = await NewBusinessHandler.UnlockOrResendEnvelop(request);
            // A service error returns silently here, without the unlock/resend popup.
            if (!HandleServiceCallErrors(serviceResponse, true))
            {
                return;
            }

            // Code 200 is success, 204 means the request was already processed recently, and any
            // other code is a generic failure.
            if (serviceResponse.Result.ResponseCode == 200)
            {
                // The label appears only when the service returns an email address.
                SentEmail = !string.IsNullOrWhiteSpace(serviceResponse.Result.Email) ? $"Sent to: {serviceResponse.Result.Email}" : string.Empty;

                // isLocked is checked first, so when both flags are set only the unlock branch
                // runs and isResend stays set.
                if (isLocked)
                {
                    // The agent message is chosen when the current eDelivery stage reads exactly
                    // "Locked out by Agent"; otherwise the client message is shown.
                    bool isLockedOutByAgent = EDeliveryStatusList.Any(item => item.IsCurrentStatus && item.PolicyStatus == LOCKED_OUT_BY_AGENT);
                    UnlockResendImageSource = "unlock.png";
                    UnlockResendTitle = UNLOCK_SUCCESS_TITLE;
                    UnlockResendMessage = isLockedOutByAgent ? UNLOCK_SUCCESS_AGENT_MESSAGE : UNLOCK_SUCCESS_CUSTOMER_MESSAGE;
                    isLocked = false;
                    UserActivityLogHandler.LogUserActivity(257);
                }
                else if (isResend)
                {
                    bool isResendWithAgent = policyDeliveryInfo.DerivedStatusDescription?.ToUpper() == RESEND_AGENT.ToUpper();
                    UnlockResendImageSource = "resend.png";
                    UnlockResendTitle = RESEND_SUCCESS_TITLE;
                    UnlockResendMessage = isResendWithAgent ? RESEND_SUCCESS_AGENT_MESSAGE : RESEND_SUCCESS_CUSTOMER_MESSAGE;
                    isResend = false;
                    UserActivityLogHandler.LogUserActivity(258);
                }

                // After the popup, the case tracker is reloaded. That recomputes the delivery data
                // and, when the banner is shown, the lock and resend flags from the new status.
                IsUnlockResendPopupVisible = true;
                await FillNewPolicyCaseTracker();
            }
            else if (serviceResponse.Result.ResponseCode == 204)
            {
                UnlockResendImageSource = "error.png";
                UnlockResendTitle = RESEND_UNLOCK_FAILED_TITLE;
                UnlockResendMessage = RESEND_UNLOCK_FAILED_TIME_MESSAGE;
                IsUnlockResendPopupVisible = true;
            }
            else
            {
                UnlockResendImageSource = "error.png";
                UnlockResendTitle = RESEND_UNLOCK_GENERIC_FAILED_TITLE;
                UnlockResendMessage = RESEND_UNLOCK_FAILED_GENERAL_CUSTOMER_MESSAGE;
                IsUnlockResendPopupVisible = true;
            }
        }

        public ICommand CaseTrackerExpandCollapseCommand => caseTrackerExpandCollapseCommand ??
        (caseTrackerExpandCollapseCommand = new Command(obj =>
        {
            // Only the string "EXPAND" expands the tracker; any other parameter, or none,
            // collapses it. Only expansion is logged.
            IsCaseTrackerExpanded = obj is string && (string)obj == "EXPAND";
            if (IsCaseTrackerExpanded)
            {
                UserActivityLogHandler.LogUserActivity(250, "Case Tracker");
            }
        }));

        public ICommand ViewTransferDetailsCommand => viewTransferDetailsCommand ?? (viewTransferDetailsCommand = new Command(async () => await ExecuteViewTransferDetailsCommand()));

        private async Task ExecuteViewTransferDetailsCommand()
        {
            // Also ignored while the overview cards are still loading, since NBPolicyDetails may
            // not be set yet.
            if (Navigator.IsBusy || IsCardsLoading)
            {
                return;
            }

            Navigator.IsBusy = IsLoading = true;
            try
            {
                // Only the first transfer entry is used to choose the status filter.
                string transferStatusCode = NBPolicyDetails.TransferDetailsList[0].TransferStatus;
                // The status is decided by suffix, ignoring case: a code ending in "Closed" gives
                // "Closed", one ending in "Completed" gives "Completed", and anything else gives
                // "Pending".
                string status = transferStatusCode.EndsWith("Closed", StringComparison.InvariantCultureIgnoreCase) ? "Closed"
                                : transferStatusCode.EndsWith("Completed", StringComparison.InvariantCultureIgnoreCase) ? "Completed" : "Pending";

                var baseFilters = TransferHandler.GetBaseFilters();
                TransferFilters transferFilters = new TransferFilters()
                {
                    SearchFilterList = new List<string>() { NBPolicyInfo.PolicyNumber },
                    TransferStatus = status,
                    MoreFilters = baseFilters
                };

                var serviceResponse = await TransferHandler.GetNBTransferReport(transferFilters, 0);
                // No matching transfer means no navigation and no message; the busy flags are
                // still cleared in finally.
                if (serviceResponse.Result is null || !serviceResponse.Result.TransferList.HasValidItem(true))
                {
                    return;
                }

                TransferInfo transferDetails = serviceResponse.Result.TransferList[0];
                await Navigator.NavigateTo(PageName.NewBusinessTransferDetailsPage, transferDetails, status);
                UserActivityLogHandler.LogUserActivity(382, transferDetails.PolicyNumber);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
            finally
            {
                Navigator.IsBusy = IsLoading = false;
            }
        }

        public ICommand ShowHideCompletedActionItemsCommand => showHideCompletedActionItemsCommand ??
        (showHideCompletedActionItemsCommand = new Command(obj =>
        {
            // Only "SHOW" makes completed actions visible. HasActionsCompleted is set to the
            // opposite, so after "SHOW" it is false and after any other value it is true, whatever
            // the list holds.
            IsCompletedActionsVisible = obj is string && (string)obj == "SHOW";
            HasActionsCompleted = !IsCompletedActionsVisible;
        }));

        protected override async Task ExecuteEmailClientCommand(object obj)
        {
            if (Navigator.IsBusy)
            {
                return;
            }

            Navigator.IsBusy = IsLoading = true;
            try
            {
                ContactTopicError = string.Empty;
                // Returns while cards load, before any address is chosen. The finally block still
                // clears the busy flags.
                if (IsCardsLoading)
                {
                    return;
                }

                // A null parameter means a topic-based email, which needs a chosen topic. A named
                // recipient ("CASEMANAGER" or "UNDERWRITER") does not.
                if (obj == null && string.IsNullOrWhiteSpace(ContactTopic))
                {
                    ContactTopicError = "Choose a topic.";
                    return;
                }

                // For the topic case, the underwriter gets the email only when all three hold:
                // line of business is not "J", the topic is exactly "Reason for offer other than
                // applied for", and an underwriter email is flagged available. Otherwise the case
                // manager gets it. The ?? fallback applies only to the case manager choice.
                string to = obj switch
                {
                    "CASEMANAGER" => NBPolicyDetails.CaseManagerEmailId ?? string.Empty,
                    "UNDERWRITER" => NBPolicyDetails.UnderWriterEmailId ?? string.Empty,
                    _ => (NBPolicyInfo.LineOfBusiness != "J" && ContactTopic == "Reason for offer other than applied for" && NBPolicyDetails.IsUnderwriterEmailAvailable) ?
                                NBPolicyDetails.UnderWriterEmailId : NBPolicyDetails.CaseManagerEmailId ?? string.Empty
                };

                // The subject is "policy number, insured full name". A body is added only for
                // topic-based emails.
                string subject = NBPolicyInfo.PolicyNumber + ", " + NBPolicyInfo.InsuredFullName;
                string body = obj == null ? "Regarding " + ContactTopic : string.Empty;
                await SendEmail(new List<string>() { to }, subject, body);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
            finally
            {
                Navigator.IsBusy = IsLoading = false;
            }
        }

        public async Task ViewRequirementStatusHistory(NBPolicyRequirement requirement)
        {
            IsLoading = true;
            try
            {
                UserActivityLogHandler.LogUserActivity(397, NBPolicyInfo?.PolicyNumber + " - " + requirement.RequirementCode);
                // Uses the same code-and-id match as CheckStatusHistoryAvailability, so the list
                // passed on holds only this requirement's entries.
                var filteredHistoryList = thirdpartyRequirementHistory.Where(r => r.RequirementCode == requirement.RequirementCode && r.ResonantRequirementId == requirement.ResonantRequirementId).ToList();
                await Navigator.NavigateTo(PageName.NewBusinessRequirementStatusPage, requirement, filteredHistoryList);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
            finally
            {
                IsLoading = false;
            }
        }

        #endregion

        #region Methods - Message Commands

        public void ReplyToPolicyRequirement(NBPolicyRequirement item)
        {
            SelectedRequirementItem = item;
            // The requirement name becomes the message category, so the send path can resolve the
            // requirement from it.
            SelectedMessageCategory = item.Requirement;
            IsNBNewMessageLayoutVisible = IsNBPolicyMessageThreadVisible = IsPolicyPromiseOrderDetailsVisible = false;
            // Opens the upload details panel in reply mode and hides the other detail panels.
            OpenDetailContent = IsRequirementReply = IsNBPolicyUploadDetailsVisible = true;
        }

        public async Task CopyMessageToClipboard(object obj)
        {
            string result;
            // Only FormattedString and string parameters are copied; anything else returns without
            // touching the clipboard or showing a toast.
            if (obj is FormattedString formattedText)
            {
                result = formattedText.ToString();
            }
            else if (obj is string normalText)
            {
                result = normalText;
            }
            else
            {
                return;
            }

            await Clipboard.SetTextAsync(result);
            PlatformHelper.DisplayToastMessage("Text Copied");
        }

        public void DialPhoneNumber(object obj)
        {
            // Assumes the parameter is a FormattedString. Each span is tested on its own, and when
            // several spans look like phone numbers the last one wins.
            FormattedString formattedText = (FormattedString)obj;
            string phoneNumber = "";
            formattedText.Spans.ToList().ForEach(span =>
            {
                // Accepts a 10-digit number with an optional "+1" or "1" prefix and optional space
                // or dash separators, such as "(555) 123-4567" or "1-555-123-4567". A span with
                // any other text around the number does not match.
                if (Regex.IsMatch(span.Text, "^(\\+[1][ ]?|([1][- ]))?(\\((\\d{3})\\)|(\\d{3}))[- ]?(\\d{3})[- ]?(\\d{4})$"))
                {
                    phoneNumber = span.Text;
                }
            });

            if (!string.IsNullOrWhiteSpace(phoneNumber))
            {
                // Nothing is dialled when no span matched.
                PlatformHelper.MakePhoneCall("", phoneNumber.TrimSpecialCharacters());
            }
        }

        public async Task<bool> GetUploadDocumentPage(string documentSource)
        {
            // "Scan" needs camera permission; every other source needs storage permission. A
            // denial shows an alert and returns false.
            if (documentSource == "Scan")
            {
                if (!await CheckCameraPermissions())
                {
                    return false;
                }
            }
            else if (!await CheckStoragePermissions())
            {
                return false;
            }

            if (documentSource == "Scan" && !MediaPicker.IsCaptureSupported)
            {
                DisplayAlertPopup("", "Image Capture is not supported in this device.");
                return false;
            }
            // The scan counter increases before the picker opens, so a cancelled capture or pick
            // still uses up a number.
            ScannedDocumentSNo++;

            if (documentSource == "Scan")
            {
                UserActivityLogHandler.LogUserActivity(391);
                AnalyticsHelper.LogEventsToGoogleAnalytics("Scan Requirement", "Requirement Upload", "Requirement Upload via Scan", 0);
            }
            else
            {
                UserActivityLogHandler.LogUserActivity(392);
                AnalyticsHelper.LogEventsToGoogleAnalytics("Photo Upload Requirement", "Requirement Upload", "Requirement Upload via Photo", 0);
            }

            bool isFromCamera = documentSource == "Scan";
            try
            {
                FileResult result = isFromCamera ? await MediaPicker.CapturePhotoAsync(new MediaPickerOptions() { Title = "" })
                                           : await MediaPicker.PickPhotoAsync(new MediaPickerOptions() { Title = "" });
                // A cancelled picker returns null, which gives false without navigating.
                if (result == null)
                {
                    return false;
                }

                // The file is not added here; the preview page receives the source, the file path
                // and the serial number.
                await NavigateToDocumentPreview(documentSource, result.FullPath, ScannedDocumentSNo);
                return true;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                return false;
            }
        }

        public async Task<bool> ChooseDocument()
        {
            try
            {
                if (!await CheckStoragePermissions())
                {
                    return false;
                }

                // Only PDF files can be picked. Unlike photos, a picked PDF skips the preview and
                // goes straight into the attachment list with its FileResult.
                var result = await FilePicker.PickAsync(new PickOptions { PickerTitle = "Choose Pdf File", FileTypes = FilePickerFileType.Pdf });
                if (result == null)
                {
                    return false;
                }

                UserActivityLogHandler.LogUserActivity(393);
                AnalyticsHelper.LogEventsToGoogleAnalytics("File Upload Requirement", "Requirement Upload", "Requirement Upload via File", 0);
                UpdateUploadDocumentList(result.FileName, result.FullPath, result);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private async Task<bool> CheckCameraPermissions()
        {
            bool isGranted = await AppPermissionHandler.CheckCameraPermissionAsync();
            if (!isGranted)
            {
                DisplayAlertPopup("", "Access to Camera is required to proceed. Please enable Camera permission in the app settings and try again.");
            }

            return isGranted;
        }

        private async Task<bool> CheckStoragePermissions()
        {
            bool isGranted = await AppPermissionHandler.CheckStoragePermissionAsync();
            if (!isGranted)
            {
                DisplayAlertPopup("", "Access to Storage is required to proceed. Please enable storage permission in the app settings and try again.");
            }

            return isGranted;
        }

        public async Task NavigateToDocumentPreview(string documentSource, object previewSource, int sNo)
        {
            IsLoading = true;
            // Sets the loading flag and yields for 10 ms before navigating. The flag is cleared
            // once navigation completes.
            await Task.Delay(10);
            await Navigator.NavigateTo(PageName.UploadRequirementPage, documentSource, previewSource, sNo);
            IsLoading = false;
        }

        private void UpdateUploadDocumentList(string fileName, string fileLocation, FileResult result = null)
        {
            FileInfo fileInfo = new FileInfo(fileLocation);
            // Rejects any single file over 31,457,280 bytes (30 MB) before it joins the list.
            if (fileInfo?.Length > 30 * 1024 * 1024)
            {
                DisplayAlertPopup("", UPLOAD_LIMIT_SINGLE_FILE_ERROR);
                return;
            }

            UploadDocumentList ??= new ObservableCollection<DocumentInfo>();
            // The total limit is checked only when the list already has items, summing the sizes
            // of the files on disk plus the new one. For example, files of 30, 30 and 25 MB plus a
            // new 20 MB file total 105 MB, which exceeds 104,857,600 bytes and is refused.
            if (UploadDocumentList.HasValidItem(true))
            {
                long? uploadedCount = 0;
                foreach (var item in UploadDocumentList)
                {
                    FileInfo fInfo = new FileInfo(item.FileLocation);
                    uploadedCount = uploadedCount + fInfo?.Length;
                }

                uploadedCount = uploadedCount + fileInfo?.Length;
                if (uploadedCount > 100 * 1024 * 1024)
                {
                    DisplayAlertPopup("", UPLOAD_LIMIT_MULTIPLE_FILE_ERROR);
                    return;
                }
            }

            // FileResult is set only for picked PDFs; files arriving through the upload message
            // carry just a name and location.
            UploadDocumentList.Add(new DocumentInfo() { FileName = fileName, FileLocation = fileLocation, FileResult = result });
            SetUploadDocumentListHeight();
            ErrorText = string.Empty;
            // When no new message is being composed, the upload details panel is opened so the
            // attachment is visible. Inside the new-message layout the panels stay as they are.
            if (!IsNBNewMessageLayoutVisible)
            {
                IsPolicyPromiseOrderDetailsVisible = IsNBNewMessageLayoutVisible = false;
                IsNBPolicyUploadDetailsVisible = OpenDetailContent = true;
            }
        }

        public void SetUploadDocumentListHeight()
        {
            // An empty list gives height 0; otherwise Helpers.CalculateListHeight is called with
            // the item count and the values 3 and 85.
            UploadDocumentListHeight = UploadDocumentList.HasValidItem(true) ? Helpers.CalculateListHeight(UploadDocumentList.Count, 3, 85) : 0;
        }

        public async Task SendMessage()
        {
            try
            {
                ErrorText = string.Empty;
                // A send needs either text or at least one attachment. Attachments alone are
                // allowed and get a default body below.
                if (!UploadDocumentList.HasValidItem() && string.IsNullOrWhiteSpace(MessageEntryText))
                {
                    ErrorText = "Please write a message.";
                    return;
                }

                // Uploads show the animated loader with "Uploading"; text-only messages use the
                // plain loading indicator.
                if (UploadDocumentList.HasValidItem())
                {
                    GifLoadingText = "Uploading";
                    IsGifLoading = true;
                }
                else
                {
                    IsLoading = true;
                }

                await Task.Delay(5);

                //Construct Message Details object
                MessageDetails parentMessageObj = SelectedMessageThread.HasValidItem() ? SelectedMessageThread.FirstOrDefault() : null;
                MessageDetails lastMessageObj = SelectedMessageThread.HasValidItem() ? SelectedMessageThread.LastOrDefault() : null;
                // The requirement name is derived first, and both code and id are looked up from
                // that name, so all three describe the same requirement.
                string requirementName = FillRequirementName(parentMessageObj);
                string requirementCode = FillRequirementCode(requirementName);
                int requirementId = FillRequirementId(requirementName);
                string subject = GetMessageSubject(parentMessageObj);
                // An attachment-only message is sent with the body "New document(s) uploaded.",
                // Base64-encoded like any other body.
                string msgEntryText = !string.IsNullOrWhiteSpace(MessageEntryText) ? MessageEntryText : "New document(s) uploaded.";

                MessageDetails newMessage = new MessageDetails()
                {
                    RequirementCode = requirementCode,
                    RequirementId = requirementId.ToString(),
                    Subject = subject,
                    Body = new MessageBody() { HTMLData = NewBusinessHandler.GetBase64EncodedString(msgEntryText), EncodeType = "Base64" },
                    RequirementCodeList = new List<RequirementInfo>() { new RequirementInfo() { RequirementId = requirementId, RequirementCode = requirementCode } }
                };

                if (UploadDocumentList.HasValidItem())
                {
                    // A single attachment entry is declared however many files are in the list,
                    // named after the requirement and marked as PDF.
                    newMessage.AttachmentCount = 1;
                    //Attachment Details
                    newMessage.Attachments = new List<Attachment>() { new Attachment() { DocumentName = requirementName, DocumentLocation = "External", MimeType = "PDF" } };
                }

                //Call PostMessage Service
                var serviceResponse = UploadDocumentList.HasValidItem() ? await NewBusinessHandler.PostNBMessageWithUpload(newMessage, lastMessageObj, UploadDocumentList.ToList(), NBPolicyInfo, NBPolicyDetails, requirementName)
                                        : await NewBusinessHandler.PostNBMessage(newMessage, lastMessageObj, NBPolicyInfo, NBPolicyDetails);
                // On failure the entered text and attachments are kept for another try, and the
                // failure is logged with code 394 for uploads or 395 for text.
                if (!HandleServiceCallErrors(serviceResponse, true, true))
                {
                    int sse = UploadDocumentList.HasValidItem() ? 394 : 395;
                    UserActivityLogHandler.LogUserActivity(sse, NBPolicyInfo.PolicyNumber + " - " + requirementName);
                    return;
                }

                IsGifLoading = false;
                if (UploadDocumentList.HasValidItem())
                {
                    UserActivityLogHandler.LogUserActivity(396, NBPolicyInfo.PolicyNumber + " - " + requirementName);
                    AnalyticsHelper.LogEventsToGoogleAnalytics("Case Message with Document", "Case Message", "Case Message posted with Document", 0);
                    // An upload refreshes policy details as well, since requirement states can
                    // change. A text message refreshes only the messages, and flips to the
                    // messages tab when it was a requirement reply.
                    await RefreshPage();
                }
                else
                {
                    UserActivityLogHandler.LogUserActivity(385, NBPolicyInfo.PolicyNumber);
                    AnalyticsHelper.LogEventsToGoogleAnalytics("Added Case Message", "Case Message", "Case Message posted", 0);
                    await RefreshPage(false, IsRequirementReply);
                }

                // The success toast uses the configured title and description, falling back to the
                // built-in texts when either is blank or the configuration is missing.
                var sitecoreObj = await ConfigurationHandler.GetSitecoreUserLevelConfiguration();
                string title = string.IsNullOrWhiteSpace(sitecoreObj?.NewBusinessConfiguration.SendMessageSuccessTitle) ? "Message Sent!" : sitecoreObj?.NewBusinessConfiguration.SendMessageSuccessTitle;
                string descripton = string.IsNullOrWhiteSpace(sitecoreObj?.NewBusinessConfiguration.SendMessageSuccessDescription) ? "Responses may take 3-4 business days." : sitecoreObj?.NewBusinessConfiguration.SendMessageSuccessDescription;
                DisplayToastMessage(title, descripton);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
            finally
            {
                IsLoading = IsGifLoading = false;
            }
        }

        /// <summary>
        /// Without a parent message the selected category decides the requirement; with one, the
        /// parent's subject does.
        /// </summary>
        private string FillRequirementName(MessageDetails parent)
        {
            if (parent == null)
            {
                return GetRequirementName(SelectedMessageCategory);
            }

            return GetRequirementName(parent.Subject);
        }

        private string GetRequirementName(string match)
        {
            // For example, a match that resolves to an uploadable outstanding requirement returns
            // its name, while a non-uploadable one in category "Underwriter" returns "Underwriting
            // Evidence". A match that resolves to neither falls through to "Miscellaneous".
            var requirementObj = GetRequirementObject(match);
            if (requirementObj != null)
            {
                if (requirementObj.CanUploadForms)
                {
                    return requirementObj.Requirement;
                }
                else if (requirementObj.RequirementCategory?.Trim().Equals("Underwriter", StringComparison.InvariantCultureIgnoreCase) ?? false)
                {
                    return "Underwriting Evidence";
                }
            }
            else if (Constants.UI.DEFAULT_NB_UPLOAD_REQUIREMENT_LIST.Any(item => item.Equals(match, StringComparison.InvariantCultureIgnoreCase)))
            {
                return match;
            }
            else if (match.Equals("Rewrite/Reconsideration", StringComparison.InvariantCultureIgnoreCase)
                     && (Constants.UI.NB_STATUS_PRE_ISSUE_LIST.Contains(NBPolicyDetails.Status.ToUpper())
                     || Constants.UI.NB_STATUS_PRE_ISSUE_LIST.Any(item => NBPolicyDetails.Status.StartsWith(item, StringComparison.InvariantCultureIgnoreCase))))
            {
                return "Underwriting Evidence";
            }

            return "Miscellaneous";
        }

        private string FillRequirementCode(string requirementName)
        {
            // An outstanding requirement with this exact name supplies its code. A default upload
            // name is used as its own code, and anything else becomes "Miscellaneous".
            var requirementObj = NBPolicyDetails.ActionOutstandingList.FirstOrDefault(item => item.Requirement == requirementName);
            if (requirementObj == null && !Constants.UI.DEFAULT_NB_UPLOAD_REQUIREMENT_LIST.Contains(requirementName))
            {
                return "Miscellaneous";
            }

            return requirementObj == null ? requirementName : requirementObj.RequirementCode;
        }

        private int FillRequirementId(string requirementName)
        {
            // An id of 0 means no outstanding requirement has this exact name, as for
            // "Miscellaneous" or a default upload name.
            var requirementObj = NBPolicyDetails.ActionOutstandingList.FirstOrDefault(item => item.Requirement == requirementName);
            return requirementObj == null ? 0 : requirementObj.RequirementId;
        }

        private string GetMessageSubject(MessageDetails parent)
        {
            // A reply keeps the parent's subject. A new message uses the matched requirement's
            // name, or the raw category text when nothing matches.
            if (!string.IsNullOrWhiteSpace(parent?.Subject))
            {
                return parent.Subject;
            }

            var requirementObj = GetRequirementObject(SelectedMessageCategory);
            return requirementObj == null ? SelectedMessageCategory : requirementObj.Requirement;
        }

        private NBPolicyRequirement GetRequirementObject(string match)
        {
            // Returns the first outstanding requirement matching the text in any of four forms.
            // For requirement "R" with insured "N", the texts "R", "R - N", "Replied To R" and
            // "Uploaded R" all match.
            return NBPolicyDetails.ActionOutstandingList.FirstOrDefault(item => item.Requirement == match
                                        || item.Requirement + " - " + item.RequiredInsuredName == match || "Replied To " + item.Requirement == match
                                        || "Uploaded " + item.Requirement == match);
        }

        public ICommand RetryUploadCommand => retryUploadCommand ?? (retryUploadCommand = new Command(() =>
        {
            // Only closes the upload error popup and logs the tap; the upload itself is not resent
            // here.
            IsNBPolicyUploadErrorPopupVisible = false;
            AnalyticsHelper.LogEventsToGoogleAnalytics("New Business", "RetryUploadCommand", $"Upload - Retry", 0);
        }));

        private async Task RefreshPage(bool refreshRequirementList = true, bool flipToMessages = false)
        {
            IsLoading = true;
            try
            {
                //Update MessageList
                IsNBNewMessageLayoutVisible = IsNBPolicyUploadDetailsVisible = false;
                if (refreshRequirementList)
                {
                    await FillPolicyDetails();
                }

                // Messages are always reloaded. An open thread is then rebuilt from the new raw
                // list so it shows the just-sent reply.
                await FillMessagesTab();
                if (SelectedMessageThread.HasValidItem())
                {
                    RefreshSelectedMessageThread();
                }

                //Scroll to last message in selected Message List
                ScrollToEnd = true;
                if (flipToMessages)
                {
                    FlipToMessagesTab = true;
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
            finally
            {
                IsLoading = false;
            }
        }

        private void RefreshSelectedMessageThread()
        {
            MessageEntryText = "";
            // The thread is found again by its first message's id in the reloaded raw list. The
            // view is re-displayed without focus, and only when that message now has replies.
            MessageDetails selectedThread = nbMessageDetailsList.FirstOrDefault(item => item.MessageId == SelectedMessageThread.FirstOrDefault().MessageId);
            if (selectedThread.MessageReplyList.HasValidItem())
            {
                DisplaySelectedMessageThread(selectedThread.MessageReplyList.LastOrDefault(), false);
            }
        }

        protected override Task ExecuteNavigateBackCommand()
        {
            // Announces a possible unread-count change before the base back navigation runs.
            UpdateUnreadMessages();
            return base.ExecuteNavigateBackCommand();
        }

        public void UpdateUnreadMessages()
        {
            // Sends a StringValueChangedMessage with identifier "UNREAD_MESSAGE" and value
            // "change" to any registered recipients.
            WeakReferenceMessenger.Default.Send(new StringValueChangedMessage("UNREAD_MESSAGE", "change"));
        }

        #endregion
    }
}
