/*
 * Records the agent's app activities in a local repository and uploads them in batches.
 * LogUserActivity stores one row per event, tagged with the agent's id, name and role from
 * BusinessFacade and the event name looked up among stored events; SendUserActivityLog sends the
 * current agent's rows and deletes them once the service answers true. StoreUAEventsMasterData
 * fills those stored events; an event not yet stored gives a null name and a source id of 0.
 * Sign-in and sign-out wrap logging and sending with session and device details.
 */
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Newtonsoft.Json;
using NordaVo.Data;
using NordaVo.Models;
using NordaVo.Utilities;

namespace NordaVo.Business
{
    /// <summary>
    /// Keeps the agent's activities in the app's database and sends them to the services when the activity
    /// log timer fires, with the sign-in, device and sign-out information.
    /// </summary>
    public class UserActivityLogManager : BaseManager, IUserActivityLogManager
    {
        #region fieldvariables

        /// <summary>
        /// Every call here appends its endpoint to this path: events, getuseractivitydata,
        /// adduseractivity and addtransactions.
        /// </summary>
        private const string USER_ACTIVITY_URL = "app-agent-appservice/v1/useractivity/";
        private const int LOGIN_EVENT_ID = 101;
        private const int LOGOUT_EVENT_ID = 102;

        private IUserActivityRepository userActivityRepo;

        #endregion

        #region Properties

        private IUserActivityRepository UserActivityRepo => userActivityRepo ??= DependencyProvider.Instance.GetInstance<IUserActivityRepository>();

        #endregion

        #region Public methods

        /// <summary>
        /// Gets the activity events from the services and stores them; gets how many were stored.
        /// </summary>
        public async Task<int> StoreUAEventsMasterData()
        {
            var serviceUrlInfo = new ServiceUrlInfo { Operation = ServiceType.UserActivityEvent, RequestType = WebServiceRequestType.Get };
            ServiceResponse<UserActivityDataEventResponse> response = await InvokeWebService<UserActivityDataEventResponse>(serviceUrlInfo, USER_ACTIVITY_URL + "events");
            // A failed call saves nothing and returns 0, the same count as an empty event list.
            if (!response.IsSuccess || !response.Result.UserActivityEvents.HasValidItem())
            {
                return 0;
            }

            return UserActivityRepo.SaveEvents(response.Result.UserActivityEvents);
        }

        /// <summary>
        /// Gets the activities of these events that the signed-in agent did.
        /// </summary>
        public async Task<ServiceResponse<List<UserActivityDataResponse>>> GetUserActivityData(List<int> eventIdList)
        {
            var serviceUrlInfo = new ServiceUrlInfo
            {
                Operation = ServiceType.UserActivityData,
                RequestType = WebServiceRequestType.Post,
                UserId = BusinessFacade.Instance.LoggedInAgentEncryptedUserId
            };

            // Each id is paired with its stored event's source id, and an unknown id gets 0
            // instead of failing: ids [5, 999] with only 5 stored give (source of 5, 5) and (0,
            // 999).
            var request = new UserActivityDataRequest
            {
                CreatedBy = BusinessFacade.Instance.LoggedInAgentUserId,
                Request = eventIdList.Select(eventId => new UserActivityEventInfo(UserActivityRepo.GetEvent(eventId)?.EventSourceId ?? 0, eventId)).ToList()
            };

            return await InvokeWebService<List<UserActivityDataResponse>>(serviceUrlInfo, USER_ACTIVITY_URL + "getuseractivitydata", request);
        }

        /// <summary>
        /// Stores an activity of the signed-in agent, to be sent with the next batch.
        /// </summary>
        public void LogUserActivity(int eventId, string eventInfo = "", string policyNumber = "", Dictionary<string, object> additionalInfo = null)
        {
            try
            {
                // Copies additionalInfo so adding EventInfo leaves the caller's dictionary
                // unchanged; a null gives an empty one.
                var details = new Dictionary<string, object>(additionalInfo ?? new Dictionary<string, object>());
                // A blank eventInfo is left out; a non-blank one overwrites any EventInfo key the
                // caller passed.
                if (!string.IsNullOrWhiteSpace(eventInfo))
                {
                    details["EventInfo"] = eventInfo;
                }

                // AdditionalInfo is null when there is nothing to add (no extra info and a blank
                // eventInfo), else the details as JSON; CreatedDate is UTC in round-trip form.
                UserActivityRepo.AddActivity(new UserActivityData
                {
                    PartyId = BusinessFacade.Instance.LoggedInAgentUserId,
                    PartyName = BusinessFacade.Instance.LoggedInAgentInfo?.GetValueOrDefault("LOGGED_IN_AGENT_NAME"),
                    PartyRole = BusinessFacade.Instance.LoggedInAgentInfo?.GetValueOrDefault("LOGGED_IN_AGENT_ROLE"),
                    PolicyNumber = policyNumber,
                    EventId = eventId,
                    EventName = UserActivityRepo.GetEvent(eventId)?.Event,
                    CreatedDate = DateTime.UtcNow.ToString("o"),
                    CreatedBy = BusinessFacade.Instance.LoggedInAgentUserId,
                    AdditionalInfo = details.Count == 0 ? null : JsonConvert.SerializeObject(details)
                });
            }
            catch (Exception ex)
            {
                // Any failure is logged and swallowed, so the caller's flow goes on.
                Logger.LogError(ex);
            }
        }

        /// <summary>
        /// Sends the stored activities of the signed-in agent and removes those that were sent.
        /// </summary>
        public async Task SendUserActivityLog()
        {
            if (string.IsNullOrWhiteSpace(BusinessFacade.Instance.LoggedInAgentUserId))
            {
                return;
            }

            // Only the current agent's rows go out; rows of other agents stay in the repository
            // untouched.
            List<UserActivityData> activities = UserActivityRepo.GetActivities().Where(a => a.PartyId == BusinessFacade.Instance.LoggedInAgentUserId).ToList();
            if (!activities.HasValidItem())
            {
                return;
            }

            var serviceUrlInfo = new ServiceUrlInfo
            {
                Operation = ServiceType.SendUserActivityData,
                RequestType = WebServiceRequestType.Post,
                UserId = BusinessFacade.Instance.LoggedInAgentEncryptedUserId
            };

            ServiceResponse<bool> response = await InvokeWebService<bool>(serviceUrlInfo, USER_ACTIVITY_URL + "adduseractivity", activities);
            // Deletes only the rows read above, and only when the service answers true; otherwise
            // they stay for the next batch, and rows logged while the call was in flight are kept
            // too.
            if (response.IsSuccess && response.Result)
            {
                UserActivityRepo.DeleteActivities(activities);
            }
        }

        /// <summary>
        /// Logs the sign-in with the device's information and sends the log, without waiting.
        /// </summary>
        public void SendLoginAndDeviceInfo()
        {
            // Logged before sending, so this login row is in the batch the send below picks up.
            LogUserActivity(LOGIN_EVENT_ID, "Login", string.Empty, new Dictionary<string, object>
            {
                { "SessionId", BusinessFacade.Instance.SessionID },
                { "DeviceModel", DeviceInfo.Current.Model },
                { "DeviceManufacturer", DeviceInfo.Current.Manufacturer },
                { "Platform", DeviceInfo.Current.Platform.ToString() },
                { "OSVersion", DeviceInfo.Current.VersionString },
                { "AppVersion", AppInfo.Current.VersionString }
            });

            // The task is discarded, so the caller doesn't wait for the upload.
            _ = SendUserActivityLog();
        }

        /// <summary>
        /// Logs the sign-out and sends the log.
        /// </summary>
        public async Task SendLogoutInfo()
        {
            // Awaited, unlike the login send; if LoggedInAgentUserId is already blank the row is
            // stored but not sent.
            LogUserActivity(LOGOUT_EVENT_ID, "Logout", string.Empty, new Dictionary<string, object> { { "SessionId", BusinessFacade.Instance.SessionID } });
            await SendUserActivityLog();
        }

        /// <summary>
        /// Sends the log of a transaction the agent made.
        /// </summary>
        public async Task<ServiceResponse<bool>> SendTransactionsLog(AddTransactionsRequest addTransactionsRequest)
        {
            // Sent directly, not through the stored batch, so nothing is kept locally when this
            // call fails.
            var serviceUrlInfo = new ServiceUrlInfo
            {
                Operation = ServiceType.SendTransactionData,
                RequestType = WebServiceRequestType.Post,
                UserId = BusinessFacade.Instance.LoggedInAgentEncryptedUserId
            };

            return await InvokeWebService<bool>(serviceUrlInfo, USER_ACTIVITY_URL + "addtransactions", addTransactionsRequest);
        }

        #endregion
    }
}
