using NordaVo.Business.Interfaces;
using NordaVo.ViewModels;

namespace NordaVo
{
    /// <summary>
    /// The app: its resources, its window on the sign-in page, and what the platform hands it (the screen's
    /// size and the deep links).
    /// </summary>
    public partial class App : Application
    {
        #region Properties

        /// <summary>
        /// Gets or sets the navigation of the app's page stack.
        /// </summary>
        public static INavigation Navigation { get; set; }

        /// <summary>
        /// Gets or sets the width of the screen, in device-independent units.
        /// </summary>
        public static int ScreenWidth { get; set; }

        /// <summary>
        /// Gets or sets the height of the screen, in device-independent units.
        /// </summary>
        public static int ScreenHeight { get; set; }

        #endregion

        #region Constructor

        public App()
        {
            InitializeComponent();

            DisplayInfo display = DeviceDisplay.Current.MainDisplayInfo;
            ScreenWidth = (int)(display.Width / display.Density);
            ScreenHeight = (int)(display.Height / display.Density);
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Opens a deep link ("newbusiness?...", "clientintelligence", "pushnotification"): at once when an agent
        /// is signed in (the sign-in has opened the home page), else after the sign-in, when the home page opens.
        /// </summary>
        public static async Task NavigateToDeepLink(string deepLink)
        {
            BusinessFacade.Instance.DeepLink = deepLink;
            if (BusinessFacade.Instance.AgentProfile == null || Navigation?.NavigationStack.OfType<Views.HomeView>().Any() != true)
            {
                return;
            }

            BusinessFacade.Instance.DeepLink = null;
            await DependencyProvider.Instance.GetInstance<IConfigurationManager>().RespondToDeepLink(deepLink);
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Opens the app's window on the sign-in page, in a navigation page; analytics start first.
        /// </summary>
        protected override Window CreateWindow(IActivationState activationState)
        {
            AnalyticsHelper.InitializeGoogleAnalytics();
            var loginPage = DependencyProvider.Instance.GetInstance<IPageLocator>().ResolvePage(typeof(LoginViewModel));
            var navigationPage = new NavigationPage(loginPage);
            Navigation = navigationPage.Navigation;
            return new Window(navigationPage);
        }

        #endregion
    }
}
