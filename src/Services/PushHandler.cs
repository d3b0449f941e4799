using System;
using System.Collections.Generic;
using TorvaNia.RxWebApi;
using Xamarin.Essentials;

namespace TorvaNia.Base.Services
{
    /// <summary>
    /// The push side of the app. The push service (Urban Airship) is not rebuilt: this keeps the
    /// user's choice and the device's tokens, and the message center only says it was opened.
    /// </summary>
    public static class PushHandler
    {
        public static List<PushToken> PushTokens { get; } = new List<PushToken>();

        public static bool PushNotificationsEnabled
        {
            get => Preferences.Get("PushNotificationsEnabled", true);
            set => Preferences.Set("PushNotificationsEnabled", value);
        }

        /// <summary>
        /// Keeps one Urban Airship channel token for this device, made on first use.
        /// </summary>
        public static void RefreshUrbanAirshipToken()
        {
            if (!PushTokens.Exists(t => t.vcPlatform == "UAChannel_android"))
            {
                PushTokens.Add(new PushToken { vcPlatform = "UAChannel_android", vcToken = Guid.NewGuid().ToString() });
            }
        }

        public static void DisplayMessageCenter()
        {
            Console.WriteLine("push: message center opened");
        }
    }
}
