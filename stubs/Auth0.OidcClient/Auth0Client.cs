// Stand-in for Auth0.OidcClient (not served by NuGet here): a sign-in client that builds the authorize URL
// of the sign-in page with IdentityModel.OidcClient.
using IdentityModel.OidcClient;

namespace Auth0.OidcClient
{
    /// <summary>
    /// The sign-in client's settings.
    /// </summary>
    public class Auth0ClientOptions
    {
        public string Domain { get; set; }

        public string ClientId { get; set; }

        public string Scope { get; set; }

        public string RedirectUri { get; set; }

        public HttpMessageHandler BackchannelHandler { get; set; }
    }

    /// <summary>
    /// The sign-in client of a tenant: it prepares the sign-in page's authorize URL, with PKCE.
    /// </summary>
    public class Auth0Client
    {
        private readonly IdentityModel.OidcClient.OidcClient oidcClient;

        public Auth0Client(Auth0ClientOptions options)
        {
            string authority = $"https://{options.Domain}";
            oidcClient = new IdentityModel.OidcClient.OidcClient(new OidcClientOptions
            {
                Authority = authority,
                ClientId = options.ClientId,
                Scope = options.Scope,
                RedirectUri = options.RedirectUri,
                LoadProfile = false,
                BackchannelHandler = options.BackchannelHandler,
                ProviderInformation = new ProviderInformation
                {
                    IssuerName = authority + "/",
                    AuthorizeEndpoint = authority + "/authorize",
                    TokenEndpoint = authority + "/oauth/token",
                    EndSessionEndpoint = authority + "/v2/logout",
                    KeySet = new IdentityModel.Jwk.JsonWebKeySet()
                }
            });
        }

        /// <summary>
        /// Builds the authorize URL with the extra parameters, and the state that goes with it.
        /// </summary>
        public Task<AuthorizeState> PrepareLoginAsync(IDictionary<string, string> extraParameters = null, CancellationToken cancellationToken = default)
        {
            return oidcClient.PrepareLoginAsync(new IdentityModel.Client.Parameters(extraParameters ?? new Dictionary<string, string>()), cancellationToken);
        }
    }
}
