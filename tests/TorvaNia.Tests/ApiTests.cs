/*
 * Exercises the web API client that DependencyService supplies, against the test server, and the
 * screens that depend on it. Tests check both success data and server errors carried in the
 * response, the error response for an unreachable host, certificate checking over a real TLS
 * handshake, the company data shown on the home screen, and the debug screen's switches. Tests
 * that point AppConfigs.ProductionUrl elsewhere must call UpdateUrls for the client to use it, and
 * they restore the test server's URL in finally so later tests reach it again.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using TorvaNia.Base.Services;
using TorvaNia.Base.Views;
using TorvaNia.Configs;
using TorvaNia.RxWebApi;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace TorvaNia.Tests
{
    public class ApiTests
    {
        /// <summary>
        /// Resolved on each access, so it follows whatever client the current TestApp.Start
        /// registered.
        /// </summary>
        static IWebApi Api => DependencyService.Get<IWebApi>();

        [Fact]
        public void ClientGetsDataAndServerErrors()
        {
            TestApp.Start();
            var company = Api.Company.GetCompanyInfo().Result;
            Assert.True(company.success);
            Assert.Equal(3, company.data.Pages.Count);

            // A fresh Guid matches no contact, so the server answers with an error that arrives in
            // the response rather than as an exception.
            var unknown = Api.Contact.UpdateRefillContactInfo(new ContactInfo { nvcLastName = "Lee", vcPhone = "5551234567" }, Guid.NewGuid()).Result;
            Assert.True(unknown.error);
            Assert.Equal("Contact not found", unknown.errorMessage);
        }

        [Fact]
        public void AnUnreachableServerGivesAnErrorResponse()
        {
            TestApp.Start();
            // Port 1 on loopback normally has no listener, so the connection is refused.
            AppConfigs.ProductionUrl = "http://127.0.0.1:1/";
            try
            {
                Api.UpdateUrls();
                var response = Api.Company.GetCompanyInfo().Result;
                Assert.True(response.error);
                // A failed connection becomes an error response with NoConnectionErrorCode and a
                // message, not a thrown exception.
                Assert.Equal(WebApi.NoConnectionErrorCode, response.errorCode);
                Assert.False(string.IsNullOrEmpty(response.errorMessage));
            }
            finally
            {
                AppConfigs.ProductionUrl = TestApp.ServerUrl;
                Api.UpdateUrls();
            }
        }

        [Fact]
        public void TheCompanysBannersAndSwitchesReachTheHomeScreen()
        {
            TestApp.Start();
            Assert.True(TextScreen.Shows("image: banner1.png"), TextScreen.Render());
            Assert.True(TextScreen.Find("page 3") > 0);
            Assert.True(TextScreen.Find("Grocery") > 0);

            TestApp.Server.Company.bEnableGrocery = false;
            // Restarting the main activity makes the home screen reload the changed company data,
            // hiding Grocery and clearing the feature flag.
            TextScreen.Start(TorvaNia.Droid.MainActivity.Start);
            Assert.Equal(-1, TextScreen.Find("Grocery"));
            Assert.False(Features.IsEnableGrocery);
        }

        [Fact]
        public void TheClientsHandlerChecksCertificatesThroughCertificates()
        {
            TestApp.Start();
            using var rsa = RSA.Create(2048);
            var request = new CertificateRequest("CN=127.0.0.1", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            using var made = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(1));
            // Reloading the certificate from its PFX export gives one whose private key SslStream
            // can use to serve.
            using var cert = X509CertificateLoader.LoadPkcs12(made.Export(X509ContentType.Pfx), null);
            // Port 0 lets the system pick a free port; the URL below reads the chosen one back.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var serving = Task.Run(async () =>
            {
                using var client = await listener.AcceptTcpClientAsync();
                using var ssl = new SslStream(client.GetStream());
                // The handshake is expected to fail when the client rejects the certificate, so
                // its exception is ignored.
                try { await ssl.AuthenticateAsServerAsync(cert); } catch (Exception) { }
            });
            var console = Console.Out;
            var output = new StringWriter();
            AppConfigs.ProductionUrl = $"https://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}/";
            try
            {
                Api.UpdateUrls();
                // Console output is captured so the certificate check's log line can be asserted;
                // the finally block restores it even if an assertion fails.
                Console.SetOut(output);
                var response = Api.Company.GetCompanyInfo().Result;
                Assert.True(response.error);
            }
            finally
            {
                Console.SetOut(console);
                listener.Stop();
                AppConfigs.ProductionUrl = TestApp.ServerUrl;
                Api.UpdateUrls();
            }
            // Certificates logs this when it is asked and every pinned key has expired.
            Assert.Contains("All certificates are expired!", output.ToString());
        }

        [Fact]
        public void DebugScreenSwitchesTheApiLevelAndTheProxy()
        {
            TestApp.Start();
            TextScreen.OnMain(() => TorvaNia.Base.Controllers.NavController.SwitchPage(new DebugScreen()));
            TextScreen.WaitIdle();
            TextScreen.Tap("Staging API");
            Assert.True(TextScreen.Shows("Confirm you want to use the Staging API"));
            TextScreen.Tap("button: Cancel");
            // Cancel in the confirmation leaves the production level unchanged.
            Assert.Equal(ApiProductionLevel.Production, WebApi.ProductionLevel);

            TextScreen.Tap("Staging API");
            TextScreen.Tap("button: Change");
            Assert.Equal(ApiProductionLevel.Staging, WebApi.ProductionLevel);
            Assert.Equal(ApiProductionLevel.Staging, AppConfigs.ProductionLevel);
            // After switching to Staging, both WebApi and AppConfigs report it, and calls still
            // reach the test server.
            Assert.True(Api.Company.GetCompanyInfo().Result.success);

            TextScreen.Tap("Production API");
            TextScreen.Tap("button: Change");
            Assert.Equal(ApiProductionLevel.Production, WebApi.ProductionLevel);

            TextScreen.Tap("use proxy server");
            Assert.True(MiscUtils.GetAppBoolProperty("UseProxy"));
            TextScreen.Tap("use proxy server");
            // Each tap toggles the UseProxy app property.
            Assert.False(MiscUtils.GetAppBoolProperty("UseProxy"));
        }

        [Fact]
        public void CrashTestCrashesTheApp()
        {
            TestApp.Start();
            Exception crash = null;
            TextScreen.OnMain(() => TorvaNia.Base.Controllers.NavController.SwitchPage(new DebugScreen()));
            TextScreen.WaitIdle();
            // The crash is captured here instead of ending the test run.
            TextScreen.OnCrash = e => crash = e;
            TextScreen.Tap("Crash Test");
            TestApp.TapExact("button: Crash");
            Assert.NotNull(crash);
        }
    }
}
