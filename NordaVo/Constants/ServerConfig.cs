using NordaVo.Helpers;

namespace NordaVo.ServerConstants;

//Disable Warning, consider adding default values or initializing by constructors
#pragma warning disable CS8618
public class ServerConfig
{
    private static string _environment;
    /// <summary>
    /// The value is stored in Preferences under "ENVIRONMENT" before the switch runs, so any name
    /// is persisted. Only DEV, TEST, UAT and PROD also reset BASE_URL, the service environments,
    /// licenseKey and App.InfinityDevice. Any other value leaves the previous settings in place.
    /// </summary>
    public static string Environment 
    {
        get => _environment; 
        set 
        {
            _environment = value;
            Preferences.Set("ENVIRONMENT",value);
            switch (value)
            {
                case "DEV":
                    // InfinityDevice makes APIService use BASE_URL_WINDOWSVM, so every non-PROD
                    // environment bypasses BASE_URL.
                    App.InfinityDevice = true;
                    BASE_URL = ServerConfigKeys.DEV_URL;
                    FedAgentEnvironment = ServerConfigKeys.AGENT_FED_QA_URL;
                    SignatureServiceEnvironment = ServerConfigKeys.DEV;
                    MyNeedsServiceEnvironment = ServerConfigKeys.MyNeeds_DEV;
                    SmartCOIServiceEnvironment = ServerConfigKeys.DEV;
                    licenseKey = ServerConfigKeys.SyncfusionDevLicenseKey;
                    break;
                case "TEST":
                    App.InfinityDevice = true;
                    BASE_URL = ServerConfigKeys.TESTING_URL;
                    FedAgentEnvironment = ServerConfigKeys.AGENT_FED_DEV_URL;
                    SignatureServiceEnvironment = ServerConfigKeys.TEST;
                    MyNeedsServiceEnvironment = ServerConfigKeys.MyNeeds_TEST;
                    SmartCOIServiceEnvironment = ServerConfigKeys.TEST;
                    licenseKey = ServerConfigKeys.SyncfusionTestLicenseKey;
                    break;
                case "UAT":
                    App.InfinityDevice = true;
                    BASE_URL = ServerConfigKeys.UAT_URL;
                    FedAgentEnvironment = ServerConfigKeys.AGENT_FED_STAGING_URL;
                    SignatureServiceEnvironment = ServerConfigKeys.QA;
                    MyNeedsServiceEnvironment = ServerConfigKeys.MyNeeds_QA;
                    SmartCOIServiceEnvironment = ServerConfigKeys.QA;
                    licenseKey =  ServerConfigKeys.SyncfusionUATLicenseKey;
                    break;
                case "PROD":
                    App.InfinityDevice = false;
                    BASE_URL = ServerConfigKeys.PROD_URL;
                    FedAgentEnvironment = ServerConfigKeys.AGENT_FED_PROD_URL;
                    SignatureServiceEnvironment = ServerConfigKeys.PROD;
                    MyNeedsServiceEnvironment = ServerConfigKeys.MyNeeds_PROD;
                    SmartCOIServiceEnvironment = ServerConfigKeys.PROD;
                    licenseKey = ServerConfigKeys.SyncfusionProdLicenseKey;
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Used for Notification Hub Exception Alert
    /// </summary>
    public static string ExceptionHashKey { get; set; }

    /// <summary>
    /// Environment dependent agent FED Environment
    /// </summary>
    public static string FedAgentEnvironment { get; set; }

    /// <summary>
    /// Environment dependent signature service environment
    /// </summary>
    public static string SignatureServiceEnvironment { get; set; }

    /// <summary>
    /// Assigned only by the Environment setter, so it stays null until one of the four known names
    /// is set.
    /// </summary>
    public static string MyNeedsServiceEnvironment { get; set; }

    public static string SmartCOIServiceEnvironment { get; set; }

    /// <summary>
    /// Environment dependent Syncfusion LicenseKey
    /// </summary>
    public static string licenseKey { get; set; }

    /// <summary>
    /// This property will be set in startup with the correct environment name determined by 
    /// entry point compiled.  ex: DEV, TEST, UAT, PROD
    /// </summary>
    public static string APP_ENV { get; set; }

    /// <summary>
    /// This property will be set in startup with the correct apache url compiled based on 
    /// env.
    /// </summary>
    public static string BASE_URL { get; set; }

    /// <summary>
    /// Always true, because it has no setter.
    /// </summary>
    public static bool EAS_ACTIVE { get => true; }

    /// <summary>
    /// This property will be set in startup with the correct environment to call 
    /// HyperAPI based on app env.
    /// </summary>
    public static string HA_BASE_ENV { get; set; }

    /// <summary>
    /// Contains a comma seperated list of valid SSO domains, so I know when I'm 
    /// Authenticating in mobile app, versus browser 
    /// </summary>
    public static List<string> SsoDomains { get; set; } = new List<string>();
}
#pragma warning restore CS8618
