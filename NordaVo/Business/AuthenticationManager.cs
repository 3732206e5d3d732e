using System.Text;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;
using NordaVo.Models;
using NordaVo.Utilities;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;

namespace NordaVo.Business
{
    /// <summary>
    /// Signs the agent in with the sign-in service, keeps the session in BusinessFacade, and runs the
    /// biometric sign-in, the MFA passcodes and the forgotten user name and password requests.
    /// </summary>
    public class AuthenticationManager : BaseManager, IAuthenticationManager
    {
        #region fieldvariables

        private const string SIGN_IN_HOST = "login.agents.example";
        private const string AUDIENCE = "https://api.agents.example/agent-portal";
        private const string SCOPE = "openid email profile offline_access";
        private const string USER_TYPE = "agent";
        private const string USERNAME_KEY = "BIOMETRIC_LOGIN_USERNAME";
        private const string PASSWORD_KEY = "BIOMETRIC_LOGIN_PASSWORD";
        private const string REFRESH_TOKEN_KEY = "BIOMETRIC_LOGIN_REFRESH_TOKEN";
        private const string BIOMETRIC_FLAG_KEY = "BIOMETRIC_LOGIN_ENABLED";

        private string lastUsername;
        private string lastPassword;

        #endregion

        #region Public methods

        /// <summary>
        /// Gets tokens with the user name and password, or with the refresh token when there is one; then
        /// starts the agent's session: tokens, user id, profile and the agent's role, email and name.
        /// </summary>
        public async Task<ServiceResponse<AuthenticationInfo>> Authenticate(string username, string password, string refreshToken)
        {
            bool isRefresh = !string.IsNullOrWhiteSpace(refreshToken);
            var request = new AuthenticationRequest
            {
                GrantType = isRefresh ? "refresh_token" : "password",
                Username = isRefresh ? null : username,
                Password = isRefresh ? null : password,
                RefreshToken = isRefresh ? refreshToken : null,
                Audience = AUDIENCE,
                Scope = SCOPE,
                ClientId = "MOBILEAPP_AGENT"
            };

            ServiceResponse<AuthenticationInfo> response = await InvokeWebService<AuthenticationInfo>(SignInService(ServiceType.OAuth), "oauth/token", request);
            if (!response.IsSuccess || string.IsNullOrWhiteSpace(response.Result?.AccessToken))
            {
                return response;
            }

            BusinessFacade.Instance.AuthenticationInfo = response.Result;
            BusinessFacade.Instance.LoggedInAgentUserId = ReadClaims(response.Result.IdToken)?.GetValueOrDefault("nickname")?.ToString() ?? username;
            if (!isRefresh)
            {
                lastUsername = username;
                lastPassword = password;
            }

            ServiceResponse<AgentProfileResponse> profile = await DependencyProvider.Instance.GetInstance<IAgentManager>().GetAgentProfile();
            if (!profile.IsSuccess || profile.Result == null)
            {
                BusinessFacade.Instance.AuthenticationInfo = null;
                return new ServiceResponse<AuthenticationInfo> { ErrorMessage = profile.ErrorMessage };
            }

            AgentProfileResponse agentProfile = profile.Result;
            BusinessFacade.Instance.AgentProfile = agentProfile;
            BusinessFacade.Instance.LoggedInAgentInfo = new Dictionary<string, string>
            {
                { "LOGGED_IN_AGENT_ROLE", agentProfile.WebRole },
                { "LOGGED_IN_AGENT_EMAIL", agentProfile.Contacts.GetContact("Email") ?? string.Empty },
                { "LOGGED_IN_AGENT_NAME", agentProfile.ProfileInfo?.FullName ?? Helpers.GetFullName(agentProfile.ProfileInfo?.FirstName, null, agentProfile.ProfileInfo?.LastName) }
            };

            return response;
        }

        /// <summary>
        /// Reads the claims of the ID token (a JWT) into Auth0TokenInfo; null for a token that is not a JWT.
        /// </summary>
        public Auth0TokenInfo ExtractInfoFromIdToken(string idToken)
        {
            string payload = ReadPayload(idToken);
            return payload == null ? null : JsonConvert.DeserializeObject<Auth0TokenInfo>(payload);
        }

        /// <summary>
        /// Gets the user name of the agent who last signed in with a password.
        /// </summary>
        public Task<string> GetStoredUsername() => SecureStorage.Default.GetAsync(USERNAME_KEY);

        /// <summary>
        /// Stores the user name of the agent who signed in with a password, which the next sign-in compares
        /// with and the biometric sign-in uses.
        /// </summary>
        public Task SaveStoredUsername(string username) => SecureStorage.Default.SetAsync(USERNAME_KEY, username);

        /// <summary>
        /// Gets the password stored for the biometric sign-in.
        /// </summary>
        public Task<string> GetStoredPassword() => SecureStorage.Default.GetAsync(PASSWORD_KEY);

        /// <summary>
        /// Turns the biometric sign-in on, storing the signed-in agent's credentials and refresh token, or off,
        /// removing the password and the token.
        /// </summary>
        public void SaveBiometricLoginEnabledFlag(bool isEnabled)
        {
            Preferences.Default.Set(BIOMETRIC_FLAG_KEY, isEnabled);
            if (!isEnabled)
            {
                SecureStorage.Default.Remove(PASSWORD_KEY);
                SecureStorage.Default.Remove(REFRESH_TOKEN_KEY);
                return;
            }

            if (lastUsername != null)
            {
                SecureStorage.Default.SetAsync(USERNAME_KEY, lastUsername).Wait();
                SecureStorage.Default.SetAsync(PASSWORD_KEY, lastPassword).Wait();
            }

            string refreshToken = BusinessFacade.Instance.AuthenticationInfo?.RefreshToken;
            if (!string.IsNullOrWhiteSpace(refreshToken))
            {
                SecureStorage.Default.SetAsync(REFRESH_TOKEN_KEY, refreshToken).Wait();
            }
        }

        /// <summary>
        /// Tells whether the biometric sign-in is on.
        /// </summary>
        public bool GetBiometricLoginEnabledFlag() => Preferences.Default.Get(BIOMETRIC_FLAG_KEY, false);

        /// <summary>
        /// Tells whether the device has biometrics set up.
        /// </summary>
        public Task<bool> IsBiometricScanAvailableInDevice() => CrossFingerprint.Current.IsAvailableAsync();

        /// <summary>
        /// Scans the agent's biometrics when the biometric sign-in is on; gets the stored refresh token when
        /// the scan passes, else null.
        /// </summary>
        public async Task<string> CheckAndPerformBiometricScan(string bioMetricsType)
        {
            if (!GetBiometricLoginEnabledFlag() || !await IsBiometricScanAvailableInDevice())
            {
                return null;
            }

            var configuration = new AuthenticationRequestConfiguration("Sign In", $"Use {bioMetricsType} to sign in");
            FingerprintAuthenticationResult result = await CrossFingerprint.Current.AuthenticateAsync(configuration);
            return result.Authenticated ? await SecureStorage.Default.GetAsync(REFRESH_TOKEN_KEY) : null;
        }

        /// <summary>
        /// Tells whether a sign-in needs an MFA passcode; the MFA switch is on.
        /// </summary>
        public Task<bool> NeedMFAValidation() => Task.FromResult(true);

        /// <summary>
        /// Gets the contacts a passcode can be sent to, for the sign-in (GetUserContacts) or for a forgotten
        /// password (ForgotUsername), into BusinessFacade.UserContactInfo; true when there is one.
        /// </summary>
        public async Task<ServiceResponse<bool>> GetUserContactInfo(ServiceType serviceType, string username, string email)
        {
            bool isSignIn = serviceType == ServiceType.GetUserContacts;
            object request = isSignIn
                ? new MfaContactRequest { Uid = username, UserType = USER_TYPE }
                : new FpContactRequest { UserName = username, Email = email, UserType = USER_TYPE };

            ServiceResponse<UserContactInfo> response = await InvokeWebService<UserContactInfo>(SignInService(isSignIn ? ServiceType.MfaContact : ServiceType.FpContact), isSignIn ? "mfa/contacts" : "fp/contacts", request);
            BusinessFacade.Instance.UserContactInfo = response.Result;
            return new ServiceResponse<bool>
            {
                IsSuccess = response.IsSuccess,
                ErrorMessage = response.ErrorMessage,
                Result = response.Result?.DeliveryMethod.HasValidItem() == true
            };
        }

        /// <summary>
        /// Sends the user a passcode, to the contact chosen from BusinessFacade.UserContactInfo.
        /// </summary>
        public async Task<ServiceResponse<string>> SendPasscode(string username, ContactInfo deliverTo)
        {
            var request = new SendPasscodeRequest
            {
                Username = username,
                UserType = USER_TYPE,
                DeliverTo = new UserContactInfo { IsSelected = 1, DeliveryMethod = new List<ContactInfo> { deliverTo } }
            };

            return await InvokeWebService<string>(SignInService(ServiceType.MfaSendCode), "mfa/sendcode", request);
        }

        /// <summary>
        /// Checks the passcode that was sent to the user's contact.
        /// </summary>
        public async Task<ServiceResponse<bool>> ValidatePasscode(string username, string contact, string verificationCode)
        {
            var request = new ValidatePasscodeRequest
            {
                Username = username,
                UserType = USER_TYPE,
                Contact = contact,
                VerificationCode = verificationCode
            };

            return await InvokeWebService<bool>(SignInService(ServiceType.MfaValidateCode), "mfa/validatecode", request);
        }

        /// <summary>
        /// Emails the user name of the agent with this last name and email.
        /// </summary>
        public async Task<ServiceResponse<string>> ValidateAndSendUsername(string lastName, string email)
        {
            var request = new ForgotUsernameRequest { LastName = lastName, Email = email, UserType = USER_TYPE };
            return await InvokeWebService<string>(SignInService(ServiceType.ForgotUsername), "forgotusername", request);
        }

        /// <summary>
        /// Sets a new password with the passcode of a forgotten password.
        /// </summary>
        public async Task<ServiceResponse<string>> ResetPassword(ResetPasswordRequest resetPasswordRequest)
        {
            return await InvokeWebService<string>(SignInService(ServiceType.ResetPassword), "resetpassword", resetPasswordRequest);
        }

        /// <summary>
        /// Changes the signed-in agent's password.
        /// </summary>
        public async Task<ServiceResponse<string>> ChangePassword(string oldPassword, string newPassword)
        {
            var request = new ChangePasswordRequest
            {
                Username = BusinessFacade.Instance.LoggedInAgentUserId,
                EmailId = BusinessFacade.Instance.LoggedInAgentInfo?.GetValueOrDefault("LOGGED_IN_AGENT_EMAIL"),
                CurrentPassword = oldPassword,
                NewPassword = newPassword,
                UserType = USER_TYPE
            };

            return await InvokeWebService<string>(SignInService(ServiceType.ChangePassword), "changepassword", request);
        }

        #endregion

        #region Private methods

        private static ServiceUrlInfo SignInService(ServiceType operation)
        {
            return new ServiceUrlInfo { DNS = SIGN_IN_HOST, Operation = operation, RequestType = WebServiceRequestType.Post };
        }

        private static string ReadPayload(string jwt)
        {
            string[] parts = jwt?.Split('.');
            if (parts == null || parts.Length < 2)
            {
                return null;
            }

            string payload = parts[1].Replace('-', '+').Replace('_', '/');
            payload = payload.PadRight(payload.Length + ((4 - (payload.Length % 4)) % 4), '=');
            return Encoding.UTF8.GetString(Convert.FromBase64String(payload));
        }

        private static Dictionary<string, object> ReadClaims(string idToken)
        {
            string payload = ReadPayload(idToken);
            return payload == null ? null : JsonConvert.DeserializeObject<Dictionary<string, object>>(payload);
        }

        #endregion
    }
}
