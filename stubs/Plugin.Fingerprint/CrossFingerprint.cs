// Stand-in for Plugin.Fingerprint (not served by NuGet here): a device whose biometrics are set up and
// whose owner passes each scan, unless told otherwise.
using Plugin.Fingerprint.Abstractions;

namespace Plugin.Fingerprint
{
    /// <summary>
    /// The device's biometrics.
    /// </summary>
    public static class CrossFingerprint
    {
        /// <summary>
        /// Gets the biometrics of this device.
        /// </summary>
        public static DeviceFingerprint Current { get; } = new DeviceFingerprint();
    }

    /// <summary>
    /// A device's biometrics: whether they are set up, and whether the next scans pass.
    /// </summary>
    public class DeviceFingerprint : IFingerprint
    {
        /// <summary>
        /// Gets or sets whether the device has biometrics set up.
        /// </summary>
        public bool IsAvailable { get; set; } = true;

        /// <summary>
        /// Gets or sets whether a scan recognizes the owner.
        /// </summary>
        public bool RecognizesOwner { get; set; } = true;

        public Task<bool> IsAvailableAsync(bool allowAlternativeAuthentication = false) => Task.FromResult(IsAvailable);

        public Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration authRequestConfig, CancellationToken cancellationToken = default)
        {
            return Task.FromResult(new FingerprintAuthenticationResult { Authenticated = IsAvailable && RecognizesOwner });
        }
    }
}

namespace Plugin.Fingerprint.Abstractions
{
    /// <summary>
    /// A device's biometrics.
    /// </summary>
    public interface IFingerprint
    {
        Task<bool> IsAvailableAsync(bool allowAlternativeAuthentication = false);

        Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration authRequestConfig, CancellationToken cancellationToken = default);
    }

    /// <summary>
    /// What the biometric prompt shows.
    /// </summary>
    public class AuthenticationRequestConfiguration
    {
        public AuthenticationRequestConfiguration(string title, string reason)
        {
            Title = title;
            Reason = reason;
        }

        public string Title { get; }

        public string Reason { get; }
    }

    /// <summary>
    /// The result of a scan.
    /// </summary>
    public class FingerprintAuthenticationResult
    {
        public bool Authenticated { get; set; }
    }
}
