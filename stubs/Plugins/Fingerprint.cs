// Stand-in for the Plugin.Fingerprint plugin (CrossFingerprint), called members only.
// The sensor follows the environment variable TORVANIA_FINGERPRINT, read at each call (case ignored):
//   "match"   - a fingerprint sensor is available and the finger matches (Succeeded);
//   "nomatch" - a fingerprint sensor is available and the finger does not match (Failed);
//   "none", unset or anything else - no sensor: not available, type None, NotAvailable.
// AuthenticateAsync prints "fingerprint: <reason> -> <status>" through Xamarin.Essentials.DeviceLog.
using System;
using System.Threading.Tasks;
using Plugin.Fingerprint.Abstractions;
using Xamarin.Essentials;

namespace Plugin.Fingerprint
{
    public static class CrossFingerprint
    {
        static readonly IFingerprint current = new FingerprintImplementation();

        public static IFingerprint Current => current;
    }

    public class FingerprintImplementation : IFingerprint
    {
        public const string FingerprintVariable = "TORVANIA_FINGERPRINT";

        /// <summary>
        /// allowAlternativeAuthentication is ignored here, so a device passcode never makes this
        /// sensor count as available, unlike the plugin, where true also accepts the device's other
        /// sign-in method.
        /// </summary>
        public Task<bool> IsAvailableAsync(bool allowAlternativeAuthentication = false)
        {
            return Task.FromResult(Setting() != "none");
        }

        public Task<AuthenticationType> GetAuthenticationTypeAsync()
        {
            AuthenticationType type = Setting() == "none" ? AuthenticationType.None : AuthenticationType.Fingerprint;
            return Task.FromResult(type);
        }

        public Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration config)
        {
            var result = new FingerprintAuthenticationResult();
            // The request's AllowAlternativeAuthentication, CancelTitle and FallbackTitle play no
            // part and no prompt is shown, so FallbackRequested, Canceled and TooManyAttempts
            // never come back, though the plugin can return them.
            switch (Setting())
            {
                case "match":
                    result.Status = FingerprintAuthenticationResultStatus.Succeeded;
                    break;
                case "nomatch":
                    result.Status = FingerprintAuthenticationResultStatus.Failed;
                    result.ErrorMessage = "Fingerprint not recognized.";
                    break;
                default:
                    result.Status = FingerprintAuthenticationResultStatus.NotAvailable;
                    result.ErrorMessage = "No fingerprint sensor is available.";
                    break;
            }

            DeviceLog.Write("fingerprint: " + config?.Reason + " -> " + result.Status);
            return Task.FromResult(result);
        }

        // "match", "nomatch" or "none".
        static string Setting()
        {
            string value = Environment.GetEnvironmentVariable(FingerprintVariable)?.Trim().ToLowerInvariant();
            if (value == "match" || value == "nomatch")
                return value;
            return "none";
        }
    }
}

namespace Plugin.Fingerprint.Abstractions
{
    public interface IFingerprint
    {
        Task<bool> IsAvailableAsync(bool allowAlternativeAuthentication = false);
        Task<AuthenticationType> GetAuthenticationTypeAsync();
        Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration config);
    }

    public enum AuthenticationType
    {
        None,
        Fingerprint,
        Face
    }

    public class AuthenticationRequestConfiguration
    {
        public AuthenticationRequestConfiguration(string title, string reason)
        {
            Title = title;
            Reason = reason;
        }

        public string Title { get; }
        public string Reason { get; }
        public string CancelTitle { get; set; }
        public string FallbackTitle { get; set; }
        public bool AllowAlternativeAuthentication { get; set; }
    }

    public enum FingerprintAuthenticationResultStatus
    {
        Unknown,
        Succeeded,
        FallbackRequested,
        Failed,
        Canceled,
        TooManyAttempts,
        UnknownError,
        NotAvailable,
        Denied
    }

    public class FingerprintAuthenticationResult
    {
        public bool Authenticated => Status == FingerprintAuthenticationResultStatus.Succeeded;
        public FingerprintAuthenticationResultStatus Status { get; set; }
        public string ErrorMessage { get; set; }
    }
}
