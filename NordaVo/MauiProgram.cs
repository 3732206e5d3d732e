using Microsoft.Extensions.DependencyInjection;
using NordaVo.Business;
using NordaVo.Business.Interfaces;
using NordaVo.Data;
using NordaVo.Framework;
using NordaVo.Handlers;
using NordaVo.Utilities;

namespace NordaVo
{
    /// <summary>
    /// Builds the app: what the phone platform calls at start.
    /// </summary>
    public static class MauiProgram
    {
        #region Properties

        /// <summary>
        /// Gets or sets what the platform registers: its own IPlatformUtilities, IGoogleAnalytics and IAppPermissionService.
        /// </summary>
        public static Action<IServiceCollection> PlatformServices { get; set; }

        #endregion

        #region Public methods

        /// <summary>
        /// Builds the app with its services, the platform's and the sign-in web view's mapping. The services
        /// address and the encryption key are in AppSettings, set by the host first.
        /// </summary>
        public static MauiApp CreateMauiApp()
        {
            var builder = MauiApp.CreateBuilder();
            builder.UseMauiApp<App>();
            builder.Services.RegisterAppServices();
            builder.Services.AddSingleton<INavigationService, NavigationService>();
            builder.Services.AddSingleton<IPageLocator, PageLocator>();
            PlatformServices?.Invoke(builder.Services);
            Auth0WebViewHandler.InitializeAuth0WebView();

            MauiApp mauiApp = builder.Build();
            DependencyProvider.Instance.Initialize(mauiApp.Services);
            return mauiApp;
        }

        /// <summary>
        /// Registers the app's own services: the log, the managers, the repositories and the timer.
        /// </summary>
        public static IServiceCollection RegisterAppServices(this IServiceCollection services)
        {
            services.AddSingleton<IAppLogService, AppLogService>();
            services.AddSingleton<IAppTimerHandler, AppTimerHandler>();

            services.AddSingleton<IAgentManager, AgentManager>();
            services.AddSingleton<IAuthenticationManager, AuthenticationManager>();
            services.AddSingleton<IClientInformationManager, ClientInformationManager>();
            services.AddSingleton<IClientIntelligenceManager, ClientIntelligenceManager>();
            services.AddSingleton<IClientPolicyManager, ClientPolicyManager>();
            services.AddSingleton<ICommissionsManager, CommissionsManager>();
            services.AddSingleton<IConfigurationManager, ConfigurationManager>();
            services.AddSingleton<IInboxManager, InboxManager>();
            services.AddSingleton<IIncentivesManager, IncentivesManager>();
            services.AddSingleton<INewBusinessManager, NewBusinessManager>();
            services.AddSingleton<IPreferenceManager, PreferenceManager>();
            services.AddSingleton<ITransferManager, TransferManager>();
            services.AddSingleton<IUserActivityLogManager, UserActivityLogManager>();

            services.AddSingleton<IConfigurationRepository, ConfigurationRepository>();
            services.AddSingleton<IUserLoginInfoRepository, UserLoginInfoRepository>();
            services.AddSingleton<IUserActivityRepository, UserActivityRepository>();
            return services;
        }

        #endregion
    }
}
