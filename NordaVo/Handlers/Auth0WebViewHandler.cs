/*
 * Hooks into the shared MAUI WebViewHandler mapper so that every Auth0WebView is pointed at an
 * Auth0 authorization page. On each mapping it creates a new Auth0Client, which uses an Android
 * message handler for back-channel calls. It prepares a login request that carries an audience and
 * an acr value, and sets the returned start URL as the web view's source. The client and authorize
 * state are static fields shared by all such views and are replaced on every call.
 */
using Auth0.OidcClient;
using IdentityModel.OidcClient;
using Microsoft.Maui.Handlers;
using NordaVo.Controls;
using NordaVo.Utilities;
using Xamarin.Android.Net;

namespace NordaVo.Handlers;

public class Auth0WebViewHandler
{
    #region Private Data Members
    private static Auth0Client? auth0Client;
    private static AuthorizeState? authorizeState;
    #endregion Private Data Members

    #region Public Methods
    public static void InitializeAuth0WebView()
    {
        // AppendToMapping adds to the global WebViewHandler mapper, and the type check lets other
        // web views pass untouched; calling this again appends another mapping, so each
        // Auth0WebView would prepare a login once per registration.
        WebViewHandler.Mapper.AppendToMapping("Auth0WebView", async (handler, view) =>
        {
            if (view is Auth0WebView auth0WebView)
                await InitializeAuthenticationUrl(auth0WebView);
        });
    }


    public static async Task InitializeAuthenticationUrl(Auth0WebView webView)
    {
        try
        {
            auth0Client = new Auth0Client(new Auth0ClientOptions
            {
                Domain = "login.agents.example",
                ClientId = "YOUR_AUTH0_CLIENT_ID",
                Scope = "openid email profile offline_access",
                RedirectUri = Constants.WebService.AUTH0_REDIRECT_URI,
                BackchannelHandler = new AndroidMessageHandler()
            });

            // Set the authorize state url
            authorizeState = await auth0Client.PrepareLoginAsync(new Dictionary<string, string>
            {
                { Constants.WebService.AUDIENCE_KEY, "https://api.agents.example/agent-portal" },
                { Constants.WebService.ACR_VALUE_KEY, "MOBILEAPP_AGENT" }
            });

            // authorizeState holds the state and PKCE verifier generated together with this start
            // URL, and a login that is completed later has to use that same instance.
            webView.Source = authorizeState.StartUrl;
        }
        catch (Exception ex)
        {
            // The failure is logged with user-activity tracking turned on, and the web view keeps
            // whatever source it had before.
            DependencyProvider.Instance.GetInstance<IAppLogService>().LogError(ex, true);
        }
    }

    #endregion public Static Methods
}
