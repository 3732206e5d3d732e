using System.Net;
using Newtonsoft.Json;
using NordaVo.Models;
using NordaVo.Utilities;

namespace NordaVo.Business
{
    /// <summary>
    /// Base of the managers: the web service calls, the log, the configuration and the platform services.
    /// </summary>
    public class BaseManager : IBaseManager, IDisposable
    {
        #region fieldvariables

        /// <summary>
        /// The message of a call that failed without one of its own.
        /// </summary>
        protected const string TECHNICAL_DIFFICULTIES_MESSAGE = "We are sorry! Due to technical difficulties, we are unable to process your request at this time.";

        private static readonly WebServiceHandler webServiceHandler = new();

        private IAppLogService logger;
        private IConfigurationManager configurationHandler;
        private IPlatformUtilities platformHelper;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the app's log.
        /// </summary>
        protected IAppLogService Logger => logger ??= DependencyProvider.Instance.GetInstance<IAppLogService>();

        /// <summary>
        /// Gets the HTTP client of the services.
        /// </summary>
        protected WebServiceHandler WebServiceHandler => webServiceHandler;

        /// <summary>
        /// Gets the configuration manager.
        /// </summary>
        protected IConfigurationManager ConfigurationHandler => configurationHandler ??= DependencyProvider.Instance.GetInstance<IConfigurationManager>();

        /// <summary>
        /// Gets the platform's services.
        /// </summary>
        protected IPlatformUtilities PlatformHelper => platformHelper ??= DependencyProvider.Instance.GetInstance<IPlatformUtilities>();

        #endregion

        #region Public methods

        /// <summary>
        /// Calls a service with the session's token and ids and reads its JSON answer as T. A failed call
        /// gives IsSuccess false and the service's message, else the technical difficulties message.
        /// </summary>
        public async Task<ServiceResponse<T>> InvokeWebService<T>(ServiceUrlInfo serviceUrlInfo, string uri, object request = null)
        {
            var serviceResponse = new ServiceResponse<T> { ErrorMessage = TECHNICAL_DIFFICULTIES_MESSAGE };
            try
            {
                serviceUrlInfo.SessionID ??= BusinessFacade.Instance.SessionID;
                serviceUrlInfo.AuthenticationInfo ??= BusinessFacade.Instance.AuthenticationInfo;

                using HttpResponseMessage response = await WebServiceHandler.SendAsync(uri, serviceUrlInfo, request);
                string content = await response.Content.ReadAsStringAsync();
                BusinessFacade.Instance.LastServiceCallTime = DateTime.Now;

                if (!response.IsSuccessStatusCode)
                {
                    string message = ReadErrorMessage(content);
                    serviceResponse.ErrorMessage = string.IsNullOrWhiteSpace(message) ? TECHNICAL_DIFFICULTIES_MESSAGE : message;
                    serviceResponse.DisplayError = response.StatusCode != HttpStatusCode.InternalServerError;
                    return serviceResponse;
                }

                serviceResponse.Result = typeof(T) == typeof(string) && !content.TrimStart().StartsWith('"')
                    ? (T)(object)content
                    : JsonConvert.DeserializeObject<T>(content);
                serviceResponse.IsSuccess = true;
                serviceResponse.ErrorMessage = null;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }

            return serviceResponse;
        }

        /// <summary>
        /// Releases the manager; it holds nothing of its own.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }

        #endregion

        #region Private methods

        private static string ReadErrorMessage(string content)
        {
            try
            {
                return JsonConvert.DeserializeObject<ServiceErrorResponse>(content)?.ErrorMessage;
            }
            catch (JsonException)
            {
                return null;
            }
        }

        #endregion
    }
}
