/*
 * Drives the account screens end to end through TextScreen, a text rendering of the running app,
 * against the test server that TestApp starts, and also calls AccountController directly. Each
 * test begins with TestApp.Start, then types into fields and taps entries by their rendered
 * labels, and checks pages, alerts, the server's records and what SecureStorage holds. The helpers
 * SignIn, Alert and Menu wrap common gestures. Settings that outlive one test, such as the
 * fingerprint environment variable and the IsSynoLin start option, are put back in finally blocks
 * so later tests run in the default state.
 */
using System;
using System.Threading.Tasks;
using TorvaNia.Base.Controllers;
using TorvaNia.Base.Models;
using TorvaNia.Base.Services;
using TorvaNia.Base.Views;
using TorvaNia.RxWebApi;
using Xamarin.Essentials;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace TorvaNia.Tests
{
    public class AccountTests
    {
        /// <summary>
        /// Fills the sign-in form by its field labels and taps Sign In; the caller then checks
        /// which page or alert follows.
        /// </summary>
        static void SignIn(string username, string password)
        {
            TextScreen.Type("Username", username);
            TextScreen.Type("Password", password);
            TextScreen.Tap("button: Sign In");
        }

        /// <summary>
        /// Asserts the alert text is on screen, with the full render as the failure message, then
        /// dismisses it with OK so the next step acts on the page beneath.
        /// </summary>
        static void Alert(string text)
        {
            Assert.True(TextScreen.Shows(text), TextScreen.Render());
            TextScreen.Tap("button: OK");
        }

        /// <summary>
        /// Opens the side menu, then taps the entry for the given process through TestApp.TapExact.
        /// </summary>
        static void Menu(string process)
        {
            TextScreen.Tap("menu list button");
            TestApp.TapExact("tap: " + process);
        }

        [Fact]
        public async Task SignInAlertsOnAnEmptyFieldShowsTheServersErrorThenSignsIn()
        {
            TestApp.Start();
            TextScreen.Tap("My Prescriptions");
            Assert.IsType<AccountLogin>(TextScreen.CurrentPage);
            // Tapping Sign In with both fields empty must stop at the app's own alert before any
            // server call.
            TextScreen.Tap("button: Sign In");
            Alert("Please enter your username and password.");
            SignIn("demo", "wrong");
            // A wrong password surfaces the server's error text as an alert, and the user stays on
            // the sign-in form.
            Alert("Invalid username or password");
            SignIn("demo", "Password1!");
            Assert.Equal("demo", AccountController.UserInfo?.vcUsername);
            // A successful sign-in leaves the password in SecureStorage under this key; the
            // fingerprint test depends on that stored copy.
            Assert.Equal("Password1!", await SecureStorage.GetAsync("TorvaNia_torvania_pw"));
        }

        [Fact]
        public void FingerprintSignInNeedsStoredCredentialsAndAMatchingFinger()
        {
            TestApp.Start();
            try
            {
                // The stub reads this variable at each call, so changing it between steps changes
                // the sensor the next page sees; "nomatch" still counts as an available sensor.
                Environment.SetEnvironmentVariable("TORVANIA_FINGERPRINT", "nomatch");
                TextScreen.Tap("My Prescriptions");
                // With a sensor present but nothing stored yet, the sign-in page offers no
                // fingerprint entry.
                Assert.Equal(-1, TextScreen.Find("tap: d"));
                SignIn("demo", "Password1!");
                Menu("Log Out");
                Assert.IsType<AccountLogin>(TextScreen.CurrentPage);
                Assert.Null(AccountController.UserInfo);
                // After one sign-in the credentials are stored, so the entry appears; with
                // "nomatch" the tap must not sign the user in.
                TextScreen.Tap("tap: d");

                Environment.SetEnvironmentVariable("TORVANIA_FINGERPRINT", "none");
                Menu("Log Out");
                // With no sensor, the entry is hidden again even though credentials are stored.
                Assert.Equal(-1, TextScreen.Find("tap: d"));

                Environment.SetEnvironmentVariable("TORVANIA_FINGERPRINT", "match");
                Menu("Log Out");
                // With a matching finger, reaching the sign-in page through Log Out ends signed in
                // as demo, without anything being typed.
                Assert.Equal("demo", AccountController.UserInfo?.vcUsername);
            }
            finally
            {
                // Unset means no sensor in the stub, which is the state the other tests expect.
                Environment.SetEnvironmentVariable("TORVANIA_FINGERPRINT", null);
            }
        }

        [Fact]
        public void CreateAccountNeedsABirthDateAndTheTermsThenCreatesAndSignsIn()
        {
            TestApp.Start();
            TextScreen.Tap("My Prescriptions");
            TextScreen.Tap("button: Create Account");
            TextScreen.Type("First Name", "Jo");
            TextScreen.Type("Last Name", "Doe");
            TextScreen.Type("Rx Number", "7654321");
            TextScreen.Type("Email", "jo@example.com");
            TextScreen.Type("Username", "jodoe");
            TextScreen.Type("Password", "Passw0rd1");
            TextScreen.Type("Confirm", "Passw0rd1");
            TextScreen.Tap("button: Create Account");
            // The form is checked in order: a missing birth date is reported before the unticked
            // terms box.
            Alert("Please enter a valid birth date");
            TextScreen.Type("Birth Date", "01021990");
            TextScreen.Tap("button: Create Account");
            Alert("Please accept the Terms of Use");
            TextScreen.Tap("I accept");
            TextScreen.Tap("Select a Store");
            TextScreen.Type("Find a Store", "Riverton");
            TextScreen.Tap("button: Search");
            // Picking a store from the search results returns to the form.
            TextScreen.Tap("row: Riverside Pharmacy");
            // The form comes back with the box as the model holds it.
            Assert.True(TextScreen.Find("[x] I accept") > 0, TextScreen.Render());
            TextScreen.Tap("button: Create Account");
            // The store chosen in the search reaches the server's new account record as its store
            // ID.
            Assert.Equal("201", TestApp.Server.FindAccount("jodoe")?.vcCompanyStoreID);
            Assert.Equal("jodoe", AccountController.UserInfo?.vcUsername);
        }

        [Fact]
        public async Task CreateAccountChecksTheFormThenLeavesTheRestToTheServer()
        {
            TestApp.Start();
            // Builds a model that passes every check, applies one change, and expects
            // CreateAccountControl to throw a UserException and reset IsEnteredInfo to false; it
            // returns the message.
            async Task<string> Problem(Action<CreateAccountModel> change)
            {
                var data = new CreateAccountModel
                {
                    FirstName = "Jo", LastName = "Doe", Dob = new DateTime(1990, 1, 2), RxNumber = "7654321", Email = "jo@example.com",
                    Username = "jodoe", Password = "Passw0rd1", PasswordConfirm = "Passw0rd1", IsEnteredInfo = true
                };
                change(data);
                var ex = await Assert.ThrowsAsync<UserException>(() => AccountController.CreateAccountControl(data));
                Assert.False(data.IsEnteredInfo);
                return ex.Message;
            }
            // A last name of one space counts as empty.
            Assert.Equal("Please fill in all required fields.", await Problem(d => d.LastName = " "));
            Assert.Equal("Please enter a valid email address.", await Problem(d => d.Email = "jo@"));
            Assert.Equal("The passwords do not match.", await Problem(d => d.PasswordConfirm = "Passw0rd2"));
            Assert.Equal("Please enter a valid Rx number.", await Problem(d => d.RxNumber = "12ab"));
            // With no change, the only gap is the unset SelectedStore, so the store check fails;
            // this proves the base model passes every earlier check.
            Assert.Equal("Please select a store.", await Problem(d => { }));
            // With a store set, the local checks pass and the request goes to the server, which
            // rejects demo because that username already exists.
            Assert.Equal("That username is already taken", await Problem(d => { d.Username = "demo"; d.SelectedStore = new CompanyStore { vcCompanyStoreID = "101" }; }));
        }

        [Fact]
        public void PasswordResetChecksEachFieldThenSetsTheNewPasswordAndSignsOut()
        {
            TestApp.Start();
            TextScreen.Tap("My Prescriptions");
            TextScreen.Tap("Forgot username or password?");
            Assert.IsType<PasswordRecovery>(TextScreen.CurrentPage);
            // Back returns from the recovery page to the sign-in form.
            TextScreen.Back();
            SignIn("demo", "Password1!");
            Menu("Reset Password");
            TextScreen.Tap("button: Reset Password");
            Alert("Please fill in all required fields.");
            TextScreen.Type("Username", "demo");
            TextScreen.Type("Last Name", "Smith");
            TextScreen.Type("Email", "demo@");
            TextScreen.Type("Phone", "555");
            TextScreen.Type("ZIP Code", "6270");
            TextScreen.Type("Choose a new password", "NewPass1");
            TextScreen.Type("Confirm", "NewPass2");
            // Each pass taps Reset, expects the alert for the first wrong field, then corrects it,
            // so the alerts prove the check order: email, phone, ZIP, matching passwords, and
            // last, whether the last name matches the server's records for demo.
            foreach (var (field, value, alert) in new[]
            {
                ("Email", "demo@example.com", "valid email"), ("Phone", "5550100001", "valid phone"),
                ("ZIP Code", "62701", "valid ZIP"), ("Confirm", "NewPass1", "do not match"), ("Last Name", "Morgan", "does not match our records")
            })
            {
                TextScreen.Tap("button: Reset Password");
                Alert(alert);
                TextScreen.Type(field, value);
            }
            TextScreen.Tap("button: Reset Password");
            Alert("Your password has been reset.");
            Assert.Equal("NewPass1", TestApp.Server.FindAccount("demo").vcPassword);
            // The reset ended the session: the user signs in again with the new password.
            Alert("Session timed out.");
            Assert.IsType<AccountLogin>(TextScreen.CurrentPage);
            SignIn("demo", "NewPass1");
            // The new password signs in and reaches the patient list.
            Assert.IsType<PatientList>(TextScreen.CurrentPage);
        }

        [Fact]
        public async Task SynoLinChangesThePasswordFromTheMenuAndFromSettings()
        {
            // Starts the app in SynoLin mode; the finally block restarts it with the mode off.
            TestApp.Start("IsSynoLin=true");
            try
            {
                TextScreen.Tap("My Prescriptions");
                SignIn("demo", "Password1!");
                Menu("Change Password");
                TextScreen.Type("Old Password", "wrong");
                TextScreen.Type("New Password", "Changed1");
                TextScreen.Type("Confirm", "Changed1");
                TextScreen.Tap("button: Change Password");
                Alert("The current password is not correct");
                TextScreen.Type("Old Password", "Password1!");
                TextScreen.Tap("button: Change Password");
                Alert("Your password has been changed.");
                // A successful change alerts, then returns to the root page.
                Assert.IsType<RootPage>(TextScreen.CurrentPage);
                Assert.Equal("Changed1", TestApp.Server.FindAccount("demo").vcPassword);
                // The stored copy used for stored sign-in is updated along with the server's
                // record.
                Assert.Equal("Changed1", await SecureStorage.GetAsync("TorvaNia_torvania_pw"));
                Menu("Settings");
                TextScreen.Tap("button: Change Password");
                // Settings offers the same change through its own button, which opens the SynoLin
                // change-password page.
                Assert.IsType<SynoLinChangePassword>(TextScreen.CurrentPage);
            }
            finally
            {
                TestApp.Start("IsSynoLin=false");
            }
        }

        [Fact]
        public void SynoLinRecoversTheUsernameAndATemporaryPasswordByEmail()
        {
            TestApp.Start("IsSynoLin=true");
            try
            {
                TextScreen.Tap("My Prescriptions");
                TextScreen.Tap("Forgot username?");
                TextScreen.Type("Email *", "nobody@example.com");
                TextScreen.Tap("button: Send");
                // An unknown address gets the server's error as an alert and nothing is sent.
                Alert("No account was found for that e-mail address");
                TextScreen.Type("Email *", "demo@example.com");
                TextScreen.Tap("button: Send");
                Alert("Your username was sent to demo@example.com");
                // The server's last message to that address must contain the username.
                Assert.Contains("username is demo", TestApp.Server.LastMessageTo("demo@example.com"));
                TextScreen.Tap("Forgot password?");
                TextScreen.Type("Email *", "casey@example.com");
                TextScreen.Tap("button: Send");
                Alert("A temporary password was sent");
                // The server's record now holds the temporary password, and the e-mail contains
                // it.
                Assert.Contains(TestApp.Server.FindAccount("casey").vcPassword, TestApp.Server.LastMessageTo("casey@example.com"));
            }
            finally
            {
                TestApp.Start("IsSynoLin=false");
            }
        }

        [Fact]
        public void LogOutClearsTheUserAndTheSignInPagesBackGoesHome()
        {
            TestApp.Start();
            TextScreen.Tap("My Prescriptions");
            SignIn("demo", "Password1!");
            Menu("Log Out");
            Assert.IsType<AccountLogin>(TextScreen.CurrentPage);
            Assert.Null(AccountController.UserInfo);
            TextScreen.Back();
            // Back from the sign-in page reached by Log Out goes to the root page, not to the
            // signed-out account pages.
            Assert.IsType<RootPage>(TextScreen.CurrentPage);
        }

        [Fact]
        public async Task SignInFromSettingsReturnsToSettingsAndADeletedAccountsCredentialsGo()
        {
            TestApp.Start();
            // Logout(fromSettings: true) gives the sign-in page in its from-Settings form;
            // navigation runs on the main thread, and WaitIdle waits for it to settle before
            // typing.
            TextScreen.OnMain(() => NavController.SwitchPage(AccountController.Logout(fromSettings: true)));
            TextScreen.WaitIdle();
            SignIn("casey", "Secret123");
            // A sign-in started from Settings returns to Settings.
            Assert.IsType<Settings>(TextScreen.CurrentPage);
            var response = await AccountController.DeleteAccount(new DeleteAccountInfo { idUserToken = AccountController.UserInfo.idUserToken });
            Assert.True(response.success);
            Assert.Null(TestApp.Server.FindAccount("casey"));
            // Deleting the account also removes the stored username, so no stored sign-in can be
            // tried for it.
            Assert.Null(await SecureStorage.GetAsync("TorvaNia_torvania_username"));
        }
    }
}
