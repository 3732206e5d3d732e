using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Timers;
using CommunityToolkit.Mvvm.Messaging;
using NordaVo.Business.Interfaces;

namespace NordaVo.ViewModels
{
    /// <summary>
    /// A view model that PageLocator starts with the page's arguments.
    /// </summary>
    public interface IViewModel
    {
        void Init(params object[] args);
    }

    /// <summary>
    /// Base of the view models: the page's lifecycle, the services, the page state that the base pages bind,
    /// the alerts and popups, the filters (BaseViewModel.Filters.cs), client intelligence
    /// (BaseViewModel.ClientIntelligence.cs) and the sign-in (BaseViewModel.Authentication.cs).
    /// </summary>
    public partial class BaseViewModel : INotifyPropertyChanged, IViewModel
    {
        #region fieldvariables

        /// <summary>
        /// The title the page was opened with: its first argument, when that is a text.
        /// </summary>
        protected string contentTitle;

        private INavigationService navigator;
        private IAppLogService logger;
        private IPlatformUtilities platformHelper;
        private IAppTimerHandler appTimerHandler;
        private IAgentManager agentHandler;
        private IAuthenticationManager authenticationHandler;
        private IClientInformationManager clientInfoHandler;
        private IClientIntelligenceManager clientIntelligenceHandler;
        private IClientPolicyManager clientPolicyHandler;
        private ICommissionsManager commissionsHandler;
        private IConfigurationManager configurationHandler;
        private IInboxManager inboxHandler;
        private IIncentivesManager incentivesHandler;
        private INewBusinessManager newBusinessHandler;
        private IPreferenceManager preferenceHandler;
        private ITransferManager transferHandler;
        private IUserActivityLogManager userActivityLogHandler;

        private bool isLoading, isCardsLoading, animate, isGifLoading, hasBackNavigation, hasRightNavigationIcon, hasRightNavigationButton;
        private bool isInboxIconVisible, isGlobalSearchIconVisible, hasNewInboxMessages, hideBottomNavigationBar, openDetailContent, navigateBack;
        private bool displayPopup, isAlertPopupVisible, isSuccessPopupVisible, isDocumentListingPopupVisible, isNewFeatureHighlightVisible, isDiamondClub, isMoreMenuVisible, isSwitchRoleEnabled;
        private string pageTitle, gifLoadingText, rightNavigationIconSource, rightNavigationButtonText, errorText, alertTitle, alertMessage, titleCount;
        private string webSourceUrl, documentListingPopupTitle, newFeatureTitle, newFeatureMessage, newFeatureTitleImage, agentName, agentPreferredName;
        private List<Document> documentsList;
        private ICommand navigateBackCommand, phoneDiallerCommand, emailClientCommand, viewDocumentCommand, closePopupCommand;

        #endregion

        #region Constructor

        /// <summary>
        /// Takes the signed-in agent's names and Diamond Club membership from the agent's profile.
        /// </summary>
        public BaseViewModel()
        {
            AgentProfileResponse profile = BusinessFacade.Instance.AgentProfile;
            agentName = profile?.ProfileInfo?.FullName;
            agentPreferredName = profile?.ProfileInfo?.PreferredName;
            isDiamondClub = profile?.IsDiamondClubUser == true;
        }

        #endregion

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Services

        public INavigationService Navigator => navigator ??= DependencyProvider.Instance.GetInstance<INavigationService>();

        public IAppLogService Logger => logger ??= DependencyProvider.Instance.GetInstance<IAppLogService>();

        public IPlatformUtilities PlatformHelper => platformHelper ??= DependencyProvider.Instance.GetInstance<IPlatformUtilities>();

        public IAppTimerHandler AppTimerHandler => appTimerHandler ??= DependencyProvider.Instance.GetInstance<IAppTimerHandler>();

        public IAgentManager AgentHandler => agentHandler ??= DependencyProvider.Instance.GetInstance<IAgentManager>();

        public IAuthenticationManager AuthenticationHandler => authenticationHandler ??= DependencyProvider.Instance.GetInstance<IAuthenticationManager>();

        public IClientInformationManager ClientInfoHandler => clientInfoHandler ??= DependencyProvider.Instance.GetInstance<IClientInformationManager>();

        public IClientIntelligenceManager ClientIntelligenceHandler => clientIntelligenceHandler ??= DependencyProvider.Instance.GetInstance<IClientIntelligenceManager>();

        public IClientPolicyManager ClientPolicyHandler => clientPolicyHandler ??= DependencyProvider.Instance.GetInstance<IClientPolicyManager>();

        public ICommissionsManager CommissionsHandler => commissionsHandler ??= DependencyProvider.Instance.GetInstance<ICommissionsManager>();

        public IConfigurationManager ConfigurationHandler => configurationHandler ??= DependencyProvider.Instance.GetInstance<IConfigurationManager>();

        public IInboxManager InboxHandler => inboxHandler ??= DependencyProvider.Instance.GetInstance<IInboxManager>();

        public IIncentivesManager IncentivesHandler => incentivesHandler ??= DependencyProvider.Instance.GetInstance<IIncentivesManager>();

        public INewBusinessManager NewBusinessHandler => newBusinessHandler ??= DependencyProvider.Instance.GetInstance<INewBusinessManager>();

        public IPreferenceManager PreferenceHandler => preferenceHandler ??= DependencyProvider.Instance.GetInstance<IPreferenceManager>();

        public ITransferManager TransferHandler => transferHandler ??= DependencyProvider.Instance.GetInstance<ITransferManager>();

        public IUserActivityLogManager UserActivityLogHandler => userActivityLogHandler ??= DependencyProvider.Instance.GetInstance<IUserActivityLogManager>();

        #endregion

        #region Page state

        public bool IsLoading { get => isLoading; set => SetProperty(ref isLoading, value); }

        public bool IsCardsLoading { get => isCardsLoading; set => SetProperty(ref isCardsLoading, value); }

        public bool Animate { get => animate; set => SetProperty(ref animate, value); }

        public bool IsGifLoading { get => isGifLoading; set => SetProperty(ref isGifLoading, value); }

        public string GifLoadingText { get => gifLoadingText; set => SetProperty(ref gifLoadingText, value); }

        public string PageTitle { get => pageTitle; set => SetProperty(ref pageTitle, value); }

        public string TitleCount { get => titleCount; set => SetProperty(ref titleCount, value); }

        public bool HasBackNavigation { get => hasBackNavigation; set => SetProperty(ref hasBackNavigation, value); }

        public bool HasRightNavigationIcon { get => hasRightNavigationIcon; set => SetProperty(ref hasRightNavigationIcon, value); }

        public string RightNavigationIconSource { get => rightNavigationIconSource; set => SetProperty(ref rightNavigationIconSource, value); }

        public bool HasRightNavigationButton { get => hasRightNavigationButton; set => SetProperty(ref hasRightNavigationButton, value); }

        public string RightNavigationButtonText { get => rightNavigationButtonText; set => SetProperty(ref rightNavigationButtonText, value); }

        public bool IsInboxIconVisible { get => isInboxIconVisible; set => SetProperty(ref isInboxIconVisible, value); }

        public bool IsGlobalSearchIconVisible { get => isGlobalSearchIconVisible; set => SetProperty(ref isGlobalSearchIconVisible, value); }

        public bool HasNewInboxMessages { get => hasNewInboxMessages; set => SetProperty(ref hasNewInboxMessages, value); }

        public bool HideBottomNavigationBar { get => hideBottomNavigationBar; set => SetProperty(ref hideBottomNavigationBar, value); }

        public bool IsMoreMenuVisible { get => isMoreMenuVisible; set => SetProperty(ref isMoreMenuVisible, value); }

        public bool OpenDetailContent { get => openDetailContent; set => SetProperty(ref openDetailContent, value); }

        /// <summary>
        /// Gets or sets whether the page is asked to go back itself (a web page that has its own history).
        /// </summary>
        public bool NavigateBack { get => navigateBack; set => SetProperty(ref navigateBack, value); }

        public string WebSourceUrl { get => webSourceUrl; set => SetProperty(ref webSourceUrl, value); }

        public string AgentName { get => agentName; set => SetProperty(ref agentName, value); }

        public string AgentPreferredName { get => agentPreferredName; set => SetProperty(ref agentPreferredName, value); }

        public bool IsDiamondClub { get => isDiamondClub; set => SetProperty(ref isDiamondClub, value); }

        /// <summary>
        /// Gets or sets whether the agent has downline agents to act for.
        /// </summary>
        public bool IsSwitchRoleEnabled { get => isSwitchRoleEnabled; set => SetProperty(ref isSwitchRoleEnabled, value); }

        public bool IsNewFeatureHighlightVisible { get => isNewFeatureHighlightVisible; set => SetProperty(ref isNewFeatureHighlightVisible, value); }

        public string NewFeatureTitle { get => newFeatureTitle; set => SetProperty(ref newFeatureTitle, value); }

        public string NewFeatureMessage { get => newFeatureMessage; set => SetProperty(ref newFeatureMessage, value); }

        public string NewFeatureTitleImage { get => newFeatureTitleImage; set => SetProperty(ref newFeatureTitleImage, value); }

        /// <summary>
        /// Gets or sets the error the page shows; IsErrorTextVisible follows it.
        /// </summary>
        public string ErrorText
        {
            get => errorText;
            set
            {
                SetProperty(ref errorText, value);
                OnPropertyChanged(nameof(IsErrorTextVisible));
            }
        }

        public bool IsErrorTextVisible => !string.IsNullOrWhiteSpace(ErrorText);

        #endregion

        #region Popups

        public string AlertTitle { get => alertTitle; set => SetProperty(ref alertTitle, value); }

        public string AlertMessage { get => alertMessage; set => SetProperty(ref alertMessage, value); }

        /// <summary>
        /// Gets or sets whether a popup of the page shows.
        /// </summary>
        public bool DisplayPopup { get => displayPopup; set => SetProperty(ref displayPopup, value); }

        /// <summary>
        /// Gets or sets whether the alert popup (AlertTitle, AlertMessage) shows.
        /// </summary>
        public bool IsAlertPopupVisible { get => isAlertPopupVisible; set => SetProperty(ref isAlertPopupVisible, value); }

        public bool IsSuccessPopupVisible { get => isSuccessPopupVisible; set => SetProperty(ref isSuccessPopupVisible, value); }

        public bool IsDocumentListingPopupVisible { get => isDocumentListingPopupVisible; set => SetProperty(ref isDocumentListingPopupVisible, value); }

        public string DocumentListingPopupTitle { get => documentListingPopupTitle; set => SetProperty(ref documentListingPopupTitle, value); }

        public List<Document> DocumentsList { get => documentsList; set => SetProperty(ref documentsList, value); }

        /// <summary>
        /// Gets or sets the number of the next scanned page of a document being uploaded.
        /// </summary>
        public int ScannedDocumentSNo { get; set; }

        #endregion

        #region Commands

        public ICommand NavigateBackCommand => navigateBackCommand ??= new Command(async () => await ExecuteNavigateBackCommand());

        public ICommand PhoneDiallerCommand => phoneDiallerCommand ??= new Command<string>(number => Helpers.MakePhoneCall(number));

        public ICommand EmailClientCommand => emailClientCommand ??= new Command<object>(async obj => await ExecuteEmailClientCommand(obj));

        /// <summary>
        /// Gets the command that opens a document of the listing popup.
        /// </summary>
        public ICommand ViewDocumentCommand => viewDocumentCommand ??= new Command<Document>(async document =>
        {
            IsDocumentListingPopupVisible = false;
            await Navigator.NavigateTo(PageName.ShowPdf, document);
        });

        /// <summary>
        /// Gets the command that closes the alert, success and document popups.
        /// </summary>
        public ICommand ClosePopupCommand => closePopupCommand ??= new Command(() => DisplayPopup = IsAlertPopupVisible = IsSuccessPopupVisible = IsDocumentListingPopupVisible = false);

        #endregion

        #region Lifecycle

        /// <summary>
        /// Starts the view model with the page's arguments; a first argument that is a text is the page's title.
        /// </summary>
        public virtual void Init(params object[] args)
        {
            contentTitle = args.HasValidItem() ? args[0] as string : null;
        }

        public virtual void OnAppearing()
        {
        }

        public virtual void OnDisappearing()
        {
        }

        protected virtual async Task ExecuteNavigateBackCommand()
        {
            await Navigator.NavigateBack();
        }

        protected virtual async Task ExecuteEmailClientCommand(object obj)
        {
            if (obj is string address && !string.IsNullOrWhiteSpace(address))
            {
                await SendEmail(new List<string> { address }, string.Empty, string.Empty);
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Shows the inbox and search icons of a top-level page, and whether the inbox has new messages.
        /// </summary>
        public void SetGlobalIconsVisibility()
        {
            IsInboxIconVisible = IsGlobalSearchIconVisible = true;
            HasNewInboxMessages = BusinessFacade.Instance.NBUnreadMessagePolicyCount > 0;
        }

        /// <summary>
        /// Tells whether a service call succeeded. A failed call shows its message on the page
        /// (showPageLevelError, as ErrorText) and in the alert popup (showErrorPopup), as asked.
        /// </summary>
        public bool HandleServiceCallErrors<T>(ServiceResponse<T> response, bool showPageLevelError = false, bool showErrorPopup = true)
        {
            if (response != null && response.IsSuccess)
            {
                return true;
            }

            string message = response?.ErrorMessage;
            if (showPageLevelError)
            {
                ErrorText = string.IsNullOrWhiteSpace(message) ? AlertMessages.OnStop : message;
            }

            if (showErrorPopup)
            {
                DisplayAlertPopup(string.Empty, message);
            }

            return false;
        }

        /// <summary>
        /// Shows the alert popup; an empty title or message shows the general ones.
        /// </summary>
        public void DisplayAlertPopup(string title, string message)
        {
            AlertTitle = string.IsNullOrWhiteSpace(title) ? "Error" : title;
            AlertMessage = string.IsNullOrWhiteSpace(message) ? AlertMessages.OnStop : message;
            IsAlertPopupVisible = true;
        }

        /// <summary>
        /// Shows the success popup.
        /// </summary>
        public void DisplaySuccessPopup(string title, string message)
        {
            AlertTitle = title;
            AlertMessage = message;
            IsSuccessPopupVisible = true;
        }

        /// <summary>
        /// Shows a short message that goes away by itself.
        /// </summary>
        public void DisplayToastMessage(string title, string description)
        {
            PlatformHelper.DisplayToastMessage(string.IsNullOrWhiteSpace(title) ? description : $"{title}\n{description}");
        }

        /// <summary>
        /// Opens a web address in the in-app browser.
        /// </summary>
        public async void OpenInAppWebViewer(string url)
        {
            try
            {
                await Browser.Default.OpenAsync(url, BrowserLaunchMode.SystemPreferred);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
        }

        /// <summary>
        /// Opens the email composer with the message.
        /// </summary>
        public async Task SendEmail(List<string> recipients, string subject, string body)
        {
            if (!Microsoft.Maui.ApplicationModel.Communication.Email.Default.IsComposeSupported)
            {
                DisplayAlertPopup("Email", "No email app is set up on this device.");
                return;
            }

            await Microsoft.Maui.ApplicationModel.Communication.Email.Default.ComposeAsync(new EmailMessage { To = recipients, Subject = subject, Body = body });
        }

        /// <summary>
        /// Opens a page of the menus: it closes the More menu first.
        /// </summary>
        public async Task NavigateToMenuItemPage(PageName page, params object[] args)
        {
            IsMoreMenuVisible = false;
            await Navigator.NavigateTo(page, args);
        }

        /// <summary>
        /// Sends the activity log when its timer fires.
        /// </summary>
        public async void UserActivityLogTimerElapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                await UserActivityLogHandler.SendUserActivityLog();
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
        }

        /// <summary>
        /// Signs out: sends the sign-out to the activity log, clears the session and goes back to the sign-in
        /// page, which the LOGOUT message resets.
        /// </summary>
        public async Task Logout()
        {
            IsMoreMenuVisible = false;
            await UserActivityLogHandler.SendLogoutInfo();
            BusinessFacade.Instance.IsNavigationFromLogout = true;
            WeakReferenceMessenger.Default.Send(new StringValueChangedMessage("LOGOUT", "change"));
            // The pages left save what they hold for the agent as they disappear, so the session is cleared after.
            await Navigator.NavigateBackToRootView();
            ConfigurationHandler.ClearLoginData();
        }

        #endregion

        #region Protected methods

        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }

            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        public void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
