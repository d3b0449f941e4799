/*
 * Collects the patient's first name, last name, birth date and phone for a prescription transfer,
 * prefilled from the shared TransferModel's Contact. Continue checks these in order: that all four
 * are filled, then the birth date, then the phone, and it alerts on the first failure. Only when
 * every check passes does it write the values back to Data.Contact, mark the step finished and
 * switch to the page TransferController picks. Back presses hand this step's id and the same model
 * to TransferController.
 */
using System.Threading.Tasks;
using TorvaNia.Base.Controllers;
using TorvaNia.Base.i18n;
using TorvaNia.Base.Models;
using TorvaNia.Base.Services;
using TorvaNia.Base.UIControls;
using TorvaNia.RxWebApi;
using Xamarin.Forms;

namespace TorvaNia.Base.Views
{
    /// <summary>
    /// The transfer's first step: the patient the prescription is for, kept in Data.Contact.
    /// </summary>
    public class TransferPatientInfo : BasePage
    {
        /// <summary>
        /// The id this step reports to TransferController when the back action runs.
        /// </summary>
        private TransferPages PageID = TransferPages.PatientInfo;
        readonly TransferModel Data;
        readonly TextBox firstName, lastName, birthDate, phone;

        public TransferPatientInfo(TransferModel data)
        {
            Data = data;
            TitleBar.TitleBarText = "Transfer Rx";

            var contact = data.Contact;
            firstName = Field("Label_FirstName", contact.nvcFirstName);
            firstName.IsName = true;
            lastName = Field("Label_LastName", contact.nvcLastName);
            lastName.IsName = true;
            // A default dtDOB counts as no date, so the box starts empty instead of showing
            // 01/01/0001.
            birthDate = Field("Label_Birthdate", contact.dtDOB == default ? null : contact.dtDOB.ToString("MM/dd/yyyy"));
            birthDate.IsDate = true;
            birthDate.KeyboardType = Keyboard.Numeric;
            phone = Field("Label_Phone", contact.vcPhone);
            phone.IsPhoneNumber = true;
            phone.KeyboardType = Keyboard.Telephone;

            var next = new Button { Text = AppResources.Get("Btn_Continue"), Style = FindStyle("ColorButton") };
            next.Clicked += async (s, e) => await ShowActivityIndicator(Continue);
            var cancel = new Button { Text = AppResources.Get("Btn_Cancel"), Style = FindStyle("WhiteButton") };
            cancel.Clicked += (s, e) => NavController.GoHome();

            MainContent = new ScrollView
            {
                Content = new StackLayout
                {
                    Padding = 20,
                    Spacing = 10,
                    Style = FindStyle("FormView"),
                    Children =
                    {
                        new Label { Text = AppResources.Get("Transfer_PatientInfo_Instruction"), Style = FindStyle("BaseLabel") },
                        firstName, lastName, birthDate, phone,
                        new Label { Text = AppResources.Get("Required_Fields_Label"), Style = FindStyle("RequiredLabel") },
                        next, cancel
                    }
                }
            };
        }

        /// <summary>
        /// Every field is required. The label comes from the resource key, and the initial text
        /// comes from the contact and may be null.
        /// </summary>
        static TextBox Field(string labelKey, string text)
        {
            return new TextBox { LabelText = AppResources.Get(labelKey), IsRequired = true, Text = text };
        }

        async Task Continue()
        {
            // Gets one line per blank field, so a single alert lists every gap. For example, a
            // blank last name and a blank phone give "\n - " plus each of those two labels.
            string missing = "";
            foreach (var box in new[] { firstName, lastName, birthDate, phone })
            {
                if (string.IsNullOrWhiteSpace(box.Text))
                {
                    missing += string.Format("\n - {0}", box.LabelText);
                }
            }

            // Checks stop at the first failure, so the validators only see non-blank text and
            // Data.Contact stays untouched until all checks pass.
            if (missing.Length > 0)
            {
                await ShowAlertAsync(AppResources.Get("Title_MissingRequiredInformation"), AppResources.Get("Label_MissingRequiredInformation") + missing);
            }
            else if (!Validator.Instance.Date.IsValidDateOfBirth(birthDate.Text))
            {
                await ShowAlertAsync(AppResources.Get("Label_ErrorTitle"), AppResources.Get("Label_InvalidBirthdate"));
            }
            else if (!Validator.Instance.PhoneNumber.IsValid(phone.Text))
            {
                await ShowAlertAsync(AppResources.Get("Label_ErrorTitle"), AppResources.Get("Label_InvalidPhone"));
            }
            else
            {
                Data.Contact.nvcFirstName = firstName.Text.Trim();
                Data.Contact.nvcLastName = lastName.Text.Trim();
                // Parsed only after IsValidDateOfBirth accepted the same text.
                Data.Contact.dtDOB = birthDate.Text.ToDateTime();
                // The stored phone is the validator's cleaned form, not the raw typed text.
                Data.Contact.vcPhone = Validator.Instance.PhoneNumber.Clean(phone.Text);
                // Kept when coming back to this step, so the old pharmacy's details and photo stay.
                Data.ImageTransfer = Data.ImageTransfer ?? new ImageTransfer();
                // Set before GetNextPage receives Data.
                Data.IsFinishedPatientInfo = true;
                NavController.SwitchPage(TransferController.GetNextPage(Data));
            }
        }

        /// <summary>
        /// Always reports the back action as handled after TransferController has processed it.
        /// </summary>
        protected override async Task<bool> OnBackActionAsync()
        {
            await TransferController.BackBtnClicked(PageID, Data);
            return true;
        }
    }
}
