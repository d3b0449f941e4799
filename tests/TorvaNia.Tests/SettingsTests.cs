/*
 * Checks the Settings page reached through the side menu. It covers which account rows show when
 * signed out, signed in and under IsSynoLin, the push and fingerprint switches and what they
 * store, text message opt-in and opt-out as held on the stub server, the outside links, the
 * version tap counter and account deletion. SignIn here goes through the app's IWebApi from
 * DependencyService and stores the whole login reply as the user. OpenSettings is called again
 * whenever a test needs a fresh page, and tests that restart with changed settings restore them in
 * finally.
 */
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using TorvaNia.Base.Controllers;
using TorvaNia.Base.Services;
using TorvaNia.Base.Views;
using TorvaNia.RxWebApi;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace TorvaNia.Tests
{
    public class SettingsTests
    {
        static void SignIn(string user = "demo", string password = "Password1!")
        {
            var request = new LoginRequest { vcUsername = user, vcPassword = password };
            // Result blocks until the login reply arrives, and its data becomes the current user.
            AccountController.UserInfo = DependencyService.Get<IWebApi>().Account.Login(request).Result.data;
        }

        static void OpenSettings()
        {
            TextScreen.Tap("menu list button");
            TextScreen.Tap("tap: Settings");
            Assert.IsType<Settings>(TextScreen.CurrentPage);
        }

        /// <summary>
        /// Reads the stub's stored setting for the account through ToBool, so the 1 and 0 values
        /// the tests write count as on and off.
        /// </summary>
        static bool ServerSMSEnabled() =>
            TestApp.Server.FindAccount("demo").Settings["smsenabled"].ToBool();

        [Fact]
        public void SignedOutShowsTheSignInRow()
        {
            TestApp.Start();
            OpenSettings();
            // Signed out, there is no Delete Account button, and Sign In opens the sign-in page.
            Assert.Equal(-1, TextScreen.Find("button: Delete Account"));
            TextScreen.Tap("button: Sign In");
            Assert.IsType<AccountLogin>(TextScreen.CurrentPage);
        }

        [Fact]
        public void SignedInShowsResetPasswordOrSynoLinChangePasswordAndDeleteAccount()
        {
            TestApp.Start();
            SignIn();
            OpenSettings();
            Assert.True(TextScreen.Find("button: Reset Password") > 0 && TextScreen.Find("button: Delete Account") > 0, TextScreen.Render());
            Assert.Equal(-1, TextScreen.Find("button: Change Password"));
            Assert.Equal(-1, TextScreen.Find("button: Sign In"));

            // Restarting with IsSynoLin on swaps Reset Password for Change Password, and SignIn
            // and OpenSettings run again after the restart.
            TestApp.Start("IsSynoLin=true");
            try
            {
                SignIn();
                OpenSettings();
                Assert.True(TextScreen.Find("button: Change Password") > 0, TextScreen.Render());
                Assert.Equal(-1, TextScreen.Find("button: Reset Password"));
            }
            finally
            {
                TestApp.Start("IsSynoLin=false");
            }
        }

        [Fact]
        public void PushBoxIsKept()
        {
            TestApp.Start();
            OpenSettings();
            // A box's label carries its state, [x] for ticked and [ ] for clear, so after
            // reopening the page the second tap finds the box clear and turns push back on.
            TextScreen.Tap("[x] Receive push notifications");
            Assert.False(PushHandler.PushNotificationsEnabled);
            OpenSettings();
            TextScreen.Tap("[ ] Receive push notifications");
            Assert.True(PushHandler.PushNotificationsEnabled);
        }

        [Fact]
        public void FingerprintOffRemovesTheStoredCredentials()
        {
            TestApp.Start();
            // Both credentials stored under these keys must be gone once fingerprint sign-in is
            // turned off.
            SecureStorage.SetAsync("TorvaNia_torvania_username", "demo").Wait();
            SecureStorage.SetAsync("TorvaNia_torvania_pw", "Password1!").Wait();
            OpenSettings();
            TextScreen.Tap("[x] Sign in with fingerprint");
            Assert.False(SessionSettings.UseFingerPrint);
            Assert.Null(SecureStorage.GetAsync("TorvaNia_torvania_username").Result);
            Assert.Null(SecureStorage.GetAsync("TorvaNia_torvania_pw").Result);
        }

        [Fact]
        public void FingerprintRowsAreHiddenWithoutBiometrics()
        {
            TestApp.Start("IsBiometricsEnabled=false");
            try
            {
                OpenSettings();
                // Without biometrics both the section title and its switch are hidden.
                Assert.False(TextScreen.Shows("Fingerprint Sign In"), TextScreen.Render());
                Assert.Equal(-1, TextScreen.Find("Sign in with fingerprint"));
            }
            finally
            {
                TestApp.Start("IsBiometricsEnabled=true");
            }
        }

        [Fact]
        public void SMSLinkChecksTheNumberAndTheServerHoldsIt()
        {
            TestApp.Start();
            SignIn();
            OpenSettings();
            // Ticking the box opens the link page. An empty number lists the missing field, a
            // six-digit one fails phone validation, and a ten-digit one is accepted and shown
            // formatted in the confirmation.
            TextScreen.Tap("[ ] Receive text messages");
            Assert.IsType<SettingsSMSLink>(TextScreen.CurrentPage);
            TextScreen.Tap("button: Continue");
            Assert.True(TextScreen.Shows("Please fill in:  - Mobile"), TextScreen.Render());
            TextScreen.Tap("button: OK");
            TextScreen.Type("Mobile", "555123");
            TextScreen.Tap("button: Continue");
            Assert.True(TextScreen.Shows("Please enter a valid phone number."), TextScreen.Render());
            TextScreen.Tap("button: OK");
            TextScreen.Type("Mobile", "5550100001");
            TextScreen.Tap("button: Continue");
            Assert.True(TextScreen.Shows("A confirmation text was sent to (555) 010-0001"), TextScreen.Render());
            TextScreen.Tap("button: OK");
            // The server now holds the setting on, and the page shows the pending notice with the
            // box ticked.
            Assert.True(ServerSMSEnabled());
            Assert.IsType<Settings>(TextScreen.CurrentPage);
            Assert.True(TextScreen.Shows("Pending: reply") && TextScreen.Find("[x] Receive text messages") > 0, TextScreen.Render());
            // Turning it off after every session has expired gives the timeout alert, clears the
            // user and opens sign-in.
            TestApp.Server.ExpireAllSessions();
            TextScreen.Tap("[x] Receive text messages");
            TextScreen.Tap("button: Confirm");
            Assert.True(TextScreen.Shows("Session timed out."), TextScreen.Render());
            TextScreen.Tap("button: OK");
            Assert.IsType<AccountLogin>(TextScreen.CurrentPage);
            Assert.Null(AccountController.UserInfo);
        }

        [Fact]
        public void SMSOffAsksAndCancelKeepsItOn()
        {
            TestApp.Start();
            // The stub starts with text messages on. Cancel in the confirmation leaves both the
            // box and the server setting on, and Confirm turns both off.
            TestApp.Server.FindAccount("demo").Settings["smsenabled"] = 1;
            SignIn();
            OpenSettings();
            TextScreen.Tap("[x] Receive text messages");
            TextScreen.Tap("button: Cancel");
            Assert.True(TextScreen.Find("[x] Receive text messages") > 0 && ServerSMSEnabled(), TextScreen.Render());
            TextScreen.Tap("[x] Receive text messages");
            TextScreen.Tap("button: Confirm");
            Assert.True(TextScreen.Shows("Text messages are turned off"), TextScreen.Render());
            Assert.False(ServerSMSEnabled());
            Assert.True(TextScreen.Find("[ ] Receive text messages") > 0, TextScreen.Render());
        }

        [Fact]
        public void LinksAskThenOpenTheBrowserDialerAndEmail()
        {
            TestApp.Start();
            OpenSettings();
            // Each legal link asks first and, after Yes, logs a browser call for its own page.
            foreach (var (button, url) in new[] { ("Privacy Policy", "privacy"), ("HIPAA Notice", "hipaa"), ("Terms of Use", "terms") })
            {
                TextScreen.Tap("button: " + button);
                TextScreen.Tap("button: Yes");
                Assert.True(TestApp.Logged("browser: open https://www.example.com/" + url), button);
            }
            // Call Support dials the formatted support number, and the Call button in the privacy
            // text dials the same number as digits only.
            TextScreen.Tap("button: Call Support");
            Assert.True(TestApp.Logged("dialer: call (555) 010-2000"));
            TextScreen.Tap("button: Patient Privacy");
            Assert.True(TextScreen.Shows("call the pharmacy at (555) 010-2000"), TextScreen.Render());
            // The regex takes the index of the line ending exactly in "button: Call", because
            // "button: Call Support" also contains that text.
            TextScreen.Tap(int.Parse(Regex.Match(TextScreen.Render(), @"\[(\d+)\] button: Call\r?$", RegexOptions.Multiline).Groups[1].Value));
            Assert.True(TestApp.Logged("dialer: call 5550102000"));
            TextScreen.Tap("button: Send Feedback");
            Assert.True(TestApp.Logged("email: to feedback@example.com"));

            // With no support number, the privacy text and its Call button name the chosen store's phone.
            HomeController.CompanyInfo.supportNumberRaw = null;
            Application.Current.Properties["selectStore"] = JsonConvert.SerializeObject(TestApp.Server.SearchStores("Lakeview").data[0]);
            OpenSettings();
            TextScreen.Tap("button: Patient Privacy");
            Assert.True(TextScreen.Shows("call the pharmacy at (555) 010-0301"), TextScreen.Render());
            // TapExact matches the whole label, again to skip Call Support.
            TestApp.TapExact("button: Call");
            Assert.True(TestApp.Logged("dialer: call 5550100301"));
        }

        [Fact]
        public void VersionTapsShowTheCountThenOpenTheDebugScreen()
        {
            TestApp.Start();
            OpenSettings();
            // Five taps show the count, and five more, ten in all, open the debug screen.
            for (int i = 0; i < 5; i++) TextScreen.Tap("tap: Version");
            Assert.True(TextScreen.Shows("Taps: 5"), TextScreen.Render());
            for (int i = 0; i < 5; i++) TextScreen.Tap("tap: Version");
            Assert.IsType<DebugScreen>(TextScreen.CurrentPage);
        }

        [Fact]
        public void DeleteAccountAsksThenDeletesAndLogsOut()
        {
            TestApp.Start();
            // A second stub account is signed in here, and the checks below look it up by that
            // username.
            SignIn("casey", "Secret123");
            OpenSettings();
            TextScreen.Tap("button: Delete Account");
            // No leaves the account on the server. Yes removes it and shows the notice, and after
            // OK the user is cleared and the sign-in page opens.
            TextScreen.Tap("button: No");
            Assert.NotNull(TestApp.Server.FindAccount("casey"));
            TextScreen.Tap("button: Delete Account");
            TextScreen.Tap("button: Yes");
            Assert.Null(TestApp.Server.FindAccount("casey"));
            Assert.True(TextScreen.Shows("Your account was deleted"), TextScreen.Render());
            TextScreen.Tap("button: OK");
            Assert.IsType<AccountLogin>(TextScreen.CurrentPage);
            Assert.Null(AccountController.UserInfo);
        }
    }
}
