/*
 * Declares the sign-in operations that AuthenticationManager implements, extending IBaseManager so
 * callers can also reach InvokeWebService.
 */
using NordaVo.Models;

namespace NordaVo.Business
{
    /// <summary>
    /// Contract for the sign-in: passwords and refresh tokens, biometrics, MFA passcodes, forgotten user
    /// names and passwords.
    /// </summary>
    public interface IAuthenticationManager : IBaseManager, IDisposable
    {
        /// <summary>
        /// A non-blank refreshToken makes the call a refresh that ignores username and password;
        /// only a password sign-in remembers the credentials that SaveBiometricLoginEnabledFlag
        /// later stores.
        /// </summary>
        Task<ServiceResponse<AuthenticationInfo>> Authenticate(string username, string password, string refreshToken);

        Auth0TokenInfo ExtractInfoFromIdToken(string idToken);

        Task<string> GetStoredUsername();

        Task SaveStoredUsername(string username);

        Task<string> GetStoredPassword();

        void SaveBiometricLoginEnabledFlag(bool isEnabled);

        bool GetBiometricLoginEnabledFlag();

        Task<bool> IsBiometricScanAvailableInDevice();

        /// <summary>
        /// Returns the refresh token stored when biometrics were turned on, ready to pass as
        /// Authenticate's refreshToken; null when the flag is off, biometrics are unavailable or
        /// the scan fails.
        /// </summary>
        Task<string> CheckAndPerformBiometricScan(string bioMetricsType);

        Task<bool> NeedMFAValidation();

        Task<ServiceResponse<bool>> GetUserContactInfo(ServiceType serviceType, string username, string email);

        Task<ServiceResponse<string>> SendPasscode(string username, ContactInfo deliverTo);

        Task<ServiceResponse<bool>> ValidatePasscode(string username, string contact, string verificationCode);

        Task<ServiceResponse<string>> ValidateAndSendUsername(string lastName, string email);

        Task<ServiceResponse<string>> ResetPassword(ResetPasswordRequest resetPasswordRequest);

        Task<ServiceResponse<string>> ChangePassword(string oldPassword, string newPassword);
    }
}
