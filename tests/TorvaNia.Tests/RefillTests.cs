/*
 * Walks the refill wizard (Rx numbers, contact, store, auto-refill, pickup time, review,
 * confirmation) against the stub server and checks what the server receives. AtReview builds a
 * RefillModel with every step before the review marked finished. Show asks
 * RefillController.GetNextPage for the page that model leads to and switches to it, so tests can
 * start partway through. Which page comes back depends on the model's IsFinished flags and on the
 * feature settings passed to TestApp.Start, and that is how skipped steps and edits from the
 * review are tested.
 */
extern alias server;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using TorvaNia.Base.Controllers;
using TorvaNia.Base.Models;
using TorvaNia.Base.Views;
using TorvaNia.RxWebApi;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace TorvaNia.Tests
{
    public class RefillTests
    {
        /// <summary>A refill with every step before the review done, as the given features leave them.</summary>
        static RefillModel AtReview(params string[] rxNumbers) => new RefillModel
        {
            RxNumbers = rxNumbers.Select(n => new RxNumberInfo { RxNumber = n }).ToList(),
            IsFinishedRxNumber = true,
            Contact = new ContactInfo { nvcFirstName = "Alex", nvcLastName = "Morgan", vcPhone = "5550100001" },
            IsFinishedContact = true,
            SelectedStore = new CompanyStore { vcCompanyStoreID = "101", nvcStoreName = "Main Street Pharmacy" },
            IsFinishedSelectStore = true,
            ShowAutofill = false,
            IsFinishedPickupTime = true
        };

        static void Show(RefillModel data)
        {
            // GetNextPage is awaited inside the main-thread callback, so the page is built and
            // shown on the UI thread. WaitIdle lets the switch finish before the screen is read.
            TextScreen.OnMain(async () => NavController.SwitchPage(await RefillController.GetNextPage(data)));
            TextScreen.WaitIdle();
        }

        /// <summary>
        /// Picks an item by index in the first picker found on the screen.
        /// </summary>
        static void Pick(int index) => TextScreen.Pick(TextScreen.Find("picker:"), index);

        [Fact]
        public void RefillTileSendsTheRefill()
        {
            TestApp.Start();
            var output = new List<string>();
            // Output collects the stub's text lines, used below to check the refill summary it
            // writes.
            TestApp.Server.Output = output.Add;
            // The home tile, not the banner that also starts with "Refill".
            TextScreen.Tap(int.Parse(Regex.Match(TextScreen.Render(), @"\[(\d+)\] tap: Refill\r?$", RegexOptions.Multiline).Groups[1].Value));
            // A number with letters is refused when added. Of the two valid numbers, the second is
            // left in the field when Continue is pressed, yet it is still sent, as the request
            // check shows.
            TextScreen.Type("Rx Number", "12ab");
            TextScreen.Tap("Add");
            Assert.True(TextScreen.Shows("Please enter a valid Rx number."), TextScreen.Render());
            TextScreen.Tap("OK");
            TextScreen.Type("Rx Number", "1234567");
            TextScreen.Tap("Add");
            TextScreen.Type("Rx Number", "1234568");
            TextScreen.Tap("Continue");

            // The contact form is first sent without a last name, and the alert lists the missing
            // field as "- Last Name".
            TextScreen.Type("First Name", "Alex");
            TextScreen.Type("Phone", "5550100001");
            TextScreen.Tap("Continue");
            Assert.True(TextScreen.Shows("- Last Name"), TextScreen.Render());
            TextScreen.Tap("OK");
            TextScreen.Type("Last Name", "Morgan");
            TextScreen.Tap("Continue");

            TextScreen.Type("Find a Store", "62701");
            TextScreen.Tap("Search");
            TextScreen.Tap("Main Street Pharmacy");
            // Choosing a store leads to the auto-refill step. Ticking the first empty box turns
            // auto-refill on for the first number only, as the true-then-false check below shows.
            Assert.IsType<RefillAutofill>(TextScreen.CurrentPage);
            TextScreen.Tap("[ ]");
            TextScreen.Tap("Continue");
            // Index 1 selects the second pickup time, which must equal the stub's second offered
            // time for that store.
            Pick(1);
            TextScreen.Tap("Continue");
            Assert.IsType<RefillReview>(TextScreen.CurrentPage);
            TextScreen.Tap("Submit");

            // Exactly one refill must reach the server.
            var sent = Assert.Single(TestApp.Server.Refills).Request;
            Assert.Equal(new[] { "1234567", "1234568" }, sent.RxNumbers.Select(r => r.vcRxNumber));
            Assert.Equal(new[] { true, false }, sent.RxNumbers.Select(r => r.bAutofill));
            Assert.Equal("101", sent.vcCompanyStoreID);
            Assert.Equal(TestApp.Server.GetPickupTimes("101").data.PickupTimes[1], sent.dtPickupTime);
            Assert.True(TextScreen.Shows("1234567 (Auto-refill)"), TextScreen.Render());
            // The confirmation marks the auto-refill number, and the stub writes a summary naming
            // both numbers and the store.
            Assert.Contains(output, line => line.Contains("Rx 1234567 (auto-refill), 1234568 at Main Street Pharmacy"));
            TextScreen.Tap("Return Home");
            Assert.IsType<RootPage>(TextScreen.CurrentPage);
        }

        [Fact]
        public void ReviewEditsComeBackAndBackGoesOneStepBack()
        {
            TestApp.Start();
            // From the review, each row reopens its step and returns to the review when done.
            // Choosing a new store puts its own pickup time step before that return.
            Show(AtReview("1234567"));
            TextScreen.Tap("Pickup Store");
            TextScreen.Type("Find a Store", "Riverton");
            TextScreen.Tap("Search");
            TextScreen.Tap("Riverside");
            // Another store: its own pickup time comes again before the review.
            Assert.IsType<RefillPickupTime>(TextScreen.CurrentPage);
            Pick(0);
            TextScreen.Tap("Continue");
            Assert.True(TextScreen.Shows("Riverside"), TextScreen.Render());
            TextScreen.Tap("Contact Information");
            TextScreen.Type("Last Name", "Lee");
            TextScreen.Tap("Continue");
            Assert.True(TextScreen.Shows("Alex Lee"), TextScreen.Render());
            TextScreen.Tap("Auto-refill L Edit");
            TextScreen.Type("Rx Number", "1234568");
            TextScreen.Tap("Continue");
            Assert.True(TextScreen.Shows("row: 1234568"), TextScreen.Render());
            TextScreen.Tap("Pickup Time");
            Pick(2);
            TextScreen.Tap("Continue");
            Assert.IsType<RefillReview>(TextScreen.CurrentPage);

            // Back from the review retraces the flow one page at a time in reverse, ending at the
            // root page, even though the review was last reached through edits.
            foreach (var step in new[] { typeof(RefillPickupTime), typeof(RefillAutofill), typeof(StoreSearch), typeof(RefillContact), typeof(RefillRxNumbers), typeof(RootPage) })
            {
                TextScreen.Back();
                Assert.IsType(step, TextScreen.CurrentPage);
            }
            Show(AtReview("1234567"));
            // Cancel on the review goes straight to the root page.
            TextScreen.Tap("Cancel");
            Assert.IsType<RootPage>(TextScreen.CurrentPage);
        }

        [Fact]
        public void WithoutAutofillAndPickupTimeThoseStepsAreSkipped()
        {
            // With both features off, the model's auto-refill flag and its pickup time are not
            // used: the review hides both rows and the sent request has no pickup time.
            TestApp.Start("IsEnableAutoRefill=false,IsEnableRefillPickupTime=false");
            var data = AtReview("1234567");
            data.ShowAutofill = true;
            data.IsFinishedPickupTime = false;
            data.PickupTime = System.DateTime.Now.AddDays(1);
            Show(data);
            Assert.IsType<RefillReview>(TextScreen.CurrentPage);
            Assert.False(TextScreen.Shows("Auto-refill"), TextScreen.Render());
            Assert.False(TextScreen.Shows("Pickup Time"), TextScreen.Render());
            TextScreen.Tap("Submit");
            Assert.Null(Assert.Single(TestApp.Server.Refills).Request.dtPickupTime);
        }

        [Fact]
        public void TickedPrescriptionsSkipTheRxNumberStep()
        {
            TestApp.Start();
            // With the Rx numbers already finished, the flow opens at the contact step, and Back
            // reaches the Rx number step with both numbers filled in.
            Show(new RefillModel { RxNumbers = { new RxNumberInfo { RxNumber = "1234567" }, new RxNumberInfo { RxNumber = "1234568" } }, IsFinishedRxNumber = true });
            Assert.IsType<RefillContact>(TextScreen.CurrentPage);
            TextScreen.Back();
            Assert.True(TextScreen.Shows("1234567") && TextScreen.Shows("1234568"), TextScreen.Render());
        }

        [Fact]
        public void RefusedRefillStaysOnTheReviewAndAnEndedSessionSignsOut()
        {
            TestApp.Start();
            // The stub refuses this number. The error names it and the review page stays.
            Show(AtReview("1234570"));
            TextScreen.Tap("Submit");
            Assert.True(TextScreen.Shows("Rx 1234570 has no refills left"), TextScreen.Render());
            Assert.IsType<RefillReview>(TextScreen.CurrentPage);
            TextScreen.Tap("OK");
            // Back a step and forward again: the review comes again, nothing is sent.
            TextScreen.Back();
            // Continue from the step before comes straight back to the review, and the refused
            // refill was never recorded.
            TextScreen.Tap("Continue");
            Assert.IsType<RefillReview>(TextScreen.CurrentPage);
            Assert.Empty(TestApp.Server.Refills);

            // The session check needs a signed-in user, so the stub's login token is stored first.
            // Expiring every session before Submit gives the timeout alert, clears the user and
            // opens sign-in.
            var login = TestApp.Server.Login(new server::TorvaNia.RxWebApi.LoginRequest { vcUsername = "demo", vcPassword = "Password1!" }).data;
            AccountController.UserInfo = new UserAccount { idUserToken = login.idUserToken, vcUsername = login.vcUsername };
            Show(AtReview("1234567"));
            TestApp.Server.ExpireAllSessions();
            TextScreen.Tap("Submit");
            Assert.True(TextScreen.Shows("Session timed out."), TextScreen.Render());
            TextScreen.Tap("OK");
            Assert.IsType<AccountLogin>(TextScreen.CurrentPage);
            Assert.Null(AccountController.UserInfo);
        }
    }
}
