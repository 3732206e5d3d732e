/*
 * Declares stored configuration, app content, version and maintenance checks, push registration
 * and deep links.
 */
using HtmlAgilityPack;
using NordaVo.Models;

namespace NordaVo.Business
{
    /// <summary>
    /// Contract for the stored configuration items, app content, upgrade and maintenance checks and deep links.
    /// </summary>
    public interface IConfigurationManager : IBaseManager, IDisposable
    {
        string GetConfigurationItemValue(string key);

        void SaveConfigurationItem(string key, string value);

        Task<bool> IsNewVersionAvailable();

        Task<AppMaintenanceConfiguration> CheckForAppMaintenance();

        Task<MarketingData> GetMarketingData();

        Task<List<Contact>> GetDiamondClubServiceContacts();

        Task<List<ThingsToDoItem>> GetThingsToDoList(bool hasNewBusinessCases);

        Task<List<FeaturedVideo>> GetFeaturedVideos();

        Task<Dictionary<string, List<string>>> GetPortalContentSuppressionConfig();

        /// <summary>
        /// Works on already-parsed HtmlAgilityPack nodes and takes the dictionary that
        /// GetPortalContentSuppressionConfig returns.
        /// </summary>
        List<PortalContentMenu> FillPortalContentMenu(IEnumerable<HtmlNode> htmlNodeList, Dictionary<string, List<string>> suppressionDict);

        Task<SitecoreUserLevelConfiguration> GetSitecoreUserLevelConfiguration();

        void SaveNotificationDeviceToken(string token);

        Task<bool> RegisterDeviceForPushNotification();

        /// <summary>
        /// App.NavigateToDeepLink calls this only once an agent profile exists and the home page is
        /// on the stack, clearing BusinessFacade.DeepLink first so a pending link is handled once.
        /// </summary>
        Task RespondToDeepLink(string deepLink);

        void ClearLoginData();
    }
}
