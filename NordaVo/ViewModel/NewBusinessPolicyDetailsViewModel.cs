/*
 * Drives the detail page for one new-business policy. Init takes a list whose first item is an
 * NBPolicySummary, and FillPageData loads the overview in a fixed order: case tracker, then policy
 * details, then third-party requirement history. It then fills either the two-way messages tab or
 * the case contacts tab. The case tracker call starts a background document fetch and sets the
 * lock and resend flags that the delivery banner, its button, its context menu and UnlockOrResend
 * all read. Policy promise ordering stores the agent and client address fields that
 * RequestPolicyPromise later sends. Messaging chooses a category, reopens a matching thread or
 * opens a compose panel, collects uploads, posts through NewBusinessHandler and reloads through
 * RefreshPage.
 */
using HtmlAgilityPack;
using NordaVo.Business;
using NordaVo.Model;
using NordaVo.Utility;
using Plugin.Media;
using Plugin.Media.Abstractions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace NordaVo.ViewModel
{
    public class NewBusinessPolicyDetailsViewModel : BaseViewModel
    {
        /// <summary>
        /// Set from the first init argument in FillPageData. Nearly every loader reads
        /// PolicyNumber, StatusCode, LineOfBusiness or IsResonantPolicy from it, so it must be set
        /// before any of them run.
        /// </summary>
        public NBPolicySummary NBPolicyInfo
        {
            get => nbPolicyInfo;
            set => SetProperty(ref nbPolicyInfo, value);
        }

        /// <summary>
        /// Set to true at the start of every FillPageData run, before any data has loaded.
        /// </summary>
        public bool SetupCommunicationTab
        {
            get => this.setupCommunicationTab;
            set => SetProperty(ref this.setupCommunicationTab, value);
        }

        /// <summary>
        /// True from the start of FillPageData until the overview finishes.
        /// FillNewPolicyCaseTracker also clears it in its finally block, so a failed tracker call
        /// never leaves the loader spinning.
        /// </summary>
        public bool IsCaseTrackerLoading
        {
            get => isCaseTrackerLoading;
            set => SetProperty(ref isCaseTrackerLoading, value);
        }

        /// <summary>
        /// False for restricted statuses and also when the tracker call fails or returns no steps.
        /// FillNewPolicyCaseTracker checks it first, so once it is false, later tracker reloads
        /// such as the one after an unlock make no call.
        /// </summary>
        public bool IsCaseTrackerVisible
        {
            get => isCaseTrackerVisible;
            set => SetProperty(ref isCaseTrackerVisible, value);
        }

        /// <summary>
        /// Set only by CaseTrackerExpandCollapseCommand. An "EXPAND" parameter makes it true, and
        /// any other value makes it false.
        /// </summary>
        public bool IsCaseTrackerExpanded
        {
            get => isCaseTrackerExpanded;
            set => SetProperty(ref isCaseTrackerExpanded, value);
        }

        /// <summary>
        /// Tracker steps from the last successful tracker call. IsCaseSucceeded, IsCaseFailed and
        /// IsPolicyRejected enumerate it, so they are only evaluated after this list has been
        /// assigned.
        /// </summary>
        public List<NBLorveRousInfo> CaseTrackerStatusList
        {
            get => caseTrackerStatusList;
            set => SetProperty(ref caseTrackerStatusList, value);
        }

        /// <summary>
        /// eDelivery steps taken from DeliveryStatusDetails. The status helpers check IsEDelivered
        /// before reading it, so an empty list is treated the same as no eDelivery at all.
        /// </summary>
        public List<NBLorveRousInfo> EDeliveryStatusList
        {
            get => eDeliveryStatusList;
            set => SetProperty(ref eDeliveryStatusList, value);
        }

        /// <summary>
        /// True when the eDelivery step list has items. It selects between eDelivery and tracker
        /// steps for the current status, the description, the banner and the policy promise menu
        /// entry.
        /// </summary>
        public bool IsEDelivered
        {
            get => isEDelivered;
            set => SetProperty(ref isEDelivered, value);
        }

        /// <summary>
        /// Starts as four identical placeholder colours on each load and is replaced by the
        /// handler's colours once the tracker call succeeds. A failed call leaves the placeholders.
        /// </summary>
        public List<Color> StatusIconColorList
        {
            get => statusIconColorList;
            set => SetProperty(ref statusIconColorList, value);
        }

        /// <summary>
        /// Exposed for the view to bind the collapsed case tracker card height.
        /// </summary>
        public int CollapsedCardHeight
        {
            get => collapsedCardHeight;
            set => SetProperty(ref collapsedCardHeight, value);
        }

        /// <summary>
        /// Status text, stage index and description of the step chosen in FillNewPolicyCaseTracker,
        /// either the current step or the last one.
        /// </summary>
        public string CurrentStatus
        {
            get => currentStatus;
            set => SetProperty(ref currentStatus, value);
        }

        public string CurrentStatusIndex
        {
            get => currentStatusIndex;
            set => SetProperty(ref currentStatusIndex, value);
        }

        public string CurrentStatusDescription
        {
            get => currentStatusDescription;
            set => SetProperty(ref currentStatusDescription, value);
        }

        /// <summary>
        /// True when there is eDelivery or a tracking number. When false, FillNBDeliveryBanner
        /// stops early, and the banner colours, texts, button and menu keep their previous values.
        /// </summary>
        public bool IsPolicyDelivered
        {
            get => isPolicyDelivered;
            set => SetProperty(ref isPolicyDelivered, value);
        }

        /// <summary>
        /// Background and border colours come from the notification type in BannerDetails. Only the
        /// value "Error" picks the alternate pair.
        /// </summary>
        public Color BannerColor
        {
            get => bannerColor;
            set => SetProperty(ref bannerColor, value);
        }

        public Color BannerBorderColor
        {
            get => bannerBorderColor;
            set => SetProperty(ref bannerBorderColor, value);
        }

        /// <summary>
        /// Three formatted banner texts built from the same metadata. The short form uses the
        /// smaller font size.
        /// </summary>
        public FormattedString BannerDescription
        {
            get => bannerDescription;
            set => SetProperty(ref bannerDescription, value);
        }

        public FormattedString BannerShortDescription
        {
            get => bannerShortDescription;
            set => SetProperty(ref bannerShortDescription, value);
        }

        public FormattedString BannerAdditionalDescription
        {
            get => bannerAdditionalDescription;
            set => SetProperty(ref bannerAdditionalDescription, value);
        }

        /// <summary>
        /// Label for the banner's primary action, chosen by SetBannerActionButtonText. An empty
        /// string means no action. It is also cleared after a policy promise order.
        /// </summary>
        public string DeliveryButtonText
        {
            get => deliveryButtonText;
            set => SetProperty(ref deliveryButtonText, value);
        }

        /// <summary>
        /// A clone of either the requirement menu or the banner menu, set by SetContextMenu. The
        /// keys are group titles and the values are the labels passed back to NBActionCommand.
        /// </summary>
        public Dictionary<string, List<string>> NBContextMenuList
        {
            get => nbContextMenuList;
            set => SetProperty(ref nbContextMenuList, value);
        }

        /// <summary>
        /// Banner content returned with the case tracker. FillNBDeliveryBanner reads it without a
        /// null check, so it must come from a successful tracker response.
        /// </summary>
        public NBBannerDetails BannerDetails
        {
            get => bannerDetails;
            set => SetProperty(ref bannerDetails, value);
        }

        /// <summary>
        /// False when either the main or the additional banner description is blank.
        /// </summary>
        public bool HasAdditionalDescription
        {
            get => hasAdditionalDescription;
            set => SetProperty(ref hasAdditionalDescription, value);
        }

        /// <summary>
        /// Filled by FillPolicyDetails. The contact tab, message categories, requirement lookups,
        /// email routing and transfer details all read it. A failed details call leaves the
        /// previous value.
        /// </summary>
        public NBPolicyDetailsResponse NBPolicyDetails
        {
            get => this.nbPolicyDetails;
            set => SetProperty(ref this.nbPolicyDetails, value);
        }

        /// <summary>
        /// Label and value pairs that NewBusinessHandler builds from the policy details.
        /// </summary>
        public Dictionary<string, string> ApplicationSummary
        {
            get => this.applicationSummary;
            set => SetProperty(ref this.applicationSummary, value);
        }

        /// <summary>
        /// Shown only when the details carry a non-blank rate lock date.
        /// </summary>
        public bool IsRateLockCardVisible
        {
            get => this.isRateLockCardVisible;
            set => SetProperty(ref this.isRateLockCardVisible, value);
        }

        /// <summary>
        /// Starts true on each load and is then replaced by whether the transfer list has items.
        /// ExecuteViewTransferDetailsCommand reads the first entry of that list.
        /// </summary>
        public bool HasTransferDetails
        {
            get => this.hasTransferDetails;
            set => SetProperty(ref this.hasTransferDetails, value);
        }

        public bool HasOIRDetails
        {
            get => this.hasOIRDetails;
            set => SetProperty(ref this.hasOIRDetails, value);
        }

        /// <summary>
        /// Starts true on each load and is then set from the required-actions list.
        /// GetThirdPartyRequirementHistory and FillMessagesTab test this flag before they touch
        /// that list.
        /// </summary>
        public bool HasActionsRequired
        {
            get => this.hasActionsRequired;
            set => SetProperty(ref this.hasActionsRequired, value);
        }

        /// <summary>
        /// Set from the in-progress list. FillMessagesTab narrows upload and reply rights on those
        /// items only when it is true.
        /// </summary>
        public bool HasActionsInProgress
        {
            get => this.hasActionsInProgress;
            set => SetProperty(ref this.hasActionsInProgress, value);
        }

        /// <summary>
        /// Set from the completed list, but ShowHideCompletedActionItemsCommand also rewrites it.
        /// After a toggle it means "show link visible" rather than "list has items".
        /// </summary>
        public bool HasActionsCompleted
        {
            get => this.hasActionsCompleted;
            set => SetProperty(ref this.hasActionsCompleted, value);
        }

        /// <summary>
        /// Toggled by ShowHideCompletedActionItemsCommand. It is always the opposite of
        /// HasActionsCompleted after a toggle.
        /// </summary>
        public bool IsCompletedActionsVisible
        {
            get => this.isCompletedActionsVisible;
            set => SetProperty(ref this.isCompletedActionsVisible, value);
        }

        /// <summary>
        /// True when a case manager or an underwriter is available. Non-Resonant policies compute
        /// it in FillCaseCommunicationTab.
        /// </summary>
        public bool IsContactsAvailable
        {
            get => this.isContactsAvailable;
            set => SetProperty(ref this.isContactsAvailable, value);
        }

        public bool IsContactSeparatorVisible
        {
            get => this.isContactSeparatorVisible;
            set => SetProperty(ref this.isContactSeparatorVisible, value);
        }

        /// <summary>
        /// Case information text of each case manager contact entry, in response order. It is only
        /// replaced when that contact list has items.
        /// </summary>
        public List<string> ContactTopicList
        {
            get => this.contactTopicList;
            set => SetProperty(ref this.contactTopicList, value);
        }

        /// <summary>
        /// The topic chosen in the picker. The email command requires it when it is called with a
        /// null argument, and it becomes the "Regarding" body.
        /// </summary>
        public string ContactTopic
        {
            get => this.contactTopic;
            set => SetProperty(ref this.contactTopic, value);
        }

        /// <summary>
        /// Validation text for the topic picker. Each email attempt clears it first.
        /// </summary>
        public string ContactTopicError
        {
            get => this.contactTopicError;
            set => SetProperty(ref this.contactTopicError, value);
        }

        /// <summary>
        /// Set from SetAgentAddress when the order panel opens. Only the first profile address is
        /// checked.
        /// </summary>
        public bool IsAgentAddressAvailable
        {
            get => this.isAgentAddressAvailable;
            set => SetProperty(ref this.isAgentAddressAvailable, value);
        }

        /// <summary>
        /// Set from SetClientAddress, which needs a policy role service call.
        /// </summary>
        public bool IsClientAddressAvailable
        {
            get => this.isClientAddressAvailable;
            set => SetProperty(ref this.isClientAddressAvailable, value);
        }

        /// <summary>
        /// True only when neither the agent nor the client has a valid first address.
        /// </summary>
        public bool IsNoDeliveryAddressAvailable
        {
            get => this.isNoDeliveryAddressAvailable;
            set => SetProperty(ref this.isNoDeliveryAddressAvailable, value);
        }

        /// <summary>
        /// Name and full address joined by a newline, for display in the order panel.
        /// </summary>
        public string AgentAddress
        {
            get => this.agentAddress;
            set => SetProperty(ref this.agentAddress, value);
        }

        public string ClientAddress
        {
            get => this.clientAddress;
            set => SetProperty(ref this.clientAddress, value);
        }

        /// <summary>
        /// Chooses the recipient for the policy promise. SetPolicyPromiseMessage and
        /// RequestPolicyPromise both branch on it, so it must be set before either runs.
        /// </summary>
        public bool IsAgentSelected
        {
            get => this.isAgentSelected;
            set => SetProperty(ref this.isAgentSelected, value);
        }

        /// <summary>
        /// Note shown under the order panel, set by SetPolicyPromiseMessage.
        /// </summary>
        public string PolicyPromiseMessage
        {
            get => this.policyPromiseMessage;
            set => SetProperty(ref this.policyPromiseMessage, value);
        }

        /// <summary>
        /// Pulsed true after a handled action and reset to false in the finally block, so each
        /// action produces one true-then-false change.
        /// </summary>
        public bool DismissContextMenu
        {
            get => this.dismissContextMenu;
            set => SetProperty(ref this.dismissContextMenu, value);
        }

        /// <summary>
        /// True when the tracker returned an order id above zero or after a successful order in
        /// this session. It removes Order Policy Promise from the button and the menu.
        /// </summary>
        public bool IsPolicyPromiseRequested
        {
            get => this.isPolicyPromiseRequested;
            set => SetProperty(ref this.isPolicyPromiseRequested, value);
        }

        /// <summary>
        /// Status title and description chosen by SetPolicyPromiseStatus from the server state, or
        /// set directly after a new order.
        /// </summary>
        public string PolicyPromiseStatus
        {
            get => this.policyPromiseStatus;
            set => SetProperty(ref this.policyPromiseStatus, value);
        }

        public string PolicyPromiseStatusDescription
        {
            get => this.policyPromiseStatusDescription;
            set => SetProperty(ref this.policyPromiseStatusDescription, value);
        }

        /// <summary>
        /// Either the server's order or record creation date, or today's date right after a local
        /// order.
        /// </summary>
        public string PolicyPromiseRequestedDate
        {
            get => this.policyPromiseRequestedDate;
            set => SetProperty(ref this.policyPromiseRequestedDate, value);
        }

        /// <summary>
        /// Recipient name and address. They are filled from the server for an existing order, or
        /// from the chosen agent or client while ordering.
        /// </summary>
        public string SentToPerson
        {
            get => this.sentToPerson;
            set => SetProperty(ref this.sentToPerson, value);
        }

        public string SelectedAddress
        {
            get => this.selectedAddress;
            set => SetProperty(ref this.selectedAddress, value);
        }

        public bool IsPolicyPromiseStatusPopupVisible
        {
            get => this.isPolicyPromiseStatusPopupVisible;
            set
            {
                SetProperty(ref this.isPolicyPromiseStatusPopupVisible, value);
                // Each popup flag also drives the shared DisplayPopup overlay.
                this.DisplayPopup = value;
            }
        }

        /// <summary>
        /// One of four mutually exclusive detail panels. Whichever opener runs hides the other
        /// three.
        /// </summary>
        public bool IsPolicyPromiseOrderDetailsVisible
        {
            get => this.isPolicyPromiseOrderDetailsVisible;
            set => SetProperty(ref this.isPolicyPromiseOrderDetailsVisible, value);
        }

        /// <summary>
        /// Results of IsMessagingAllowed for the server's reply and upload flags. FillMessagesTab
        /// also narrows each requirement's CanReply and CanUploadForms with them.
        /// </summary>
        public bool IsCommunicationAllowed
        {
            get => isCommunicationAllowed;
            set => SetProperty(ref isCommunicationAllowed, value);
        }

        public bool IsUploadAllowed
        {
            get => isUploadAllowed;
            set => SetProperty(ref isUploadAllowed, value);
        }

        /// <summary>
        /// Set by ReplyToPolicyRequirement. SendMessage reads it after a text-only send to decide
        /// whether to switch to the Messages tab.
        /// </summary>
        public bool IsRequirementReply
        {
            get => this.isRequirementReply;
            set => SetProperty(ref this.isRequirementReply, value);
        }

        /// <summary>
        /// Files waiting to be sent. SendMessage takes the upload path whenever this has items, and
        /// it is replaced with an empty collection after a successful send or a new compose.
        /// </summary>
        public ObservableCollection<DocumentInfo> UploadDocumentList
        {
            get => this.uploadDocumentList;
            set => SetProperty(ref this.uploadDocumentList, value);
        }

        /// <summary>
        /// Recomputed by SetUploadDocumentListHeight after each change to the list. An empty or
        /// null list gives 0.
        /// </summary>
        public double UploadDocumentListHeight
        {
            get => this.uploadDocumentListHeight;
            set => SetProperty(ref this.uploadDocumentListHeight, value);
        }

        public bool IsNBPolicyUploadDetailsVisible
        {
            get => this.isNBPolicyUploadDetailsVisible;
            set => SetProperty(ref this.isNBPolicyUploadDetailsVisible, value);
        }

        /// <summary>
        /// Compose panel for a new message. UpdateUploadDocumentList leaves the panels alone while
        /// it is open, so picked files join the message.
        /// </summary>
        public bool IsNBNewMessageLayoutVisible
        {
            get => this.isNBNewMessageLayoutVisible;
            set => SetProperty(ref this.isNBNewMessageLayoutVisible, value);
        }

        /// <summary>
        /// Read message threads built from the raw message list in FillMessagesTab.
        /// </summary>
        public ObservableCollection<MessageDetails> NBMessageList
        {
            get => this.nbMessageList;
            set => SetProperty(ref this.nbMessageList, value);
        }

        public bool HasReadMessages
        {
            get => this.hasReadMessages;
            set => SetProperty(ref this.hasReadMessages, value);
        }

        /// <summary>
        /// Unread threads. SetupNewMessageEntryLayout searches this list before the read threads.
        /// </summary>
        public ObservableCollection<MessageDetails> UnreadNBMessageList
        {
            get => this.unreadNBMessageList;
            set => SetProperty(ref this.unreadNBMessageList, value);
        }

        public bool HasUnreadMessages
        {
            get => this.hasUnreadMessages;
            set => SetProperty(ref this.hasUnreadMessages, value);
        }

        /// <summary>
        /// True only when both the read and the unread lists have items.
        /// </summary>
        public bool HasReadAndUnreadMessages
        {
            get => this.hasReadAndUnreadMessages;
            set => SetProperty(ref this.hasReadAndUnreadMessages, value);
        }

        /// <summary>
        /// The open thread. The first item is the thread parent and the last is the newest message.
        /// SendMessage uses the first for the subject and requirement, and the last as the reply
        /// target.
        /// </summary>
        public ObservableCollection<MessageDetails> SelectedMessageThread
        {
            get => this.selectedMessageThread;
            set => SetProperty(ref this.selectedMessageThread, value);
        }

        public bool IsNBPolicyMessageThreadVisible
        {
            get => this.isNBPolicyMessageThreadVisible;
            set => SetProperty(ref this.isNBPolicyMessageThreadVisible, value);
        }

        /// <summary>
        /// Holds either the primary category names or one category's subcategories.
        /// IsPrimaryMessageCategory records which of the two it holds.
        /// </summary>
        public List<string> NBMessageCategoryList
        {
            get => this.nbMessageCategoryList;
            set => SetProperty(ref this.nbMessageCategoryList, value);
        }

        public bool IsPrimaryMessageCategory
        {
            get => this.isPrimaryMessageCategory;
            set => SetProperty(ref this.isPrimaryMessageCategory, value);
        }

        /// <summary>
        /// The primary category whose subcategories are listed, set only when that category has
        /// subcategories.
        /// </summary>
        public string SelectedPrimaryMessageCategory
        {
            get => this.selectedPrimaryMessageCategory;
            set => SetProperty(ref this.selectedPrimaryMessageCategory, value);
        }

        /// <summary>
        /// Category or requirement name for a new message. GetMessageSubject and
        /// FillRequirementName read it when no thread is open.
        /// </summary>
        public string SelectedMessageCategory
        {
            get => this.selectedMessageCategory;
            set => SetProperty(ref this.selectedMessageCategory, value);
        }

        /// <summary>
        /// Requirement whose reply panel was opened by ReplyToPolicyRequirement.
        /// </summary>
        public NBPolicyRequirement SelectedRequirementItem
        {
            get => this.selectedRequirementItem;
            set => SetProperty(ref this.selectedRequirementItem, value);
        }

        /// <summary>
        /// SendMessage uses this as the body. When it is blank and files are attached, a default
        /// body is sent instead.
        /// </summary>
        public string MessageEntryText
        {
            get => this.messageEntryText;
            set
            {
                SetProperty(ref this.messageEntryText, value);
                // Typing clears any previous validation error.
                this.ErrorText = string.Empty;
            }
        }

        /// <summary>
        /// Placeholder text for the compose field: a new-message prompt after FillMessagesTab, or
        /// "Reply..." once a thread is open.
        /// </summary>
        public string MessageEntryPlaceholder
        {
            get => this.messageEntryPlaceholder;
            set => SetProperty(ref this.messageEntryPlaceholder, value);
        }

        /// <summary>
        /// Set true after each refresh so the view can scroll to the newest message.
        /// </summary>
        public bool ScrollToEnd
        {
            get => this.scrollToEnd;
            set => SetProperty(ref this.scrollToEnd, value);
        }

        /// <summary>
        /// Passed in by DisplaySelectedMessageThread. It is true when a thread is opened from a
        /// category choice, and false when the thread is reopened after a refresh.
        /// </summary>
        public bool IsMessageEntryFocused
        {
            get => this.isMessageEntryFocused;
            set => SetProperty(ref this.isMessageEntryFocused, value);
        }

        /// <summary>
        /// Set true after loading when the page was opened for messages, and after a text-only
        /// requirement reply.
        /// </summary>
        public bool FlipToMessagesTab
        {
            get => this.flipToMessagesTab;
            set => SetProperty(ref this.flipToMessagesTab, value);
        }

        /// <summary>
        /// Upload error popup. RetryUploadCommand only closes it.
        /// </summary>
        public bool IsNBPolicyUploadErrorPopupVisible
        {
            get => isNBPolicyUploadErrorPopupVisible;
            set
            {
                SetProperty(ref isNBPolicyUploadErrorPopupVisible, value);
                this.DisplayPopup = value;
            }
        }

        /// <summary>
        /// Image, title and message of the unlock or resend result popup, all chosen in
        /// UnlockOrResend.
        /// </summary>
        public string UnlockResendImageSource
        {
            get => this.unlockResendImageSource;
            set => SetProperty(ref this.unlockResendImageSource, value);
        }

        public string UnlockResendTitle
        {
            get => this.unlockResendTitle;
            set => SetProperty(ref this.unlockResendTitle, value);
        }

        public string UnlockResendMessage
        {
            get => this.unlockResendMessage;
            set => SetProperty(ref this.unlockResendMessage, value);
        }

        /// <summary>
        /// Backed by the field named email. It holds "Sent to: " plus the returned address, or an
        /// empty string when no address came back.
        /// </summary>
        public string SentEmail
        {
            get => this.email;
            set => SetProperty(ref this.email, value);
        }

        /// <summary>
        /// Like the other popup flags, this also sets DisplayPopup.
        /// </summary>
        public bool IsUnlockResendPopupVisible
        {
            get => isUnlockResendPopupVisible;
            set
            {
                SetProperty(ref isUnlockResendPopupVisible, value);
                this.DisplayPopup = value;
            }
        }

        #region MELLELIA-ITE

        /// <summary>
        /// These labels fill the banner and requirement menus, and ExecuteNBActionCommand matches
        /// the same values, so a label and its switch case change together.
        /// </summary>
        private const string ACTIONS = "Actions";
        private const string CONTACT = "Contact";
        private const string DOCUMENTS = "Documents";
        private const string TRACK = "Track";
        /// <summary>
        /// Compared without regard to case against the delivery's derived status description.
        /// </summary>
        private const string LOCKED = "Locked";
        private const string RESEND = "Resend";
        private const string UNLOCK = "Unlock";
        /// <summary>
        /// Menu and button labels. The Documents group entries depend on the background document
        /// fetch.
        /// </summary>
        private const string ORDER_POLICY_PROMISE = "Order Policy Promise";
        private const string VIEW_POLICY_PROMISE = "View Policy Promise";
        private const string VIEW_POLICY_DOCUMENTS = "View Policy Documents";
        private const string DOWNLOAD_FORMS = "Download Form(s)";
        /// <summary>
        /// Derived delivery statuses that make resend possible. Only the client one also shows
        /// Resend on the banner button.
        /// </summary>
        private const string RESEND_CLIENT = "eDelivery with Client";
        private const string RESEND_AGENT = "eDelivery with Agent";
        /// <summary>
        /// Matched exactly against the current eDelivery step's status to choose the unlock success
        /// message.
        /// </summary>
        private const string LOCKED_OUT_BY_AGENT = "Locked out by Agent";
        /// <summary>
        /// Texts for the success popups, chosen by whether an unlock or a resend ran and who the
        /// lock or resend concerns.
        /// </summary>
        private const string UNLOCK_SUCCESS_TITLE = "eDelivery Unlocked Successfully";
        private const string UNLOCK_SUCCESS_AGENT_MESSAGE = "You will receive a new notification from DocuSign and can access the policy using your passcode.";
        private const string UNLOCK_SUCCESS_CUSTOMER_MESSAGE = "We have sent a new eDelivery notification. Please assist your client to complete DocuSign eDelivery.";
        private const string RESEND_SUCCESS_TITLE = "eDelivery Re-Sent Successfully";
        private const string RESEND_SUCCESS_CUSTOMER_MESSAGE = "We have sent a new eDelivery notification. Please assist your client to complete DocuSign eDelivery.";
        private const string RESEND_SUCCESS_AGENT_MESSAGE = "We have sent a new eDelivery email and you can access the policy using your passcode.";
        /// <summary>
        /// Failure popup texts: the generic title for unknown response codes, and the other for
        /// code 204.
        /// </summary>
        private const string RESEND_UNLOCK_GENERIC_FAILED_TITLE = "Action Failed";
        private const string RESEND_UNLOCK_FAILED_TITLE = "Too Many Attempts";
        private const string RESEND_UNLOCK_FAILED_GENERAL_CUSTOMER_MESSAGE = "We were unable to process your request. Please try again later.";
        private const string RESEND_UNLOCK_FAILED_TIME_MESSAGE = "Your request was already processed. Please wait 15 minutes before trying again.";

        /// <summary>
        /// Set when the init list has more than one item. Read after loading to flip to the
        /// Messages tab.
        /// </summary>
        private bool navigateToMessagesTab;
        /// <summary>
        /// Becomes true only when the server confirms the mark-as-read call.
        /// </summary>
        private bool unreadMessagesMarkedAsRead;

        /// <summary>
        /// Captured in Init for Resonant policies. When it is true, scans go to the view's scanner
        /// instead of the camera picker.
        /// </summary>
        private bool iOSVisionKitAvailable;
        /// <summary>
        /// Computed in FillNBDeliveryBanner from the derived delivery status and the primary agent
        /// check. UnlockOrResend resets them after success.
        /// </summary>
        private bool isLocked;
        private bool isResend;
        /// <summary>
        /// Opened in the in-app viewer when Download Form(s) is chosen from the requirement menu.
        /// </summary>
        public string formsUrl;

        /// <summary>
        /// Background document fetch started after each successful tracker call.
        /// SetBannerContextMenuList checks it to decide whether to rebuild later.
        /// </summary>
        private Task nbPolicyDocumentsTask;
        /// <summary>
        /// This is static and shared by every instance, so it must only be used through a clone.
        /// </summary>
        private static readonly Dictionary<string, List<string>> requirementActionMenuList = new Dictionary<string, List<string>>()
        {
            {DOCUMENTS, new List<string> { DOWNLOAD_FORMS } }
        };
        /// <summary>
        /// Rebuilt in full by every SetBannerContextMenuList call. SetContextMenu hands out a clone
        /// of it.
        /// </summary>
        private Dictionary<string, List<string>> bannerActionMenuList;

        /// <summary>
        /// First valid addresses found when the order panel opened. RequestPolicyPromise clones the
        /// one chosen.
        /// </summary>
        private Address agentAddressObj, clientAddressObj;
        /// <summary>
        /// Display pieces kept so that switching between agent and client does not repeat the
        /// lookups.
        /// </summary>
        private string agentname, agentAddressString, clientName, clientAddressString;
        /// <summary>
        /// Delivery details from the last tracker call. They supply the lock and resend status, the
        /// primary agent, the envelope id, the annuity type and the policy promise's policy number.
        /// </summary>
        private DeliveryDetails policyDeliveryInfo;
        /// <summary>
        /// Role chosen as the client in SetClientAddress. RequestPolicyPromise reads its names and
        /// first contact.
        /// </summary>
        private Role clientRoleInfo;
        /// <summary>
        /// Both are written by the document fetch continuation on a background thread. They stay
        /// unset until that fetch succeeds.
        /// </summary>
        private Document policyPromiseDocument;
        /// <summary>
        /// Written by a background continuation. It is passed as-is to the requirement status page.
        /// </summary>
        private List<NBThirdPartyRequirement> thirdpartyRequirementHistory;
        private List<Document> policyDocumentList;
        /// <summary>
        /// Raw message list from the last successful message load. Thread rebuilds and unread-id
        /// lookups read it instead of the display lists.
        /// </summary>
        private List<MessageDetails> nbMessageDetailsList;
        /// <summary>
        /// Categories from the handler. They feed both the primary and the secondary category
        /// lists.
        /// </summary>
        private List<MessageCategory> newMessageCategoryList;

        /// <summary>
        /// Backing fields for the bindable properties above. Each setter goes through SetProperty.
        /// </summary>
        private NBPolicySummary nbPolicyInfo;
        private bool setupCommunicationTab;
        private bool isCaseTrackerLoading;
        private bool isCaseTrackerVisible;
        private bool isCaseTrackerExpanded;

        private List<NBLorveRousInfo> caseTrackerStatusList;
        private List<NBLorveRousInfo> eDeliveryStatusList;
        private bool isEDelivered;
        private List<Color> statusIconColorList;
        private int collapsedCardHeight;
        private string currentStatus, currentStatusIndex, currentStatusDescription;
        private bool isPolicyDelivered;
        private Color bannerColor, bannerBorderColor;
        private FormattedString bannerDescription, bannerShortDescription, bannerAdditionalDescription;
        private string deliveryButtonText;
        private Dictionary<string, List<string>> nbContextMenuList;
        private NBBannerDetails bannerDetails;
        private bool hasAdditionalDescription;

        private NBPolicyDetailsResponse nbPolicyDetails;
        private Dictionary<string, string> applicationSummary;
        private bool isRateLockCardVisible, hasTransferDetails, hasOIRDetails,
            hasActionsRequired, hasActionsInProgress, hasActionsCompleted, isCompletedActionsVisible,
            isContactsAvailable, isContactSeparatorVisible;

        private List<string> contactTopicList;
        private string contactTopic, contactTopicError;

        private bool isAgentAddressAvailable, isClientAddressAvailable, isNoDeliveryAddressAvailable,
            isAgentSelected;
        private string agentAddress, clientAddress;

        private string policyPromiseMessage;
        private bool dismissContextMenu;
        private bool isPolicyPromiseRequested;
        private string policyPromiseStatus, policyPromiseStatusDescription, policyPromiseRequestedDate;
        private string sentToPerson, selectedAddress;
        private bool isPolicyPromiseStatusPopupVisible, isPolicyPromiseOrderDetailsVisible;

        private bool isCommunicationAllowed, isUploadAllowed, isRequirementReply;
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
        private string selectedPrimaryMessageCategory, selectedMessageCategory;
        private NBPolicyRequirement selectedRequirementItem;

        private string messageEntryText, messageEntryPlaceholder;
        private bool scrollToEnd, isMessageEntryFocused, flipToMessagesTab;

        private bool isNBPolicyUploadErrorPopupVisible;

        private string unlockResendImageSource, unlockResendTitle, unlockResendMessage, email;
        private bool isUnlockResendPopupVisible;

        #endregion MELLELIA-ITE

        /// <summary>
        /// Since Init is async void, callers cannot await it, and any failure inside stops at the
        /// catch below without reaching the caller.
        /// </summary>
        public override async void Init(params Object[] args)
        {
            try
            {
                base.Init(args);
                // Enables back navigation for this page; ExecuteNavigateBackCommand below is
                // overridden to broadcast UNREAD_MESSAGE before going back.
                this.HasBackNavigation = true;

                // Args must wrap a List<object> whose first item is the policy summary. Any second
                // item means the page opens on the Messages tab.
                if (args != null && args.HasValidItem(true) && args[0] is List<object> itemList)
                {
                    await FillPageData(itemList);
                }
                else
                {
                    return;
                }

                // Media, scanning and the two message subscriptions are set up only for Resonant
                // policies, the same policies that get the messaging tab.
                if (NBPolicyInfo.IsResonantPolicy)
                {
                    // Read later by GetUploadDocumentPage to choose between the view's scanner and
                    // the camera picker.
                    this.iOSVisionKitAvailable = Helpers.IOSVisionKitAvailable();
                    // The media plugin is initialized here so that the photo pickers in
                    // GetUploadDocumentPage are ready when used.
                    await CrossMedia.Current.Initialize();

                    // Unsubscribing first keeps repeated Init calls from stacking duplicate
                    // handlers.
                    MessagingCenter.Unsubscribe<ConfigurationManager, List<object>>(this, "RELOAD_NB_POLICY");
                    // The reload message carries the same list shape as Init. b[0] is cast
                    // directly, so its first item must be an NBPolicySummary.
                    MessagingCenter.Subscribe<ConfigurationManager, List<object>>(this, "RELOAD_NB_POLICY", async (sender, b) =>
                    {
                        // A reload for the policy already shown is ignored, because PageTitle
                        // holds the current policy number.
                        if (this.PageTitle != ((NBPolicySummary)b[0]).PolicyNumber)
                        { 
                            // A reload runs the whole FillPageData sequence again, including
                            // resetting every loader and section flag.
                            await FillPageData(b);
                        }
                    });

                    MessagingCenter.Unsubscribe<PreviewDocumentViewModel, string>(this, "UPLOAD_DOCUMENT");
                    // The preview page sends only a file name, and the file is expected in
                    // MyDocuments under that name.
                    MessagingCenter.Subscribe<PreviewDocumentViewModel, string>(this, "UPLOAD_DOCUMENT", async (sender, fileName) =>
                    {
                        // A short delay lets the preview page close before the list and the panels
                        // change.
                        await Task.Delay(500);
                        // Previewed files are read from MyDocuments under the file name sent by
                        // the preview page.
                        UpdateUploadDocumentList(fileName, Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), fileName));
                    });
                }
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Each appearance records this page as current and logs the screen view, with no data
        /// reload.
        /// </summary>
        public override void OnAppearing()
        {
            base.OnAppearing();
            Navigator.CurrentPage = PageName.NewBusinessPolicyDetailsPage;
            AnalyticsService.LogScreenToGoogleAnalytics("New_Business_Policy_Details");
        }

        /// <summary>
        /// Runs the full page load and is shared by Init and the reload message. Every section flag
        /// is reset to its loading default first, so a reload for another policy starts from a
        /// blank state.
        /// </summary>
        private async Task FillPageData(List<object> args)
        {
            try
            {
                // Chained assignment sets all three loaders from one value. HasActionsRequired and
                // HasTransferDetails start true and are corrected by FillPolicyDetails.
                this.IsCardsLoading = this.Animate = this.IsCaseTrackerLoading = true;
                this.HasActionsRequired = this.HasTransferDetails = true;
                this.HasActionsCompleted = this.IsCompletedActionsVisible = this.IsEDelivered = this.HasActionsInProgress = false;
                this.IsContactSeparatorVisible = this.IsContactsAvailable = true;
                this.HasUnreadMessages = this.HasReadMessages = false;
                // All four status icons start grey until the tracker returns its colours.
                this.StatusIconColorList = new List<Color> { Color.FromHex("#D4D8E1"), Color.FromHex("#D4D8E1"), Color.FromHex("#D4D8E1"), Color.FromHex("#D4D8E1") };

                // The as cast gives null for a wrong type, and the next use of NBPolicyInfo then
                // fails into the catch, which leaves the page empty.
                NBPolicyInfo = args[0] as NBPolicySummary;

                // Any second item in the list, whatever its value, marks the load for the Messages
                // tab.
                if (args.Count > 1)
                {
                    navigateToMessagesTab = true;
                }

                // PageTitle also serves as the current-policy key that the reload handler compares
                // against.
                PageTitle = NBPolicyInfo.PolicyNumber;
                SetupCommunicationTab = true;

                // The tracker is hidden for restricted statuses, and in that case
                // FillNewPolicyCaseTracker makes no call.
                this.IsCaseTrackerVisible = !Constants.UI.CASE_TRACKER_RESTRICTED_STATUS_LIST.Contains(NBPolicyInfo.StatusCode);

                // Order of API calls is important
                // The policy details and case tracker details must be retrieved before the documents and messages are retrieved
                await FillOverviewTab();

                // Card loaders stop after the overview, and the general loader covers the messages
                // load.
                this.IsCardsLoading = this.Animate = this.IsCaseTrackerLoading = false;
                // The general loader takes over from the card loaders while the messages or
                // contacts load.
                this.IsLoading = true;

                // Resonant policies use two-way messaging. Others list case contacts and topics.
                if (NBPolicyInfo.IsResonantPolicy)
                {
                    await FillMessagesTab();
                }
                else
                {
                    FillCaseCommunicationTab();
                }

                // The tab flip happens only after all data is loaded, so the Messages tab opens
                // with its lists filled.
                if (navigateToMessagesTab)
                {
                    this.FlipToMessagesTab = true;
                }
            }
            catch (Exception e)
            {
            }
            finally
            {
                // Every loader is cleared here whether the load succeeded or failed.
                this.IsCaseTrackerLoading = this.IsCardsLoading = this.Animate = this.IsLoading = false;
            }
        }

        /// <summary>
        /// The order matters. The tracker starts the document fetch, policy details set
        /// NBPolicyDetails and the HasActions flags, and the history check reads both of those.
        /// </summary>
        private async Task FillOverviewTab()
        {
            await FillNewPolicyCaseTracker();

            await FillPolicyDetails();

            GetThirdPartyRequirementHistory();
        }

        /// <summary>
        /// Loads the case tracker and everything derived from it: the current status, the icon
        /// colours, the policy promise state and the delivery banner. A failure or an empty step
        /// list hides the tracker.
        /// </summary>
        private async Task FillNewPolicyCaseTracker()
        {
            if (!this.IsCaseTrackerVisible)
            {
                return;
            }

            try
            {
                // Line of business "I" maps to NBN, and every other value maps to NBU.
                string lob = NBPolicyInfo.LineOfBusiness == "I" ? "NBN" : "NBU";
                // The policy's status code is sent with the number and the line of business.
                ServiceResponse<NBCaseTrackerResponse> response = await NewBusinessHandler.GetNBCaseTracker(NBPolicyInfo.PolicyNumber, lob, NBPolicyInfo.StatusCode);
                // Short-circuit order matters, because Result is only read after IsSuccess is
                // confirmed.
                if (!this.HandleServiceCallErrors(response, true,
                    false) || !response.IsSuccess || response.Result == null || !response.Result.CaseTrackerStatusDetails.HasValidItem())
                {
                    this.IsCaseTrackerVisible = false;
                    return;
                }

                // Documents are fetched only after the tracker call succeeds. If the tracker is
                // hidden or fails, this task stays null and the document fields are never set.
                FetchNBPolicyDocuments();

                // BannerDetails and policyDeliveryInfo must be set before FillNBDeliveryBanner
                // runs at the end of this method.
                BannerDetails = response.Result.DeliveryBannerDetails;
                CaseTrackerStatusList = response.Result.CaseTrackerStatusDetails;
                policyDeliveryInfo = response.Result.DeliveryStatusDetails;
                EDeliveryStatusList = response.Result.DeliveryStatusDetails.EDeliveryStatusDetails;

                // Policy promise state comes from the same delivery block, so it refreshes
                // whenever the tracker reloads.
                PolicyPromiseDetails policyPromiseDetails = response.Result.DeliveryStatusDetails.PolicyPromiseDetails;
                // A promise counts as requested only when an order id above zero came back. A null
                // block or an OrderId of 0 means none has been ordered.
                IsPolicyPromiseRequested = policyPromiseDetails != null && policyPromiseDetails.OrderId > 0;
                if (IsPolicyPromiseRequested)
                {
                    SetPolicyPromiseStatus(policyPromiseDetails);
                }

                // Must be set before the status selection below, because IsCaseSucceeded and the
                // description both read it.
                IsEDelivered = EDeliveryStatusList.HasValidItem();

                // Example: with three tracker steps where only the second is current and no
                // eDelivery, the second step is shown. With all steps complete and eDelivery
                // present, the last eDelivery step is shown.
                NBLorveRousInfo statusInfo;
                // A case still in progress shows the current eDelivery step when one exists, and
                // otherwise the current tracker step. A finished case shows the last step of
                // eDelivery if there is one, and otherwise the last tracker step.
                if (!IsCaseSucceeded)
                {
                    if (IsEDelivered && EDeliveryStatusList.Any(item => item.IsCurrentStatus))
                    {
                        statusInfo = EDeliveryStatusList.LastOrDefault(item => item.IsCurrentStatus);
                    }
                    else
                    {
                        // LastOrDefault picks the latest flagged step when several are marked
                        // current.
                        statusInfo = CaseTrackerStatusList.LastOrDefault(item => item.IsCurrentStatus);
                    }
                }
                else
                {
                    statusInfo = IsEDelivered ? EDeliveryStatusList.LastOrDefault() : CaseTrackerStatusList.LastOrDefault();
                }

                // The status text, stage index and description all come from the single step
                // chosen above.
                this.CurrentStatus = statusInfo.PolicyStatus;
                this.CurrentStatusIndex = statusInfo.TrackerStageIndex;
                this.CurrentStatusDescription = GetCurrentStatusDescription();
                // Colours come from both step lists together, so they stay consistent with the
                // chosen step.
                this.StatusIconColorList = NewBusinessHandler.GetStatusIndicatorColors(CaseTrackerStatusList, EDeliveryStatusList);

                // Banner work comes last, because it reads IsEDelivered, IsPolicyPromiseRequested
                // and the case status helpers set above.
                FillNBDeliveryBanner();
            }
            catch (Exception e)
            {
            }
            finally
            {
                IsCaseTrackerLoading = false;
            }
        }

        /// <summary>
        /// Example: all eDelivery steps complete gives "eDelivery Complete". A rejected tracker
        /// step with eDelivery still pending gives "". No rejection with an incomplete step gives
        /// "In Process". Everything complete without eDelivery gives "Complete".
        /// </summary>
        private string GetCurrentStatusDescription()
        {
            if (IsEDelivered)
            {
                // Full eDelivery completion takes precedence over every other description,
                // rejection included.
                if (EDeliveryStatusList.All(Item => Item.IsCompleted))
                {
                    return "eDelivery Complete";
                }
            }

            if (IsPolicyRejected)
            {
                return "";
            }
            else if (!IsCaseSucceeded)
            {
                return "In Process";
            }

            return "Complete";
        }

        /// <summary>
        /// Both the fetch and its continuation run off the main thread, so the document fields may
        /// change after the banner menu was first built.
        /// </summary>
        private void FetchNBPolicyDocuments()
        {
            // Documents load in the background so the case tracker can finish without waiting for
            // them. SetBannerContextMenuList rebuilds its menu once this task finishes, because it
            // reads policyDocumentList and policyPromiseDocument.
            nbPolicyDocumentsTask = Task.Factory.StartNew(() => NewBusinessHandler.GetNBPolicyDocuments(NBPolicyInfo.PolicyNumber,
                "").Result).ContinueWith(serviceResponse =>
            {
                // A failed or empty response returns without setting either document field.
                ServiceResponse<CorrespondenceDocs> response = serviceResponse.Result;
                if (!this.HandleServiceCallErrors(response, true, true))
                {
                    return;
                }

                if (!response.Result.Documents.HasValidItem(true))
                {
                    return;
                }

                // Only the first folder titled POLICY, ignoring case, with documents is used.
                // Policy promise documents are split out from the rest.
                List<Document> documentList = response.Result.Documents.FirstOrDefault(item => item.Title?.ToUpper() == "POLICY"
                && item.Docs.HasValidItem(true))?.Docs ?? new List<Document>();

                // The document type match is exact and case-sensitive, unlike the folder title
                // check above.
                policyPromiseDocument = documentList.FirstOrDefault(item => item.DocumentType == "POLICY PROMISE");
                policyDocumentList = documentList.Where(item => item.DocumentType != "POLICY PROMISE").ToList();
            });
        }

        /// <summary>
        /// Builds the delivery banner after a successful tracker call. The banner's button and menu
        /// depend on the lock and resend flags derived here.
        /// </summary>
        private void FillNBDeliveryBanner()
        {
            // The banner shows only for eDelivery or when a tracking number exists.
            IsPolicyDelivered = IsEDelivered || !string.IsNullOrWhiteSpace(NBPolicyInfo.FedexTrackingNo);

            if (!IsPolicyDelivered)
            {
                return;
            }

            // Only the exact notification type "Error" selects the alternate colour pair. Any
            // other value, including null, gets the default pair.
            BannerColor = Color.FromHex(BannerDetails.NotificationType == "Error" ? "#F6CCD1" : "#EBF5EA");
            BannerBorderColor = Color.FromHex(BannerDetails.NotificationType == "Error" ? "#CA454A" : "#3D9B35");
            // All three texts share the same description metadata. Only the size and colour passed
            // to GetFormattedText differ.
            BannerDescription = Helpers.GetFormattedText(BannerDetails.Description, BannerDetails.DescriptionMetaData,
                14, "#3F403C");
            BannerShortDescription = Helpers.GetFormattedText(BannerDetails.ShortDescription, BannerDetails.DescriptionMetaData,
                12, "#616365");
            BannerAdditionalDescription = Helpers.GetFormattedText(BannerDetails.AdditonalDescription, BannerDetails.DescriptionMetaData,
                14, "#3F403C");
            // The additional text shows only when both the main and additional descriptions are
            // present.
            HasAdditionalDescription = !string.IsNullOrWhiteSpace(BannerDetails.Description)
                && !string.IsNullOrWhiteSpace(BannerDetails.AdditonalDescription);

            // Unlock is offered only when the envelope status reads Locked and the signed-in agent
            // is among the active agent numbers matching the primary agent. The status comparison
            // ignores case.
            isLocked = policyDeliveryInfo.DerivedStatusDescription?.ToUpper() == LOCKED.ToUpper() &&
                BusinessFacade.Instance.AgentProfile.ActiveAgentNumbers.Contains(policyDeliveryInfo.PrimaryAgentNumber);

            // Resend covers both the agent and the client resend statuses, under the same
            // primary-agent rule as unlock.
            isResend = (policyDeliveryInfo.DerivedStatusDescription?.ToUpper() == RESEND_AGENT.ToUpper() ||
                policyDeliveryInfo.DerivedStatusDescription?.ToUpper() == RESEND_CLIENT.ToUpper()) &&
                BusinessFacade.Instance.AgentProfile.ActiveAgentNumbers.Contains(policyDeliveryInfo.PrimaryAgentNumber);

            // The button label is set before the menu, and both read the same flags.
            DeliveryButtonText = SetBannerActionButtonText();
            // The menu is rebuilt here and rebuilt again if the document fetch is still running.
            SetBannerContextMenuList();
        }

        /// <summary>
        /// The checks run in priority order, so the first match wins. For example, a locked
        /// envelope on a failed case shows Unlock, not Contact.
        /// </summary>
        private string SetBannerActionButtonText()
        {
            if (isLocked)
            {
                return UNLOCK;
            }
            else if (isResend && policyDeliveryInfo.DerivedStatusDescription?.ToUpper() != RESEND_AGENT.ToUpper())
            {
                return RESEND;
            }
            else if (IsCaseFailed)
            {
                return CONTACT;
            }
            else if (IsEDelivered && !IsPolicyPromiseRequested)
            {
                return ORDER_POLICY_PROMISE;
            }
            else if (!string.IsNullOrWhiteSpace(NBPolicyInfo.FedexTrackingNo))
            {
                return TRACK;
            }
            // An empty label means the banner has no primary action.
            return string.Empty;
        }

        /// <summary>
        /// Rebuilds the banner menu from a full template and removes entries whose conditions fail.
        /// It runs again after the document fetch ends, so the Documents entries reflect the
        /// fetched lists.
        /// </summary>
        private void SetBannerContextMenuList()
        {
            // The current pass still runs right away, with whatever document lists are set now.
            // The queued rebuild corrects the Documents group afterwards.
            if (nbPolicyDocumentsTask != null && !nbPolicyDocumentsTask.IsCompleted)
            {
                // The Documents menu entries depend on the lists filled by the background fetch,
                // so the menu is built again on the main thread once the fetch finishes.
                nbPolicyDocumentsTask.ContinueWith(t => Device.BeginInvokeOnMainThread(SetBannerContextMenuList));
            }

            // The menu is rebuilt from the full list each time, and unavailable entries are
            // removed afterwards. The Documents group disappears once it is empty.
            bannerActionMenuList = new Dictionary<string, List<string>>()
                {
                    {ACTIONS, new List<string>{ ORDER_POLICY_PROMISE, TRACK, CONTACT, UNLOCK, RESEND } },
                    {DOCUMENTS, new List<string>{ VIEW_POLICY_DOCUMENTS, VIEW_POLICY_PROMISE } }
                };

            // Example: eDelivery present but with a non-blocked rejected step removes Order Policy
            // Promise, and so does an existing order.
            if (!IsEDelivered || IsEDeliveryRejected || IsPolicyPromiseRequested)
            {
                bannerActionMenuList[ACTIONS].Remove(ORDER_POLICY_PROMISE);
            }

            if (string.IsNullOrWhiteSpace(NBPolicyInfo.FedexTrackingNo))
            {
                bannerActionMenuList[ACTIONS].Remove(TRACK);
            }

            // Unlock and Resend stay in the menu only while the flags computed in
            // FillNBDeliveryBanner are true. UnlockOrResend clears those flags after success.
            if (!isLocked)
            {
                bannerActionMenuList[ACTIONS].Remove(UNLOCK);
            }

            if (!isResend)
            {
                bannerActionMenuList[ACTIONS].Remove(RESEND);
            }

            // View Policy Documents remains only when the fetched non-promise document list has
            // items.
            if (!policyDocumentList.HasValidItem())
            {
                bannerActionMenuList[DOCUMENTS].Remove(VIEW_POLICY_DOCUMENTS);
            }

            // View Policy Promise needs both eDelivery and a fetched promise document.
            if (!IsEDelivered || policyPromiseDocument == null)
            {
                bannerActionMenuList[DOCUMENTS].Remove(VIEW_POLICY_PROMISE);
            }

            // Only the Documents group is dropped when empty. The Actions group is always kept.
            if (bannerActionMenuList[DOCUMENTS].Count == 0)
            {
                bannerActionMenuList.Remove(DOCUMENTS);
            }
        }

        /// <summary>
        /// Fills the status popup fields for an existing order. The name is trimmed parts joined by
        /// one space, so missing names leave only the space.
        /// </summary>
        private void SetPolicyPromiseStatus(PolicyPromiseDetails policyPromiseDetails)
        {
            this.SentToPerson = policyPromiseDetails.RecipientFirstName?.Trim() + " " + policyPromiseDetails.RecipientLastName?.Trim();
            this.SelectedAddress = Helpers.GetFullAddress(policyPromiseDetails.Address);
            // The order creation date is preferred, with the record creation date as the fallback.
            this.PolicyPromiseRequestedDate = !string.IsNullOrWhiteSpace(policyPromiseDetails.OrderCreationDate) ? policyPromiseDetails.OrderCreationDate :
                policyPromiseDetails.RecordCreatedDate;

            // The state is upper-cased before each list lookup, so the lists are matched against
            // upper-case text.
            string status = policyPromiseDetails.RequestedState;
            // A blank state is shown the same way as INITIATED. A state found in none of the lists
            // leaves the previous text in place.
            if (string.IsNullOrWhiteSpace(status) || status.ToUpper() == "INITIATED")
            {
                PolicyPromiseStatus = "Policy Promise Requested!";
                PolicyPromiseStatusDescription = "Your Policy Promise request has been received.";
                return;
            }

            // The lists are checked in order, processing then mailed then issue, and the first
            // match returns.
            if (Constants.UI.POLICY_PROMISE_PROCESSING_STATUS_LIST.Contains(status.ToUpper()))
            {
                PolicyPromiseStatus = "Policy Promise Order Processing!";
                PolicyPromiseStatusDescription = "Your Policy Promise order is processing.";
                return;
            }

            if (Constants.UI.POLICY_PROMISE_MAILED_STATUS_LIST.Contains(status.ToUpper()))
            {
                PolicyPromiseStatus = "Policy Promise Mailed!";
                PolicyPromiseStatusDescription = "Your Policy Promise order has been mailed.";
                return;
            }

            if (Constants.UI.POLICY_PROMISE_ISSUE_STATUS_LIST.Contains(status.ToUpper()))
            {
                PolicyPromiseStatus = "Processing Issue";
                PolicyPromiseStatusDescription = "Your Policy Promise order was unable to be processed. Please call us to reorder.";
            }
        }

        /// <summary>
        /// The case has succeeded only when every tracker step is complete and, if eDelivery
        /// exists, every eDelivery step is complete as well.
        /// </summary>
        private bool IsCaseSucceeded => CaseTrackerStatusList.All(item => item.IsCompleted) &&
            (!IsEDelivered || EDeliveryStatusList.All(item => item.IsCompleted));
        /// <summary>
        /// Unlike IsEDeliveryRejected, this counts rejected eDelivery steps even when they are
        /// blocked.
        /// </summary>
        private bool IsCaseFailed => CaseTrackerStatusList.Any(Item => Item.IsRejected) ||
            (IsEDelivered && EDeliveryStatusList.Any(Item => Item.IsRejected));
        /// <summary>
        /// A rejected policy gets an empty status description rather than In Process or Complete.
        /// </summary>
        private bool IsPolicyRejected => CaseTrackerStatusList.Any(Item => Item.IsRejected) || IsEDeliveryRejected;
        /// <summary>
        /// Rejected eDelivery steps that are also blocked do not count as an eDelivery rejection.
        /// </summary>
        private bool IsEDeliveryRejected => IsEDelivered && EDeliveryStatusList.Any(Item => Item.IsRejected && !Item.IsBlocked);

        /// <summary>
        /// Loads the policy details and sets the section flags from them. A failed call returns
        /// without touching NBPolicyDetails or any flag.
        /// </summary>
        private async Task FillPolicyDetails()
        {
            ServiceResponse<NBPolicyDetailsResponse> response = await NewBusinessHandler.GetNBPolicyDetails(NBPolicyInfo);
            if (!this.HandleServiceCallErrors(response, true, true))
            {
                return;
            }

            NBPolicyDetails = response.Result;

            // The rate lock card shows only when RateLockDate has non-blank text.
            IsRateLockCardVisible = !string.IsNullOrWhiteSpace(NBPolicyDetails.RateLockDate);
            // The summary dictionary is built by NewBusinessHandler from the same response.
            ApplicationSummary = NewBusinessHandler.GetNBPolicySummary(NBPolicyDetails);
            HasTransferDetails = NBPolicyDetails.TransferDetailsList.HasValidItem(true);
            HasOIRDetails = NBPolicyDetails.OIRPolicyDetailsList.HasValidItem(true);
            HasActionsRequired = NBPolicyDetails.ActionRequiredList.HasValidItem(true);
            HasActionsInProgress = NBPolicyDetails.ActionInProgressList.HasValidItem(true);
            HasActionsCompleted = NBPolicyDetails.ActionCompletedList.HasValidItem(true);
        }

        /// <summary>
        /// Decides whether any action list holds a medical requirement and, if so, loads the
        /// third-party history in the background. The result only sets per-requirement flags and is
        /// not awaited.
        /// </summary>
        private void GetThirdPartyRequirementHistory()
        {
            // This is reached only when none of the required, in-progress or completed lists holds
            // a medical requirement. Otherwise the third-party history is loaded.
            if (!HasActionsRequired || !NBPolicyDetails.ActionRequiredList.Any(item => item.IsMedicalRequirement))
            {
                if (!HasActionsInProgress || !NBPolicyDetails.ActionInProgressList.Any(item => item.IsMedicalRequirement))
                {
                    if (!HasActionsCompleted || !NBPolicyDetails.ActionCompletedList.Any(item => item.IsMedicalRequirement))
                    {
                        return;
                    }
                }
            }

            // The history loads in the background, and afterwards each requirement is flagged when
            // a history entry has the same requirement code.
            Task.Factory.StartNew(() => NewBusinessHandler.GetNBThirdPartyRequirementHistory(NBPolicyInfo.PolicyNumber).Result).ContinueWith(response =>
            {
                // The history is stored before the flags are set, because
                // CheckStatusHistoryAvailability reads it.
                thirdpartyRequirementHistory = response.Result;

                // All three lists are checked, and each is skipped when null.
                NBPolicyDetails.ActionRequiredList?.ForEach(item =>
                {
                    CheckStatusHistoryAvailability(item);
                });
                NBPolicyDetails.ActionInProgressList?.ForEach(item =>
                {
                    CheckStatusHistoryAvailability(item);
                });
                NBPolicyDetails.ActionCompletedList?.ForEach(item =>
                {
                    CheckStatusHistoryAvailability(item);
                });
            });
        }

        /// <summary>
        /// A non-medical requirement is always false. A medical one is true only when some history
        /// entry has the same requirement code.
        /// </summary>
        private void CheckStatusHistoryAvailability(NBPolicyRequirement requirement)
        {
            requirement.IsStatusHistoryAvailable = requirement.IsMedicalRequirement && thirdpartyRequirementHistory.Any(r =>
                r.RequirementCode == requirement.RequirementCode);
        }

        /// <summary>
        /// Fills the contact section for policies without two-way messaging, using the availability
        /// flags and the case manager entries from the policy details.
        /// </summary>
        private void FillCaseCommunicationTab()
        {
            // The separator shows only when both contacts exist.
            IsContactsAvailable = NBPolicyDetails.IsCaseManagerAvailable || NBPolicyDetails.IsUnderwriterAvailable;
            IsContactSeparatorVisible = NBPolicyDetails.IsCaseManagerAvailable && NBPolicyDetails.IsUnderwriterAvailable;

            // With no case manager entries, the topic list keeps its previous value.
            if (!NBPolicyDetails.CaseManagerContactInformation.HasValidItem())
            {
                return;
            }

            List<string> topicList = new List<string>();
            NBPolicyDetails.CaseManagerContactInformation?.ForEach(item =>
            {
                topicList.Add(item.CaseInformation);
            });
            ContactTopicList = topicList;
        }

        /// <summary>
        /// Loads categories and messages for Resonant policies and sets the reply and upload
        /// rights. RefreshPage calls it again after each send, so it resets the compose text every
        /// time.
        /// </summary>
        private async Task FillMessagesTab()
        {
            MessageEntryPlaceholder = "Write a message...";
            MessageEntryText = "";

            // Categories load before the messages, so the primary list is ready even when the
            // message call fails.
            newMessageCategoryList = await NewBusinessHandler.GetNewMessageCategoryList(NBPolicyDetails);
            FillPrimaryMessageCategoryList();

            // The message call's failure leaves the rights flags and message lists from any
            // earlier load.
            ServiceResponse<TwoWayMessageListResponse> response = await NewBusinessHandler.GetNBMessages(NBPolicyInfo.PolicyNumber, false);
            if (!this.HandleServiceCallErrors(response, true, false) || response.Result == null)
            {
                return;
            }

            // Both rights go through the same role check, each with its own server flag.
            this.IsCommunicationAllowed = IsMessagingAllowed(response.Result.CommunicationAllowed);
            this.IsUploadAllowed = IsMessagingAllowed(response.Result.UploadAllowed);

            if (HasActionsRequired)
            {
                // &= only ever narrows the permission. A requirement that already cannot upload or
                // reply stays that way even if the server allows it.
                NBPolicyDetails.ActionRequiredList.ForEach(item => { item.CanUploadForms &= this.IsUploadAllowed; item.CanReply &= this.IsCommunicationAllowed; });
            }
            // Completed actions are not narrowed, only required and in-progress items.
            if (HasActionsInProgress)
            {
                NBPolicyDetails.ActionInProgressList.ForEach(item => { item.CanUploadForms &= this.IsUploadAllowed; item.CanReply &= this.IsCommunicationAllowed; });
            }

            // With no messages, the message lists and their flags keep their earlier values.
            if (!response.Result.CommunicationResponseList.HasValidItem())
            {
                return;
            }

            nbMessageDetailsList = response.Result.CommunicationResponseList;

            // Read and unread threads are built from the same raw list, and the two calls differ
            // only in their last argument.
            List<MessageDetails> readMessages = NewBusinessHandler.CreateMessageThreadList(nbMessageDetailsList, IsCommunicationAllowed, false);
            NBMessageList = new ObservableCollection<MessageDetails>(readMessages);
            HasReadMessages = NBMessageList.HasValidItem();

            List<MessageDetails> unreadMessages = NewBusinessHandler.CreateMessageThreadList(nbMessageDetailsList, IsCommunicationAllowed, true);
            UnreadNBMessageList = new ObservableCollection<MessageDetails>(unreadMessages);
            HasUnreadMessages = UnreadNBMessageList.HasValidItem();

            HasReadAndUnreadMessages = HasReadMessages && HasUnreadMessages;
        }

        /// <summary>
        /// Shows the message category highlight once per install. Only the exact saved value "TRUE"
        /// suppresses it.
        /// </summary>
        public async Task DisplayNewFeatureHighlightForMessageCategories()
        {
            if (ConfigurationHandler.GetConfigurationItemValue("NEW_FEATURE_HIGHLIGHT_FOR_NB_MESSAGE_CATEGORY_SHOWN") == "TRUE")
            {
                return;
            }

            this.NewFeatureTitleImage = "messageCategoryHighlight.png";
            this.NewFeatureTitle = "New Messaging Feature";
            this.NewFeatureMessage = "Select a category before typing out your message, helping us get it to the right person the first time.";
            // The short delay separates setting the texts from making the highlight visible.
            await Task.Delay(100);
            // The highlight is shown at most once, because the flag is saved as soon as it is
            // displayed.
            this.IsNewFeatureHighlightVisible = true;
            ConfigurationHandler.SaveConfigurationItem("NEW_FEATURE_HIGHLIGHT_FOR_NB_MESSAGE_CATEGORY_SHOWN", "TRUE");
        }

        /// <summary>
        /// Combines the server flag with the signed-in user and role. Example: flag false and role
        /// in the restricted list gives false; flag false and role outside the list gives true.
        /// </summary>
        private bool IsMessagingAllowed(bool allowedInPMT)
        {
            var LOGGED_IN_AGENT_ROLE = "LOGGED_IN_AGENT_ROLE";
            // The role is read from the signed-in agent info under the LOGGED_IN_AGENT_ROLE key.
            var agentRole = BusinessFacade.Instance.LoggedInAgentInfo[LOGGED_IN_AGENT_ROLE];
            // The AGENTDEMO user is always allowed. Otherwise the server flag allows it, or the
            // agent's role must not be in the restricted list.
            return BusinessFacade.Instance.LoggedInAgentUserId.ToUpper() == "AGENTDEMO" ? true :
                allowedInPMT || !Constants.PartyRole.AGENT_ROLES_NB_RESTRICTED.Contains(agentRole);
        }

        /// <summary>
        /// Sends the unread ids for this policy in the background and records the server's answer.
        /// A false answer leaves the flag clear, so the next call tries again.
        /// </summary>
        public void UpdateNewMessagesAsRead()
        {
            // Unread messages are marked as read once per page instance, and only after the server
            // confirms it.
            if (unreadMessagesMarkedAsRead)
            {
                return;
            }

            // The ids come from the raw message list, not the display lists.
            List<string> unreadMessageIds = NewBusinessHandler.GetUnreadMessageIds(nbMessageDetailsList);
            Task.Factory.StartNew(() => InboxHandler.UpdateInboxMessagesAsRead
                (NBPolicyInfo.PolicyNumber, unreadMessageIds, false).Result).ContinueWith(response =>
                {
                    unreadMessagesMarkedAsRead = response.Result;
                });
        }

        /// <summary>
        /// Switches the picker back to top-level category names in their stored order.
        /// </summary>
        public void FillPrimaryMessageCategoryList()
        {
            this.NBMessageCategoryList = newMessageCategoryList.Select(item => item.Category).ToList();
            this.IsPrimaryMessageCategory = true;
        }

        /// <summary>
        /// Example: a category with two subcategories switches the list to those two and returns
        /// true. A category with none, or an unknown one, returns false and changes nothing.
        /// </summary>
        public bool FillSecondaryMessageCategoryList(string selectedCategory)
        {
            // An unknown category falls back to an empty one, which returns false so the caller
            // stays on the primary list.
            MessageCategory messageCategory = newMessageCategoryList.FirstOrDefault(item => item.Category == selectedCategory) ?? new MessageCategory();
            if (!messageCategory.SubCategories.HasValidItem())
            {
                return false;
            }

            this.SelectedPrimaryMessageCategory = selectedCategory;
            this.NBMessageCategoryList = messageCategory.SubCategories;
            this.IsPrimaryMessageCategory = false;
            return true;
        }

        /// <summary>
        /// Opens an existing thread for the chosen category when one matches. Otherwise it opens a
        /// blank compose panel with fresh upload state.
        /// </summary>
        public void SetupNewMessageEntryLayout(string selectedCategory)
        {
            NBPolicyRequirement selectedRequirement = GetRequirementObject(selectedCategory);
            // Example: choosing "Exam - Insured B" matches a requirement named "Exam" for that
            // insured, so threads are searched under "Exam" instead of the full text.
            string subjectMatch = selectedRequirement != null ? selectedRequirement.Requirement : selectedCategory;

            // Unread threads are searched before read ones, and the most recent matching thread is
            // opened instead of starting a new one.
            MessageDetails unreadMessageThread = UnreadNBMessageList?.LastOrDefault(item =>
                IsMessageCategorySubjectMatch(item, subjectMatch)) ?? NBMessageList?.LastOrDefault(item =>
                    IsMessageCategorySubjectMatch(item, subjectMatch));

            if (unreadMessageThread != null)
            {
                DisplaySelectedMessageThread(unreadMessageThread, true);
                return;
            }

            this.SelectedMessageCategory = selectedCategory;
            // A fresh upload list and a serial of 0 keep files and numbering from a previous
            // compose out of this one.
            this.UploadDocumentList = new ObservableCollection<DocumentInfo>();
            this.ScannedDocumentSNo = 0;

            this.ErrorText = string.Empty;
            // The detail panels are mutually exclusive, so each opener hides the other three
            // first.
            this.IsNBPolicyUploadDetailsVisible = this.IsNBPolicyMessageThreadVisible = this.IsPolicyPromiseOrderDetailsVisible = false;
            this.OpenDetailContent = true;
            this.IsNBNewMessageLayoutVisible = true;
        }

        private bool IsMessageCategorySubjectMatch(MessageDetails item, string subjectMatch)
        {
            // A thread matches its category either by the bare subject or by the "Replied To " or
            // "Uploaded " prefix that reply and upload subjects carry.
            return item.Subject == subjectMatch || item.Subject == "Replied To " + subjectMatch 
                || item.Subject == "Uploaded " + subjectMatch;
        }

        /// <summary>
        /// Shows a thread in the detail area. A message with replies is expanded to its whole
        /// thread from the raw list, and any other message is shown alone.
        /// </summary>
        public void DisplaySelectedMessageThread(MessageDetails latestMessageInThread, bool isFocused)
        {
            if (latestMessageInThread.HasMessageReplies)
            {
                // The thread is rebuilt from its parent in the full message list, with the parent
                // first and then its replies in their stored order.
                MessageDetails parent = nbMessageDetailsList.FirstOrDefault(item => item.MessageId == latestMessageInThread.ParentMessage.MessageId);
                // The thread is built from the parent's own reply list, not from the message that
                // was passed in.
                List<MessageDetails> threadList = new List<MessageDetails> { parent };
                threadList.AddRange(parent.MessageReplyList);
                // Each message is passed through UpdateNBMessage before being shown.
                threadList.ForEach(message => NewBusinessHandler.UpdateNBMessage(message, null, true));
                this.SelectedMessageThread = new ObservableCollection<MessageDetails>(threadList);
            }
            else
            {
                this.SelectedMessageThread = new ObservableCollection<MessageDetails> { latestMessageInThread };
            }

            this.MessageEntryPlaceholder = "Reply...";

            // Opening a thread hides the compose, upload and order panels.
            this.IsNBPolicyUploadDetailsVisible = this.IsNBNewMessageLayoutVisible = this.IsPolicyPromiseOrderDetailsVisible = false;
            this.OpenDetailContent = true;
            this.IsNBPolicyMessageThreadVisible = true;
            this.IsMessageEntryFocused = isFocused;
        }

        /// <summary>
        /// Only the exact context "Requirement" picks the requirement menu. Any other value,
        /// including the default empty string, picks the banner menu.
        /// </summary>
        public void SetContextMenu(string context = "")
        {
            // The menu is cloned so the removals made for one display do not change the shared
            // static requirement menu or the banner menu.
            NBContextMenuList = (context == "Requirement" ? requirementActionMenuList : bannerActionMenuList).Clone();
        }

        #region MELLELIA-ITE  

        /// <summary>
        /// Created once on first access and reused afterwards. Each run awaits the whole action.
        /// </summary>
        public ICommand NBActionCommand => nbActionCommand ?? (nbActionCommand = new Command(async (obj) =>
        {
            await ExecuteNBActionCommand(obj);

        }));
        private ICommand nbActionCommand;

        /// <summary>
        /// Runs one menu or banner action chosen by its label. A value matching no label falls to
        /// the default case and does nothing except closing the menu.
        /// </summary>
        private async Task ExecuteNBActionCommand(object obj)
        {
            // The shared busy flag drops taps while another navigation or action runs.
            if (Navigator.IsBusy)
            {
                return;
            }
            // Busy and loading are set together and cleared together in the finally block, even
            // when the action fails.
            Navigator.IsBusy = IsLoading = true;
            try
            {
                switch (obj)
                {
                    case CONTACT:
                        AnalyticsService.LogEventsToGoogleAnalytics("New Business", "ExecuteNBActionCommand",
                            "Context Menu - Contact tapped");
                        // The activity is logged after navigation completes.
                        await Navigator.NavigateTo(PageName.NewBusinessContactPage);
                        UserActivityLogHandler.LogUserActivity(UserActivityLogTypeId.context_menu_contact_tapped);
                        break;
                    case ORDER_POLICY_PROMISE:
                        AnalyticsService.LogEventsToGoogleAnalytics("New Business", "ExecuteNBActionCommand",
                            "Order Policy Promise tapped");
                        await OnOrderPolicyPromiseTapped();
                        break;
                    case TRACK:
                        AnalyticsService.LogEventsToGoogleAnalytics("New Business", "ExecuteNBActionCommand",
                            "Track tapped");
                        // The tracking URL on the policy summary opens in the in-app viewer.
                        OpenInAppWebViewer(NBPolicyInfo.FedexTrackingUrl);
                        UserActivityLogHandler.LogUserActivity(UserActivityLogTypeId.track_tapped);
                        break;
                    case VIEW_POLICY_DOCUMENTS:
                        AnalyticsService.LogEventsToGoogleAnalytics("New Business", "ExecuteNBActionCommand",
                            "Context Menu - View Policy Documents tapped");
                        DocumentListingPopupTitle = "Choose Policy Document";
                        // The popup lists the non-promise documents from the background fetch.
                        DocumentsList = policyDocumentList;
                        IsDocumentListingPopupVisible = true;
                        UserActivityLogHandler.LogUserActivity(UserActivityLogTypeId.view_policy_documents_tapped);
                        break;
                    case VIEW_POLICY_PROMISE:
                        AnalyticsService.LogEventsToGoogleAnalytics("New Business", "ExecuteNBActionCommand",
                            "Context Menu - View Policy Promise tapped");
                        // Runs the shared document viewer with the promise document found by the
                        // fetch.
                        this.ViewDocumentCommand.Execute(policyPromiseDocument);
                        UserActivityLogHandler.LogUserActivity(UserActivityLogTypeId.view_policy_promise_tapped);
                        break;
                    case DOWNLOAD_FORMS:
                        AnalyticsService.LogEventsToGoogleAnalytics("New Business", "ExecuteNBActionCommand",
                            "Download Form(s) tapped");
                        // The forms URL is opened in the in-app viewer.
                        OpenInAppWebViewer(formsUrl);
                        break;
                    case UNLOCK:
                    case RESEND:
                        // Unlock and Resend send the same request. Which success texts appear
                        // depends on the isLocked and isResend flags.
                        await UnlockOrResend();
                        break;
                    default:
                        break;
                }
                // DismissContextMenu is pulsed true here and reset in finally, so the menu closes
                // on every handled action.
                DismissContextMenu = true;
            }
            catch (Exception ex)
            {
                // do nothing
            }
            finally
            {
                Navigator.IsBusy = DismissContextMenu = IsLoading = false;
            }
        }

        /// <summary>
        /// Prepares and opens the order panel: it resolves both addresses, preselects one, sets the
        /// message and hides the other panels. It returns false only when something throws.
        /// </summary>
        private async Task<bool> OnOrderPolicyPromiseTapped()
        {
            try
            {
                // The agent address is resolved from the profile, while the client address needs a
                // policy role call.
                this.IsAgentAddressAvailable = SetAgentAddress();
                this.IsClientAddressAvailable = await SetClientAddress();
                // The agent address is preselected when it is valid. Otherwise the client's
                // address is used.
                this.IsAgentSelected = IsAgentAddressAvailable;
                // Example: agent invalid and client valid gives client selected. Both invalid sets
                // this flag, and the panel still opens.
                this.IsNoDeliveryAddressAvailable = !IsAgentAddressAvailable && !IsClientAddressAvailable;
                SetPolicyPromiseMessage();

                UserActivityLogHandler.LogUserActivity(UserActivityLogTypeId.policy_promise_order_tapped);
                this.IsNBPolicyUploadDetailsVisible = this.IsNBPolicyMessageThreadVisible = this.IsNBNewMessageLayoutVisible = false;
                this.OpenDetailContent = true;
                this.IsPolicyPromiseOrderDetailsVisible = true;
                return true;
            }
            catch (Exception ex)
            {
                // do nothing
                return false;
            }
        }

        /// <summary>
        /// Checks only the profile's first address. On success it stores the address object and the
        /// display strings used by the order panel and the request.
        /// </summary>
        private bool SetAgentAddress()
        {
            if (!BusinessFacade.Instance.AgentProfile.Addresses.HasValidItem(true))
            {
                return false;
            }

            agentAddressObj = BusinessFacade.Instance.AgentProfile.Addresses[0];
            if (!Helpers.IsValidAddress(agentAddressObj))
            {
                return false;
            }

            // A missing profile gives an empty PersonalDetails, so the name comes from empty
            // parts.
            PersonalDetails profile = BusinessFacade.Instance.AgentProfile.ProfileInfo ?? new PersonalDetails();
            agentname = Helpers.GetFullName(profile.FirstName, profile.MiddleName, profile.LastName);
            agentAddressString = Helpers.GetFullAddress(agentAddressObj);
            AgentAddress = string.Concat(agentname, "\n", agentAddressString);

            return true;
        }

        /// <summary>
        /// Picks the client role from the first role element and validates its first address. Any
        /// missing piece returns false without changing ClientAddress.
        /// </summary>
        private async Task<bool> SetClientAddress()
        {
            PolicyRoleResponse policyRoleResponse = await RequestPolicyRole();
            if (policyRoleResponse == null || !policyRoleResponse.elements.HasValidItem(true) || !policyRoleResponse.elements[0].Roles.HasValidItem(true))
            {
                return false;
            }

            List<Role> roleList = policyRoleResponse.elements[0].Roles;
            // For annuity type "A" the annuitant is preferred. Otherwise the first role is used.
            clientRoleInfo = (policyDeliveryInfo.AnnuityType == "A" && roleList.Any(item => item.ContractPartyRole == "Annuitant"))
                ? roleList.FirstOrDefault(item => item.ContractPartyRole == "Annuitant") : policyRoleResponse.elements[0].Roles[0];

            if (!clientRoleInfo.Address.HasValidItem(true))
            {
                return false;
            }

            clientAddressObj = clientRoleInfo.Address[0];
            if (!Helpers.IsValidAddress(clientAddressObj))
            {
                return false;
            }

            clientName = Helpers.GetFullName(clientRoleInfo.FirstName, clientRoleInfo.MiddleName, clientRoleInfo.LastName);
            clientAddressString = Helpers.GetFullAddress(clientAddressObj);
            ClientAddress = string.Concat(clientName, "\n", clientAddressString);

            return true;
        }

        /// <summary>
        /// Returns the role response, or null after any service error or exception, so callers only
        /// need a null check.
        /// </summary>
        private async Task<PolicyRoleResponse> RequestPolicyRole()
        {
            try
            {
                // get customer billing address
                PolicyRoleRequest request = new PolicyRoleRequest()
                {
                    PolicyNumber = NBPolicyInfo.PolicyNumber
                };
                ServiceResponse<PolicyRoleResponse> response = await NewBusinessHandler.RequestPolicyRole(request);
                if (!this.HandleServiceCallErrors(response, true, true))
                {
                    return null;
                }

                return response.Result;
            }
            catch (Exception e)
            {
                return null;
            }
        }

        public ICommand PolicyPromiseAddressSelectedCommand => policyPromiseAddressSelectedCommand ?? (policyPromiseAddressSelectedCommand = new Command
            (obj => ExecutePolicyPromiseAddressSelectedCommand(obj)));
        private ICommand policyPromiseAddressSelectedCommand;

        /// <summary>
        /// The parameter must be a string. Exactly "AGENT" selects the agent, and any other value
        /// selects the client.
        /// </summary>
        private void ExecutePolicyPromiseAddressSelectedCommand(object obj)
        {
            string address = (string)obj;
            this.IsAgentSelected = address == "AGENT";
            AnalyticsService.LogEventsToGoogleAnalytics("New Business", "PolicyPromiseAddressSelectedCommand",
                        "Policy promise " + address + " Address tapped");
            SetPolicyPromiseMessage();
        }

        /// <summary>
        /// Copies the chosen party's name and address and picks the note. It relies on the names
        /// and strings stored when the order panel opened.
        /// </summary>
        private void SetPolicyPromiseMessage()
        {
            SentToPerson = IsAgentSelected ? agentname : clientName;
            SelectedAddress = IsAgentSelected ? agentAddressString : clientAddressString;
            // The mailing delay note is shown only for a client order while eDelivery is still
            // incomplete.
            PolicyPromiseMessage = !this.IsAgentSelected && this.IsEDelivered && !this.EDeliveryStatusList.All(item => item.IsCompleted)
            ? "Your Client’s Policy Promise will be mailed after the eDelivery is completed." : "This may take 7-10 business days to process";
        }

        /// <summary>
        /// Sends the policy promise order for the party chosen in the open order panel. It needs
        /// the address and role fields that OnOrderPolicyPromiseTapped filled.
        /// </summary>
        public async Task RequestPolicyPromise()
        {
            if (Navigator.IsBusy)
            {
                return;
            }
            Navigator.IsBusy = IsLoading = true;
            try
            {
                string role = string.Empty;
                string firstName = string.Empty, lastName = string.Empty;
                Contact contact = new Contact();
                Address address = new Address();

                if (this.IsAgentSelected)
                {
                    role = "Agent";
                    // The agent's names are read from the profile again here, not from the stored
                    // display name.
                    firstName = BusinessFacade.Instance.AgentProfile.ProfileInfo.FirstName;
                    lastName = BusinessFacade.Instance.AgentProfile.ProfileInfo.LastName;
                    // Only the first contact is sent. With none, an empty Contact is sent.
                    contact = BusinessFacade.Instance.AgentProfile.Contacts.HasValidItem() ? BusinessFacade.Instance.AgentProfile.Contacts[0] : new Contact();
                    // The address is cloned so that assigning an AddressId below does not alter
                    // the profile or role object.
                    address = agentAddressObj.Clone();
                }
                else
                {
                    role = "Client";
                    firstName = clientRoleInfo.FirstName;
                    lastName = clientRoleInfo.LastName;
                    contact = clientRoleInfo.Contact.HasValidItem() ? clientRoleInfo.Contact[0] : new Contact();
                    address = clientAddressObj.Clone();
                }

                // A blank AddressId gets a new GUID so the request always carries an id.
                if (string.IsNullOrWhiteSpace(address?.AddressId))
                {
                    address.AddressId = Guid.NewGuid().ToString();
                }

                // The policy number comes from the delivery details of the last tracker call.
                PolicyPromiseRequest request = new PolicyPromiseRequest()
                {
                    RequestSource = "Agent App",
                    RequestorType = role,
                    UserId = BusinessFacade.Instance.LoggedInAgentUserId,
                    PolicyNumber = this.policyDeliveryInfo.PolicyNumber,
                    FirstName = firstName,
                    LastName = lastName,
                    Contact = contact,
                    Address = address,
                };

                ServiceResponse<PolicyPromiseResponse> response = await NewBusinessHandler.RequestPolicyPromise(request);
                // A null Status is treated as a failure even when the call itself succeeded.
                if (!this.HandleServiceCallErrors(response, true, true) || response.Result.Status == null)
                {
                    DisplayAlertPopup("Processing Issue", "Your Policy Promise order was unable to be processed. Please call us to reorder.");
                    return;
                }

                // On success the status fields are set locally, without waiting for a tracker
                // reload.
                PolicyPromiseStatus = "Policy Promise Requested!";
                PolicyPromiseStatusDescription = "Your Policy Promise request has been received.";
                // Today's date is shown locally until the next tracker load supplies the server's
                // order date.
                PolicyPromiseRequestedDate = DateTime.Today.ToDateString("MM/dd/yyyy", false);
                // This opens the status popup right away.
                this.IsPolicyPromiseStatusPopupVisible = this.IsPolicyPromiseRequested = true;
                // After an order the banner button is cleared, and the menu is rebuilt so Order
                // Policy Promise drops out because IsPolicyPromiseRequested is now true.
                this.DeliveryButtonText = string.Empty;
                SetBannerContextMenuList();
                UserActivityLogHandler.LogUserActivity(UserActivityLogTypeId.policy_promise_request);
            }
            catch (Exception e)
            {
                // do nothing
            }
            finally
            {
                Navigator.IsBusy = IsLoading = false;
            }
        }

        /// <summary>
        /// Reopens the status popup for an order that already exists.
        /// </summary>
        public ICommand ViewPolicyPromiseStatusCommand => viewPolicyPromiseStatusCommand ?? (viewPolicyPromiseStatusCommand = new Command(() =>
        {
            IsPolicyPromiseStatusPopupVisible = true;
            AnalyticsService.LogEventsToGoogleAnalytics("New Business", "ViewPolicyPromiseStatusCommand",
                "Policy Promise Status - View details");
        }));
        private ICommand viewPolicyPromiseStatusCommand;

        /// <summary>
        /// Closing the popup also clears DisplayPopup through the property setter.
        /// </summary>
        public ICommand ClosePolicyPromiseStatusPopupCommand => closePolicyPromiseStatusPopupCommand ?? (closePolicyPromiseStatusPopupCommand = new Command(() =>
        {
            IsPolicyPromiseStatusPopupVisible = false;
            AnalyticsService.LogEventsToGoogleAnalytics("New Business", "ClosePolicyPromiseStatusPopupCommand",
                "PolicyPromiseStatusPopup - Close");
        }));
        private ICommand closePolicyPromiseStatusPopupCommand;

        /// <summary>
        /// Sends the unlock or resend request for the current envelope and shows the result popup.
        /// After a success the tracker reloads, which recomputes the banner, its flags and its
        /// menu.
        /// </summary>
        private async Task UnlockOrResend()
        {
            NBUnlockResendRequest request = new NBUnlockResendRequest
            {
                EnvelopeId = policyDeliveryInfo.EnvelopeID,
                PolicyNumber = NBPolicyInfo.PolicyNumber
            };

            ServiceResponse<NBUnlockResendResponse> response = await NewBusinessHandler.UnlockOrResendEnvelop(request);
            // When the service call reports an error, the method returns before any popup is
            // shown.
            if (!this.HandleServiceCallErrors(response, true, false))
            {
                return;
            }

            // 200 means success, and 204 means the request was already processed, which shows the
            // 15-minute wait message. Any other code shows the generic failure.
            if (response.Result.ResponseCode == 200)
            {
                // When no address came back, the popup shows no recipient line.
                this.SentEmail = !string.IsNullOrWhiteSpace(response.Result.Email) ? "Sent to: " + response.Result.Email : string.Empty;

                if (isLocked)
                {
                    // The unlock message differs depending on whether the current eDelivery step
                    // is "Locked out by Agent".
                    bool isAgentEditedLock = EDeliveryStatusList.Any(item => item.IsCurrentStatus && item.PolicyStatus == LOCKED_OUT_BY_AGENT);

                    this.UnlockResendImageSource = "unlock.png";
                    this.UnlockResendTitle = UNLOCK_SUCCESS_TITLE;
                    this.UnlockResendMessage = isAgentEditedLock ? UNLOCK_SUCCESS_AGENT_MESSAGE : UNLOCK_SUCCESS_CUSTOMER_MESSAGE;
                    // The flags are reset before the tracker reload, which recomputes them from
                    // the fresh delivery status.
                    isLocked = false;
                    UserActivityLogHandler.LogUserActivity(UserActivityLogTypeId.eDelivery_Unlock);
                }
                else if (isResend)
                {
                    // The resend message depends on whether the derived status was the agent
                    // resend status.
                    bool isAgentResent = policyDeliveryInfo.DerivedStatusDescription?.ToUpper() == RESEND_AGENT.ToUpper();

                    this.UnlockResendImageSource = "resend.png";
                    this.UnlockResendTitle = RESEND_SUCCESS_TITLE;
                    this.UnlockResendMessage = isAgentResent ? RESEND_SUCCESS_AGENT_MESSAGE : RESEND_SUCCESS_CUSTOMER_MESSAGE;
                    isResend = false;
                    UserActivityLogHandler.LogUserActivity(UserActivityLogTypeId.eDelivery_Resend);
                }

                IsUnlockResendPopupVisible = true;
                // The tracker reload also starts a new document fetch and rebuilds the banner
                // menu.
                await FillNewPolicyCaseTracker();
            }
            else if (response.Result.ResponseCode == 204)
            {
                this.UnlockResendImageSource = "error.png";
                this.UnlockResendTitle = RESEND_UNLOCK_FAILED_TITLE;
                this.UnlockResendMessage = RESEND_UNLOCK_FAILED_TIME_MESSAGE;
                IsUnlockResendPopupVisible = true;
            }
            else
            {
                this.UnlockResendImageSource = "error.png";
                this.UnlockResendTitle = RESEND_UNLOCK_GENERIC_FAILED_TITLE;
                this.UnlockResendMessage = RESEND_UNLOCK_FAILED_GENERAL_CUSTOMER_MESSAGE;
                IsUnlockResendPopupVisible = true;
            }
        }

        /// <summary>
        /// Only the exact parameter "EXPAND" expands the tracker, and only expanding is logged.
        /// </summary>
        public ICommand CaseTrackerExpandCollapseCommand => caseTrackerExpandCollapseCommand ?? (caseTrackerExpandCollapseCommand = new Command((obj) =>
        {
            IsCaseTrackerExpanded = (obj as string) == "EXPAND";
            if (IsCaseTrackerExpanded)
            {
                UserActivityLogHandler.LogUserActivity(UserActivityLogTypeId.nb_case_tracker_tapped, "Case Tracker");
            }
        }));
        private ICommand caseTrackerExpandCollapseCommand;

        /// <summary>
        /// The command waits for the transfer lookup and any navigation to finish.
        /// </summary>
        public ICommand ViewTransferDetailsCommand => viewTransferDetailsCommand ?? (viewTransferDetailsCommand = new Command(async () =>
        {
            await ExecuteViewTransferDetailsCommand();
        }));
        private ICommand viewTransferDetailsCommand;

        /// <summary>
        /// Opens the transfer details page for this policy. It maps the policy's first transfer
        /// status to a report filter and navigates with the first report entry.
        /// </summary>
        private async Task ExecuteViewTransferDetailsCommand()
        {
            // Transfer details wait until the cards have loaded, because they read
            // NBPolicyDetails.
            if (Navigator.IsBusy || IsCardsLoading)
            {
                return;
            }

            Navigator.IsBusy = IsLoading = true;

            try
            {
                // Only the first transfer entry is used.
                string transferStatus = NBPolicyDetails.TransferDetailsList[0].TransferStatus;
                // The status is taken from the suffix, ignoring case. For example, "Transfer
                // Closed" gives "Closed", "Partially Completed" gives "Completed", and anything
                // else gives "Pending".
                string status = transferStatus.EndsWith("Closed", StringComparison.InvariantCultureIgnoreCase) ? "Closed" :
                    transferStatus.EndsWith("Completed", StringComparison.InvariantCultureIgnoreCase) ? "Completed" :
                    "Pending";

                // The base filters from TransferHandler are combined with this policy number and
                // the derived status.
                Dictionary<string, string> additionalFilters = TransferHandler.GetBaseFilters();

                TransferFilters filters = new TransferFilters()
                {
                    SearchFilterList = new List<string>() { NBPolicyInfo.PolicyNumber },
                    TransferStatus = status,
                    MoreFilters = additionalFilters,
                };

                // The report is requested from position 0. An empty result returns quietly through
                // the finally block.
                ServiceResponse<TransferReportResponse> response = await TransferHandler.GetNBTransferReport(filters, 0);
                if (response.Result == null || !response.Result.TransferList.HasValidItem(true))
                {
                    return;
                }

                var transferDetails = response.Result.TransferList[0];
                // The derived status is passed along with the transfer entry.
                await Navigator.NavigateTo(PageName.TransferDetailsPage, transferDetails, status);
                UserActivityLogHandler.LogUserActivity(UserActivityLogTypeId.nb_transfer_details_tapped, transferDetails.PolicyNumber);
            }
            catch (Exception e)
            {
                // do nothing
            }
            finally
            {
                Navigator.IsBusy = IsLoading = false;
            }
        }

        /// <summary>
        /// Only the exact parameter "SHOW" makes completed actions visible.
        /// </summary>
        public ICommand ShowHideCompletedActionItemsCommand => showHideCompletedActionItemsCommand ?? (showHideCompletedActionItemsCommand = new Command((obj) =>
        {
            this.IsCompletedActionsVisible = (obj as string) == "SHOW";
            // Showing completed actions hides the show link, and hiding them brings the link back.
            this.HasActionsCompleted = !IsCompletedActionsVisible;
        }));
        private ICommand showHideCompletedActionItemsCommand;

        /// <summary>
        /// Opens an email to the case manager or the underwriter. The recipient depends on the
        /// argument, or on the chosen topic when the argument is null.
        /// </summary>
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

                // Returning here still runs the finally block, so the busy flags are cleared.
                if (IsCardsLoading)
                {
                    return;
                }

                // A null argument means the topic picker path, which needs a chosen topic. Tapping
                // a specific contact passes CASEMANAGER or UNDERWRITER.
                if (obj == null && string.IsNullOrWhiteSpace(ContactTopic))
                {
                    ContactTopicError = "Choose a topic.";
                    return;
                }

                string caseManagerEmail;
                // A string argument other than the two known values takes the default branch, the
                // same as null.
                switch (obj)
                {
                    case "CASEMANAGER":
                        caseManagerEmail = NBPolicyDetails.CaseManagerEmailId ?? string.Empty;
                        break;
                    case "UNDERWRITER":
                        caseManagerEmail = NBPolicyDetails.UnderWriterEmailId ?? string.Empty;
                        break;
                    default:

                        bool isModCo = NBPolicyInfo.LineOfBusiness == "J";
                        bool isOir = ContactTopic == "Reason for offer other than applied for";
                        // The underwriter gets the mail only for the offer-other-than-applied-for
                        // topic, only when an underwriter email exists, and only outside line of
                        // business "J". Otherwise it goes to the case manager.
                        caseManagerEmail = (!isModCo && isOir && NBPolicyDetails.IsUnderwriterEmailAvailable) ?
                        NBPolicyDetails.UnderWriterEmailId : NBPolicyDetails.CaseManagerEmailId ?? string.Empty;
                        break;
                }

                string email = caseManagerEmail;
                // The subject is the policy number and the insured's full name, joined by a comma.
                string subject = NBPolicyInfo.PolicyNumber + ", " + NBPolicyInfo.InsuredFullName;
                // Only the topic path prefills the body, with "Regarding <topic>".
                string message = obj == null ? "Regarding " + this.ContactTopic : string.Empty;

                await SendEmail(new List<string> { email }, subject, message);
            }
            catch (Exception e)
            {
                // do nothing
            }
            finally
            {
                Navigator.IsBusy = IsLoading = false;
            }
        }

        /// <summary>
        /// Opens the status page for one requirement, with the history list loaded in the
        /// background. If that load has not finished, the list passed may still be unset.
        /// </summary>
        public async Task ViewRequirementStatusHistory(NBPolicyRequirement requirement)
        {
            IsLoading = true;
            try
            {
                UserActivityLogHandler.LogUserActivity(UserActivityLogTypeId.view_transaction_history, $"{NBPolicyInfo?.PolicyNumber} - {requirement.RequirementCode}");
                await Navigator.NavigateTo(PageName.NewBusinessRequirementStatusPage, requirement, thirdpartyRequirementHistory);
            }
            catch (Exception e)
            {
                // do nothing
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Opens the upload panel as a reply to one requirement. Setting SelectedMessageCategory to
        /// its name makes the later subject and requirement lookups resolve to it.
        /// </summary>
        public void ReplyToPolicyRequirement(NBPolicyRequirement item)
        {
            SelectedRequirementItem = item;
            SelectedMessageCategory = item.Requirement;

            IsNBNewMessageLayoutVisible = IsNBPolicyMessageThreadVisible = IsPolicyPromiseOrderDetailsVisible = false;
            IsRequirementReply = OpenDetailContent = IsNBPolicyUploadDetailsVisible = true;
        }

        /// <summary>
        /// Copies either a formatted message, as its ToString text, or a plain string. Any other
        /// argument type does nothing.
        /// </summary>
        public async Task CopyMessageToClipboard(object obj)
        {
            string copiedText;
            if (obj is FormattedString)
            {
                copiedText = ((FormattedString)obj).ToString();
            }
            else if (obj is string)
            {
                copiedText = (string)obj;
            }
            else
            {
                return;
            }
            await Clipboard.SetTextAsync(copiedText);
            UtilityService.DisplayToastMessage("Text Copied");
        }

        /// <summary>
        /// The argument is cast straight to FormattedString, so it must be one. Each span is tested
        /// on its own against the phone pattern.
        /// </summary>
        public void DialPhoneNumber(object obj)
        {
            FormattedString formattedString = (FormattedString)obj;
            string phoneNumber = "";
            formattedString.Spans.ToList().ForEach(span =>
            {
                // The span must be a whole US-style number, for example "(555) 123-4567",
                // "555-123-4567" or "+1 555 123 4567". If several spans match, the last one wins.
                if (Regex.IsMatch(span.Text, "^(\\+[1][ ]?|([1][- ]))?(\\((\\d{3})\\)|(\\d{3}))[- ]?(\\d{3})[- ]?(\\d{4})$"))
                {
                    phoneNumber = span.Text;
                }
            });

            // Nothing is dialled when no span matched.
            if (!string.IsNullOrWhiteSpace(phoneNumber))
            {
                // The number is passed on after TrimSpecialCharacters.
                UtilityService.MakePhoneCall("", phoneNumber.TrimSpecialCharacters(true, false));
            }
        }

        /// <summary>
        /// Starts a scan or a gallery pick for an upload. It returns true once the scanner has been
        /// requested or a preview page has been opened, and false when capture is unsupported,
        /// cancelled or fails.
        /// </summary>
        public async Task<bool> GetUploadDocumentPage(string documentSource)
        {
            // Scanning needs camera capture support, and picking from the gallery does not.
            if (documentSource == "Scan" && !MediaPicker.IsCaptureSupported)
            {
                DisplayAlertPopup("", "Image Capture is not supported in this device.");
                return false;
            }

            // The serial increases before any capture, so each preview gets a new number even when
            // the capture is later cancelled.
            this.ScannedDocumentSNo = this.ScannedDocumentSNo + 1;

            if (documentSource == "Scan")
            {
                UserActivityLogHandler.LogUserActivity(UserActivityLogTypeId.scan_requirement);
                AnalyticsService.LogEventsToGoogleAnalytics("Scan Requirement", "Requirement Upload",
                    "Requirement Upload via Scan");
            }
            else
            {
                UserActivityLogHandler.LogUserActivity(UserActivityLogTypeId.photo_upload_requirement);
                AnalyticsService.LogEventsToGoogleAnalytics("Photo Upload Requirement", "Requirement Upload",
                    "Requirement Upload via Photo");
            }

            #region ios vision kit
            // When VisionKit is available, scanning is handed to the view through
            // InvokeDocumentScan and the camera picker is skipped.
            if (documentSource == "Scan" && iOSVisionKitAvailable)
            {
                this.InvokeDocumentScan = true;
                return true;
            }
            #endregion

            try
            {
                // Both the camera and the gallery use medium photo size. Any value other than
                // "Scan" takes the gallery path.
                MediaFile image = (documentSource == "Scan") ? await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                {
                    PhotoSize = PhotoSize.Medium
                }) : await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
                {
                    PhotoSize = PhotoSize.Medium
                });

                // A null image means the user cancelled, so nothing is previewed.
                if (image == null)
                {
                    return false;
                }

                // The image path and the current serial go to the preview page. The preview later
                // sends UPLOAD_DOCUMENT back.
                await this.NavigateToDocumentPreview(documentSource, image.Path, this.ScannedDocumentSNo);
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Lets the user pick one PDF. The file skips the preview page and goes straight into the
        /// upload list, with its FileResult kept.
        /// </summary>
        public async Task<bool> ChooseDocument()
        {
            try
            {
                FileResult pickedFile = await FilePicker.PickAsync(new PickOptions
                {
                    PickerTitle = "Choose Pdf File",
                    FileTypes = FilePickerFileType.Pdf,
                });
                if (pickedFile == null)
                {
                    return false;
                }

                UserActivityLogHandler.LogUserActivity(UserActivityLogTypeId.file_upload_requirement);
                AnalyticsService.LogEventsToGoogleAnalytics("File Upload Requirement", "Requirement Upload",
                    "Requirement Upload via File");
                // The picked file's name, full path and result object are all stored in the list
                // entry.
                this.UpdateUploadDocumentList(pickedFile.FileName, pickedFile.FullPath, pickedFile);
                return true;
            }
            catch (Exception e)
            {
                // The user canceled or an error occurred
                return false;
            }
        }

        /// <summary>
        /// Shows the loader around navigation to the preview page. The short delay yields once
        /// before the navigation starts.
        /// </summary>
        public async Task NavigateToDocumentPreview(string documentSource, object previewSource, int sNo)
        {
            IsLoading = true;
            await Task.Delay(10);
            await Navigator.NavigateTo(PageName.NewBusinessUploadDocumentPreview, documentSource, previewSource, sNo);
            IsLoading = false;
        }

        /// <summary>
        /// Adds one file to the pending list, recalculates its height and clears any validation
        /// error. It opens the upload panel only when no message is being composed.
        /// </summary>
        private void UpdateUploadDocumentList(string fileName, string fileLocation, FileResult result = null)
        {
            if (this.UploadDocumentList == null)
            {
                this.UploadDocumentList = new ObservableCollection<DocumentInfo>();
            }
            // Duplicates are not checked, so the same file picked twice appears twice.
            this.UploadDocumentList.Add(new DocumentInfo { FileName = fileName, FileLocation = fileLocation, FileResult = result });
            SetUploadDocumentListHeight();

            this.ErrorText = string.Empty;

            // The upload panel opens only when the new-message layout is closed. Otherwise files
            // join the message being written.
            if (!IsNBNewMessageLayoutVisible)
            {
                this.IsPolicyPromiseOrderDetailsVisible = this.IsNBNewMessageLayoutVisible = false;
                this.IsNBPolicyUploadDetailsVisible = this.OpenDetailContent = true;
            }
        }

        /// <summary>
        /// The height is recalculated from the number of pending files.
        /// </summary>
        public void SetUploadDocumentListHeight()
        {
            this.UploadDocumentListHeight = UploadDocumentList.HasValidItem(true) ?
                Helpers.CalculateListHeight(UploadDocumentList.Count, 3,
                85) : 0;
        }

        /// <summary>
        /// Sends the compose or reply text with any pending files. It derives the requirement name,
        /// code and id from the open thread or the chosen category, then reloads the page on
        /// success.
        /// </summary>
        public async Task SendMessage()
        {
            try
            {
                this.ErrorText = string.Empty;

                // Either text or at least one file is enough. Only when both are missing is the
                // error shown.
                if (!UploadDocumentList.HasValidItem() && string.IsNullOrWhiteSpace(MessageEntryText))
                {
                    this.ErrorText = "Please write a message.";
                    return;
                }

                // Uploads use the GIF loader with its own text, and text-only sends use the plain
                // loader.
                if (UploadDocumentList.HasValidItem())
                {
                    GifLoadingText = "Uploading";
                    IsGifLoading = true;
                }
                else
                {
                    IsLoading = true;
                }

                // With no open thread, both are null, so the message is treated as new and takes
                // its subject from the category.
                MessageDetails parent = SelectedMessageThread.HasValidItem() ? SelectedMessageThread.FirstOrDefault() : null;
                MessageDetails lastMessageInThread = SelectedMessageThread.HasValidItem() ? SelectedMessageThread.LastOrDefault() : null;
                // The name is resolved first, because the code and id are both looked up by that
                // name in the outstanding list.
                string requirementName = FillRequirementName(parent);
                string requirementCode = FillRequirementCode(requirementName);
                int requirementId = FillRequirementId(requirementName);
                string subject = GetMessageSubject(parent);
                // A message with only attachments gets a default body, so the body is never empty.
                string body = (!string.IsNullOrWhiteSpace(MessageEntryText) ? MessageEntryText : "New document(s) uploaded.");

                MessageDetails message = new MessageDetails()
                {
                    RequirementCode = requirementCode,
                    RequirementId = requirementId.ToString(),
                    Subject = subject,
                    Body = new MessageBody() { HTMLData = NewBusinessHandler.GetBase64EncodedString(body), EncodeType = "Base64" },
                    RequirementCodeList = new List<RequirementInfo> { new RequirementInfo { RequirementId = requirementId, RequirementCode = requirementCode } }
                };

                if (UploadDocumentList.HasValidItem())
                {
                    // The attachment count is always 1, with one attachment entry, however many
                    // files are in the list.
                    message.AttachmentCount = 1;
                    message.Attachments = new List<Attachment>{ new Attachment() { DocumentName = requirementName,
                                DocumentLocation = "External", MimeType = "PDF" } };
                }

                // The upload path also receives the pending files, the policy summary, the details
                // and the requirement name.
                ServiceResponse<SendCaseCommunicationResponse> response = UploadDocumentList.HasValidItem() ?
                    await NewBusinessHandler.PostNBMessageWithUpload(message, lastMessageInThread,
                        UploadDocumentList.ToList(), NBPolicyInfo, NBPolicyDetails, requirementName) :
                    await NewBusinessHandler.PostNBMessage(message, lastMessageInThread, NBPolicyInfo, NBPolicyDetails);

                // A failed send logs which kind failed and returns. The finally block then clears
                // both loaders, and the pending files stay for another try.
                if (!this.HandleServiceCallErrors(response, true, true))
                {
                    UserActivityLogTypeId activity = UploadDocumentList.HasValidItem() ?
                        UserActivityLogTypeId.nb_post_message_with_document_failed : UserActivityLogTypeId.nb_post_message_failed;

                    UserActivityLogHandler.LogUserActivity(activity, $"{NBPolicyInfo.PolicyNumber} - {requirementName}");
                    return;
                }

                // The GIF loader is cleared before the refresh, so only the plain loader shows
                // during the reload.
                IsGifLoading = false;

                if (UploadDocumentList.HasValidItem())
                {
                    UserActivityLogHandler.LogUserActivity(UserActivityLogTypeId.nb_post_message_with_document, $"{NBPolicyInfo.PolicyNumber} - {requirementName}");
                    AnalyticsService.LogEventsToGoogleAnalytics("Case Message with Document", "Case Message",
                        "Case Message posted with Document");
                    // An upload can change requirement status, so policy details are reloaded too.
                    await RefreshPage();
                }
                else
                {
                    UserActivityLogHandler.LogUserActivity(UserActivityLogTypeId.nb_post_message, NBPolicyInfo.PolicyNumber);
                    AnalyticsService.LogEventsToGoogleAnalytics("Added Case Message", "Case Message",
                        "Case Message posted");
                    // A text-only message skips reloading policy details and switches to the
                    // Messages tab only for requirement replies.
                    await RefreshPage(false, this.IsRequirementReply);
                }

                // Pending files are cleared only after a successful send and refresh.
                this.UploadDocumentList = new ObservableCollection<DocumentInfo>();
                SetUploadDocumentListHeight();

                // Server-configured success texts are used when present, with built-in defaults
                // for blank values.
                SitecoreUserLevelConfiguration configurations = await ConfigurationHandler.GetSitecoreUserLevelConfiguration();
                string title = string.IsNullOrWhiteSpace(configurations?.NewBusinessConfiguration.SendMessageSuccessTitle) ? "Message Sent!"
                    : configurations?.NewBusinessConfiguration.SendMessageSuccessTitle;
                string description = string.IsNullOrWhiteSpace(configurations?.NewBusinessConfiguration.SendMessageSuccessDescription) ?
                    "Responses may take 3-4 business days." : configurations?.NewBusinessConfiguration.SendMessageSuccessDescription;
                DisplayToastMessage(title, description);
            }
            catch (Exception e)
            {
                // do nothing
            }
            finally
            {
                IsLoading = IsGifLoading = false;
            }
        }

        /// <summary>
        /// Chooses the text that GetRequirementName resolves: the parent subject in an existing
        /// thread, or the chosen category for a new message.
        /// </summary>
        private string FillRequirementName(MessageDetails parent)
        {
            // In an existing thread the requirement comes from the parent subject. For a new
            // message it comes from the chosen category.
            return parent == null ? GetRequirementName(SelectedMessageCategory) : GetRequirementName(parent.Subject);
        }

        /// <summary>
        /// Maps a subject or category to the requirement name sent with the message, falling back
        /// to "Miscellaneous".
        /// </summary>
        private string GetRequirementName(string match)
        {
            // Example: an outstanding requirement "Exam" that cannot upload and has category "
            // underwriter " gives "Underwriting Evidence". The same requirement with upload rights
            // gives "Exam".
            NBPolicyRequirement requirement = GetRequirementObject(match);
            if (requirement != null)
            {
                // An uploadable requirement keeps its own name, an underwriter requirement maps to
                // Underwriting Evidence, and anything else becomes Miscellaneous.
                if (requirement.CanUploadForms)
                {
                    return requirement.Requirement;
                }

                if (requirement.RequirementCategory?.Trim().Equals("Underwriter", StringComparison.InvariantCultureIgnoreCase) ?? false)
                {
                    return "Underwriting Evidence";
                }
            }
            else
            {
                // With no outstanding match, a name in the default upload list is kept, compared
                // without regard to case.
                if (Constants.UI.DEFAULT_NB_UPLOAD_REQUIREMENT_LIST.Any(item => item.Equals(match, StringComparison.InvariantCultureIgnoreCase)))
                {
                    return match;
                }

                if (match.Equals("Rewrite/Reconsideration", StringComparison.InvariantCultureIgnoreCase))
                {
                    // Rewrite/Reconsideration counts as Underwriting Evidence only while the
                    // status is pre-issue, by exact match or by prefix.
                    if (Constants.UI.NB_STATUS_PRE_ISSUE_LIST.Contains(NBPolicyDetails.Status.ToUpper()) ||
                        Constants.UI.NB_STATUS_PRE_ISSUE_LIST.Any(item => NBPolicyDetails.Status.ToUpper().StartsWith(item)))
                    {
                        return "Underwriting Evidence";
                    }
                }
            }

            return "Miscellaneous";
        }

        /// <summary>
        /// Exact name match against outstanding requirements. Example: "Underwriting Evidence" with
        /// no outstanding entry keeps its own name only if the default list contains it exactly.
        /// </summary>
        private string FillRequirementCode(string requirementName)
        {
            NBPolicyRequirement requirement = NBPolicyDetails.ActionOutstandingList.FirstOrDefault(item => item.Requirement == requirementName);

            // With no outstanding requirement, a default upload name is used as its own code. Any
            // other name becomes Miscellaneous.
            return requirement == null ? (Constants.UI.DEFAULT_NB_UPLOAD_REQUIREMENT_LIST.Contains(requirementName) ? requirementName : "Miscellaneous")
                : requirement.RequirementCode;
        }

        /// <summary>
        /// The id is looked up by the same exact name match as the code, so the two always describe
        /// the same requirement.
        /// </summary>
        private int FillRequirementId(string requirementName)
        {
            NBPolicyRequirement requirement = NBPolicyDetails.ActionOutstandingList.FirstOrDefault(item => item.Requirement == requirementName);

            // 0 marks a message that is not tied to an outstanding requirement.
            return requirement == null ? 0 : requirement.RequirementId;
        }

        /// <summary>
        /// An open thread keeps its parent's subject. A new message uses the matching requirement's
        /// name, or the category text itself.
        /// </summary>
        private string GetMessageSubject(MessageDetails parent)
        {
            if (!string.IsNullOrWhiteSpace(parent?.Subject))
            {
                return parent.Subject;
            }

            NBPolicyRequirement requirement = GetRequirementObject(SelectedMessageCategory);
            return (requirement == null) ? SelectedMessageCategory : requirement.Requirement;
        }

        /// <summary>
        /// Only outstanding requirements are searched, and the first match wins. Example: "Uploaded
        /// Exam" and "Exam - Insured B" both find a requirement named "Exam" whose insured is
        /// Insured B.
        /// </summary>
        private NBPolicyRequirement GetRequirementObject(string match)
        {
            // This accepts the bare name, "name - insured", and the "Replied To " and "Uploaded "
            // subject forms.
            return NBPolicyDetails.ActionOutstandingList.FirstOrDefault(item => item.Requirement == match ||
                item.Requirement + " - " + item.RequiredInsuredName == match || "Replied To " + item.Requirement == match ||
                "Uploaded " + item.Requirement == match);
        }

        /// <summary>
        /// Retry only closes the error popup. The pending files stay in the list for the next send.
        /// </summary>
        public ICommand RetryUploadCommand => retryUploadCommand ?? (retryUploadCommand = new Command(() =>
        {
            IsNBPolicyUploadErrorPopupVisible = false;
            AnalyticsService.LogEventsToGoogleAnalytics("New Business", "RetryUploadCommand",
                "Upload - Retry");
        }));
        private ICommand retryUploadCommand;

        /// <summary>
        /// Reloads after a send. Policy details reload only when requested, messages always reload,
        /// and an open thread is reopened at its newest reply.
        /// </summary>
        private async Task RefreshPage(bool refreshRequirementList = true, bool flipToMessages = false)
        {
            IsLoading = true;
            try
            {
                // The compose and upload panels are closed before the data is reloaded.
                IsNBNewMessageLayoutVisible = IsNBPolicyUploadDetailsVisible = false;

                if (refreshRequirementList)
                {
                    await FillPolicyDetails();
                }

                // FillMessagesTab also reloads the categories and resets the compose text and
                // placeholder.
                await FillMessagesTab();

                // A thread is refreshed only when one was open before the reload.
                if (SelectedMessageThread.HasValidItem())
                {
                    RefreshSelectedMessageThread();
                }

                this.ScrollToEnd = true;

                if (flipToMessages)
                {
                    this.FlipToMessagesTab = true;
                }
            }
            catch (Exception e)
            {
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Finds the open thread's parent in the reloaded raw list by id. When the parent has
        /// replies, the thread is reopened from the newest one, unfocused.
        /// </summary>
        private void RefreshSelectedMessageThread()
        {
            MessageEntryText = "";
            // After a refresh the thread is reopened at its newest reply, so the post just sent
            // appears.
            MessageDetails selectedMessage = nbMessageDetailsList.FirstOrDefault(item => item.MessageId == SelectedMessageThread.FirstOrDefault().MessageId);
            if (selectedMessage.MessageReplyList.HasValidItem())
            {
                DisplaySelectedMessageThread(selectedMessage.MessageReplyList.LastOrDefault(), false);
            }
        }

        /// <summary>
        /// Unread counts are broadcast before the base back navigation runs.
        /// </summary>
        protected override Task ExecuteNavigateBackCommand()
        {
            UpdateUnreadMessages();
            return base.ExecuteNavigateBackCommand();
        }

        /// <summary>
        /// Sends UNREAD_MESSAGE with this view model as sender and no payload.
        /// </summary>
        public void UpdateUnreadMessages()
        {
            MessagingCenter.Send(this, "UNREAD_MESSAGE");
        }

        #endregion
    }
}
