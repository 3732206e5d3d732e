/*
 * Holds the static endpoint paths and header values that APIService reads when it builds clients
 * and requests; all of them can be reassigned at run time. Paths with a leading slash resolve from
 * the host root of the base address, while paths without one resolve relative to its last path
 * segment.
 */
using NordaVo.Model;

namespace NordaVo.ServerConstants;

public class APIConstants
{
    public static string AssocId { get; set; }

    //Change to your account details
    public static string UserName { get; set; } = "YOUR_API_USERNAME";

    //Change to your account details
    public static string Password { get; set; } = "YOUR_API_PASSWORD";

    /// <summary>
    /// Any platform other than Android, including Windows, reports "Apple".
    /// </summary>
    public static string Device_Type { get; set; } = DeviceInfo.Current.Platform == DevicePlatform.Android ? "Android" : "Apple";
    public static string RANDOM_FACT { get; set; } = "/api/MELLELIAService/random-fact";
    public static string SUBMIT_CONTACTUS { get; set; } = "/api/MELLELIAService/contact-us-submit";
    public static string GET_PREVENTABLE_PROC { get; set; } = "/api/prefixUrl/preprocess";
    public static string PETITION_RETRIEVE { get; set; } = "/api/MELLELIAService/petition-retrieve";
    public static string PRE_AUTHORIZATION { get; set; } = "/api/Authinteractor/preauthorization";

    public static string UriSegementGetFeatureFlags = "getFeatureFlags";
    /// <summary>
    /// The Guid is created once, when the class is first used, so every feature-flag request in one
    /// app run sends the same overrideKey; GET_TOURNAMENT_INFO works the same way.
    /// </summary>
    public static string FeatureFlags { get; set; } = UriSegementGetFeatureFlags + "?httpMethod=GET&overrideKey=" + Guid.NewGuid().ToString();
    public static string ReturnsPendedCaseInfo { get; set; } = "api/v1/SalesAndCollection/getFirstSalesCommApprovalStatus";
    public static string SubmitBrochureOrdersEndpoint { get; set; } = "api/v1/brochures/brochureWorksheet";
    public static string GET_TOURNAMENT_INFO { get; set; } = "getTournamentInformation?httpMethod=GET&overrideKey=" + Guid.NewGuid().ToString();
}
