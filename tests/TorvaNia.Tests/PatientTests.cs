/*
 * Exercises the patient flows of a signed-in user against the stub server reached through
 * TestApp.Server: the list, PIN verification, removal, adding a patient, vaccine history, the
 * one-patient mode, the idle timeout, refill selection and expired sessions. SignIn logs in
 * directly through the server, stores the token in AccountController.UserInfo, starts the chosen
 * menu process and swaps in the patient list. ShowPatients can be called again to reload the list
 * after the server changes. Some steps finish off the main thread without the screen looking busy,
 * so tests poll with WaitUntil or WaitFor rather than trusting WaitIdle alone, and Patient reads
 * the stub's own records to check what the server stored.
 */
extern alias server;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using TorvaNia.Base.Controllers;
using TorvaNia.Base.Services;
using TorvaNia.Base.UIControls;
using TorvaNia.Base.Views;
using TorvaNia.RxWebApi;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using LoginRequest = server::TorvaNia.RxWebApi.LoginRequest;

namespace TorvaNia.Tests
{
    public class PatientTests
    {
        /// <summary>
        /// Signs in as demo through the server, starts the menu process and shows the signed-in
        /// page (until sign-in lands, the process's own Validate throws; that task is dropped).
        /// </summary>
        static void SignIn(string process = "Patient")
        {
            // Only the token and the username from the stub's login reply are copied into the
            // app's user.
            var login = TestApp.Server.Login(new LoginRequest { vcUsername = "demo", vcPassword = "Password1!" }).data;
            AccountController.UserInfo = new UserAccount { idUserToken = login.idUserToken, vcUsername = login.vcUsername };
            // The process is looked up by Title in the factory's list, and First throws if no
            // process has that title.
            TextScreen.OnMain(() => { _ = NavController.StartProcess(ProcessControllerFactory.AppProcesses.First(p => p.Title == process)); });
            ShowPatients();
        }

        static void ShowPatients()
        {
            // The page is built on the main thread through AccountController.ShowPatients and its
            // result awaited, then a second main-thread call switches to it.
            var page = TextScreen.OnMain(AccountController.ShowPatients).Result;
            TextScreen.OnMain(() => NavController.SwitchPage(page));
            TextScreen.WaitIdle();
        }

        /// <summary>
        /// The patient list opens a patient without the activity indicator, and the PIN dialog
        /// notices its buttons off the main thread, so the screen may be idle before either.
        /// </summary>
        static void WaitUntil(Func<bool> done)
        {
            // Polls at most 100 times with 50 ms sleeps, about five seconds, letting the UI settle
            // each round. The final assert prints the screen if the condition never held.
            for (int i = 0; i < 100 && !done(); i++)
            {
                Thread.Sleep(50);
                TextScreen.WaitIdle();
            }
            TextScreen.WaitIdle();
            Assert.True(done(), TextScreen.Render());
        }

        static void WaitFor<T>() => WaitUntil(() => TextScreen.CurrentPage is T);

        /// <summary>
        /// Returns null when no stored record has that first name, which the removal test uses to
        /// show the server dropped the patient.
        /// </summary>
        static server::PharmacyStub.PatientRecord Patient(string firstName) =>
            TestApp.Server.FindAccount("demo").Patients.FirstOrDefault(p => p.nvcFirstName == firstName);

        [Fact]
        public void PatientListOpensPrescriptionsAndTheRxImage()
        {
            TestApp.Start();
            SignIn();
            Assert.IsType<PatientList>(TextScreen.CurrentPage);
            // Find gives the row index, so the account holder's verified row must come above the
            // unverified family member's row.
            Assert.True(TextScreen.Find("row: Alex Morgan Verified") < TextScreen.Find("row: Sam Morgan Not verified"), TextScreen.Render());
            TextScreen.Tap("Alex Morgan");
            WaitFor<PatientPrescriptions>();
            Assert.True(TextScreen.Shows("Amoxicillin 500 mg capsule"));
            // Tapping a prescription opens its image review, and Back returns to the prescriptions
            // page.
            TextScreen.Tap("Atorvastatin");
            Assert.IsType<DrugImageReview>(TextScreen.CurrentPage);
            Assert.True(TextScreen.Shows("image: rx2.png"), TextScreen.Render());
            TextScreen.Back();
            Assert.IsType<PatientPrescriptions>(TextScreen.CurrentPage);
        }

        [Fact]
        public void PinDialogCancelsSendsAndValidates()
        {
            TestApp.Start();
            // A third family member with only a primary phone, used below to check the dialog
            // without the text message option.
            TestApp.Server.FindAccount("demo").Patients.Add(new server::PharmacyStub.PatientRecord { idPatientToken = Guid.NewGuid(), nvcFirstName = "Kim", nvcLastName = "Morgan", primaryPhone = "5550100009" });
            SignIn();
            TextScreen.Tap("Sam Morgan");
            // The dialog names only the phone's last four digits.
            Assert.True(TextScreen.Shows("ending in: 0002."), TextScreen.Render());
            // A screen reader names each button by its own text.
            IEnumerable<Element> All(Element e) => new[] { e }.Concat(e.LogicalChildren.SelectMany(All));
            // All walks the logical tree depth first from the page, so the names come out in tree
            // order, and the expected order is Submit then Send PIN.
            var spoken = TextScreen.OnMain(() => All(TextScreen.CurrentPage).OfType<Button>().Where(b => b.Text is "Submit" or "Send PIN").Select(AutomationProperties.GetName).ToList());
            Assert.Equal(new[] { "Submit", "Send PIN" }, spoken);
            TextScreen.Tap("button: Cancel");
            // The poll waits for the dialog title to go, because the dialog reacts to its buttons
            // off the main thread.
            WaitUntil(() => !TextScreen.Shows("Verify Patient"));
            // The same dialog then serves a patient with no mobile number: no text message box.
            TextScreen.Tap("Kim Morgan");
            Assert.False(TextScreen.Shows("Send me text message alerts"), TextScreen.Render());
            TextScreen.Tap("button: Cancel");
            WaitUntil(() => !TextScreen.Shows("Verify Patient"));

            TextScreen.Tap("Sam Morgan");
            // The text message check box is the item just before the Send PIN button in the
            // rendered list, so it is tapped by index.
            TextScreen.Tap(TextScreen.Find("button: Send PIN") - 1);   // the SMS box
            TextScreen.Tap("button: Send PIN");
            WaitUntil(() => TestApp.Server.LastMessageTo("5550100002") != null);
            // The stub records each message sent to a number, and the PIN is read as the last
            // space-separated word of that message.
            var pin = TestApp.Server.LastMessageTo("5550100002").Split(' ').Last();
            // Ticking the box before sending made the server store the patient's text message
            // choice.
            Assert.True(Patient("Sam").isSMS);

            TextScreen.Tap("Sam Morgan");
            // After the wrong-PIN alert the patient is tapped again to reopen the dialog. An empty
            // PIN gives a different error and leaves the dialog open, so the real PIN is typed
            // straight after.
            TextScreen.Type("Enter the PIN", "000000");
            TextScreen.Tap("Submit");
            WaitUntil(() => TextScreen.Shows("The PIN you entered is not correct"));
            TextScreen.Tap("OK");

            TextScreen.Tap("Sam Morgan");
            TextScreen.Tap("Submit");
            WaitUntil(() => TextScreen.Shows("Invalid PIN"));
            TextScreen.Tap("OK");

            TextScreen.Type("Enter the PIN", pin);
            TextScreen.Tap("Submit");
            WaitUntil(() => TextScreen.Shows("The patient has been verified."));
            TextScreen.Tap("OK");
            // Once verified, the patient's prescriptions open after OK and the stub marks the
            // patient activated.
            WaitFor<PatientPrescriptions>();
            Assert.True(TextScreen.Shows("Albuterol HFA inhaler"));
            Assert.True(Patient("Sam").iActivated);
        }

        [Fact]
        public void RemovesFamilyMembersButNotTheAccountHolder()
        {
            TestApp.Start();
            SignIn();
            // The item after each name is its remove button. The holder's gives a refusal, while
            // the family member's asks first, and Yes deletes the member from the list and the
            // server.
            TextScreen.Tap(TextScreen.Find("Alex Morgan") + 1);
            Assert.True(TextScreen.Shows("The account owner cannot be removed."));
            TextScreen.Tap("OK");
            TextScreen.Tap(TextScreen.Find("Sam Morgan") + 1);
            TextScreen.Tap("button: Yes");
            Assert.Equal(-1, TextScreen.Find("Sam Morgan"));
            Assert.Null(Patient("Sam"));
        }

        [Fact]
        public void AddPatientChecksTheFormThenAddsAnUnvalidatedPatient()
        {
            TestApp.Start();
            SignIn();
            TextScreen.Tap("Add Patient");
            // Add presses the form's own button, expects one alert text and dismisses it. The
            // fields are filled one at a time so each check is met in turn: required fields,
            // store, Rx number, birth date, then account password.
            void Add(string shows)
            {
                TextScreen.Tap("button: Add Patient");
                Assert.True(TextScreen.Shows(shows), TextScreen.Render());
                TextScreen.Tap("OK");
            }
            Add("Please fill in all required fields.");
            TextScreen.Type("First Name", "Jamie");
            TextScreen.Type("Last Name", "Morgan");
            // This fills the field but is no valid Rx number, and its error only shows once a
            // store is chosen, so the store check comes first.
            TextScreen.Type("Rx Number", "76-54");
            TextScreen.Type("Account Password", "wrong");
            Add("Please select a store.");
            TextScreen.Tap("Select a Store");
            TextScreen.Type("Find a Store", "Springfield");
            TextScreen.Tap("button: Search");
            TextScreen.Tap("row: Main Street Pharmacy");
            Add("Please enter a valid Rx number.");
            TextScreen.Type("Rx Number", "7654321");
            // A month of 13 and a day of 45 cannot form a date.
            TextScreen.Type("Birth Date", "13/45/2015");
            Add("Please enter a valid birth date");
            TextScreen.Type("Birth Date", "01/02/2015");
            Add("The account password is not correct");
            TextScreen.Type("Account Password", "Password1!");
            TextScreen.Tap("button: Add Patient");
            // The new patient starts unverified on the server and, once the list is reloaded, is
            // shown as not verified.
            Assert.False(Patient("Jamie").iActivated);
            ShowPatients();
            Assert.True(TextScreen.Shows("row: Jamie Morgan Not verified"), TextScreen.Render());
        }

        [Fact]
        public void VaccineHistoryShowsVaccinationsOrTheNotice()
        {
            TestApp.Start();
            // In the vaccine history process the list has no Add Patient entry, and a verified
            // patient opens vaccinations instead of prescriptions.
            SignIn("VaccineHistory");
            Assert.Equal(-1, TextScreen.Find("Add Patient"));
            TextScreen.Tap("Alex Morgan");
            WaitFor<VaccinePatientDetails>();
            Assert.True(TextScreen.Shows("Influenza (flu) 2026-2027"), TextScreen.Render());
            // The accessible name of the first vaccine item contains the patient's birth date
            // written out, checked by containment only.
            var spoken = TextScreen.OnMain(() => AutomationProperties.GetName(VaccinePatientDetails.VaccinesView.Children.OfType<VaccinePatientDetailsItem>().First()));
            Assert.Contains("born April 12, 1980", spoken);
            // Sam is verified by PIN here, then his vaccinations open, as for a verified patient.
            ShowPatients();
            TextScreen.Tap("Sam Morgan");
            // Send PIN is pressed without ticking the text box, and the stub still records a
            // message whose last word is used as the PIN.
            TextScreen.Tap("button: Send PIN");
            WaitUntil(() => TestApp.Server.LastMessageTo("5550100002") != null);
            TextScreen.Tap("Sam Morgan");
            TextScreen.Type("Enter the PIN", TestApp.Server.LastMessageTo("5550100002").Split(' ').Last());
            TextScreen.Tap("Submit");
            WaitUntil(() => TextScreen.Shows("The patient has been verified."));
            TextScreen.Tap("OK");
            WaitFor<VaccinePatientDetails>();
            // This member has no vaccinations, so the details page shows the empty notice.
            Assert.True(TextScreen.Shows("No vaccinations on record."), TextScreen.Render());
        }

        [Fact]
        public void OnePatientPerAccountOpensTheOwnPrescriptions()
        {
            // With one patient per account, sign-in skips the list and shows the holder's
            // prescriptions, and Back goes to the root page.
            TestApp.Start("IsOnePatientPerAccount=true");
            SignIn();
            Assert.IsType<PatientPrescriptions>(TextScreen.CurrentPage);
            Assert.True(TextScreen.Shows("Lisinopril 10 mg tablet"));
            TextScreen.Back();
            Assert.IsType<RootPage>(TextScreen.CurrentPage);
        }

        [Fact]
        public void IdlePatientDataGoesHome()
        {
            TestApp.Start();
            SignIn();
            TextScreen.Tap("Alex Morgan");
            WaitFor<PatientPrescriptions>();
            // The timeout is static, so it is shortened here to fit inside WaitFor's five seconds.
            // It is set back to five minutes in finally so other tests keep the long timeout.
            PatientSessionTimer.Timeout = TimeSpan.FromMilliseconds(300);
            try
            {
                TextScreen.Tap("Lisinopril");
                WaitFor<RootPage>();
            }
            finally
            {
                PatientSessionTimer.Timeout = TimeSpan.FromMinutes(5);
            }
        }

        [Fact]
        public void RefillNeedsATickedPrescription()
        {
            TestApp.Start();
            SignIn();
            TextScreen.Tap("Alex Morgan");
            WaitFor<PatientPrescriptions>();
            // Amoxicillin is not refillable: no check box.
            Assert.Equal(3, TextScreen.Render().Split('\n').Count(l => l.Contains("Refill check box")));
            // Refill Selected with nothing ticked shows the prompt instead of starting a refill.
            TextScreen.Tap("Refill Selected");
            Assert.True(TextScreen.Shows("Tick the prescriptions you want to refill."), TextScreen.Render());
        }

        [Fact]
        public void AnEndedSessionSignsOutToTheSignInPage()
        {
            TestApp.Start();
            SignIn();
            // SignedOut expires every server session and runs one action that needs the server. It
            // then expects the timeout alert, checks the user was cleared at the sign-in page, and
            // signs in again through the form so the next action starts from the patient list.
            void SignedOut(Action call)
            {
                TestApp.Server.ExpireAllSessions();
                call();
                WaitUntil(() => TextScreen.Shows("Session timed out."));
                TextScreen.Tap("OK");
                WaitFor<AccountLogin>();
                Assert.Null(AccountController.UserInfo);
                TextScreen.Type("Username", "demo");
                TextScreen.Type("Password", "Password1!");
                TextScreen.Tap("button: Sign In");
                WaitFor<PatientList>();
            }
            SignedOut(() => TextScreen.Tap("Alex Morgan"));
            SignedOut(() => { TextScreen.Tap(TextScreen.Find("Sam Morgan") + 1); TextScreen.Tap("button: Yes"); });
            SignedOut(() => { TextScreen.Tap("Sam Morgan"); TextScreen.Type("Enter the PIN", "123456"); TextScreen.Tap("Submit"); });
            // The removal tried after expiry never reached the server, so the member is still
            // stored.
            Assert.NotNull(Patient("Sam"));
        }
    }
}
