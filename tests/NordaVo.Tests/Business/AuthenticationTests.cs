using NordaVo.Business;
using NordaVo.Models;
using NordaVo.Utilities;
using Xunit;

namespace NordaVo.Tests.Business
{
    /// <summary>
    /// Sign-in through the authentication manager against the services stand-in.
    /// </summary>
    [Collection("App")]
    public class AuthenticationTests
    {
        /// <summary>
        /// Resolved on each use from the app's dependency provider, which the fixture's app start
        /// has filled.
        /// </summary>
        private static IAuthenticationManager Authentication => DependencyProvider.Instance.GetInstance<IAuthenticationManager>();

        [Fact]
        public async Task SignInWithTheRightPasswordStartsTheAgentsSession()
        {
            // The user ID goes in lower case, while the facade is expected to hold it in upper
            // case.
            ServiceResponse<AuthenticationInfo> response = await Authentication.Authenticate("jsmith", "Agent#2024", null);

            Assert.True(response.IsSuccess);
            Assert.False(string.IsNullOrWhiteSpace(response.Result.AccessToken));
            Assert.Equal("JSMITH", BusinessFacade.Instance.LoggedInAgentUserId);
            Assert.Equal("Agent", BusinessFacade.Instance.LoggedInAgentInfo["LOGGED_IN_AGENT_ROLE"]);
            Assert.Equal("john.smith@agents.example", BusinessFacade.Instance.LoggedInAgentInfo["LOGGED_IN_AGENT_EMAIL"]);
            Assert.Equal(new List<string> { "A20001" }, BusinessFacade.Instance.AgentProfile.ActiveAgentNumbers);
            // The ID token must carry a last password reset value for this to pass.
            Assert.NotNull(Authentication.ExtractInfoFromIdToken(response.Result.IdToken).LastPasswordReset);
        }

        [Fact]
        public async Task SignInWithAWrongPasswordOrADisabledAccountGivesTheMessageTheLoginScreenShows()
        {
            ServiceResponse<AuthenticationInfo> wrong = await Authentication.Authenticate("JSMITH", "wrong", null);
            // This uses the same password as the good sign-in, so the refusal comes from the
            // account's state and not from the password.
            ServiceResponse<AuthenticationInfo> disabled = await Authentication.Authenticate("KLEE", "Agent#2024", null);

            Assert.False(wrong.IsSuccess);
            Assert.Equal("The User ID or Password that you entered is incorrect. Please try logging in again.", wrong.ErrorMessage);
            Assert.Equal("We're sorry, your account has been disabled. Please contact our help desk at 1-800-555-0100.", disabled.ErrorMessage);
        }

        [Fact]
        public async Task AServiceCallWithoutASessionFailsWithTheServicesMessage()
        {
            var manager = DependencyProvider.Instance.GetInstance<IAgentManager>();
            var serviceInfo = new ServiceUrlInfo
            {
                RequestType = WebServiceRequestType.GET,
                AuthenticationInfo = new AuthenticationInfo { AccessToken = "expired" },
                UserId = "JSMITH".Encrypt(false)
            };

            ServiceResponse<AgentProfileResponse> response = await manager.InvokeWebService<AgentProfileResponse>(serviceInfo, "app-agent-enterprise/v1/agentprofileinfo");

            // The managers return a failed response with no result and the services' message
            // rather than throwing.
            Assert.False(response.IsSuccess);
            Assert.Null(response.Result);
            Assert.Equal("Your session has expired. Please sign in again.", response.ErrorMessage);
        }
    }
}
