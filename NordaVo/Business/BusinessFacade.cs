/*
 * Holds app-wide session state as a lazily created singleton: the user ids and their encrypted
 * forms, the cached agent profile and configuration, authentication and MFA details, activity
 * tracking, and data cached for the demo user. Managers read these values to build requests, most
 * often through CurrentAgentEncryptedUserId, which follows the selected downline agent.
 */
using System.Timers;
using NordaVo.Models;
using NordaVo.Utilities;

namespace NordaVo.Business;

/// <summary>
/// Class BusinessFacade.
/// </summary>
public sealed class BusinessFacade : BaseManager
{
    #region MemberVariables

    #endregion MemberVariables

    #region Properties

    /// <summary>
    /// The default Lazy&lt;T&gt; mode creates the single instance once, even when the first access
    /// comes from several threads at the same time.
    /// </summary>
    private static readonly Lazy<BusinessFacade> instance = new(() =>
    {
        BusinessFacade businessFacade = new();        

        return businessFacade;
    });

    public static BusinessFacade Instance => instance.Value;

    /// <summary>
    /// The private constructor forces every caller to go through Instance.
    /// </summary>
    private BusinessFacade()
    {
    }

    public bool IsAppUpdateMandatory { get; set; }

    /// <summary>
    /// Backing fields let the setters update the encrypted copies at the same moment the plain
    /// value changes.
    /// </summary>
    private string loggedInAgentUserId;
    public string LoggedInAgentUserId
    {
        get
        {
            return loggedInAgentUserId;
        }
        set
        {
            loggedInAgentUserId = value;
            // The encrypted id is derived on every set, so it never lags behind the plain id.
            LoggedInAgentEncryptedUserId = value.Encrypt(false);
        }
    }
    
    public string LoggedInAgentEncryptedUserId { get; private set; }

    private string downlineAgentUserId;
    public string DownlineAgentUserId
    {
        get
        {
            return downlineAgentUserId;
        }
        set
        {
            downlineAgentUserId = value;
            // Setting a blank id here makes CurrentAgentUserId fall back to the logged-in agent.
            DownlineAgentEncryptedUserId = value.Encrypt(false);
        }
    }

    public string DownlineAgentEncryptedUserId { get; private set; }

    /// <summary>
    /// A non-whitespace downline id takes precedence, so selecting a downline agent switches every
    /// current-agent request to that agent.
    /// </summary>
    public string CurrentAgentUserId => !string.IsNullOrWhiteSpace(DownlineAgentUserId) ? DownlineAgentUserId : LoggedInAgentUserId;

    /// <summary>
    /// This value is recomputed on every read, unlike the cached encrypted ids above.
    /// </summary>
    public string CurrentAgentEncryptedUserId => CurrentAgentUserId.Encrypt(false);

    public bool IsNewUserLogin { get; set; }

    public int NBUnreadMessagePolicyCount { get; set; }

    public Dictionary<string, string> LoggedInAgentInfo { get; set; }

    public AuthenticationInfo AuthenticationInfo { get; set; }

    public AgentProfileResponse AgentProfile { get; set; }

    public UserContactInfo UserContactInfo { get; set; }

    public SitecoreUserLevelConfiguration SitecoreConfiguration { get; set; }

    public ContactType PreferredContactType { get; set; }

    public string CurrentMFAContext { get; set; }

    public string SessionID { get; set; }

    public string DeepLink { get; set; }

    public string EncryptedDeepLink { get; set; }

    public DateTime LastServiceCallTime { get; set; }

    /// <summary>
    /// The timer instance is created together with the singleton.
    /// </summary>
    public System.Timers.Timer UserActivityLogTimer { get; set; } = new();

    public bool IsSSOActive { get; set; }

    public bool HasDownlineAgents { get; set; }

    public bool ReceivedDownlineAgentInfo { get; set; }

    public bool IsRegisteredForTraining { get; set; }

    public bool IsNavigationFromLogout { get; set; }

    public bool IsHomeScreenLoadedForDemoUser { get; set; }

    public bool IsInboxLoadedForDemoUser { get; set; }

    /// <summary>
    /// These three caches and the two loaded flags above hold data for the demo user.
    /// </summary>
    public List<InboxMessage> InboxMessageListForDemoUser { get; set; }  

    public Dictionary<string, List<NBPolicyRequirement>> NBPendingRequirementsForDemoUser { get; set; }

    public Dictionary<string, List<MessageDetails>> NBMessageListForDemoUser { get; set; }

    #endregion Properties
}
