/*
 * Collects the refill contact's first name, last name and phone, prefilled from the model's
 * earlier contact when there is one. Continue checks that all three are filled and the phone is
 * valid. It then writes a trimmed ContactInfo with a ten-digit phone into the shared RefillModel,
 * marks the contact step finished and lets RefillController.GetNextPage choose the next page.
 * Cancel goes home, and Back hands this page's id and the model to
 * RefillController.BackBtnClicked.
 */
using System;
using System.Linq;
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
    /// The refill's contact: first name, last name and phone.
    /// </summary>
    public class RefillContact : BasePage
    {
        readonly RefillModel Data;
        readonly TextBox firstName, lastName, phone;

        public RefillContact(RefillModel data)
        {
            Data = data;
            // A null Contact gives empty fields.
            var contact = data.Contact ?? new ContactInfo();
            TitleBar.TitleBarText = AppResources.Get(AppResources.RefillReview_ContactLabelFull);
            firstName = new TextBox { LabelText = AppResources.Get("Label_FirstName"), IsRequired = true, IsName = true, TopMargin = 0, Text = contact.nvcFirstName };
            lastName = new TextBox { LabelText = AppResources.Get("Label_LastName"), IsRequired = true, IsName = true, Text = contact.nvcLastName };
            phone = new TextBox { LabelText = AppResources.Get("Label_Phone"), IsRequired = true, IsPhoneNumber = true, KeyboardType = Keyboard.Telephone, Text = contact.vcPhone };
            var next = new Button { Text = AppResources.Get("Btn_Continue"), Style = FindStyle("ColorButton") };
            next.Clicked += Continue_Clicked;
            var cancel = new Button { Text = AppResources.Get("Btn_Cancel"), Style = FindStyle("WhiteButton") };
            cancel.Clicked += (s, e) => NavController.GoHome();
            MainContent = new ScrollView
            {
                Content = new StackLayout { Style = FindStyle("FormView"), Spacing = 10, Children = { firstName, lastName, phone, next, cancel } }
            };
        }

        async void Continue_Clicked(object sender, EventArgs e)
        {
            // Each blank or whitespace-only box adds a line of "\n - " and its label, so with
            // first name and phone blank the alert lists those two labels in that order.
            var missing = new[] { firstName, lastName, phone }.Where(box => string.IsNullOrWhiteSpace(box.Text)).Select(box => "\n - " + box.LabelText).ToList();
            if (missing.Count > 0)
            {
                await ShowAlertAsync(AppResources.Get("Title_MissingRequiredInformation"), AppResources.Get("Label_MissingRequiredInformation") + string.Concat(missing));
                return;
            }
            // Validity is checked only after all three are known to be filled.
            if (!Validator.Instance.PhoneNumber.IsValid(phone.Text))
            {
                await ShowAlertAsync(AppResources.Get("Title_InvalidPhone"), AppResources.Get("Label_InvalidPhone"));
                return;
            }
            // The server keeps ten digits, without the country code.
            string digits = Validator.Instance.PhoneNumber.Clean(phone.Text);
            // Keeps the last ten characters of the cleaned number: a cleaned 11-digit value such
            // as 15551234567 becomes 5551234567, and a 10-digit value is kept whole.
            Data.Contact = new ContactInfo { nvcFirstName = firstName.Text.Trim(), nvcLastName = lastName.Text.Trim(), vcPhone = digits.Substring(digits.Length - 10) };
            Data.IsFinishedContact = true;
            await ShowActivityIndicator(async () => NavController.SwitchPage(await RefillController.GetNextPage(Data)), null, false);
        }

        protected override async Task<bool> OnBackActionAsync()
        {
            await ShowActivityIndicator(() => RefillController.BackBtnClicked(RefillPages.Contact, Data), null, false);
            return true;
        }
    }
}
