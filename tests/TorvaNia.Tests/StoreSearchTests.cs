/*
 * Drives the store search page on the text screen against the pharmacy stub server. It checks
 * which rows a city or zip search lists, and that an empty search or a search with no match raises
 * an alert. It checks that picking a row in the locator saves the store as JSON under
 * "selectStore". It also checks that AddPatient and CreateAccount get the picked store back with
 * their typed entries kept, and that a transfer moves on to the search and goes back to the old
 * pharmacy page. Each test first calls TestApp.Start, which restarts the server and clears stored
 * app state, so no test depends on another.
 */
using Newtonsoft.Json;
using TorvaNia.Base.Controllers;
using TorvaNia.Base.Models;
using TorvaNia.Base.Views;
using TorvaNia.RxWebApi;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace TorvaNia.Tests
{
    public class StoreSearchTests
    {
        /// <summary>
        /// Types into the field labelled "Find a Store" and taps the search button, so the caller
        /// must already be on the store search page.
        /// </summary>
        static void Search(string text)
        {
            TextScreen.Type("Find a Store", text);
            TextScreen.Tap("button: Search");
        }

        [Fact]
        public void StoreLocatorSearchesByCityAndZipAndPicksMyStore()
        {
            TestApp.Start();
            TextScreen.Tap("Store Locator");
            Assert.IsType<StoreSearch>(TextScreen.CurrentPage);
            Search("springfield");
            // Find gives -1 when the text is absent, as the later asserts show, so a positive
            // result means the row is listed; Render is the failure message so a failed assert
            // prints the whole screen.
            Assert.True(TextScreen.Find("row: Main Street Pharmacy") > 0 && TextScreen.Find("row: Westside Pharmacy") > 0, TextScreen.Render());
            Search("62561");
            // A search for the zip drops the Springfield rows that the city search listed.
            Assert.Equal(-1, TextScreen.Find("row: Main Street"));
            TextScreen.Tap("row: Riverside Pharmacy 77 River Road Riverton, IL 62561");
            Assert.True(TextScreen.Shows("Riverside Pharmacy is now your store."), TextScreen.Render());
            // The application properties are read on the main thread through OnMain; the saved
            // store is a JSON string, turned back into a CompanyStore so its id can be compared.
            var store = TextScreen.OnMain(() => JsonConvert.DeserializeObject<CompanyStore>((string)Application.Current.Properties["selectStore"]));
            Assert.Equal("201", store.vcCompanyStoreID);
            TextScreen.Tap("button: OK");
            TextScreen.Back();
            // One Back after the alert returns to the root page.
            Assert.IsType<RootPage>(TextScreen.CurrentPage);
        }

        [Fact]
        public void EmptyAndUnmatchedSearchesAlert()
        {
            TestApp.Start();
            TextScreen.Tap("Store Locator");
            // Searching with nothing typed must raise the prompt alert rather than list rows.
            TextScreen.Tap("button: Search");
            Assert.True(TextScreen.Shows("Please enter a city, zip code or store name."), TextScreen.Render());
            TextScreen.Tap("button: OK");
            Search("Gotham");
            Assert.True(TextScreen.Shows("No stores match your search."), TextScreen.Render());
            // Every listed row starts with "row:", so -1 here means the result list is empty.
            Assert.Equal(-1, TextScreen.Find("row:"));
        }

        [Fact]
        public void AddPatientGetsTheStoreAndKeepsItsEntries()
        {
            TestApp.Start();
            // AddPatient is opened on the main thread with SwitchPage rather than through a menu.
            TextScreen.OnMain(() => NavController.SwitchPage(new AddPatient(new AddPatientModel())));
            TextScreen.Type("First Name", "Robin");
            TextScreen.Type("Birth", "02/03/1990");
            TextScreen.Tap("Select a Store");
            // Leaving the search without picking a store must keep the typed first name, which the
            // screen shows in quotes.
            TextScreen.Back();
            Assert.True(TextScreen.Shows("\"Robin\""), TextScreen.Render());
            TextScreen.Tap("Select a Store");
            Search("Lakeview");
            TextScreen.Tap("row: Lakeview Pharmacy");
            Assert.IsType<AddPatient>(TextScreen.CurrentPage);
            Assert.True(TextScreen.Shows("\"Robin\"") && TextScreen.Shows("\"02/03/1990\""), TextScreen.Render());
            // The picked store comes back as a tappable "Your Store" line with its name and
            // street.
            Assert.True(TextScreen.Find("tap: Your Store Lakeview Pharmacy 900 Shore Drive") > 0, TextScreen.Render());
        }

        [Fact]
        public void CreateAccountGetsTheStoreAndKeepsItsEntries()
        {
            TestApp.Start();
            TextScreen.OnMain(() => NavController.SwitchPage(new CreateAccount(new CreateAccountModel())));
            TextScreen.Type("Last Name", "Quill");
            TextScreen.Tap("Select a Store");
            Search("Riverton");
            TextScreen.Tap("row: Riverside Pharmacy");
            Assert.IsType<CreateAccount>(TextScreen.CurrentPage);
            Assert.True(TextScreen.Shows("\"Quill\"") && TextScreen.Find("tap: Your Store Riverside Pharmacy") > 0, TextScreen.Render());
        }

        [Fact]
        public void TransferGoesOnToReviewAndBackToTheOldPharmacy()
        {
            TestApp.Start();
            // With the patient and old pharmacy steps marked finished, GetNextPage chooses the
            // store search as the next page.
            var transfer = new TransferModel { Contact = new ContactInfo(), IsFinishedPatientInfo = true, IsFinishedOldPharmacyInfo = true,
                ImageTransfer = new ImageTransfer { vcStorePhone = "5550109999", vcOriginatingRxNumber = "7654321" } };
            TextScreen.OnMain(() => NavController.SwitchPage(TransferController.GetNextPage(transfer)));
            Assert.IsType<StoreSearch>(TextScreen.CurrentPage);
            // Back follows the transfer steps, so it leads to the old pharmacy page even though
            // that page was never shown.
            TextScreen.Back();
            Assert.IsType<TransferOldPharmacyInfo>(TextScreen.CurrentPage);
        }
    }
}
