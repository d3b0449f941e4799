/*
 * Shows a read-only review of a TransferModel: the patient, the old pharmacy, any transfer image
 * and the chosen store, each as a header and text. Submit runs inside the activity indicator. It
 * gets the contact id first, copies it and the store id into the image transfer, and sends the
 * transfer through the IWebApi service. It then marks the model submitted and switches to the page
 * TransferController.GetNextPage gives. Cancel goes home, and Back hands this page's id and the
 * model to TransferController.BackBtnClicked.
 */
using System.IO;
using System.Threading.Tasks;
using TorvaNia.Base.Controllers;
using TorvaNia.Base.i18n;
using TorvaNia.Base.Models;
using TorvaNia.Base.Services;
using TorvaNia.RxWebApi;
using Xamarin.Forms;

namespace TorvaNia.Base.Views
{
    /// <summary>
    /// The transfer's last step: everything entered, then Submit sends it to the chosen store.
    /// </summary>
    public class TransferInfoReview : BasePage
    {
        /// <summary>
        /// Identifies this page to TransferController.BackBtnClicked.
        /// </summary>
        private TransferPages PageID = TransferPages.Review;
        readonly TransferModel Data;

        public TransferInfoReview(TransferModel data)
        {
            Data = data;
            TitleBar.TitleBarText = "Transfer Rx";

            var contact = data.Contact;
            var transfer = data.ImageTransfer;
            var store = data.SelectedStore;
            var details = new StackLayout { Padding = 20, Spacing = 10, Style = FindStyle("FormView") };
            details.Children.Add(new Label { Text = AppResources.Get("Transfer_Review_Instruction"), Style = FindStyle("BaseLabel") });
            // The birth date is shown as month/day/year, and phone numbers go through the shared
            // formatter.
            Section(details, "Transfer_Review_Patient", $"{contact.nvcFirstName} {contact.nvcLastName}\n{contact.dtDOB:MM/dd/yyyy}\n{Validator.Instance.PhoneNumber.Format(contact.vcPhone)}");
            Section(details, "Transfer_Review_OldPharmacy", $"{AppResources.Get("Label_Phone")}: {Validator.Instance.PhoneNumber.Format(transfer.vcStorePhone)}\n{AppResources.Get("Label_RxNumber")}: {transfer.vcOriginatingRxNumber}");
            if (transfer.HasTransferImage)
            {
                details.Children.Add(new Label { Text = AppResources.Get("CameraBoxView_TitleBefore"), Style = FindStyle("HeaderStyle") });
                // The stream factory makes a new MemoryStream over the bytes on each call, so the
                // image can be read more than once.
                details.Children.Add(new Image { Source = ImageSource.FromStream(() => new MemoryStream(transfer.bTransferImage)), HeightRequest = 120 });
            }
            Section(details, "Transfer_Review_Store", $"{store.nvcStoreName}\n{store.nvcAddress}, {store.nvcCity}, {store.vcState} {store.vcZip}");

            var submit = new Button { Text = AppResources.Get("Btn_Submit"), Style = FindStyle("ColorButton") };
            submit.Clicked += async (s, e) => await ShowActivityIndicator(Submit);
            var cancel = new Button { Text = AppResources.Get("Btn_Cancel"), Style = FindStyle("WhiteButton") };
            cancel.Clicked += (s, e) => NavController.GoHome();
            details.Children.Add(submit);
            details.Children.Add(cancel);
            MainContent = new ScrollView { Content = details };
        }

        /// <summary>
        /// Adds a localized header and a text label; the order of calls sets the order on screen.
        /// </summary>
        static void Section(StackLayout layout, string titleKey, string text)
        {
            layout.Children.Add(new Label { Text = AppResources.Get(titleKey), Style = FindStyle("HeaderStyle") });
            layout.Children.Add(new Label { Text = text, Style = FindStyle("BaseLabel") });
        }

        /// <summary>
        /// The contact first, then the transfer naming it; a failure of either is shown and the
        /// transfer stays unsent.
        /// </summary>
        async Task Submit()
        {
            string title = AppResources.Get("Label_ErrorTitle");
            // InsertOrGetContactId stores the id it returns; anything else it returns is an error.
            string contactId = await TransferController.InsertOrGetContactId(Data);
            // A null or mismatching result aborts before the transfer is sent; a mismatching
            // string becomes the error text itself.
            if (contactId == null || contactId != SessionSettings.ContactId)
            {
                throw new UserException(title, contactId ?? AppResources.Get("Label_GeneralError"));
            }

            // These two ids are set only after the contact step succeeds, so the transfer names
            // that contact and the selected store.
            Data.ImageTransfer.idContact = contactId;
            Data.ImageTransfer.vcCompanyStoreID = Data.SelectedStore.vcCompanyStoreID;
            var res = await DependencyService.Get<IWebApi>().Transfers.SubmitTransfer(Data.ImageTransfer);
            // A failed submission leaves IsSubmitted false.
            if (res.error)
            {
                throw new UserException(title, res.errorMessage ?? AppResources.Get("Label_GeneralError"));
            }

            // Set before GetNextPage receives the model.
            Data.IsSubmitted = true;
            NavController.SwitchPage(TransferController.GetNextPage(Data));
        }

        protected override async Task<bool> OnBackActionAsync()
        {
            await TransferController.BackBtnClicked(PageID, Data);
            return true;
        }
    }
}
