extern alias server;
using System;
using TorvaNia.Base.Controllers;
using TorvaNia.Base.Services;
using TorvaNia.Droid;
using Xamarin.Essentials;
using Xamarin.Forms.Platform.Android;
using Xunit;
using PharmacyServer = server::PharmacyStub.PharmacyServer;
using PharmacyState = server::PharmacyStub.PharmacyState;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TorvaNia.Tests
{
    /// <summary>
    /// Starts a fresh pharmacy server stand-in on 127.0.0.1 and the app as the head does, on the
    /// text screen, pointed at that server.
    /// </summary>
    public static class TestApp
    {
        static Microsoft.AspNetCore.Builder.WebApplication serverApp;

        /// <summary>
        /// The state of the server the app talks to.
        /// </summary>
        public static PharmacyState Server { get; private set; }

        public static string ServerUrl { get; private set; }

        public static void Start(string config = null)
        {
            serverApp?.StopAsync().Wait();
            var (app, url) = PharmacyServer.StartAsync().Result;
            serverApp = app;
            ServerUrl = url;
            Server = PharmacyServer.StateOf(app);
            Server.Output = _ => { };

            TextScreen.OnCrash = e => throw new Exception("the app crashed", e);
            DeviceLog.Clear();
            SecureStorage.RemoveAll();
            Preferences.Clear();
            AccountController.UserInfo = null;
            SessionSettings.ContactId = null;
            Environment.SetEnvironmentVariable("TORVANIA_API_URL", url);
            Environment.SetEnvironmentVariable("TORVANIA_CONFIG", config);
            TextScreen.Start(MainActivity.Start);
        }

        /// <summary>
        /// Taps the element whose whole line (after its number) is text, e.g. "button: Crash".
        /// </summary>
        public static void TapExact(string text)
        {
            foreach (var line in TextScreen.Render().Split('\n'))
            {
                var trimmed = line.Trim();
                if (trimmed.StartsWith("[") && trimmed.EndsWith("] " + text))
                {
                    TextScreen.Tap(int.Parse(trimmed.Substring(1, trimmed.IndexOf(']') - 1)));
                    return;
                }
            }
            throw new Exception($"no \"{text}\" on the screen:\n{TextScreen.Render()}");
        }

        public static bool Logged(string text)
        {
            lock (DeviceLog.Lines)
            {
                return DeviceLog.Lines.Exists(line => line.Contains(text));
            }
        }
    }
}
