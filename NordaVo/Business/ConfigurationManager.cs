/*
 * Serves as the app's configuration layer: it keeps local key/value settings through a repository,
 * fetches app-level and user-level remote content configuration, and turns that content into
 * ready-to-show data such as the update prompt, maintenance alert, marketing banner, support
 * contacts, to-do cards, featured videos and menu suppression rules. It also registers the device
 * for push notifications, routes deep links to pages, and resets session state at logout. The
 * user-level configuration is cached on BusinessFacade.Instance, so every user-level reader after
 * the first uses that copy until ClearLoginData sets it back to null. The push flow depends on
 * SaveNotificationDeviceToken having stored a token under DEVICE_TOKEN before
 * RegisterDeviceForPushNotification runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Messaging;
using HtmlAgilityPack;
using Microsoft.Maui.Devices;
using NordaVo.Data;
using NordaVo.Models;
using NordaVo.Utilities;

namespace NordaVo.Business
{
    public class ConfigurationManager : BaseManager, IConfigurationManager
    {
        /// <summary>
        /// Backing field for the lazily resolved repository; it stays null until the property below
        /// is first read.
        /// </summary>
        IConfigurationRepository configurationRepo;
        public IConfigurationRepository ConfigurationRepo
        {
            get
            {
                // Resolves the repository from the dependency provider on first access and reuses
                // that instance on every later access; the three properties below follow the same
                // pattern.
                return configurationRepo ?? (configurationRepo = DependencyProvider.Instance.GetInstance<IConfigurationRepository>());
            }
        }

        IUserLoginInfoRepository userLoginInfoRepo;
        public IUserLoginInfoRepository UserLoginInfoRepo
        {
            get
            {
                return userLoginInfoRepo ?? (userLoginInfoRepo = DependencyProvider.Instance.GetInstance<IUserLoginInfoRepository>());
            }
        }

        IPreferenceManager preferenceHandler;
        public IPreferenceManager PreferenceHandler
        {
            get
            {
                return preferenceHandler ?? (preferenceHandler = DependencyProvider.Instance.GetInstance<IPreferenceManager>());
            }
        }

        IUserActivityLogManager userActivityLogHandler;
        public IUserActivityLogManager UserActivityLogHandler
        {
            get
            {
                return userActivityLogHandler ?? (userActivityLogHandler = DependencyProvider.Instance.GetInstance<IUserActivityLogManager>());
            }
        }

        /// <summary>
        /// Looks up a stored setting by key and returns an empty string, never null, when the key
        /// has no row, so callers can test the result with IsNullOrWhiteSpace alone.
        /// </summary>
        public string GetConfigurationItemValue(string key)
        {
            var item = ConfigurationRepo.GetConfigurationItemByKey(key);

            return item == null ? string.Empty : item.Value;
        }

        /// <summary>
        /// Upserts a setting: an existing row keeps its identity and only its Value changes, while
        /// a missing key gets a new Configuration row, so repeated saves of one key do not add
        /// duplicate rows.
        /// </summary>
        public void SaveConfigurationItem(string key, string value)
        {
            var item = ConfigurationRepo.GetConfigurationItemByKey(key);
            if (item == null)
            {
                item = new Configuration() { Key = key };
            }
            item.Value = value;

            ConfigurationRepo.SaveItem(item);
        }

        /// <summary>
        /// Decides whether the update prompt should show: false while a skip made in the last 24
        /// hours is active, when the build version is unknown, when the remote data lacks update
        /// info, or on any exception; otherwise it records the mandatory flag and compares
        /// versions.
        /// </summary>
        public async Task<bool> IsNewVersionAvailable()
        {
            try
            {
                string upgradeSkippedTime = GetConfigurationItemValue("UPGRADE_SKIPPED_TIME");
                if (!string.IsNullOrWhiteSpace(upgradeSkippedTime))
                {
                    // A skip stored at 10:00 yesterday hides the prompt until 10:00 today, because
                    // the stored time plus 24 hours must be in the past before the check goes on.
                    if (upgradeSkippedTime.ToDate().AddHours(24) > DateTime.Now)
                    {
                        return false;
                    }
                }

                string currentVersion = Helpers.GetAppBuildVersion();
                if (string.IsNullOrWhiteSpace(currentVersion))
                {
                    return false;
                }

                var serviceResponse = await GetSitecoreAppLevelConfiguration();
                if (!serviceResponse.IsSuccess || serviceResponse.Result == null || serviceResponse.Result.AppUpdate == null)
                {
                    return false;
                }
                // The mandatory flag is set before the comparison, so it is updated even when the
                // store version turns out to be equal or older.
                BusinessFacade.Instance.IsAppUpdateMandatory = serviceResponse.Result.AppUpdate.IsAppUpgradeMandatory;

                return CompareAppVersions(serviceResponse.Result.AppUpdate.AppStoreVersion, currentVersion);
            }
            catch (Exception ex)
            {
                // Any failure here, including a non-numeric version component hit during the
                // comparison, is logged and treated as no update available.
                Logger.LogError(ex, false);
                return false;
            }
        }

        /// <summary>
        /// Returns the maintenance alert only while the current time lies within the remote start
        /// and end dates, both ends included; it returns null on a failed call, missing data, or an
        /// empty alert text.
        /// </summary>
        public async Task<AppMaintenanceConfiguration> CheckForAppMaintenance()
        {
            var serviceResponse = await GetSitecoreAppLevelConfiguration();
            if (!serviceResponse.IsSuccess || serviceResponse.Result == null || serviceResponse.Result.AppMaintenance == null)
            {
                return null;
            }

            var appMaintenanceResult = serviceResponse.Result.AppMaintenance;
            if (string.IsNullOrWhiteSpace(appMaintenanceResult.AlertText))
            {
                return null;
            }

            DateTime startDateTime = appMaintenanceResult.StartDate.ToDate();
            DateTime endDateTime = appMaintenanceResult.EndDate.ToDate();
            // With a start of 08:00 and an end of 12:00, a check at 07:59 or 12:01 returns null,
            // while 08:00 and 12:00 both fall inside the window.
            if (startDateTime > DateTime.Now || DateTime.Now > endDateTime)
            {
                return null;
            }

            // A local fallback image name is filled in so the alert always has an image to show.
            if (string.IsNullOrWhiteSpace(appMaintenanceResult.AlertImage))
            {
                appMaintenanceResult.AlertImage = "app_maintenance.png";
            }
            appMaintenanceResult.FormattedAlert = Helpers.GetFormattedText(appMaintenanceResult.AlertText);

            return appMaintenanceResult;
        }

        /// <summary>
        /// Picks the first marketing widget whose rule id is among the agent's menu rule ids, and
        /// returns null if there is none, it lacks a title or publish date, or the user already
        /// dismissed it.
        /// </summary>
        public async Task<MarketingData> GetMarketingData()
        {
            var sitecoreConfiguration = await GetSitecoreUserLevelConfiguration();
            if (sitecoreConfiguration == null || !sitecoreConfiguration.MarketingWidgetConfiguration.HasValidItem())
            {
                return null;
            }

            var marketingItem = sitecoreConfiguration.MarketingWidgetConfiguration.FirstOrDefault(item => BusinessFacade.Instance.AgentProfile.MenuRuleIds.Contains(item.RuleId));
            if (marketingItem == null || string.IsNullOrWhiteSpace(marketingItem.Title) || string.IsNullOrWhiteSpace(marketingItem.PublishDate))
            {
                return null;
            }

            string banneLastSeenDateStr = ConfigurationHandler.GetConfigurationItemValue("DISMISSED_MARKETTING_BANNER_DATE");
            // A dismissal is tracked by publish date, so a banner republished with a new date
            // shows again even after the previous one was dismissed.
            if (banneLastSeenDateStr == marketingItem.PublishDate)
            {
                return null;
            }

            if (string.IsNullOrWhiteSpace(marketingItem.IconURL))
            {
                marketingItem.IconURL = "marketing_icon.png";
            }

            // Both gradient colours are replaced together whenever either is missing, so a
            // half-set pair never reaches the UI.
            if (string.IsNullOrWhiteSpace(marketingItem.StartColor) || string.IsNullOrWhiteSpace(marketingItem.EndColor))
            {
                marketingItem.StartColor = "#005BD7";
                marketingItem.EndColor = "#0E32A8";
            }

            return marketingItem;
        }

        /// <summary>
        /// Turns the Diamond Club phone dictionary into contacts; each key becomes the display
        /// label with underscores made spaces, so a key such as Sales_Desk is shown as Sales Desk.
        /// </summary>
        public async Task<List<Contact>> GetDiamondClubServiceContacts()
        {
            var sitecoreConfiguration = await GetSitecoreUserLevelConfiguration();
            if (sitecoreConfiguration == null || sitecoreConfiguration.Contacts == null)
            {
                return null;
            }

            var contactsList = new List<Contact>();
            foreach (KeyValuePair<string, string> item in sitecoreConfiguration.Contacts.DiamondClubPhone)
            {
                contactsList.Add(new Contact { ContactIdentifier = item.Key.Replace('_', ' '), ContactInfo = item.Value });
            }

            return contactsList;
        }

        /// <summary>
        /// Builds the to-do cards: it drops the commission card for agents without commissions,
        /// fetches activity data for the remaining event ids, marks each card complete by a rule
        /// chosen from its EventId, and returns the cards with incomplete ones first, or null once
        /// every card is complete.
        /// </summary>
        public async Task<List<ThingsToDoItem>> GetThingsToDoList(bool hasNewBusinessCases)
        {
            var config = await GetSitecoreUserLevelConfiguration();
            if (config == null || config.ThingsToDoConfiguration == null || !config.ThingsToDoConfiguration.ThingsToDoCardItems.HasValidItem())
            {
                return null;
            }

            if (!BusinessFacade.Instance.AgentProfile.HasCommissions)
            {
                ThingsToDoItem item = config.ThingsToDoConfiguration.ThingsToDoCardItems.FirstOrDefault(item => item.EventId == ((int)ActivityLogEvents.CommissionStatement).ToString());
                // When no card carries the commission event id, item is null and Remove leaves the
                // list unchanged.
                config.ThingsToDoConfiguration.ThingsToDoCardItems.Remove(item);
            }

            bool hasIncompleteItems = false;
            List<int> eventIdList = new List<int>();
            config.ThingsToDoConfiguration.ThingsToDoCardItems.ForEach(item =>
            {
                // PageEventId takes priority over EventId for the activity lookup, while the card
                // type below is still chosen by EventId alone.
                string eventId = !string.IsNullOrWhiteSpace(item.PageEventId) ? item.PageEventId : item.EventId;
                // Every id must be numeric and fit a 16-bit integer; otherwise Convert throws and
                // the exception propagates to the caller.
                eventIdList.Add(Convert.ToInt16(eventId));
            });

            var response = await UserActivityLogHandler.GetUserActivityData(eventIdList);

            // A null response or one without items gives an empty list, so every activity-based
            // check below simply evaluates to false.
            var userActivityList = response != null && response.Result.HasValidItem() ? response.Result : new List<UserActivityDataResponse>();
            foreach (ThingsToDoItem item in config.ThingsToDoConfiguration.ThingsToDoCardItems)
            {
                string eventId = !string.IsNullOrWhiteSpace(item.PageEventId) ? item.PageEventId : item.EventId;
                if (item.EventId == ((int)ActivityLogEvents.HelpTips).ToString())
                {
                    // The help-tips card always counts as complete and shows only the gray icon.
                    item.LightModeIconSource = item.DarkModeIconSource = "";
                    item.DisabledIconSource = "ttd_download_icon_gray.png";
                    item.IsCardCompleted = true;
                }
                else if (item.EventId == ((int)ActivityLogEvents.NewBusiness).ToString())
                {
                    item.LightModeIconSource = "ttd_business_icon_blue.png";
                    item.DarkModeIconSource = "ttd_business_icon_white.png";
                    item.DisabledIconSource = "ttd_business_icon_gray.png";
                    item.IsCardCompleted = hasNewBusinessCases;
                }
                else if (item.EventId == ((int)ActivityLogEvents.PreferencesPageViewed).ToString())
                {
                    item.LightModeIconSource = "ttd_notification_icon_blue.png";
                    item.DarkModeIconSource = "ttd_notification_icon_white.png";
                    item.DisabledIconSource = "ttd_notification_icon_gray.png";
                    // Notification preferences are checked through the preference manager rather
                    // than the activity log, so this card awaits its own call.
                    item.IsCardCompleted = await PreferenceHandler.CheckIfNotificationPreferencesSet();
                }
                else if (item.EventId == ((int)ActivityLogEvents.CommissionStatement).ToString())
                {
                    item.LightModeIconSource = "ttd_payment_icon_blue.png";
                    item.DarkModeIconSource = "ttd_payment_icon_white.png";
                    item.DisabledIconSource = "ttd_payment_icon_gray.png";
                    item.IsCardCompleted = userActivityList.Any(u => u.EventID.ToString() == eventId);
                }
                else if (item.EventId == ((int)ActivityLogEvents.Learning).ToString())
                {
                    item.LightModeIconSource = "ttd_training_icon_purple.png";
                    item.DarkModeIconSource = "ttd_training_icon_white.png";
                    item.DisabledIconSource = "ttd_training_icon_gray.png";
                    item.IsCardCompleted = userActivityList.Any(u => u.EventID.ToString() == eventId);
                }
                else if (item.EventId == ((int)ActivityLogEvents.Events).ToString())
                {
                    item.LightModeIconSource = "ttd_calendar_icon_blue.png";
                    item.DarkModeIconSource = "ttd_calendar_icon_white.png";
                    item.DisabledIconSource = "ttd_calendar_icon_gray.png";
                    // The events card is complete if the agent is registered for training or has
                    // activity logged under this card's event id.
                    item.IsCardCompleted = BusinessFacade.Instance.IsRegisteredForTraining || userActivityList.Any(u => u.EventID.ToString() == eventId);
                }

                // Cards with an EventId that matches none of the branches keep whatever
                // IsCardCompleted value they already had.
                if (!item.IsCardCompleted)
                {
                    hasIncompleteItems = true;
                }
            }

            // OrderBy on the boolean puts false before true, and it is a stable sort, so
            // incomplete cards lead and each group keeps its configured order.
            return hasIncompleteItems ? config.ThingsToDoConfiguration.ThingsToDoCardItems.OrderBy(item => item.IsCardCompleted).ToList() : null;
        }

        /// <summary>
        /// Returns the featured videos that have a link and whose rule id is among the agent's menu
        /// rule ids, or null when the configuration has no videos.
        /// </summary>
        public async Task<List<FeaturedVideo>> GetFeaturedVideos()
        {
            var config = await GetSitecoreUserLevelConfiguration();
            if (config == null || !config.FeaturedVideos.HasValidItem())
            {
                return null;
            }

            var videoList = config.FeaturedVideos.Where(item => !string.IsNullOrWhiteSpace(item.VideoLink) && BusinessFacade.Instance.AgentProfile.MenuRuleIds.Contains(item.RuleId));

            return videoList.ToList();
        }

        /// <summary>
        /// Turns the comma-separated suppression strings into lists keyed ExactMatch, ExactURLMatch
        /// and PatternMatch; a key is added only when its source has content, and entries are not
        /// trimmed, so a space after a comma stays part of the entry.
        /// </summary>
        public async Task<Dictionary<string, List<string>>> GetPortalContentSuppressionConfig()
        {
            var config = await GetSitecoreUserLevelConfiguration();
            if (config == null || config.PageSuppressionConfiguration == null)
            {
                return null;
            }

            var contentPageSuppressionConfig = config.PageSuppressionConfiguration;
            var contentPageSuppressionDict = new Dictionary<string, List<string>>();
            if (contentPageSuppressionConfig.ExactMatch.HasValidItem())
            {
                string[] exactMatchArray = contentPageSuppressionConfig.ExactMatch.Split(',');
                contentPageSuppressionDict.Add("ExactMatch", exactMatchArray.ToList());
            }
            if (contentPageSuppressionConfig.ExactURLMatch.HasValidItem())
            {
                string[] exactURLMatchArray = contentPageSuppressionConfig.ExactURLMatch.Split(',');
                contentPageSuppressionDict.Add("ExactURLMatch", exactURLMatchArray.ToList());
            }
            if (contentPageSuppressionConfig.Pattern.HasValidItem())
            {
                string[] patternMatchArray = contentPageSuppressionConfig.Pattern.Split(',');
                // The Pattern property is stored under the key PatternMatch, which is the name
                // FillPortalContentMenu reads.
                contentPageSuppressionDict.Add("PatternMatch", patternMatchArray.ToList());
            }

            return contentPageSuppressionDict;
        }

        /// <summary>
        /// Recursively converts the portal menu's li nodes into menu entries, skipping entries
        /// whose text exactly matches an ExactMatch entry or contains any PatternMatch entry; a
        /// node with a nested div becomes a submenu built from that div's first ul, and any other
        /// node becomes a plain link.
        /// </summary>
        public List<PortalContentMenu> FillPortalContentMenu(IEnumerable<HtmlNode> htmlNodeList, Dictionary<string, List<string>> suppressionDict)
        {
            List<PortalContentMenu> portalContentMenu = new();
            foreach (var item in htmlNodeList)
            {
                var aElement = item.Descendants("a").FirstOrDefault();
                // The literal two-character sequence backslash-n is removed from the text before
                // trimming, and this cleaned text is the value compared against the suppression
                // lists.
                string placeholder = aElement.InnerText.Replace("\\n", "").Trim();
                if (suppressionDict.ContainsKey("ExactMatch") && suppressionDict["ExactMatch"].Contains(placeholder))
                {
                    continue;
                }
                // Pattern entries are substring tests, so the entry Claims hides a menu titled
                // Claims Center as well as one titled Claims.
                if (suppressionDict.ContainsKey("PatternMatch") && suppressionDict["PatternMatch"].Any(placeholder.Contains))
                {
                    continue;
                }

                var urlAttribute = aElement.Attributes.FirstOrDefault(a => a.Name == "href");
                // The href value is unescaped with Regex.Unescape, and an anchor without an href
                // gets an empty link.
                string url = urlAttribute != null ? Regex.Unescape(urlAttribute.Value) : string.Empty;
                PortalContentMenu contentMenu = new() { Title = WebUtility.HtmlDecode(placeholder), Link = url };

                var submenu = item.Descendants("div");
                if (submenu.HasValidItem())
                {
                    var childNodes = submenu.FirstOrDefault().Descendants("ul").FirstOrDefault().ChildNodes.Where(x => x.Name == "li");
                    // Child entries are filtered with the same suppression dictionary, so a hidden
                    // label is hidden at every depth.
                    contentMenu.SubMenu = FillPortalContentMenu(childNodes, suppressionDict);
                }
                else
                {
                    contentMenu.IsLink = true;
                }

                portalContentMenu.Add(contentMenu);
            }

            return portalContentMenu;
        }

        /// <summary>
        /// Returns the cached user-level configuration when one exists; otherwise it calls the
        /// service once, stores the result on BusinessFacade.Instance and returns it. A null result
        /// is stored too, so the next call tries the service again, and any exception is logged and
        /// gives null.
        /// </summary>
        public async Task<SitecoreUserLevelConfiguration> GetSitecoreUserLevelConfiguration()
        {
            try
            {
                if (BusinessFacade.Instance.SitecoreConfiguration != null)
                {
                    return BusinessFacade.Instance.SitecoreConfiguration;
                }

                ServiceUrlInfo serviceUrlInfo = new()
                {
                    DNS = "svcs.agentportal.example/la/agentservices",
                    Operation = ServiceType.SitecoreUserLevelConfiguration,
                    RequestType = WebServiceRequestType.Get
                };

                var response = await InvokeWebService<SitecoreUserLevelConfiguration>(serviceUrlInfo, "enterprise/v1/getconfiguration");
                BusinessFacade.Instance.SitecoreConfiguration = response.Result;

                return response.Result;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, true);
                return null;
            }
        }

        /// <summary>
        /// Stores the push token only when it is non-blank and differs from the saved one, which
        /// avoids rewriting the same value on every launch.
        /// </summary>
        public void SaveNotificationDeviceToken(string token)
        {
            if (string.IsNullOrWhiteSpace(token))
            {
                return;
            }

            string lastDeviceToken = GetConfigurationItemValue("DEVICE_TOKEN");
            if (token != lastDeviceToken)
            {
                SaveConfigurationItem("DEVICE_TOKEN", token);
            }
        }

        /// <summary>
        /// Registers the stored token for the logged-in user and returns true only when the service
        /// confirms it; it returns false when the user is already flagged as registered, no token
        /// is saved, the call fails, or an exception occurs.
        /// </summary>
        public async Task<bool> RegisterDeviceForPushNotification()
        {
            try
            {
                if (IsDeviceRegistered())
                {
                    return false;
                }

                string deviceToken = GetConfigurationItemValue("DEVICE_TOKEN");
                if (string.IsNullOrWhiteSpace(deviceToken))
                {
                    return false;
                }

                ServiceUrlInfo serviceUrlInfo = new()
                {
                    Operation = ServiceType.DeviceRegister,
                    RequestType = WebServiceRequestType.Post
                };

                DeviceRegistrationRequest request = new()
                {
                    UserId = BusinessFacade.Instance.LoggedInAgentUserId,
                    Platform = DeviceInfo.Platform.ToString().ToLower(),
                    DeviceHandle = deviceToken
                };

                var response = await InvokeWebService<bool>(serviceUrlInfo, "app-agent-enterprise/v1/registerdeviceforpush", request);
                if (!response.IsSuccess || !response.Result)
                {
                    return false;
                }

                // The registered flag is saved only after a confirmed success, so a failed attempt
                // is retried on a later call.
                SaveDeviceRegisteredFlag();
                return response.Result;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, true);
                return false;
            }
        }

        /// <summary>
        /// Routes a deep link: the bare words newbusiness and clientintelligence open their pages,
        /// newbusiness? links are parsed, and any other text is treated as a bare parameter string,
        /// so SectionName=Inbox becomes newbusiness?SectionName=Inbox.
        /// </summary>
        public async Task RespondToDeepLink(string deepLink)
        {
            if (string.IsNullOrWhiteSpace(deepLink))
            {
                return;
            }

            var navigator = DependencyProvider.Instance.GetInstance<INavigationService>();
            if (deepLink == "newbusiness")
            {
                await navigator.NavigateTo(PageName.NewBusinessPage);
            }
            else if (deepLink.StartsWith("newbusiness?"))
            {
                await NavigateToDeepLink(deepLink, navigator);
            }
            else if (deepLink == "clientintelligence")
            {
                await navigator.NavigateTo(PageName.ClientIntelligencePage);
            }
            else
            {
                await NavigateToDeepLink($"newbusiness?{deepLink}", navigator);
            }
        }

        /// <summary>
        /// Resets everything tied to the signed-in session, including cookies, saved PDFs,
        /// identity, deep links, demo-user data and the cached user-level configuration, so the
        /// next login fetches fresh data instead of the previous user's.
        /// </summary>
        public void ClearLoginData()
        {
            PlatformHelper.ClearCookies();
            Helpers.RemovePdfFiles();
            BusinessFacade.Instance.LoggedInAgentUserId = null;
            BusinessFacade.Instance.DownlineAgentUserId = null;
            BusinessFacade.Instance.LoggedInAgentInfo = null;
            BusinessFacade.Instance.DeepLink = null;
            BusinessFacade.Instance.EncryptedDeepLink = null;
            BusinessFacade.Instance.AuthenticationInfo = null;
            BusinessFacade.Instance.AgentProfile = null;
            BusinessFacade.Instance.UserContactInfo = null;
            BusinessFacade.Instance.SitecoreConfiguration = null;
            BusinessFacade.Instance.CurrentMFAContext = null;
            BusinessFacade.Instance.SessionID = null;
            BusinessFacade.Instance.InboxMessageListForDemoUser = null;
            BusinessFacade.Instance.NBPendingRequirementsForDemoUser = null;
            BusinessFacade.Instance.NBMessageListForDemoUser = null;
            BusinessFacade.Instance.NBUnreadMessagePolicyCount = 0;
            BusinessFacade.Instance.IsSSOActive = false;
            BusinessFacade.Instance.HasDownlineAgents = false;
            BusinessFacade.Instance.ReceivedDownlineAgentInfo = false;
            BusinessFacade.Instance.IsRegisteredForTraining = false;
            BusinessFacade.Instance.IsHomeScreenLoadedForDemoUser = false;
            BusinessFacade.Instance.IsInboxLoadedForDemoUser = false;
        }

        /// <summary>
        /// Fetches the app-level configuration, which holds the update and maintenance data, on
        /// every call; unlike the user-level configuration it is never cached.
        /// </summary>
        async Task<ServiceResponse<SitecoreAppLevelConfiguration>> GetSitecoreAppLevelConfiguration()
        {
            ServiceUrlInfo serviceUrlInfo = new()
            {
                DNS = "svcs.agentportal.example/la/agentservices",
                Operation = ServiceType.GetSitecoreAppConfiguration,
                RequestType = WebServiceRequestType.Get,
                UserId = "Dummy"
            };

            return await InvokeWebService<SitecoreAppLevelConfiguration>(serviceUrlInfo, "enterprise/v1/getappcontent");
        }

        /// <summary>
        /// Compares dotted versions one component at a time and returns true only if the store
        /// version is strictly newer; both strings must, after TrimSpecialCharacters, parse as a
        /// double.
        /// </summary>
        bool CompareAppVersions(string appStoreVersion, string currentVersion)
        {
            if (string.IsNullOrWhiteSpace(appStoreVersion) || !double.TryParse(appStoreVersion.TrimSpecialCharacters(), out _))
            {
                return false;
            }
            if (string.IsNullOrWhiteSpace(currentVersion) || !double.TryParse(currentVersion.TrimSpecialCharacters(), out _))
            {
                return false;
            }

            // For example, store 2.5.1 against current 2.4.9 gives true at the second component,
            // while 2.5 against 2.5.1 ends the loop with everything equal and gives false.
            string[] appStoreVersionArray = appStoreVersion.Trim().Split('.');
            string[] currentVersionArray = currentVersion.Trim().Split('.');

            int index = 0;
            foreach (string appStoreVersionComponent in appStoreVersionArray)
            {
                // When the store version has more components than the current one, as with 2.5.1
                // against 2.5, the result is false.
                if (index >= currentVersionArray.Count())
                {
                    return false;
                }

                // Components are converted to 16-bit integers, so a non-numeric or out-of-range
                // component throws, and the caller turns that into no update available.
                if (Convert.ToInt16(appStoreVersionComponent) > Convert.ToInt16(currentVersionArray[index]))
                {
                    return true;
                }
                else if (Convert.ToInt16(appStoreVersionComponent) < Convert.ToInt16(currentVersionArray[index]))
                {
                    return false;
                }

                index++;
            }

            return false;
        }

        bool IsDeviceRegistered()
        {
            // Reads the flag from the login record of the current user; a user without a record
            // counts as not registered.
            var userInfo = UserLoginInfoRepo.GetUserLoginInfo(BusinessFacade.Instance.LoggedInAgentUserId);

            return userInfo != null && userInfo.HasDeviceRegistered;
        }

        /// <summary>
        /// Sets the registered flag on the user's login record, creating a record stamped with the
        /// current time if none exists, and returns the repository's save result.
        /// </summary>
        int SaveDeviceRegisteredFlag()
        {
            var userInfo = UserLoginInfoRepo.GetUserLoginInfo(BusinessFacade.Instance.LoggedInAgentUserId);
            if (userInfo == null)
            {
                userInfo = new UserLoginInfo
                {
                    Username = BusinessFacade.Instance.LoggedInAgentUserId,
                    LoginTime = DateTime.Now
                };
            }

            userInfo.HasDeviceRegistered = true;

            return UserLoginInfoRepo.SaveItem(userInfo);
        }

        /// <summary>
        /// Removes the newbusiness? prefix, parses the remaining query, and routes on its
        /// SectionName value; links without SectionName and unknown sections open the new-business
        /// page.
        /// </summary>
        async Task NavigateToDeepLink(string deepLink, INavigationService navigator)
        {
            try
            {
                string deepLinkParameter = deepLink.Replace("newbusiness?", "");
                // The check looks for SectionName anywhere in the string, so a link that only
                // mentions it without an = value passes this check, fails the dictionary lookup,
                // and lands in the catch below.
                if (!deepLinkParameter.Contains("SectionName"))
                {
                    await navigator.NavigateTo(PageName.NewBusinessPage);
                    return;
                }

                var parameterDict = GetDeepLinkParameters(deepLinkParameter);
                switch (parameterDict["SectionName"])
                {
                    case "Inbox":
                        await navigator.NavigateTo(PageName.InboxPage);
                        break;
                    case "CaseCommunication":
                        await NavigateToNBPolicyDetails(navigator, parameterDict, true);
                        break;
                    case "OutstandingRequirementsbyPolicy":
                        await NavigateToNBPolicyDetails(navigator, parameterDict, false);
                        break;
                    case "OutstandingRequirements":
                        // The policy-number check is a substring test on the raw query, not a
                        // dictionary lookup.
                        if (deepLinkParameter.Contains("PolicyNumber"))
                        {
                            await NavigateToNBPolicyDetails(navigator, parameterDict, false);
                        }
                        else
                        {
                            // The page is opened with a filter group and the values to preselect
                            // in it; the cases below use the same form.
                            await navigator.NavigateTo(PageName.NewBusinessPage, "NB QUICK FILTERS", new string[] { "Pending Requirements" });
                        }
                        break;
                    case "OutstandingEDeliveries":
                        await navigator.NavigateTo(PageName.NewBusinessPage, "DELIVERY", new string[] { "eDelivery with Agent", "eDelivery with Client" });
                        break;
                    case "EDeliveryErrors":
                        await navigator.NavigateTo(PageName.NewBusinessPage, "DELIVERY", new string[] { "Email Failure", "Locked out" });
                        break;
                    case "EmailDigest":
                        await navigator.NavigateTo(PageName.NewBusinessPage, "CASE STATUS", new string[] { "Approved", "Pending" });
                        break;
                    default:
                        await navigator.NavigateTo(PageName.NewBusinessPage);
                        break;
                }
            }
            catch (Exception ex)
            {
                // Any failure during parsing or navigation is logged, and the user is still taken
                // to the new-business page.
                Logger.LogError(ex, false);
                await navigator.NavigateTo(PageName.NewBusinessPage);
            }
        }

        /// <summary>
        /// Splits a query of the form a=1&amp;b=2 into a dictionary; pieces without = are skipped,
        /// only the text between the first and second = is kept as the value, and a repeated key
        /// makes Add throw.
        /// </summary>
        static Dictionary<string, string> GetDeepLinkParameters(string parameterString)
        {
            Dictionary<string, string> parameterDict = new();
            var parameterArray = parameterString.Split('&').ToList();
            parameterArray.ForEach(item =>
            {
                var splitPair = item.Split('=');
                if (splitPair.Count() > 1)
                {
                    parameterDict.Add(splitPair[0], splitPair[1]);
                }
            });

            return parameterDict;
        }

        /// <summary>
        /// Resolves the policy from the link parameters, checks through a one-page policy search
        /// that it exists, and either asks an open details page to reload or navigates to it; when
        /// nothing is found it sends a DEEP_LINK_ERROR message and stays put.
        /// </summary>
        async Task NavigateToNBPolicyDetails(INavigationService navigator, Dictionary<string, string> parameterDict, bool navigateToMessagesTab)
        {
            INewBusinessManager newBusinessHandler = DependencyProvider.Instance.GetInstance<INewBusinessManager>();
            NBPolicySummary policyDetails = newBusinessHandler.GetNBPolicyInformation(parameterDict);

            NewBusinessFilters newBusinessFilters = new()
            {
                SearchString = new List<string>() { policyDetails.PolicyNumber }
            };

            var response = await newBusinessHandler.GetNBPolicyList(newBusinessFilters, 1);
            if (response == null || response.Result == null || !response.Result.NBPolicyList.HasValidItem())
            {
                WeakReferenceMessenger.Default.Send(new StringValueChangedMessage("DEEP_LINK_ERROR", "change"));
                return;
            }

            // The collection holds the policy summary first, and the messages-tab case adds a
            // second, empty-string entry, which is the only difference between the two callers'
            // payloads.
            List<object> parameterCollection = new() { policyDetails };
            if (navigateToMessagesTab)
            {
                parameterCollection.Add("");
            }

            // If the details page is already showing, a reload message is sent instead of
            // navigating, so no second copy of the page is opened.
            if (navigator.CurrentPage == PageName.NBPolicyDetailsPage)
            {
                WeakReferenceMessenger.Default.Send(new ObjectCollectionValueChangedMessage("RELOAD_NB_POLICY", parameterCollection));
            }
            else
            {
                await navigator.NavigateTo(PageName.NBPolicyDetailsPage, parameterCollection);
            }
        }
    }
}
