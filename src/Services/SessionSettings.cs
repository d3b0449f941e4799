using Xamarin.Essentials;

namespace TorvaNia.Base.Services
{
    public static class SessionSettings
    {
        /// <summary>
        /// The server's id of the refill/transfer contact, kept so later requests update it.
        /// </summary>
        public static string ContactId { get; set; }

        /// <summary>
        /// Whether sign-in keeps the credentials for fingerprint sign-in; on until the user turns
        /// it off in Settings.
        /// </summary>
        public static bool UseFingerPrint
        {
            get => Preferences.Get("UseFingerPrint", true);
            set => Preferences.Set("UseFingerPrint", value);
        }
    }
}
