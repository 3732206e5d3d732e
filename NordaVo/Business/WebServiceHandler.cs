using System.Net.Http.Headers;
using System.Text;
using Newtonsoft.Json;
using NordaVo.Models;
using NordaVo.Utilities;

namespace NordaVo.Business
{
    /// <summary>
    /// Sends the requests of the managers over HTTP to the address of their host (a setting).
    /// </summary>
    public class WebServiceHandler
    {
        #region fieldvariables

        private const int DEFAULT_TIMEOUT = 60000;

        private static readonly HttpClient httpClient = new() { Timeout = Timeout.InfiniteTimeSpan };

        #endregion

        #region Public methods

        /// <summary>
        /// Sends a request to the uri of the host: GET without a body, else POST with the request as JSON.
        /// The access token, session id and user ids go in the headers.
        /// </summary>
        public async Task<HttpResponseMessage> SendAsync(string uri, ServiceUrlInfo serviceUrlInfo, object request = null)
        {
            string json = request == null ? null : request as string ?? JsonConvert.SerializeObject(request);
            return await SendAsync(new Uri(new Uri(AppSettings.GetHostAddress(serviceUrlInfo.DNS)), uri), serviceUrlInfo, json);
        }

        /// <summary>
        /// Posts to the uri of the host and gets the answer as text; null when the call fails.
        /// </summary>
        public async Task<string> RequestDataAsync(string uri, ServiceUrlInfo serviceUrlInfo)
        {
            using HttpResponseMessage response = await SendAsync(uri, serviceUrlInfo, string.Empty);
            return response.IsSuccessStatusCode ? await response.Content.ReadAsStringAsync() : null;
        }

        /// <summary>
        /// Gets a feed from the uri of its host as text; null when the call fails.
        /// </summary>
        public async Task<string> RequestRSSFeed(string uri, ServiceUrlInfo serviceUrlInfo)
        {
            using HttpResponseMessage response = await SendAsync(uri, serviceUrlInfo);
            return response.IsSuccessStatusCode ? await response.Content.ReadAsStringAsync() : null;
        }

        /// <summary>
        /// Posts the JSON to the uri of the host and gets the answer as a stream; null when the call fails.
        /// </summary>
        public async Task<Stream> GetDataStreamAsync(string uri, ServiceUrlInfo serviceUrlInfo, string json)
        {
            using HttpResponseMessage response = await SendAsync(uri, serviceUrlInfo, json);
            return await ReadStream(response);
        }

        /// <summary>
        /// Gets the file at an address as a stream; null when the call fails.
        /// </summary>
        public async Task<Stream> GetDataStreamAsync(string url)
        {
            // The file's host is reached at the address the settings give it.
            var uri = new Uri(url);
            var address = new Uri(AppSettings.GetHostAddress(uri.Host) + uri.PathAndQuery.TrimStart('/'));
            using HttpResponseMessage response = await SendAsync(address, new ServiceUrlInfo { RequestType = WebServiceRequestType.Get }, null);
            return await ReadStream(response);
        }

        #endregion

        #region Private methods

        private static async Task<HttpResponseMessage> SendAsync(Uri address, ServiceUrlInfo serviceUrlInfo, string json)
        {
            bool isGet = serviceUrlInfo.RequestType == WebServiceRequestType.Get;
            using var message = new HttpRequestMessage(isGet ? HttpMethod.Get : HttpMethod.Post, address);
            if (!isGet)
            {
                message.Content = new StringContent(json ?? string.Empty, Encoding.UTF8, "application/json");
            }

            if (!string.IsNullOrWhiteSpace(serviceUrlInfo.AuthenticationInfo?.AccessToken))
            {
                message.Headers.Authorization = new AuthenticationHeaderValue("Bearer", serviceUrlInfo.AuthenticationInfo.AccessToken);
            }

            AddHeader(message, "SessionId", serviceUrlInfo.SessionID);
            AddHeader(message, "UserId", serviceUrlInfo.UserId);
            AddHeader(message, "WritingAgentUserId", serviceUrlInfo.WritingAgentUserId);

            using var timeout = new CancellationTokenSource(serviceUrlInfo.Timeout ?? DEFAULT_TIMEOUT);
            HttpResponseMessage response = await httpClient.SendAsync(message, timeout.Token);
            await response.Content.LoadIntoBufferAsync();
            return response;
        }

        private static void AddHeader(HttpRequestMessage message, string name, string value)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                message.Headers.Add(name, value);
            }
        }

        private static async Task<Stream> ReadStream(HttpResponseMessage response)
        {
            if (!response.IsSuccessStatusCode)
            {
                return null;
            }

            var stream = new MemoryStream();
            await response.Content.CopyToAsync(stream);
            stream.Position = 0;
            return stream;
        }

        #endregion
    }
}
