// Stand-in for the agents' web services: the seeded data, the sessions, and the Decrypt of what the app
// encrypts (AES with the app's key, the IV before the cipher text, in Base64).
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace AgentServices
{
    /// <summary>
    /// An agent of the seeded data, with the login and the profile the services answer with.
    /// </summary>
    public class Agent
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public bool Disabled { get; set; }
        public DateTime LastPasswordReset { get; set; }
        public List<string> DownlineAgents { get; set; } = new();
        public List<JsonObject> MfaContacts { get; set; } = new();
        public JsonObject Profile { get; set; }

        /// <summary>
        /// Gets or sets how many days before today the agent was onboarded, when the profile's date is not seeded.
        /// </summary>
        public int? OnboardedDaysAgo { get; set; }
    }

    /// <summary>
    /// The seeded data and what the services remember between calls.
    /// </summary>
    public class Store
    {
        #region fieldvariables

        private static readonly JsonNodeOptions CaseInsensitive = new() { PropertyNameCaseInsensitive = true };

        private readonly string dataFolder;
        private readonly byte[] key;

        #endregion

        #region Constructor

        public Store(string dataFolder, string encryptionKey)
        {
            if (string.IsNullOrEmpty(encryptionKey))
            {
                throw new InvalidOperationException("The encryption key setting is not set.");
            }

            this.dataFolder = dataFolder;
            key = SHA256.HashData(Encoding.UTF8.GetBytes(encryptionKey));
            Business = ReadData("business.json").AsObject();
            Agents = JsonSerializer.Deserialize<List<Agent>>(File.ReadAllText(Path.Combine(dataFolder, "agents.json")))
                                   .ToDictionary(agent => agent.UserName, StringComparer.OrdinalIgnoreCase);
            foreach (Agent agent in Agents.Values.Where(agent => agent.OnboardedDaysAgo != null))
            {
                agent.Profile["ProfileInfo"]["RecCreatedDate"] = DateTime.Today.AddDays(-agent.OnboardedDaysAgo.Value).ToString("yyyy-MM-ddTHH:mm:ss");
            }
        }

        #endregion

        #region Properties

        public Dictionary<string, Agent> Agents { get; }

        /// <summary>
        /// Gets the agents of the access tokens and of the refresh tokens given out.
        /// </summary>
        public ConcurrentDictionary<string, Agent> AccessTokens { get; } = new();

        public ConcurrentDictionary<string, Agent> RefreshTokens { get; } = new();

        /// <summary>
        /// Gets the passcodes sent, by user name.
        /// </summary>
        public ConcurrentDictionary<string, string> Passcodes { get; } = new(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Gets the activities logged, and the devices registered for notifications, by user name.
        /// </summary>
        public ConcurrentDictionary<string, List<JsonObject>> Activities { get; } = new(StringComparer.OrdinalIgnoreCase);

        public ConcurrentDictionary<string, string> Devices { get; } = new(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Gets the call-back requests sent to the support desk, in order.
        /// </summary>
        public ConcurrentQueue<JsonObject> Callbacks { get; } = new();

        /// <summary>
        /// Gets the documents uploaded to new business cases, in order: PolicyNumber, DocumentName and the PDF.
        /// </summary>
        public ConcurrentQueue<(string PolicyNumber, string DocumentName, byte[] Pdf)> Uploads { get; } = new();

        /// <summary>
        /// Gets each agent's business (new business, in force, transfers, commissions, ...), by user name.
        /// </summary>
        public JsonObject Business { get; }

        #endregion

        #region Public methods

        /// <summary>
        /// Gets a seeded data file as JSON.
        /// </summary>
        public JsonNode ReadData(string fileName) => JsonNode.Parse(ReadText(fileName));

        /// <summary>
        /// Gets a seeded data file as text.
        /// </summary>
        public string ReadText(string fileName) => File.ReadAllText(Path.Combine(dataFolder, fileName));

        /// <summary>
        /// Reads a request body as JSON whose property names ignore case; of two names that differ only in case
        /// (an address's Zipcode and ZipCode) the first is kept.
        /// </summary>
        public static async Task<JsonNode> ReadBody(HttpRequest request)
        {
            using var reader = new StreamReader(request.Body);
            string body = await reader.ReadToEndAsync();
            return string.IsNullOrWhiteSpace(body) ? null : IgnoringCase(JsonNode.Parse(body));
        }

        private static JsonNode IgnoringCase(JsonNode node) => node switch
        {
            JsonObject value => new JsonObject(value.GroupBy(property => property.Key, StringComparer.OrdinalIgnoreCase)
                                                    .Select(same => KeyValuePair.Create(same.Key, IgnoringCase(same.First().Value))), CaseInsensitive),
            JsonArray value => new JsonArray(value.Select(IgnoringCase).ToArray()),
            _ => node?.DeepClone()
        };

        /// <summary>
        /// Decrypts a value the app encrypted; unescapes it first when it was escaped for a URL.
        /// </summary>
        public string Decrypt(string value)
        {
            if (value == null)
            {
                return null;
            }

            byte[] data = Convert.FromBase64String(value.Contains('%') ? Uri.UnescapeDataString(value) : value);
            using Aes aes = Aes.Create();
            aes.Key = key;
            return Encoding.UTF8.GetString(aes.DecryptCbc(data.AsSpan(16), data.AsSpan(0, 16)));
        }

        /// <summary>
        /// Gets the signed-in agent of the request's access token, or null.
        /// </summary>
        /// <summary>
        /// Gets the items of one kind of the agent's business: "NewBusiness", "Commissions", ...
        /// </summary>
        public List<JsonObject> BusinessOf(Agent agent, string kind)
        {
            return Business[agent.UserName]?[kind]?.AsArray().Select(item => item.AsObject()).ToList() ?? new List<JsonObject>();
        }

        public Agent SignedInAgent(HttpRequest request)
        {
            string authorization = request.Headers.Authorization.ToString();
            return authorization.StartsWith("Bearer ") && AccessTokens.TryGetValue(authorization[7..], out Agent agent) ? agent : null;
        }

        /// <summary>
        /// Gets the agent the request acts for: the one of its UserId header, which must be the signed-in agent
        /// or one of its downline agents; else null.
        /// </summary>
        public Agent ActingAgent(HttpRequest request)
        {
            Agent signedIn = SignedInAgent(request);
            if (signedIn == null)
            {
                return null;
            }

            // The agent acted for comes in WritingAgentUserId, else in UserId.
            string writingAgentId = Decrypt(request.Headers["WritingAgentUserId"].FirstOrDefault());
            string userId = request.Headers["UserId"].ToString();
            string actingId = !string.IsNullOrEmpty(writingAgentId) ? writingAgentId : string.IsNullOrEmpty(userId) ? signedIn.UserName : Decrypt(userId);
            if (string.Equals(actingId, signedIn.UserName, StringComparison.OrdinalIgnoreCase))
            {
                return signedIn;
            }

            return signedIn.DownlineAgents.Contains(actingId, StringComparer.OrdinalIgnoreCase) && Agents.TryGetValue(actingId, out Agent downline) ? downline : null;
        }

        #endregion
    }

    /// <summary>
    /// The answers the endpoints share.
    /// </summary>
    public static class Answers
    {
        public const string TECHNICAL_DIFFICULTIES = "We are sorry! Due to technical difficulties, we are unable to process your request at this time.";

        /// <summary>
        /// An error with its message, as the app reads it.
        /// </summary>
        public static IResult Error(int statusCode, string message) => Results.Json(new { ErrorCode = statusCode.ToString(), ErrorMessage = message }, statusCode: statusCode);

        public static IResult Unauthorized() => Error(401, "Your session has expired. Please sign in again.");

        /// <summary>
        /// Gets a property of a JSON object whatever the case of its name, as text.
        /// </summary>
        public static string Text(this JsonNode node, string name) => node?[name]?.ToString();

        public static double Number(this JsonNode node, string name) =>
            node?[name] is JsonNode value ? double.Parse(value.ToString(), System.Globalization.CultureInfo.InvariantCulture) : 0;

        public static bool Flag(this JsonNode node, string name) => node?[name]?.GetValue<bool>() ?? false;
    }
}
