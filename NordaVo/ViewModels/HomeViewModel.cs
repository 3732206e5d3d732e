/*
 * Builds and maintains the home dashboard for a signed-in agent. Init first sets widget flags to
 * optimistic or loading values, then starts a background downline-agent lookup. It then awaits
 * FillHomeScreenWidgets, which starts the news feed fetches without waiting, loads the
 * configuration-driven widgets and then one agent overview response. The new business, transfer,
 * things-to-do and incentive widgets are derived from that response, and the client intelligence
 * widget from its own call. After the widgets are filled, a messenger subscription refreshes the
 * unread count and things-to-do list and shows deep-link errors, and any pending deep link is
 * handled last. Tap handlers share the Navigator.IsBusy and IsCardsLoading guards, so a tap made
 * while the cards load or another navigation runs is dropped.
 */
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Media;
using System.Collections.ObjectModel;
using System.Windows.Input;

using CommunityToolkit.Mvvm.Messaging;

using NordaVo.Utilities;
using NordaVo.Models;
using NordaVo.Business;
using Microsoft.Maui.Controls;

namespace NordaVo.ViewModels
{
    public class HomeViewModel : BaseViewModel
    {
        #region member variables

        /// <summary>
        /// Shown as an alert when a "DEEP_LINK_ERROR" message arrives through the messenger
        /// subscription, on whichever page is on top at that moment.
        /// </summary>
        private const string DEEP_LINK_ERROR_MESSAGE = "The policy in this link could not be found among your policies.";
        /// <summary>
        /// The alert texts and button texts below come in pairs and are picked by
        /// DisplayPortalActionAlert from the same event id, so a new portal event needs both a
        /// message and a button text added there.
        /// </summary>
        private const string PORTAL_ALERT_DD = "Your direct deposit details are not available on the agent app yet. To verify them, please visit the Commission Payment Portal, accessible via our Agent Portal.";
        private const string PORTAL_ALERT_DD_BUTTON_TEXT = "Verify Your Direct Deposit Details";
        private const string PORTAL_ALERT_AT = "Annuity training is coming to the agent app soon. In the meantime, please visit the Agent Portal to view training details.";
        private const string PORTAL_ALERT_AT_BUTTON_TEXT = "Visit the Portal";
        private const string PORTAL_ALERT_NB = "eApp is not available on the Agent App yet. Please visit the Agent Portal to use eApp and submit your first case.";
        private const string PORTAL_ALERT_NB_BUTTON_TEXT = "Submit Your First Case";
        /// <summary>
        /// Each new business tile has a light and a dark icon file; FillNBQuickFilters copies both
        /// into every QuickFilterInfo so the view can choose by theme.
        /// </summary>
        private const string NB_QUICK_FILTER_ICON_LIGHT_PENDING_NEW_BUSINESS = "pending_newbusiness_light.png";
        private const string NB_QUICK_FILTER_ICON_LIGHT_PENDING_REQUIREMENTS = "pending_requirements_light.png";
        private const string NB_QUICK_FILTER_ICON_LIGHT_PENDING_EFT = "pending_eft_light.png";
        private const string NB_QUICK_FILTER_ICON_LIGHT_PENDING_EDELIVERY = "pending_edelivery_light.png";
        private const string NB_QUICK_FILTER_ICON_LIGHT_RISK_OF_CHARGEBACK = "risk_chargeback_light.png";
        private const string NB_QUICK_FILTER_ICON_LIGHT_UNREAD_MESSAGES = "unread_indicator_light.png";
        private const string NB_QUICK_FILTER_ICON_DARK_PENDING_NEW_BUSINESS = "pending_newbusiness_dark.png";
        private const string NB_QUICK_FILTER_ICON_DARK_PENDING_REQUIREMENTS = "pending_requirements_dark.png";
        private const string NB_QUICK_FILTER_ICON_DARK_PENDING_EFT = "pending_eft_dark.png";
        private const string NB_QUICK_FILTER_ICON_DARK_PENDING_EDELIVERY = "pending_edelivery_dark.png";
        private const string NB_QUICK_FILTER_ICON_DARK_RISK_OF_CHARGEBACK = "risk_chargeback_dark.png";
        private const string NB_QUICK_FILTER_ICON_DARK_UNREAD_MESSAGES = "unread_indicator_dark.png";
        /// <summary>
        /// These two titles are also lookup keys. ApplyNBQuickFilter maps them to shorter search
        /// titles, and the unread-message handler finds its tile by matching FilterTitle against
        /// NB_QUICK_FILTER_UNREAD_MESSAGES, so editing the text changes both lookups.
        /// </summary>
        private const string NB_QUICK_FILTER_RISK_OF_CHARGEBACK = "Business at Risk of Chargeback";
        private const string NB_QUICK_FILTER_UNREAD_MESSAGES = "Life Policies w/ Unread Messages";
        /// <summary>
        /// Light and dark icon pairs for the six transfer tiles built by FillTRQuickFilters.
        /// </summary>
        private const string TR_QUICK_FILTER_ICON_LIGHT_PENDING_TRANSFERS = "pending_transfers_light.png";
        private const string TR_QUICK_FILTER_ICON_LIGHT_MULTIPLE_TRANSFERS = "multiple_transfers_light.png";
        private const string TR_QUICK_FILTER_ICON_LIGHT_90_DAYS_OLD_TRANSFERS = "transfers90_light.png";
        private const string TR_QUICK_FILTER_ICON_LIGHT_30_DAYS_LESS_TRANSFERS = "transfers30_light.png";
        private const string TR_QUICK_FILTER_ICON_LIGHT_INTERNAL_EXCHANGES = "internal_exchanges_light.png";
        private const string TR_QUICK_FILTER_ICON_LIGHT_TERM_CONVERSIONS = "term_conversions_light.png";
        private const string TR_QUICK_FILTER_ICON_DARK_PENDING_TRANSFERS = "pending_transfers_dark.png";
        private const string TR_QUICK_FILTER_ICON_DARK_MULTIPLE_TRANSFERS = "multiple_transfers_dark.png";
        private const string TR_QUICK_FILTER_ICON_DARK_90_DAYS_OLD_TRANSFERS = "transfers90_dark.png";
        private const string TR_QUICK_FILTER_ICON_DARK_30_DAYS_LESS_TRANSFERS = "transfers30_dark.png";
        private const string TR_QUICK_FILTER_ICON_DARK_INTERNAL_EXCHANGES = "internal_exchanges_dark.png";
        private const string TR_QUICK_FILTER_ICON_DARK_TERM_CONVERSIONS = "term_conversions_dark.png";
        /// <summary>
        /// The gray icon is used while loading and whenever the client intelligence call returns no
        /// usable data; FillCIWidget switches to the blue one once data is present.
        /// </summary>
        private const string CI_WIDGET_ICON_BLUE = "ci_widget_icon_blue.png";
        private const string CI_WIDGET_ICON_GRAY = "ci_widget_icon_gray.png";
        /// <summary>
        /// These two names are dictionary keys in the client intelligence result. Their counts feed
        /// their own properties and are excluded from the generated category tiles.
        /// </summary>
        private const string CI_QUICK_FILTER_COMMISSION_IMPACT = "Commission Impact";
        private const string CI_QUICK_FILTER_CONSERVATION = "Conservation";
        /// <summary>
        /// Category names that GetCICategoryLightModeIcon and GetCICategoryDarkModeIcon match
        /// exactly; a category key returned by the service that is not listed here gets an empty
        /// icon string.
        /// </summary>
        private const string CI_QUICK_FILTER_DISBURSEMENT = "Disbursements";
        private const string CI_QUICK_FILTER_CLIENT_SERVICE = "Client Service";
        private const string CI_QUICK_FILTER_LIFE_EVENT = "Life Event";
        /// <summary>
        /// Also used as the "New Business" key in ExecuteOverviewItemTapCommand, so changing this
        /// text changes which overview tap opens the policy search.
        /// </summary>
        private const string CI_QUICK_FILTER_NEW_BUSINESS = "New Business";
        private const string CI_QUICK_FILTER_CLAIMS = "Claims";
        private const string CI_QUICK_FILTER_PAYMENT = "Payments";
        private const string CI_QUICK_FILTER_ICON_LIGHT_DISBURSEMENT = "ci_cat_disbursement_light.png";
        private const string CI_QUICK_FILTER_ICON_LIGHT_CLIENT_SERVICE = "ci_cat_client_light.png";
        private const string CI_QUICK_FILTER_ICON_LIGHT_LIFE_EVENT = "ci_cat_lifeevent_light.png";
        private const string CI_QUICK_FILTER_ICON_LIGHT_NEW_BUSINESS = "ci_cat_newbusiness_light.png";
        private const string CI_QUICK_FILTER_ICON_LIGHT_CLAIMS = "ci_cat_claims_light.png";
        private const string CI_QUICK_FILTER_ICON_LIGHT_PAYMENT = "ci_cat_payment_light.png";
        private const string CI_QUICK_FILTER_ICON_DARK_DISBURSEMENT = "ci_cat_disbursement_dark.png";
        private const string CI_QUICK_FILTER_ICON_DARK_CLIENT_SERVICE = "ci_cat_client_dark.png";
        private const string CI_QUICK_FILTER_ICON_DARK_LIFE_EVENT = "ci_cat_lifeevent_dark.png";
        private const string CI_QUICK_FILTER_ICON_DARK_NEW_BUSINESS = "ci_cat_newbusiness_dark.png";
        private const string CI_QUICK_FILTER_ICON_DARK_CLAIMS = "ci_cat_claims_dark.png";
        private const string CI_QUICK_FILTER_ICON_DARK_PAYMENT = "ci_cat_payment_dark.png";

        /// <summary>
        /// Written only by FetchNewsFeeds for non-pinned pages and read by
        /// FillNextNewsFeedRecordSet. It has no bound property, so the view is never notified when
        /// it changes.
        /// </summary>
        private bool hasMoreNewsFeeds;
        private bool isNewUserWalkthroughVisible;
        private string continueButtonText;
        /// <summary>
        /// At most one of the three walkthrough steps is meant to be visible;
        /// ExecuteContinueWalkthroughCommand clears the other two whenever it shows one.
        /// </summary>
        private bool isWalkthroughStep1Visible, isWalkthroughStep2Visible, isWalkthroughStep3Visible;
        private MarketingData marketingBannerInfo;
        private bool isMarketingBannerVisible;
        private List<Contact> diamondClubContactList;
        private bool isDiamondClubWidgetVisible;
        private int thingsToDoCount, thingsToDoCompletedCount;
        private bool hasThingsToDoItems;
        /// <summary>
        /// Holds a rounded whole-number percent for display, while the chart segments keep the
        /// unrounded values.
        /// </summary>
        private double completedPercentage;
        private List<ThingsToDoItem> thingsToDoList;
        private List<ChartData> thingsToDoChartData;
        private bool isThingsToDoWidgetExpanded;
        /// <summary>
        /// 180 when the things-to-do widget is expanded and 0 when collapsed; both
        /// FillThingsToDoWidget and the toggle command recompute it from
        /// IsThingsToDoWidgetExpanded.
        /// </summary>
        private int ttdExpandCollapseIconRotation;
        private string portalActionAlertMessage;
        private string portalActionButtonText;
        /// <summary>
        /// Must be assigned before FillNBQuickFilters, FillTRQuickFilters and FillIncentiveData
        /// run, because all three read it without a null check.
        /// </summary>
        private AgentOverviewResponse agentOverview;
        private bool hasNBCases, hasInforceCases;
        private List<QuickFilterInfo> nbQuickFilters;
        private bool hasTransfers;
        private List<QuickFilterInfo> trQuickFilters;
        private bool hasClientIntelligence;
        private string ciWidgetIcon;
        private int ciClientCount, ciEventCount;
        /// <summary>
        /// Kept as strings so that an absent category can be shown as an empty string instead of
        /// zero.
        /// </summary>
        private string ciCommissionImpactCount, ciConservationCount;
        private List<QuickFilterInfo> ciQuickFilters;
        private bool hasMoreCICategories;
        private bool hasCommissions;
        private bool hasIncentives;
        private IncentiveSummary incentiveInfo;
        private bool initializeIncentiveChart;
        private bool hasFeaturedVideos;
        private ObservableCollection<FeaturedVideo> featuredVideos;
        /// <summary>
        /// One dot per carousel position, capped at four; each Value holds the hex color the view
        /// paints for that dot.
        /// </summary>
        private List<KeyValueItem> carouselScrollIndicators;
        private bool hasPinnedNewsFeeds;
        private List<NewsFeed> pinnedNewsFeeds;
        private bool hasNewsFeeds;
        private List<NewsFeed> newsFeeds;
        private bool isNewsFeedsLoading;

        /// <summary>
        /// Command fields are created on first read of their property and reused afterwards.
        /// </summary>
        private ICommand continueWalkthroughCommand;
        private ICommand marketingBannerCloseCommand;
        private ICommand ttdExpandCollapseCommand;
        private ICommand overviewItemTapCommand;

        #endregion

        #region properties

        /// <summary>
        /// Also mirrors the value into DisplayPopup, so the shared popup overlay opens and closes
        /// together with the walkthrough.
        /// </summary>
        public bool IsNewUserWalkthroughVisible
        {
            get => isNewUserWalkthroughVisible;
            set
            {
                SetProperty(ref isNewUserWalkthroughVisible, value);
                // Runs on every set, even when SetProperty finds the value unchanged.
                DisplayPopup = value;
            }
        }
        public string ContinueButtonText
        {
            get => continueButtonText;
            set => SetProperty(ref continueButtonText, value);
        }
        public bool IsWalkthroughStep1Visible
        {
            get => isWalkthroughStep1Visible;
            set => SetProperty(ref isWalkthroughStep1Visible, value);
        }
        public bool IsWalkthroughStep2Visible
        {
            get => isWalkthroughStep2Visible;
            set => SetProperty(ref isWalkthroughStep2Visible, value);
        }
        public bool IsWalkthroughStep3Visible
        {
            get => isWalkthroughStep3Visible;
            set => SetProperty(ref isWalkthroughStep3Visible, value);
        }
        public MarketingData MarketingBannerInfo
        {
            get => marketingBannerInfo;
            set => SetProperty(ref marketingBannerInfo, value);
        }
        public bool IsMarketingBannerVisible
        {
            get => isMarketingBannerVisible;
            set => SetProperty(ref isMarketingBannerVisible, value);
        }
        public List<Contact> DiamondClubContactList
        {
            get => diamondClubContactList;
            set => SetProperty(ref diamondClubContactList, value);
        }
        public bool IsDiamondClubWidgetVisible
        {
            get => isDiamondClubWidgetVisible;
            set => SetProperty(ref isDiamondClubWidgetVisible, value);
        }
        public int ThingsToDoCount
        {
            get => thingsToDoCount;
            set => SetProperty(ref thingsToDoCount, value);
        }
        public int ThingsToDoCompletedCount
        {
            get => thingsToDoCompletedCount;
            set => SetProperty(ref thingsToDoCompletedCount, value);
        }
        public bool HasThingsToDoItems
        {
            get => hasThingsToDoItems;
            set => SetProperty(ref hasThingsToDoItems, value);
        }
        public double CompletedPercentage
        {
            get => completedPercentage;
            set => SetProperty(ref completedPercentage, value);
        }
        public List<ThingsToDoItem> ThingsToDoList
        {
            get => thingsToDoList;
            set => SetProperty(ref thingsToDoList, value);
        }
        public List<ChartData> ThingsToDoChartData
        {
            get => thingsToDoChartData;
            set => SetProperty(ref thingsToDoChartData, value);
        }
        /// <summary>
        /// Toggled by TTDExpandCollapseCommand and reset to its default each time
        /// FillThingsToDoWidget completes with items.
        /// </summary>
        public bool IsThingsToDoWidgetExpanded
        {
            get => isThingsToDoWidgetExpanded;
            set => SetProperty(ref isThingsToDoWidgetExpanded, value);
        }
        public int TTDExpandCollapseIconRotation
        {
            get => ttdExpandCollapseIconRotation;
            set => SetProperty(ref ttdExpandCollapseIconRotation, value);
        }
        public string PortalActionAlertMessage
        {
            get => portalActionAlertMessage;
            set => SetProperty(ref portalActionAlertMessage, value);
        }
        public string PortalActionButtonText
        {
            get => portalActionButtonText;
            set => SetProperty(ref portalActionButtonText, value);
        }
        public AgentOverviewResponse AgentOverview
        {
            get => agentOverview;
            set => SetProperty(ref agentOverview, value);
        }
        public bool HasNBCases
        {
            get => hasNBCases;
            set => SetProperty(ref hasNBCases, value);
        }
        public bool HasInforceCases
        {
            get => hasInforceCases;
            set => SetProperty(ref hasInforceCases, value);
        }
        public List<QuickFilterInfo> NBQuickFilters
        {
            get => nbQuickFilters;
            set => SetProperty(ref nbQuickFilters, value);
        }
        public bool HasTransfers
        {
            get => hasTransfers;
            set => SetProperty(ref hasTransfers, value);
        }
        public List<QuickFilterInfo> TRQuickFilters
        {
            get => trQuickFilters;
            set => SetProperty(ref trQuickFilters, value);
        }
        public bool HasClientIntelligence
        {
            get => hasClientIntelligence;
            set => SetProperty(ref hasClientIntelligence, value);
        }
        public string CIWidgetIcon
        {
            get => ciWidgetIcon;
            set => SetProperty(ref ciWidgetIcon, value);
        }
        public int CIClientCount
        {
            get => ciClientCount;
            set => SetProperty(ref ciClientCount, value);
        }
        public int CIEventCount
        {
            get => ciEventCount;
            set => SetProperty(ref ciEventCount, value);
        }
        public string CICommissionImpactCount
        {
            get => ciCommissionImpactCount;
            set => SetProperty(ref ciCommissionImpactCount, value);
        }
        public string CIConservationCount
        {
            get => ciConservationCount;
            set => SetProperty(ref ciConservationCount, value);
        }
        public List<QuickFilterInfo> CIQuickFilters
        {
            get => ciQuickFilters;
            set => SetProperty(ref ciQuickFilters, value);
        }
        public bool HasMoreCICategories
        {
            get => hasMoreCICategories;
            set => SetProperty(ref hasMoreCICategories, value);
        }
        public bool HasCommissions
        {
            get => hasCommissions;
            set => SetProperty(ref hasCommissions, value);
        }
        public bool HasIncentives
        {
            get => hasIncentives;
            set => SetProperty(ref hasIncentives, value);
        }
        public IncentiveSummary IncentiveInfo
        {
            get => incentiveInfo;
            set => SetProperty(ref incentiveInfo, value);
        }
        /// <summary>
        /// Only ever set to true here, and only once FillIncentiveData has found a matching
        /// incentive program.
        /// </summary>
        public bool InitializeIncentiveChart
        {
            get => initializeIncentiveChart;
            set => SetProperty(ref initializeIncentiveChart, value);
        }
        public bool HasFeaturedVideos
        {
            get => hasFeaturedVideos;
            set => SetProperty(ref hasFeaturedVideos, value);
        }
        /// <summary>
        /// Wrapped in an ObservableCollection by FillFeaturedVideos; the view receives a new
        /// collection rather than changes to an existing one.
        /// </summary>
        public ObservableCollection<FeaturedVideo> FeaturedVideos
        {
            get => featuredVideos;
            set => SetProperty(ref featuredVideos, value);
        }
        public List<KeyValueItem> CarouselScrollIndicators
        {
            get => carouselScrollIndicators;
            set => SetProperty(ref carouselScrollIndicators, value);
        }
        public bool HasPinnedNewsFeeds
        {
            get => hasPinnedNewsFeeds;
            set => SetProperty(ref hasPinnedNewsFeeds, value);
        }
        /// <summary>
        /// The setter recomputes HasPinnedNewsFeeds on each assignment. In GetNewsFeeds the
        /// assignment happens in a task continuation, not on the calling thread.
        /// </summary>
        public List<NewsFeed> PinnedNewsFeeds
        {
            get => pinnedNewsFeeds;
            set
            {
                SetProperty(ref pinnedNewsFeeds, value);

                // A failed fetch yields null from FetchNewsFeeds, so this flag depends on how
                // HasValidItem treats that null.
                HasPinnedNewsFeeds = value.HasValidItem(false);
            }
        }
        public bool HasNewsFeeds
        {
            get => hasNewsFeeds;
            set => SetProperty(ref hasNewsFeeds, value);
        }
        /// <summary>
        /// Assigning a new list, as FillNextNewsFeedRecordSet does, is what makes SetProperty see a
        /// change and also refreshes HasNewsFeeds.
        /// </summary>
        public List<NewsFeed> NewsFeeds
        {
            get => newsFeeds;
            set
            {
                SetProperty(ref newsFeeds, value);

                HasNewsFeeds = value.HasValidItem(false);
            }
        }
        public bool IsNewsFeedsLoading
        {
            get => isNewsFeedsLoading;
            set => SetProperty(ref isNewsFeedsLoading, value);
        }

        #endregion

        #region inherited methods

        /// <summary>
        /// Declared async void, so callers cannot await it. The try block logs any failure, and the
        /// finally block always clears IsCardsLoading. The order matters: flags first, widgets
        /// next, then the messenger subscription, and the deep link last.
        /// </summary>
        public async override void Init(params object[] args)
        {
            try
            {
                base.Init(args);

                // IsInboxIconVisible has to be true before the widgets fill, because
                // UpdateNBUnreadMessagePolicyCount only updates HasNewInboxMessages while that
                // icon is visible.
                IsGlobalSearchIconVisible = IsInboxIconVisible = true;

                // A new user starts at step 1 with the "Continue" text; steps 2 and 3 are cleared
                // explicitly so a repeated Init does not leave a later step showing.
                if (BusinessFacade.Instance.IsNewUserLogin)
                {
                    ContinueButtonText = "Continue";
                    IsWalkthroughStep2Visible = IsWalkthroughStep3Visible = false;
                    IsWalkthroughStep1Visible = IsNewUserWalkthroughVisible = true;
                }

                // Loading placeholders stay on until their data arrives. IsNewsFeedsLoading is
                // cleared by the page-1 news continuation, and IsCardsLoading is cleared after the
                // widgets are filled.
                IsCardsLoading = IsNewsFeedsLoading = HasFeaturedVideos = true;
                HasCommissions = BusinessFacade.Instance.AgentProfile.HasCommissions;
                HasIncentives = BusinessFacade.Instance.AgentProfile.IncentiveFlag;
                // Starts gray so the client intelligence widget looks inactive until FillCIWidget
                // decides otherwise.
                CIWidgetIcon = CI_WIDGET_ICON_GRAY;
                // These flags start true so every section renders while loading.
                // FillHomeScreenWidgets recomputes each one once its data arrives, but if the
                // overview call is not handled it returns early and the overview-based flags keep
                // these values.
                HasClientIntelligence = HasNewsFeeds = HasNBCases = HasInforceCases = HasTransfers = true;

                // Not awaited, so the home widgets start loading while the downline count is
                // fetched in the background.
                GetDownlineAgentInfo();

                await FillHomeScreenWidgets();

                // Cleared as soon as the widgets are filled, so taps are accepted again before the
                // deep link is handled; the finally block repeats it for the failure path.
                IsCardsLoading = false;

                // set IsHomeScreenLoadedForDemoUser to force refresh of DEMO user once
                if (BusinessFacade.Instance.LoggedInAgentUserId.Equals("AGENTDEMO", StringComparison.CurrentCultureIgnoreCase))
                    BusinessFacade.Instance.IsHomeScreenLoadedForDemoUser = true;

                // Subscribing only after the first fill means an early "UNREAD_MESSAGE" or
                // "THINGS_TO_DO_UPDATE" message cannot run against overview data that has not been
                // loaded yet.
                SubscribeForUIUpdates();

                // Handled last so the home data is in place before a deep link moves the user to
                // another page.
                await NavigateToDeepLink();
            }
            catch (Exception ex)
            {
                // On failure the news spinner is also stopped, because the page-1 continuation
                // that would normally clear it may never run.
                Logger.LogError(ex);
                IsNewsFeedsLoading = false;
            }
            finally
            {
                IsCardsLoading = false;
            }
        }
        /// <summary>
        /// Runs on every appearance, not just the first, so returning to the home page resets the
        /// current page and logs another screen view.
        /// </summary>
        public override void OnAppearing()
        {
            base.OnAppearing();
            Navigator.CurrentPage = PageName.Home;

            AnalyticsHelper.LogScreenToGoogleAnalytics("Home");
        }

        #endregion

        #region private methods

        #region Commands

        /// <summary>
        /// The async lambda passes the binding parameter through, which lets the skip button send
        /// "SKIP" while the continue button sends something else.
        /// </summary>
        public ICommand ContinueWalkthroughCommand
        {
            get
            {
                return continueWalkthroughCommand ?? (continueWalkthroughCommand = new Command(async (object obj) =>
                {
                    await ExecuteContinueWalkthroughCommand(obj);
                }));
            }
        }
        /// <summary>
        /// Works as a small state machine: step 1 leads to step 2, step 2 leads to step 3 with
        /// "Let's Go", and step 3 or a "SKIP" parameter ends the walkthrough. For example, tapping
        /// continue three times from step 1 shows step 2, then step 3, then the biometrics prompt
        /// and closes the walkthrough. The skip check comes first, so skipping works from any step.
        /// </summary>
        async Task ExecuteContinueWalkthroughCommand(object obj)
        {
            if ((obj is string buttonText && buttonText == "SKIP") ||
                IsWalkthroughStep3Visible)
            {
                // Awaited before the walkthrough is hidden, so the biometrics setup popup is
                // decided before the overlay goes away.
                await DisplayBiometricsLoginPopupForNewUser();

                IsNewUserWalkthroughVisible = false;

                // The same "Skip button tapped" event is logged both for a real skip and for
                // finishing at step 3.
                AnalyticsHelper.LogEventsToGoogleAnalytics("Home",
                    nameof(ContinueWalkthroughCommand), "Skip button tapped");
            }
            else if (IsWalkthroughStep1Visible)
            {
                IsWalkthroughStep1Visible = IsWalkthroughStep3Visible = false;
                IsWalkthroughStep2Visible = true;

                AnalyticsHelper.LogEventsToGoogleAnalytics("Home",
                    nameof(ContinueWalkthroughCommand), "Step 2 welcome button tapped");
            }
            else if (IsWalkthroughStep2Visible)
            {
                // The button text changes only on entering step 3; it is reset to "Continue" only
                // by Init.
                ContinueButtonText = "Let's Go";
                IsWalkthroughStep1Visible = IsWalkthroughStep2Visible = false;
                IsWalkthroughStep3Visible = true;

                AnalyticsHelper.LogEventsToGoogleAnalytics("Home",
                    nameof(ContinueWalkthroughCommand), "Step 3 Lets Go button tapped");
            }
        }
        /// <summary>
        /// Clears IsNewUserLogin before any check, so the walkthrough is marked finished even on
        /// devices without biometrics. This also changes how NavigateToDeepLink treats later links.
        /// </summary>
        async Task DisplayBiometricsLoginPopupForNewUser()
        {
            BusinessFacade.Instance.IsNewUserLogin = false;

            // check If device has any Biometric scans, else return
            if (!await AuthenticationHandler.IsBiometricScanAvailableInDevice())
                return;

            // check if  device has Biometric scans AND biometric login is already enabled, then return
            // else show Popup to enable biometric login
            if (!AuthenticationHandler.GetBiometricLoginEnabledFlag())
                IsBiometricsSetupInDevice = IsSetupBiometricsLoginPopupVisible = true;
        }

        #endregion

        #region common // methods

        /// <summary>
        /// Runs at most once per session, once ReceivedDownlineAgentInfo is set. The count call is
        /// made by blocking on Result inside a StartNew task, and its continuation runs on a
        /// thread-pool thread, not the caller's.
        /// </summary>
        void GetDownlineAgentInfo()
        {
            if (BusinessFacade.Instance.ReceivedDownlineAgentInfo)
                return;

            Task
                .Factory
                .StartNew(() =>
                {
                    return AgentHandler.GetDownlineAgentsCount().Result;
                })
                .ContinueWith((response) =>
                {
                    // If the count call faulted, reading Result throws here, so
                    // ReceivedDownlineAgentInfo stays false and the next Init tries again. Nothing
                    // observes that exception.
                    int result = response.Result;

                    // Any positive count enables role switching and is stored on the shared
                    // facade; for example 3 gives true and 0 gives false.
                    IsSwitchRoleEnabled = BusinessFacade.Instance.HasDownlineAgents = (result > 0);

                    BusinessFacade.Instance.ReceivedDownlineAgentInfo = true;
                });
        }

        #endregion

        #region fill home screen widgets

        /// <summary>
        /// Runs in a fixed order. News feeds start first and are not awaited. Diamond club (only
        /// for IsDiamondClub members), banner and videos are each awaited in turn. Then comes the
        /// overview call, whose flags must be set before the things-to-do, new business, transfer
        /// and incentive steps. Client intelligence uses its own call and comes next-to-last.
        /// </summary>
        async Task FillHomeScreenWidgets()
        {
            // Returns at once; the two feed requests complete on their own and set their
            // properties from continuations.
            GetNewsFeeds();

            if (IsDiamondClub)
                await FillDiamondClubWidget();

            await FillMarketingBanner();
            await FillFeaturedVideos();

            // Everything after this line depends on this response; if HandleServiceCallErrors does
            // not accept it, the remaining widgets are left at their Init values.
            var agentOverviewResponse = await AgentHandler.GetAgentOverviewData();

            // if we do not handle the response, return
            if (!HandleServiceCallErrors(agentOverviewResponse))
                return;

            // NB Cases could be null, if the user doesn't have any
            agentOverviewResponse.Result.AgentNewBusinessCases ??= new NewBusiness();

            // Inforce Cases could be null, if the user doesn't have any
            agentOverviewResponse.Result.AgentInforceCases ??= new Inforce();

            // Assigned only after both case objects are guaranteed non-null, so later readers can
            // use AgentNewBusinessCases and AgentInforceCases without checks.
            AgentOverview = agentOverviewResponse.Result;

            // Both flags must be set before IsNewAgent and FillThingsToDoWidget, which read
            // HasInforceCases and HasNBCases.
            HasNBCases = AgentOverview.AgentNewBusinessCases.TotalNumberOfCases > 0;
            HasInforceCases = AgentOverview.AgentInforceCases.TotalCases > 0;

            // The things-to-do widget is filled here only for agents IsNewAgent accepts, but a
            // "THINGS_TO_DO_UPDATE" message refills it regardless.
            if (await AgentHandler.IsNewAgent(HasInforceCases))
                await FillThingsToDoWidget();

            // When there are no new business cases NBQuickFilters stays unset, which is why the
            // unread-message handler reaches it through a null-conditional.
            if (HasNBCases)
                NBQuickFilters = await FillNBQuickFilters();

            // A missing Transfer section counts as no transfers, and that keeps FillTRQuickFilters
            // from reading a null Transfer.
            HasTransfers = !(AgentOverview.Transfer is null) && AgentOverview.Transfer.TransferCases > 0;

            if (HasTransfers)
                TRQuickFilters = FillTRQuickFilters();

            await FillCIWidget();

            // Runs last and reads AgentOverview.IncentiveSummaryList, so it depends on the
            // overview assignment above.
            FillIncentiveData();
        }

        #endregion

        #region Ui updates

        /// <summary>
        /// Removes every earlier registration of this instance first, so calling Init more than
        /// once still leaves a single handler.
        /// </summary>
        void SubscribeForUIUpdates()
        {
            WeakReferenceMessenger.Default.UnregisterAll(this);
            WeakReferenceMessenger.Default
                .Register<StringValueChangedMessage>(this,
                async (r, m) =>
                {
                    // The new count is also shown on the New Business widget's unread messages tile.
                    if (m.Identifier == "UNREAD_MESSAGE")
                    {
                        // Fetching the count again also refreshes HasNewInboxMessages, even when
                        // the new business tiles were never built.
                        string unreadMessagePolicyCount = await UpdateNBUnreadMessagePolicyCount();
                        // When NBQuickFilters is null or no tile has the unread-messages title,
                        // the null-conditional assignment is skipped and only the inbox flag
                        // changes.
                        NBQuickFilters?.FirstOrDefault(filter => filter.FilterTitle == NB_QUICK_FILTER_UNREAD_MESSAGES)?.FilterCount = unreadMessagePolicyCount;
                    }

                    // Refills the widget even for agents that FillHomeScreenWidgets skipped, and
                    // resets its expanded state to the default.
                    if (m.Identifier == "THINGS_TO_DO_UPDATE")
                        await FillThingsToDoWidget();

                    // NavigationStack[^1] is the top page. Its view model shows the alert when it
                    // is a BaseViewModel; otherwise this view model does.
                    if (m.Identifier == "DEEP_LINK_ERROR")
                        (Navigator.Navigation.NavigationStack[^1].BindingContext as BaseViewModel ?? this).DisplayAlertPopup(string.Empty, DEEP_LINK_ERROR_MESSAGE);
                });
        }

        #endregion

        #region marketting banner widget

        /// <summary>
        /// A null result means there is no banner to show, so visibility is derived directly from
        /// it.
        /// </summary>
        async Task FillMarketingBanner()
        {
            MarketingBannerInfo = await ConfigurationHandler.GetMarketingData();
            IsMarketingBannerVisible = MarketingBannerInfo is not null;
        }

        #region user interactions

        public ICommand MarketingBannerCloseCommand
        {
            get
            {
                return marketingBannerCloseCommand ??
                    (marketingBannerCloseCommand = new Command(ExecuteMarketingBannerCloseCommand));
            }
        }
        /// <summary>
        /// Reads MarketingBannerInfo.PublishDate, so it expects the banner data loaded by
        /// FillMarketingBanner. The banner is hidden before the date is saved.
        /// </summary>
        public void ExecuteMarketingBannerCloseCommand()
        {
            IsMarketingBannerVisible = false;

            // save the marketting banner publish date as dismissed to user prefs
            // such that same banner will not be fetched for current user
            ConfigurationHandler.SaveConfigurationItem(ConfigurationItem.DISMISSED_MARKETTING_BANNER_DATE,
                MarketingBannerInfo.PublishDate);
        }

        #endregion

        #endregion

        #region diamond club widget

        /// <summary>
        /// The widget shows only when the contact list passes HasValidItem; otherwise it stays
        /// hidden.
        /// </summary>
        async Task FillDiamondClubWidget()
        {
            DiamondClubContactList = await ConfigurationHandler.GetDiamondClubServiceContacts();
            IsDiamondClubWidgetVisible = DiamondClubContactList.HasValidItem(false);
        }

        #endregion

        #region things to do widget

        /// <summary>
        /// Derives the counts and a two-segment donut chart. With none done or all done, it draws
        /// two 50/50 segments of one color, gray or orange, so the ring shows a single color.
        /// Otherwise the segments are proportional: 2 of 5 done gives 40 and 60, with
        /// CompletedPercentage 40. If the list fails HasValidItem, it returns early and leaves the
        /// previous counts, chart and HasThingsToDoItems as they were.
        /// </summary>
        async Task FillThingsToDoWidget()
        {
            // The list depends on HasNBCases, so it must be computed before this runs.
            ThingsToDoList = await ConfigurationHandler.GetThingsToDoList(HasNBCases);

            if (!ThingsToDoList.HasValidItem(true))
                return;

            ThingsToDoCount = ThingsToDoList.Count;
            ThingsToDoCompletedCount = ThingsToDoList.Count(item => item.IsCardCompleted);

            if (ThingsToDoCompletedCount == 0)
            {
                CompletedPercentage = 0;
                ThingsToDoChartData = new List<ChartData>
                {
                    new ChartData(50, Color.FromArgb("#D4D8E1"), string.Empty),
                    new ChartData(50, Color.FromArgb("#D4D8E1"), string.Empty)
                };
            }
            else if (ThingsToDoCompletedCount == ThingsToDoCount)
            {
                CompletedPercentage = 100;
                ThingsToDoChartData = new List<ChartData>
                {
                    new ChartData(50, Color.FromArgb("#E07424"), string.Empty),
                    new ChartData(50, Color.FromArgb("#E07424"), string.Empty)
                };
            }
            else
            {
                // For example, 1 of 3 done gives 33.33… completed and 66.66… remaining; the chart
                // uses these exact values, while the label shows 33.
                double completedValue = ((double)ThingsToDoCompletedCount / ThingsToDoCount) * 100;
                double uncompletedValue = 100 - completedValue;
                CompletedPercentage = Math.Round(completedValue);
                ThingsToDoChartData = new List<ChartData>
                {
                    new ChartData(completedValue, Color.FromArgb("#E07424"), string.Empty),
                    new ChartData(uncompletedValue, Color.FromArgb("#D4D8E1"), string.Empty)
                };
            }

            // Expanded by default only when the agent has neither new business nor inforce cases;
            // every refill resets any toggle the user made.
            IsThingsToDoWidgetExpanded = !HasNBCases && !HasInforceCases; // Expanded by default for a New Agent
            TTDExpandCollapseIconRotation = IsThingsToDoWidgetExpanded ? 180 : 0;
            HasThingsToDoItems = true;
        }

        #region user interactions

        /// <summary>
        /// Flips the expanded state and keeps the icon rotation in step with it; the rotation is
        /// never set on its own.
        /// </summary>
        public ICommand TTDExpandCollapseCommand
        {
            get
            {
                return ttdExpandCollapseCommand ?? (ttdExpandCollapseCommand = new Command(() =>
                {
                    IsThingsToDoWidgetExpanded = !IsThingsToDoWidgetExpanded;
                    TTDExpandCollapseIconRotation = IsThingsToDoWidgetExpanded ? 180 : 0;
                }));
            }
        }

        /// <summary>
        /// Completed cards do nothing. Convert.ToInt16 throws if EventId cannot be converted or
        /// falls outside the 16-bit range, and nothing in this method catches it.
        /// </summary>
        public async Task PerformActionForThingsToDo(ThingsToDoItem item)
        {
            if (item.IsCardCompleted)
                return;

            var eventId = Convert.ToInt16(item.EventId);

            // Two events open in-app pages. The three events that are only available on the portal
            // share one alert, and any other event id does nothing.
            switch (eventId)
            {
                case Events.EVENT_CHECK_LIFE_INSURANCE_NEEDS:
                    await NavigateToMenuItemPage(PageName.BusinessProtection);
                    break;
                case Events.EVENT_ASK_ABOUT_MSA_GOALS:
                    await NavigateToMenuItemPage(PageName.MSA);
                    break;
                case Events.EVENT_VERIFY_DIRECT_DEPOSIT:
                case Events.EVENT_COMPLETE_ANNUITY_COURSE:
                case Events.EVENT_NEW_BUSINESS_FROM_THINGS_TODO:
                    DisplayPortalActionAlert(eventId);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Chooses the message and button text from the same event id; an id not listed gives two
        /// empty strings but still opens the panel. It always returns true.
        /// </summary>
        bool DisplayPortalActionAlert(int itemId)
        {
            string alertMessage = itemId switch
            {
                Events.EVENT_COMPLETE_ANNUITY_COURSE => PORTAL_ALERT_AT,
                Events.EVENT_VERIFY_DIRECT_DEPOSIT => PORTAL_ALERT_DD,
                Events.EVENT_NEW_BUSINESS_FROM_THINGS_TODO => PORTAL_ALERT_NB,
                _ => string.Empty
            };

            PortalActionAlertMessage = alertMessage;

            string actionButtonText = itemId switch
            {
                Events.EVENT_COMPLETE_ANNUITY_COURSE => PORTAL_ALERT_AT_BUTTON_TEXT,
                Events.EVENT_VERIFY_DIRECT_DEPOSIT => PORTAL_ALERT_DD_BUTTON_TEXT,
                Events.EVENT_NEW_BUSINESS_FROM_THINGS_TODO => PORTAL_ALERT_NB_BUTTON_TEXT,
                _ => string.Empty
            };

            PortalActionButtonText = actionButtonText;
            // OpenDetailContent is what actually shows the panel that holds the message and button
            // set above.
            OpenDetailContent = true;

            return true;
        }

        #endregion

        #endregion

        #region new business widget

        /// <summary>
        /// Fill all Quick filters in NB Widget
        /// </summary>
        async Task<List<QuickFilterInfo>> FillNBQuickFilters()
        {
            // Awaited first because it may call the service; it also updates the inbox indicator
            // as a side effect.
            var unreadMessagePolicyCount = await UpdateNBUnreadMessagePolicyCount();

            // Tile order here is display order. The counts come from AgentNewBusinessCases, which
            // FillHomeScreenWidgets has already made non-null.
            return new List<QuickFilterInfo>
            {
                new QuickFilterInfo
                {
                    FilterTitle = "Pending New Business",
                    FilterIconLight = NB_QUICK_FILTER_ICON_LIGHT_PENDING_NEW_BUSINESS,
                    FilterIconDark = NB_QUICK_FILTER_ICON_DARK_PENDING_NEW_BUSINESS,
                    FilterCount = AgentOverview.AgentNewBusinessCases.TotalPendingNbCount.ToString()
                },
                new QuickFilterInfo
                {
                    FilterTitle = "Pending Requirements",
                    FilterIconLight = NB_QUICK_FILTER_ICON_LIGHT_PENDING_REQUIREMENTS,
                    FilterIconDark = NB_QUICK_FILTER_ICON_DARK_PENDING_REQUIREMENTS,
                    FilterCount = AgentOverview.AgentNewBusinessCases.TotalPendingRequirementsCount.ToString()
                },
                new QuickFilterInfo
                {
                    FilterTitle = "Issued, Pending EFT",
                    FilterIconLight = NB_QUICK_FILTER_ICON_LIGHT_PENDING_EFT,
                    FilterIconDark = NB_QUICK_FILTER_ICON_DARK_PENDING_EFT,
                    FilterCount = AgentOverview.AgentNewBusinessCases.TotalPendingEFTCount.ToString()
                },
                new QuickFilterInfo
                {
                    FilterTitle = "Outstanding eDelivery",
                    FilterIconLight = NB_QUICK_FILTER_ICON_LIGHT_PENDING_EDELIVERY,
                    FilterIconDark = NB_QUICK_FILTER_ICON_DARK_PENDING_EDELIVERY,
                    FilterCount = AgentOverview.AgentNewBusinessCases.TotalPendingeDeliveryCount.ToString()
                },
                new QuickFilterInfo
                {
                    FilterTitle = NB_QUICK_FILTER_RISK_OF_CHARGEBACK,
                    FilterIconLight = NB_QUICK_FILTER_ICON_LIGHT_RISK_OF_CHARGEBACK,
                    FilterIconDark = NB_QUICK_FILTER_ICON_DARK_RISK_OF_CHARGEBACK,
                    FilterCount = AgentOverview.AgentNewBusinessCases.TotalBusinessAtRiskCount.ToString()
                },
                new QuickFilterInfo
                {
                    FilterTitle = NB_QUICK_FILTER_UNREAD_MESSAGES,
                    FilterIconLight = NB_QUICK_FILTER_ICON_LIGHT_UNREAD_MESSAGES,
                    FilterIconDark = NB_QUICK_FILTER_ICON_DARK_UNREAD_MESSAGES,
                    FilterCount = unreadMessagePolicyCount
                }
            };
        }
        /// <summary>
        /// Apply the given Quick Filter on SEARCH page
        /// </summary>
        public async Task ApplyNBQuickFilter(string filter)
        {
            // Taps made while another navigation is running or while the cards are still loading
            // are dropped, not queued.
            if (Navigator.IsBusy ||
                IsCardsLoading)
                return;

            // Both flags are reset in finally, so a failed navigation cannot leave the page
            // blocked.
            Navigator.IsBusy = IsLoading = true;

            try
            {
                AnalyticsHelper.LogEventsToGoogleAnalytics("Home",
                    "NB Quick Filter", "New Business - " + filter + " tapped");

                // Only the two long titles are shortened. For example, "Business at Risk of
                // Chargeback" becomes "Risk of Chargeback", and "Pending Requirements" is passed
                // unchanged.
                string quickFilterTitle = filter switch
                {
                    NB_QUICK_FILTER_RISK_OF_CHARGEBACK => "Risk of Chargeback",
                    NB_QUICK_FILTER_UNREAD_MESSAGES => "Unread Messages",
                    _ => filter
                };

                // The "NB QUICK FILTERS" argument together with the single title is what the
                // search page receives to preselect the filter.
                await Navigator.NavigateTo(PageName.SearchPolicies, "NB QUICK FILTERS", new string[] { quickFilterTitle });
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
        /// <summary>
        /// Get Unread/New Message Count and update the NB Widget
        /// </summary>
        private async Task<string> UpdateNBUnreadMessagePolicyCount()
        {
            // Starts at zero so that the display string is "0" whenever the service cannot supply
            // a count.
            var unreadMessagePolicyCount = 0 ;

            // The demo user calls the service only until the first home load completes; after that
            // it reuses the count cached on the facade.
            if (BusinessFacade.Instance.LoggedInAgentUserId.Equals("AGENTDEMO", StringComparison.CurrentCultureIgnoreCase) &&
                BusinessFacade.Instance.IsHomeScreenLoadedForDemoUser)
            {
                unreadMessagePolicyCount = BusinessFacade.Instance.NBUnreadMessagePolicyCount;
            }
            else
            {
                // A null or unsuccessful response is stored as 0, so the cached facade value is
                // overwritten even when the service fails.
                var response = await NewBusinessHandler.GetNBCountWithNewMessages();
                unreadMessagePolicyCount = BusinessFacade.Instance.NBUnreadMessagePolicyCount =
                    (response is not null && response.IsSuccess) ? response.Result : 0;
            }


            // Leaves HasNewInboxMessages untouched while the inbox icon is hidden.
            if (IsInboxIconVisible)
                HasNewInboxMessages = unreadMessagePolicyCount > 0;

            // The cap applies above 100, so 100 shows as "100" and 101 or more shows as "100+".
            return unreadMessagePolicyCount > 100 ? "100+" : unreadMessagePolicyCount.ToString();
        }

        #endregion

        #region transfer widget

        /// <summary>
        /// Reads AgentOverview.Transfer without a null check, relying on the caller having built
        /// the tiles only when HasTransfers is true.
        /// </summary>
        List<QuickFilterInfo> FillTRQuickFilters()
        {
            return new List<QuickFilterInfo>
            {
                new QuickFilterInfo
                {
                    // The first tile repeats the total TransferCases, the same value that made
                    // HasTransfers true.
                    FilterTitle = "All Pending Transfers",
                    FilterIconLight = TR_QUICK_FILTER_ICON_LIGHT_PENDING_TRANSFERS,
                    FilterIconDark = TR_QUICK_FILTER_ICON_DARK_PENDING_TRANSFERS,
                    FilterCount = AgentOverview.Transfer.TransferCases.ToString()
                },
                new QuickFilterInfo
                {
                    FilterTitle = "Policies with Multiple Transfers",
                    FilterIconLight = TR_QUICK_FILTER_ICON_LIGHT_MULTIPLE_TRANSFERS,
                    FilterIconDark = TR_QUICK_FILTER_ICON_DARK_MULTIPLE_TRANSFERS,
                    FilterCount = AgentOverview.Transfer.MultiTransferPolicyCount.ToString()
                },
                new QuickFilterInfo
                {
                    FilterTitle = "90+ Days old Transfers (Will be closed at 180)",
                    FilterIconLight = TR_QUICK_FILTER_ICON_LIGHT_90_DAYS_OLD_TRANSFERS,
                    FilterIconDark = TR_QUICK_FILTER_ICON_DARK_90_DAYS_OLD_TRANSFERS,
                    FilterCount = AgentOverview.Transfer.TransfersOver90DayCount.ToString()
                },
                new QuickFilterInfo
                {
                    FilterTitle = "Transfers closing in Less than 30 days",
                    FilterIconLight = TR_QUICK_FILTER_ICON_LIGHT_30_DAYS_LESS_TRANSFERS,
                    FilterIconDark = TR_QUICK_FILTER_ICON_DARK_30_DAYS_LESS_TRANSFERS,
                    FilterCount = AgentOverview.Transfer.TransfersBelow30DayCount.ToString()
                },
                new QuickFilterInfo
                {
                    FilterTitle = "Internal Exchanges",
                    FilterIconLight = TR_QUICK_FILTER_ICON_LIGHT_INTERNAL_EXCHANGES,
                    FilterIconDark = TR_QUICK_FILTER_ICON_DARK_INTERNAL_EXCHANGES,
                    FilterCount = AgentOverview.Transfer.InternalExchangeTransferCount.ToString()
                },
                new QuickFilterInfo
                {
                    FilterTitle = "Term Conversions",
                    FilterIconLight = TR_QUICK_FILTER_ICON_LIGHT_TERM_CONVERSIONS,
                    FilterIconDark = TR_QUICK_FILTER_ICON_DARK_TERM_CONVERSIONS,
                    FilterCount = AgentOverview.Transfer.TermConversionCount.ToString()
                }
            };
        }

        /// <summary>
        /// Apply the given Quick filter in SEARCH page
        /// </summary>
        public async Task ApplyTRQuickFilter(string filter)
        {
            // Uses the same busy and loading guard as the new business filter, but passes the tile
            // title to the search page unchanged.
            if (Navigator.IsBusy ||
                IsCardsLoading)
                return;

            // Logged before the busy flags are set and outside the try block, unlike
            // ApplyNBQuickFilter.
            AnalyticsHelper.LogEventsToGoogleAnalytics("Home",
                    "TR Quick Filter", "Transfers/Exchanges - " + filter + " tapped");

            Navigator.IsBusy = IsLoading = true;

            try
            {
                await Navigator.NavigateTo(PageName.SearchPolicies, "TR QUICK FILTERS", new string[] { filter });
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

        #endregion

        #region client intelligence widget

        /// <summary>
        /// The result maps names to integer counts. "Client Count" and "Total Event Count" are read
        /// with the indexer, which throws when either key is missing, while the two summary
        /// categories are optional. Every remaining key becomes a tile.
        /// </summary>
        async Task FillCIWidget()
        {
            var ciresult = await ClientIntelligenceHandler.GetCIHomeScreenData();

            // When there is no usable data, the icon goes back to gray and the two summary counts
            // become empty, but the client and event counts and the tiles keep their old values.
            HasClientIntelligence = ciresult.HasValidItem(false);

            if (!HasClientIntelligence)
            {
                CIWidgetIcon = CI_WIDGET_ICON_GRAY;
                CICommissionImpactCount = CIConservationCount = string.Empty;
                return;
            }

            CIWidgetIcon = CI_WIDGET_ICON_BLUE;
            CIClientCount = ciresult["Client Count"];
            CIEventCount = ciresult["Total Event Count"];

            // A missing category shows as an empty string rather than 0.
            if (ciresult.TryGetValue(CI_QUICK_FILTER_COMMISSION_IMPACT, out int value))
                CICommissionImpactCount = value.ToString();
            else
                CICommissionImpactCount = string.Empty;

            if (ciresult.TryGetValue(CI_QUICK_FILTER_CONSERVATION, out value))
                CIConservationCount = value.ToString();
            else
                CIConservationCount = string.Empty;

            // Keys used only for the summary counts are skipped when the tiles are built.
            var exemptedCategories = new List<string> {
                "Client Count", "Total Event Count", CI_QUICK_FILTER_COMMISSION_IMPACT,
                CI_QUICK_FILTER_CONSERVATION
            };

            var quickFilterData = new List<QuickFilterInfo>();

            // Tiles follow the dictionary's enumeration order. For example, keys for the two
            // totals, "Commission Impact", "Claims" and "Payments" produce exactly two tiles,
            // Claims and Payments.
            foreach (var category in ciresult.Keys)
            {
                if (exemptedCategories.Contains(category))
                    continue;

                quickFilterData.Add(new QuickFilterInfo
                {
                    FilterTitle = category,
                    FilterIconLight = GetCICategoryLightModeIcon(category),
                    FilterIconDark = GetCICategoryDarkModeIcon(category),
                    FilterCount = ciresult[category].ToString()
                });
            }

            CIQuickFilters = quickFilterData;
            // Drives whether the category tile strip is shown at all.
            HasMoreCICategories = quickFilterData.Count > 0;
        }

        /// <summary>
        /// Exact, case-sensitive match on the category name; any other name returns an empty icon
        /// path.
        /// </summary>
        static string GetCICategoryLightModeIcon(string category)
        {
            return category switch
            {
                CI_QUICK_FILTER_DISBURSEMENT => CI_QUICK_FILTER_ICON_LIGHT_DISBURSEMENT,
                CI_QUICK_FILTER_CLIENT_SERVICE => CI_QUICK_FILTER_ICON_LIGHT_CLIENT_SERVICE,
                CI_QUICK_FILTER_LIFE_EVENT => CI_QUICK_FILTER_ICON_LIGHT_LIFE_EVENT,
                CI_QUICK_FILTER_NEW_BUSINESS => CI_QUICK_FILTER_ICON_LIGHT_NEW_BUSINESS,
                CI_QUICK_FILTER_CLAIMS => CI_QUICK_FILTER_ICON_LIGHT_CLAIMS,
                CI_QUICK_FILTER_PAYMENT => CI_QUICK_FILTER_ICON_LIGHT_PAYMENT,
                _ => string.Empty,
            };
        }
        static string GetCICategoryDarkModeIcon(string category)
        {
            return category switch
            {
                CI_QUICK_FILTER_DISBURSEMENT => CI_QUICK_FILTER_ICON_DARK_DISBURSEMENT,
                CI_QUICK_FILTER_CLIENT_SERVICE => CI_QUICK_FILTER_ICON_DARK_CLIENT_SERVICE,
                CI_QUICK_FILTER_LIFE_EVENT => CI_QUICK_FILTER_ICON_DARK_LIFE_EVENT,
                CI_QUICK_FILTER_NEW_BUSINESS => CI_QUICK_FILTER_ICON_DARK_NEW_BUSINESS,
                CI_QUICK_FILTER_CLAIMS => CI_QUICK_FILTER_ICON_DARK_CLAIMS,
                CI_QUICK_FILTER_PAYMENT => CI_QUICK_FILTER_ICON_DARK_PAYMENT,
                _ => string.Empty,
            };
        }

        #region user Interactions
        /// <summary>
        /// Logs to analytics and to the user activity log before navigating, so a failed navigation
        /// still leaves both records.
        /// </summary>
        public async Task ApplyCICategoryFilter(string category)
        {
            if (Navigator.IsBusy ||
                IsCardsLoading)
                return;

            Navigator.IsBusy = IsLoading = true;

            try
            {
                AnalyticsHelper.LogEventsToGoogleAnalytics("Home",
                    "CI Quick Filter", "Client Intelligence - " + category + " tapped");

                UserActivityLogHandler.LogUserActivity(428, category, string.Empty, null);

                await Navigator.NavigateTo(PageName.ClientIntelligenceCategory, category);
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
        /// <summary>
        /// Has no busy guard or try block, unlike the category filter; it opens the category page
        /// without a category argument.
        /// </summary>
        public async Task NavigateToClientIntelligence()
        {
            IsLoading = true;
            await Navigator.NavigateTo(PageName.ClientIntelligenceCategory);
            IsLoading = false;
        }

        #endregion

        #endregion

        #region incentives widget

        /// <summary>
        /// Runs only when the profile flag allows incentives, and turns that flag off when the list
        /// fails HasValidItem or no program matches.
        /// </summary>
        void FillIncentiveData()
        {
            if (!HasIncentives)
                return;

            if (!AgentOverview.IncentiveSummaryList.HasValidItem(true))
            {
                HasIncentives = false;
                return;
            }

            // A null from SetIncentiveWidget hides the widget, and then the chart is never
            // initialized.
            IncentiveInfo = SetIncentiveWidget();
            HasIncentives = IncentiveInfo != null;

            if (HasIncentives)
                InitializeIncentiveChart = true;
        }

        /// <summary>
        /// The demo user is checked first. Otherwise the distribution channel must equal one of two
        /// exact values, and the first program whose name contains the matching phrase, ignoring
        /// case, is chosen. Any other channel returns null.
        /// </summary>
        IncentiveSummary SetIncentiveWidget()
        {
            if (BusinessFacade.Instance.LoggedInAgentUserId.Equals("AGENTDEMO", StringComparison.CurrentCultureIgnoreCase))
                return AgentOverview.IncentiveSummaryList.FirstOrDefault(
                    item => !string.IsNullOrWhiteSpace(item.ProgramName) &&
                    item.ProgramName.Contains("DEMO INCENTIVE", StringComparison.CurrentCultureIgnoreCase));
            else if (BusinessFacade.Instance.AgentProfile.DistributionChannel == "ZENLATIX")
                return AgentOverview.IncentiveSummaryList.FirstOrDefault(
                    item => !string.IsNullOrWhiteSpace(item.ProgramName) &&
                    item.ProgramName.Contains("PRESIDENT'S CLUB", StringComparison.CurrentCultureIgnoreCase));
            else if (BusinessFacade.Instance.AgentProfile.DistributionChannel == "IFA")
                return AgentOverview.IncentiveSummaryList.FirstOrDefault(
                    item => !string.IsNullOrWhiteSpace(item.ProgramName) &&
                    item.ProgramName.Contains("CONFERENCE OF CHAMPIONS", StringComparison.CurrentCultureIgnoreCase));

            return null;
        }

        #endregion

        #region featured video widget

        /// <summary>
        /// The local featuredVideos shadows the field, so the field changes only through the
        /// FeaturedVideos assignment at the end.
        /// </summary>
        async Task FillFeaturedVideos()
        {
            var featuredVideos = await ConfigurationHandler.GetFeaturedVideos();
            HasFeaturedVideos = featuredVideos.HasValidItem(false);

            if (!HasFeaturedVideos)
                return;

            var indicators = new List<KeyValueItem>();
            // Caps the dots at four: 2 videos give 2 dots and 6 videos give 4, with only the first
            // dot green at the start.
            var featuredVideoCount = featuredVideos.Count > 3 ? 4 : featuredVideos.Count;

            for (int index = 1; index <= featuredVideoCount; index++)
            {
                indicators.Add(new KeyValueItem
                {
                    Value = index == 1 ? "#3D9B35" : "#D4D8E1"
                });
            }

            // Set before FeaturedVideos, so the indicators exist by the time the carousel reports
            // its first position.
            CarouselScrollIndicators = indicators;
            FeaturedVideos = new ObservableCollection<FeaturedVideo>(featuredVideos);
        }

        #region carousel user Interactions

        /// <summary>
        /// Colors the dot whose index equals the position. Any position past 3 lights the fourth
        /// dot, so with 6 videos positions 4 and 5 both highlight index 3. It expects
        /// CarouselScrollIndicators to have been set by FillFeaturedVideos.
        /// </summary>
        public void UpdateCarouselScrollIndicator(int position)
        {
            CarouselScrollIndicators.ForEach(item =>
                item.Value = CarouselScrollIndicators.IndexOf(item) == position ||
                (position > 3 && CarouselScrollIndicators.IndexOf(item) == 3) ? "#3D9B35" : "#D4D8E1");
        }

        /// <summary>
        /// Builds a new command on every read and opens the feed's Link in the in-app viewer.
        /// </summary>
        public ICommand ContinueTapCommand => new Command<NewsFeed>(feed => OpenInAppWebViewer(feed.Link));

        public ICommand ViewVideosTapCommand => new Command<FeaturedVideo>(async video => await NavigateToVideoPlayerScreen(video));

        /// <summary>
        /// A video without a link is ignored and no navigation happens.
        /// </summary>
        public async Task NavigateToVideoPlayerScreen(FeaturedVideo video)
        {
            if (!string.IsNullOrWhiteSpace(video.VideoLink))
                await Navigator.NavigateTo(PageName.VideoPlayer, video.VideoLink);
        }

        #endregion

        #endregion

        #region news feed widget

        /// <summary>
        /// Starts two independent fetches, pinned and page 1, each blocking on Result inside a
        /// StartNew task. Only the page-1 continuation clears IsNewsFeedsLoading. The catch handles
        /// only failures that occur while starting the tasks; a fetch that fails throws later, when
        /// its continuation reads Result.
        /// </summary>
        void GetNewsFeeds()
        {
            try
            {
                // get the pinned feeds
                Task
                    .Factory
                    .StartNew(() =>
                    {
                        // The pinned request does not update hasMoreNewsFeeds, so paging state
                        // comes only from the page-1 request.
                        return FetchNewsFeeds(getPinnedFeeds: true).Result;
                    })
                    .ContinueWith((serviceResponse) =>
                    {
                        PinnedNewsFeeds = serviceResponse.Result;
                    });

                // get the normal page 1 feeds
                Task
                    .Factory
                    .StartNew(() =>
                    {
                        return FetchNewsFeeds(getPinnedFeeds: false).Result;
                    })
                    .ContinueWith((serviceResponse) =>
                    {
                        // Assigning here also sets HasNewsFeeds through the property setter,
                        // before the spinner is cleared.
                        NewsFeeds = serviceResponse.Result;
                        IsNewsFeedsLoading = false;
                    });
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                HasNewsFeeds = IsNewsFeedsLoading = false;
            }
        }

        /// <summary>
        /// Returns without fetching when there are no feeds yet, the last page was short, the first
        /// load is still running, or another load is in progress.
        /// </summary>
        public async Task FillNextNewsFeedRecordSet()
        {
            if (!NewsFeeds.HasValidItem(false) ||
                !hasMoreNewsFeeds ||
                IsNewsFeedsLoading ||
                IsLoading)
                return;

            IsLoading = true;

            try
            {
                var currentRecordSet = NewsFeeds.ToList();
                // Assumes pages of 10: 10 loaded feeds ask for page 2, and 20 ask for page 3.
                var nextPageNumber = (currentRecordSet.Count / 10) + 1;

                var nextRecordSet = await FetchNewsFeeds(nextPageNumber);

                // A failed or empty page leaves the list as it was, but it is still reassigned
                // below.
                if (nextRecordSet.HasValidItem(true))
                    currentRecordSet.AddRange(nextRecordSet);

                // A new list instance makes SetProperty see a change and refreshes the bound view.
                NewsFeeds = new List<NewsFeed>(currentRecordSet);

                // Keeps IsLoading true for half a second after the update, and the guard drops any
                // further call during that time.
                await Task.Delay(500);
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

        /// <summary>
        /// Get a set of 10 news feed content
        /// </summary>
        /// <param name="page">Page number for which the 10 feeds are required</param>
        /// <param name="getPinnedFeeds">There are only 2 pinned feeds, so no need to call multiple times</param>
        private async Task<List<NewsFeed>> FetchNewsFeeds(int page = 1, bool getPinnedFeeds = false)
        {
            // Returns null when HandleServiceCallErrors rejects the response or the call did not
            // succeed; in that case hasMoreNewsFeeds keeps its previous value.
            var serviceResponse = await AgentHandler.GetAgentBlogNewsFeeds(page, getPinnedFeeds);

            if (!HandleServiceCallErrors(serviceResponse, false, false) ||
                !serviceResponse.IsSuccess)
                return null;

            // A full page of 10 is taken to mean more pages may exist. A page of fewer than 10
            // stops further paging. The pinned feeds are no page of the list and leave it.
            if (!getPinnedFeeds)
                hasMoreNewsFeeds = (serviceResponse.Result.Count == 10);

            return serviceResponse.Result;
        }

        #endregion

        #region overview items tap

        /// <summary>
        /// Created once and reused; the binding parameter is the overview item's key string.
        /// </summary>
        public ICommand OverviewItemTapCommand
        {
            get
            {
                return overviewItemTapCommand ?? (overviewItemTapCommand = new Command(async (object obj) =>
                {
                    await ExecuteOverviewItemTapCommand(obj);
                }));
            }
        }
        /// <summary>
        /// Maps the tapped overview item's key to a page, and most branches log a user activity
        /// afterwards. Both commission keys pass the key on to the commissions page. An unknown key
        /// navigates nowhere, but the tap is still logged to analytics and the busy flags are still
        /// set and reset.
        /// </summary>
        async Task ExecuteOverviewItemTapCommand(object obj)
        {
            if (Navigator.IsBusy || IsCardsLoading)
                return;

            AnalyticsHelper.LogEventsToGoogleAnalytics("Home",
                nameof(OverviewItemTapCommand), "Overview tab tapped");

            Navigator.IsBusy = IsLoading = true;

            try
            {
                switch (obj)
                {
                    // Matches the CI constant's text "New Business" and opens the policy search
                    // without a filter.
                    case CI_QUICK_FILTER_NEW_BUSINESS:
                        await Navigator.NavigateTo(PageName.SearchPolicies);
                        UserActivityLogHandler.LogUserActivity(237, string.Empty, string.Empty, null);
                        break;
                    case "Client Information":
                        await Navigator.NavigateTo(PageName.ClientInformation);
                        UserActivityLogHandler.LogUserActivity(238, string.Empty, string.Empty, null);
                        break;
                    case "Pending Gross" or "Payable Gross":
                        await Navigator.NavigateTo(PageName.Commissions, obj);
                        UserActivityLogHandler.LogUserActivity(239, string.Empty, string.Empty, null);
                        break;
                    case "transfers":
                        await Navigator.NavigateTo(PageName.SearchPolicies, "transfers");
                        break;
                    case "Client Intelligence":
                        await Navigator.NavigateTo(PageName.ClientIntelligenceCategory);
                        break;
                    case "Incentives":
                        await Navigator.NavigateTo(PageName.Incentive);
                        UserActivityLogHandler.LogUserActivity(240, string.Empty, string.Empty, null);
                        break;
                    default:
                        break;
                }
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

        #endregion
        #endregion

        #region deep link handling

        /// <summary>
        /// Handles a stored deep link once and then clears it either way. IsNewUserLogin stays true
        /// until the walkthrough ends, so during a new user's first Init only links starting with
        /// "newbusiness?" are acted on; any other link is dropped, not deferred.
        /// </summary>
        async Task NavigateToDeepLink()
        {
            // If deep link doesn't exist, return
            if (string.IsNullOrWhiteSpace(BusinessFacade.Instance.DeepLink))
                return;

            // If the deep link was a new business deep link
            // or the user is NOT a new user
            if (BusinessFacade.Instance.DeepLink.StartsWith("newbusiness?") ||
                !BusinessFacade.Instance.IsNewUserLogin)
            {
                IsLoading = true;

                // Yields briefly after IsLoading is set and before the deep link is handled.
                await Task.Delay(5);

                await ConfigurationHandler.RespondToDeepLink(BusinessFacade.Instance.DeepLink);

                IsLoading = false;
            }

            // Clear Deep Link data
            BusinessFacade.Instance.DeepLink = null;
            // The encrypted form is cleared together with the plain link, so neither can be
            // handled a second time.
            BusinessFacade.Instance.EncryptedDeepLink = null;
        }

        #endregion
    }
}
