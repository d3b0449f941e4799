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

        public static bool Logged(string text)
        {
            lock (DeviceLog.Lines)
            {
                return DeviceLog.Lines.Exists(line => line.Contains(text));
            }
        }
    }
}
