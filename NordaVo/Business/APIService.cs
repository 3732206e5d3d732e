/*
 * Sends the app's server requests. Each public method builds a fresh HttpClient through
 * GetHttpClient inside a using block and stores it in the shared _httpClient field. It then calls
 * one endpoint path from APIConstants and either returns the raw response body or deserializes it
 * with System.Text.Json. Every client carries the same JSON Accept header, credential and device
 * headers and App-Version header, so the endpoint methods add only their bodies. Caught exceptions
 * are mostly wrapped in MELLELIAApplicationException, passed to APIHelper.LogDebugException and
 * thrown. A handler given to SetTestMessageHandler is used by every client created after that
 * call.
 */
using Microsoft.Extensions.Logging;
using NordaVo.ServerConstants;
using NordaVo.Helpers;
using NordaVo.Interfaces;
using NordaVo.Model;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;

namespace NordaVo.Business;

public class APIService : IAPIService
{
    private HttpClient _httpClient;
    Microsoft.Extensions.Logging.ILogger<APIService> _logger;
    HttpClientHandler _httpHandler;
    public APIService(Microsoft.Extensions.Logging.ILogger<APIService> logger)
    {
        _logger = logger;
    }
    
    /// <summary>
    /// Builds a new client for each call. When a handler was set, it is passed with disposeHandler
    /// false, so disposing this client at the end of a using block leaves the handler usable for
    /// the next client.
    /// </summary>
    private HttpClient GetHttpClient()
    {
        _logger.LogInformation("GetHttpClient called with {HttpHandler}", _httpHandler == null ? "NULL" : "NOT NULL");
        HttpClient httpClient;
        if (_httpHandler != null)
        {
            httpClient = new HttpClient(_httpHandler, false);
        }
        else
        {
            httpClient = new HttpClient();
        }

        httpClient.BaseAddress = new Uri(ServerConfig.BASE_URL);

        // BASE_URL is the default, and the Windows VM address replaces it when App.InfinityDevice
        // is true or when running on WinUI. The ServerConfig.Environment setter makes
        // InfinityDevice true for DEV, TEST and UAT. For example, PROD on Android keeps BASE_URL,
        // while TEST on any platform uses BASE_URL_WINDOWSVM.
        if (App.InfinityDevice == true || DeviceInfo.Platform.Equals(DevicePlatform.WinUI))
        {
            httpClient.BaseAddress = new Uri(ServerConfig.BASE_URL_WINDOWSVM);
        }

        httpClient.DefaultRequestHeaders.Accept.Clear();
        httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

        // Credentials and device identity travel as request headers on every call; Device-Id is
        // read from App.ApplicationDeviceId when the client is built.
        httpClient.DefaultRequestHeaders.Add("UserName", APIConstants.UserName);
        httpClient.DefaultRequestHeaders.Add("Password", APIConstants.Password);
        httpClient.DefaultRequestHeaders.Add("Device-Type", APIConstants.Device_Type);
        httpClient.DefaultRequestHeaders.Add("Device-Id", App.ApplicationDeviceId);

        // needed to prevent Beta environment deployment redirects to PROD
        if (!DeviceInfo.Platform.Equals(DevicePlatform.iOS))
        {
            httpClient.DefaultRequestHeaders.UserAgent.ParseAdd("Non-PROD");
        }

        // Version #
        Version AppVersion = DeviceInfo.Current.Version;
        // Only major and minor are sent: version 3.12.4 produces "3.12".
        httpClient.DefaultRequestHeaders.Add("App-Version", AppVersion.Major + "." + AppVersion.Minor);
        return httpClient;
    }

    /// <summary>
    /// Affects only clients built after this call, because GetHttpClient reads the field each time.
    /// A null argument makes the log call throw before the field is set.
    /// </summary>
    public void SetTestMessageHandler(HttpClientHandler httpHandler)
    {
        _logger.LogInformation("SetHttpHandler called with {HttpHandler}", httpHandler.ToString());

        _httpHandler = httpHandler;
    }

    /// <summary>
    /// Returns a ListResult typed as dynamic. If the status is not a success and
    /// APIHelper.CheckCode returns instead of throwing, the empty ListResult created below is what
    /// comes back.
    /// </summary>
    public async Task<dynamic> GetFeatureFlags()
    {
        _logger.LogDebug($"In GetFeatureFlags");
        ListResult list = new ListResult();

        try
        {
            using (_httpClient = GetHttpClient())
            {
                // Used only for the debug log; it shows BASE_URL even when the client's base
                // address was switched to the Windows VM URL.
                var endpoint = new Uri(ServerConfig.BASE_URL);
                _logger.LogDebug($"HttpClient - Endpoint = {endpoint}");

                // FeatureFlags has no leading slash, so it resolves relative to the last path
                // segment of the base address rather than from the host root.
                HttpResponseMessage response = await _httpClient.GetAsync(APIConstants.FeatureFlags);

                if (response.IsSuccessStatusCode)
                {
                    string responseData = await response.Content.ReadAsStringAsync();
                    _logger.LogDebug($"After Get, Code {(int)response.StatusCode}");
                    _logger.LogDebug($"After Get, Response {responseData}");

                    // Deserialize runs with default options, so JSON property names must match
                    // ListResult's property names exactly, including case.
                    list = JsonSerializer.Deserialize<ListResult>(responseData);
                    _logger.LogDebug($"Returning within List Result");
                    _logger.LogDebug($"   List items count = {list.Items.Length}");
                    _logger.LogDebug($"   List all keys{list.All_Keys}");
                }
                else
                {
                    _logger.LogDebug($"CheckCode not success {response.StatusCode}, {response.Content}");
                    APIHelper.CheckCode(response.StatusCode, response.Content.ReadAsStringAsync().Result, $"Feature Flags retrieve");
                }
            }
        }
        catch (MELLELIAApplicationException)
        {
            // Exceptions that are already of the app's type are rethrown unchanged; without this
            // clause the general handler below would wrap them a second time.
            _logger.LogDebug($"MELLELIAApplicationException - rethrowing");
            throw;
        }
        catch (Exception ex)
        {
            _logger.LogDebug($"Exception caught - {ex.Message}");
            // Any other exception, such as a network failure or malformed JSON, is wrapped with
            // the base URL, its message and its inner exception.
            MELLELIAApplicationException e = new MELLELIAApplicationException($"Error occurred contacting URL {ServerConfig.BASE_URL}.  Error: {ex.Message}" + Environment.NewLine + $"Inner Exception: {ex.InnerException}");
            APIHelper.LogDebugException(e, this);
            throw e;
        }

        return list;
    }

    /// <summary>
    /// Posts an empty JSON body and returns the response text unparsed. CheckCode sees the status
    /// and body before the body is returned. Every exception, including any raised by CheckCode, is
    /// replaced by a new MELLELIAApplicationException naming the full endpoint URL.
    /// </summary>
    public async Task<string> GetRandomFact()
    {
        _logger.LogDebug($"In GetRandomFact");
        try
        {
            HttpResponseMessage response;
            using (_httpClient = GetHttpClient())
            {
                HttpContent content = new StringContent("", Encoding.UTF8, "application/json");
                response = await _httpClient.PostAsync(APIConstants.RANDOM_FACT, content).ConfigureAwait(false);

            }
            _logger.LogDebug($"After Post, Code {(int)response.StatusCode}");

            APIHelper.CheckCode(response.StatusCode, response.Content.ReadAsStringAsync().Result, $"Random Fact");
            string responseData = await response.Content.ReadAsStringAsync();
            _logger.LogDebug($"After Post, Response {responseData}");

            return responseData;
        }
        catch (Exception ex)
        {
            MELLELIAApplicationException e = new MELLELIAApplicationException($"Error occurred contacting URL {ServerConfig.BASE_URL}{APIConstants.RANDOM_FACT}.  Error: {ex.Message}");
            APIHelper.LogDebugException(e, this);
            throw e;
        }
    }

    /// <summary>
    /// Sends the member id, division code and the session's OnBehalfOfAssociateId as a JSON body
    /// and returns the raw response text, with the same check-and-wrap handling as GetRandomFact.
    /// </summary>
    public async Task<string> RetrievePetition(string memberId, string divCode)
    {
        _logger.LogDebug($"In RetrievePetition - mbrId = {memberId}, divCode = {divCode}");
        try
        {
            PetitionRetrieveRequest ptr = new PetitionRetrieveRequest();
            ptr.Mbrid = memberId;
            ptr.DivCode = divCode;
            ptr.OnBehalfOfAssociateId = GetSessionInfo.OnBehalfOfAssociateId;

            var json = JsonSerializer.Serialize<PetitionRetrieveRequest>(ptr);
            HttpResponseMessage response;
            using (_httpClient = GetHttpClient())
            {
                _logger.LogDebug($"About to Petition Retrieve");
                HttpContent content = new StringContent(json, Encoding.UTF8, "application/json");
                response = await _httpClient.PostAsync(APIConstants.PETITION_RETRIEVE, content).ConfigureAwait(false);
            }
            _logger.LogDebug($"After Post, Code {(int)response.StatusCode}");

            APIHelper.CheckCode(response.StatusCode, response.Content.ReadAsStringAsync().Result, $"Petition Retrieve");
            string responseData = await response.Content.ReadAsStringAsync();
            _logger.LogDebug($"After Post, Response {responseData}");

            return responseData;
        }
        catch (Exception ex)
        {
            MELLELIAApplicationException e = new MELLELIAApplicationException($"Error occurred contacting URL {ServerConfig.BASE_URL}{APIConstants.PETITION_RETRIEVE}.  Error: {ex.Message}");
            APIHelper.LogDebugException(e, this);
            throw e;
        }
    }

    /// <summary>
    /// Stamps the session's MemberID onto the caller's request object, overwriting any value there,
    /// then posts it. The cancellation token is checked only once, before serialization. There is
    /// no catch here, so transport and serialization exceptions reach the caller as they are; only
    /// a non-success status becomes a MELLELIAApplicationException carrying the status code and
    /// body.
    /// </summary>
    public async Task SubmitContactUsResponse(SubmitContactUsRequest requestObj, CancellationToken cancellationToken)
    {
        _logger.LogDebug($"In SubmitContactUsResponse");
        using (_httpClient = GetHttpClient())
        {
            cancellationToken.ThrowIfCancellationRequested();
            requestObj.CommonRequestParams.MemberId = GetSessionInfo.MemberID;
            string JsonObject = JsonSerializer.Serialize(requestObj);
            _logger.LogDebug($"HttpClient - Api={APIConstants.SUBMIT_CONTACTUS}");

            HttpContent content = new StringContent(JsonObject, Encoding.UTF8, "application/json");

            var contactUsSubmitTask = await _httpClient.PostAsync(APIConstants.SUBMIT_CONTACTUS, content).ConfigureAwait(false);
            if (contactUsSubmitTask == null)
            {
                var MELLELIAAppException = new MELLELIAApplicationException("Contact Us Submit Failed");
                APIHelper.LogDebugException(MELLELIAAppException, this);
            }

            if (contactUsSubmitTask.IsSuccessStatusCode)
            {
                var contactUsResponse = await contactUsSubmitTask.Content.ReadAsStringAsync();
                _logger.LogDebug($"After SubmitContactUsResponse, Code {(int)contactUsSubmitTask.StatusCode}");
                _logger.LogDebug($"After SubmitContactUsResponse, Response {contactUsResponse}");
            }
            else
            {
                var contactUsError = await contactUsSubmitTask.Content.ReadAsStringAsync();
                _logger.LogDebug("SubmitContactUsResponse not successfull.  Error {ContactUsError}", contactUsError);
                _logger.LogDebug($"Error Response Code = {(int)contactUsSubmitTask.StatusCode}");
                var MELLELIAAppException = new MELLELIAApplicationException($"Contact Us Submit Failed.  Code: {contactUsSubmitTask.StatusCode}, Message = {contactUsSubmitTask.Content.ReadAsStringAsync().Result}");
                APIHelper.LogDebugException(MELLELIAAppException, this);
                throw MELLELIAAppException;
            }
        }
    }

    /// <summary>
    /// Returns an empty list, without error, when the status is not a success; exceptions are
    /// wrapped. A body of the JSON literal null deserializes to null and makes ToList throw, which
    /// the catch turns into a MELLELIAApplicationException.
    /// </summary>
    public async Task<List<TournamentInformationModel>> GetTournamentInformation()
    {
        var obj = new List<TournamentInformationModel>();

        try
        {
            using (_httpClient = GetHttpClient())
            {
                HttpResponseMessage response;
                response = await _httpClient.GetAsync($"{APIConstants.GET_TOURNAMENT_INFO}").ConfigureAwait(false);

                if (response.IsSuccessStatusCode)
                {
                    string responseData = await response.Content.ReadAsStringAsync();
                    var result = JsonSerializer.Deserialize<List<TournamentInformationModel>>(responseData);
                    obj = result.ToList();
                }
            }
        }
        catch (Exception ex)
        {
            MELLELIAApplicationException e = new MELLELIAApplicationException($"An error occured while checking if user has a valid session.  Error: {ex.Message}");
            APIHelper.LogDebugException(e, this);
            throw e;
        }
        return obj;
    }
}

/// <summary>
/// Shape of the feature-flag response body; GetFeatureFlags reads Items and All_Keys for its
/// logging.
/// </summary>
public class ListResult
{
    public Metadata MetaData { get; set; }
    public _Link _Links { get; set; }
    public string All_Keys { get; set; }

    public Item[] Items { get; set; }
    
}
