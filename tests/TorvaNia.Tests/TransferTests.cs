/*
 * Runs the prescription transfer flow on the text screen against the pharmacy stub server: patient
 * details, the old pharmacy's phone and Rx number, an optional label photo, a store choice, review
 * and submit. The scanner reads from Scanner.Input, and the camera reads the file named by
 * TORVANIA_CAMERA_PHOTO. The tests check the alerts, the steps Back leads to and the data the
 * server records. When a server update fails, the transfer must stay unsent. Tests that change
 * Scanner.Input or environment variables restore them in finally blocks, so the tests that follow
 * see the defaults.
 */
extern alias server;
using System;
using System.Collections.Generic;
using System.IO;
using TorvaNia.Base.Controllers;
using TorvaNia.Base.Services;
using TorvaNia.Base.Views;
using TorvaNia.Droid;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace TorvaNia.Tests
{
    public class TransferTests
    {
        /// <summary>
        /// Starts from the root page; an empty lastName triggers the missing-field alert, and the
        /// birth date is typed as bare digits.
        /// </summary>
        static void EnterPatient(string lastName = "Lee")
        {
            TextScreen.Tap("Transfer");
            TextScreen.Type("First Name", "Jamie");
            TextScreen.Type("Last Name", lastName);
            TextScreen.Type("Birth Date", "01151990");
            TextScreen.Type("Phone", "5550109999");
            TextScreen.Tap("Continue");
        }

        /// <summary>
        /// Picks Main Street Pharmacy through a zip search; the caller must already be on the store
        /// search page.
        /// </summary>
        static void ChooseStore()
        {
            TextScreen.Type("Find a Store", "62701");
            TextScreen.Tap("button: Search");
            TextScreen.Tap("row: Main Street Pharmacy");
        }

        [Fact]
        public void TransferWithScanAndPhotoReachesTheServer()
        {
            TestApp.Start();
            var output = new List<string>();
            // TestApp.Start silences the server output, and here it is collected so the log line
            // can be checked at the end.
            TestApp.Server.Output = output.Add;
            string photo = Path.Combine(Path.GetTempPath(), "transfer-label.jpg");
            // Four bytes serve as the camera photo; the same bytes must arrive in the sent
            // transfer.
            File.WriteAllBytes(photo, new byte[] { 1, 2, 3, 4 });
            Environment.SetEnvironmentVariable("TORVANIA_CAMERA_PHOTO", photo);
            // Each scan reads one line, so the first scan yields "RX-7654".
            Scanner.Input = new StringReader("RX-7654\n");
            try
            {
                EnterPatient("");
                // The alert lists each missing field after "Please fill in:".
                Assert.True(TextScreen.Shows("Please fill in:  - Last Name"), TextScreen.Render());
                TextScreen.Tap("OK");
                TextScreen.Type("Last Name", "Lee");
                TextScreen.Tap("Continue");

                // A three-digit pharmacy phone fails validation when Continue is tapped.
                TextScreen.Type("Phone", "555");
                TextScreen.Type("Rx Number *", "1234");
                TextScreen.Tap("Continue");
                Assert.True(TextScreen.Shows("Please enter a valid pharmacy phone number."), TextScreen.Render());
                TextScreen.Tap("OK");
                TextScreen.Type("Phone", "2175550123");
                TextScreen.Tap("scan");
                // The scanned value replaces the typed Rx number 1234.
                Assert.True(TextScreen.Shows("entry: \"RX-7654\""), TextScreen.Render());
                TextScreen.Tap("Tap to take a photo");
                Assert.True(TextScreen.Shows("image: (stream)"), TextScreen.Render());
                TextScreen.Tap("Tap to retake");
                // Leaving the camera on a retake keeps the photo already taken.
                Environment.SetEnvironmentVariable("TORVANIA_CAMERA_PHOTO", null);
                TextScreen.Tap("Retake");
                TextScreen.Tap("Tap to retake");
                // Use Photo keeps the first photo and returns to the old pharmacy page.
                TextScreen.Tap("Use Photo");
                Assert.IsType<TransferOldPharmacyInfo>(TextScreen.CurrentPage);

                TextScreen.Tap("Continue");
                ChooseStore();
                Assert.IsType<TransferInfoReview>(TextScreen.CurrentPage);
                Assert.True(TextScreen.Shows("Jamie Lee"), TextScreen.Render());
                Assert.True(TextScreen.Shows("Rx Number: RX-7654"), TextScreen.Render());
                Assert.True(TextScreen.Shows("image: (stream)") && TextScreen.Shows("Main Street Pharmacy"), TextScreen.Render());
                TextScreen.Tap("Submit");

                Assert.IsType<TransferSubmitted>(TextScreen.CurrentPage);
                // Single also asserts that exactly one transfer reached the server.
                var sent = Assert.Single(TestApp.Server.Transfers).Transfer;
                Assert.Equal(new byte[] { 1, 2, 3, 4 }, sent.bTransferImage);
                Assert.Equal("2175550123", sent.vcStorePhone);
                Assert.Equal("Lee", TestApp.Server.Contacts[sent.idContact].nvcLastName);
                // The server logs the ten phone digits formatted, e.g. 2175550123 as (217)
                // 555-0123.
                Assert.Contains(output, line => line.Contains("Jamie Lee from (217) 555-0123 to Main Street Pharmacy, Rx RX-7654"));

                TextScreen.Tap("Return Home");
                Assert.IsType<RootPage>(TextScreen.CurrentPage);
                // Answering Yes to the rating prompt makes the app log that it opened the app's
                // store page in the browser.
                TextScreen.Tap("Yes");
                Assert.True(TestApp.Logged("browser: open https://play.google.com/store/apps/details?id="));
                // Once answered, the rating prompt must not appear again.
                TextScreen.OnMain(RateApp.ManageRating);
                Assert.Equal(-1, TextScreen.Find("Rate the App"));
            }
            finally
            {
                // Restored even when an assert fails, so later tests get no photo and read the
                // scanner from the console.
                Environment.SetEnvironmentVariable("TORVANIA_CAMERA_PHOTO", null);
                Scanner.Input = Console.In;
                File.Delete(photo);
            }
        }

        [Fact]
        public void BackStepsFollowTheControllerAndCancelsKeepTheForm()
        {
            TestApp.Start();
            // An empty scan line leaves the typed Rx number, and with no photo path set no photo
            // is taken.
            Scanner.Input = new StringReader("\n");
            try
            {
                TextScreen.Tap("Transfer");
                // Back from the first transfer page returns to the root page.
                TextScreen.Back();
                Assert.IsType<RootPage>(TextScreen.CurrentPage);

                EnterPatient();
                TextScreen.Type("Phone", "2175550123");
                TextScreen.Type("Rx Number *", "1234");
                TextScreen.Tap("scan");
                TextScreen.Tap("Tap to take a photo");
                Assert.True(TextScreen.Shows("entry: \"1234\""), TextScreen.Render());
                Assert.True(TextScreen.Shows("Tap to take a photo"), TextScreen.Render());

                TextScreen.Back();
                Assert.IsType<TransferPatientInfo>(TextScreen.CurrentPage);
                Assert.True(TextScreen.Shows("entry: \"Jamie\""), TextScreen.Render());
                TextScreen.Tap("Continue");
                // The phone typed as digits reappears formatted with dashes after leaving the page
                // and coming back.
                Assert.True(TextScreen.Shows("entry: \"217-555-0123\""), TextScreen.Render());

                TextScreen.Tap("Continue");
                TextScreen.Back();
                Assert.IsType<TransferOldPharmacyInfo>(TextScreen.CurrentPage);
                TextScreen.Tap("Continue");
                ChooseStore();
                // Back from the review goes to the old pharmacy page rather than the store search,
                // and Continue then goes straight to the review because a store is already chosen.
                TextScreen.Back();
                Assert.IsType<TransferOldPharmacyInfo>(TextScreen.CurrentPage);
                TextScreen.Tap("Continue");
                Assert.IsType<TransferInfoReview>(TextScreen.CurrentPage);
            }
            finally
            {
                Scanner.Input = Console.In;
            }
        }

        [Fact]
        public void ServerErrorIsShownAndTheTransferStaysUnsent()
        {
            TestApp.Start();
            // A contact id the server no longer knows: its update fails.
            SessionSettings.ContactId = Guid.NewGuid().ToString();
            EnterPatient();
            TextScreen.Type("Phone", "2175550123");
            TextScreen.Type("Rx Number *", "1234");
            // The model is taken before the page changes so that IsSubmitted can be checked after
            // the failed submit.
            var data = ((TransferOldPharmacyInfo)TextScreen.CurrentPage).Data;
            TextScreen.Tap("Continue");
            ChooseStore();
            TextScreen.Tap("Submit");

            // A failed submit keeps the review page open and shows the server's error text.
            Assert.IsType<TransferInfoReview>(TextScreen.CurrentPage);
            Assert.True(TextScreen.Shows("Contact not found"), TextScreen.Render());
            Assert.False(data.IsSubmitted);
            Assert.Empty(TestApp.Server.Transfers);
        }

        [Fact]
        public async System.Threading.Tasks.Task DeniedPermissionsGiveAnEmptyPhoto()
        {
            // The camera path is set to the test assembly file, so the empty result comes from the
            // denied permissions and not from a missing file.
            Environment.SetEnvironmentVariable("TORVANIA_CAMERA_PHOTO", typeof(TransferTests).Assembly.Location);
            Environment.SetEnvironmentVariable("TORVANIA_PERMISSIONS", "denied");
            try
            {
                Assert.Empty(await TransferController.TakeTransferPhoto());
            }
            finally
            {
                Environment.SetEnvironmentVariable("TORVANIA_CAMERA_PHOTO", null);
                Environment.SetEnvironmentVariable("TORVANIA_PERMISSIONS", null);
            }
        }
    }
}
