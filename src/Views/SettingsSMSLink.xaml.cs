/*
 * A Xamarin.Forms page that lets the signed-in user register a phone number for SMS, binding its
 * UI to itself and keeping SMS flags in the account's Settings dictionary. Continue validates the
 * phone field, cleans and checks the number, then calls SettingsController.SetupSMSLink; on
 * success it marks SMS enabled but unconfirmed and switches to the Settings page. Back and Cancel
 * both hand control to SettingsController.BackBtnClicked. The terms and privacy buttons ask the
 * user before opening the company's URLs.
 */
using TorvaNia.Base.Controllers;
using TorvaNia.Base.i18n;
using TorvaNia.Base.Models;
using TorvaNia.Base.Services;
using TorvaNia.Base.UIControls;
using TorvaNia.RxWebApi;
using System;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorvaNia.Base.Views
{
    public partial class SettingsSMSLink : BasePage {

        public UserAccount Model {
            get; 
            set;
        }

        /// <summary>
        /// Reads the "smsenabled" setting as a bool, giving false when Model, Settings or the key
        /// is absent; the setter stores 1 or 0 and does nothing when Model or Settings is null.
        /// </summary>
        public bool SMSEnabled {
            get {
                if(Model != null && Model.Settings != null)
                {
                    if(Model.Settings.ContainsKey("smsenabled"))
                    {
                        return Model.Settings["smsenabled"].ToBool();
                    }
                }
                return false;
            }
            set
            {
                if(Model != null && Model.Settings != null)
                    Model.Settings["smsenabled"] = (value ? 1:0);
            }
        }

        /// <summary>
        /// Same pattern as SMSEnabled, for the "smsconfirmed" key.
        /// </summary>
        public bool SMSConfirmed {
            get {
                if(Model != null && Model.Settings != null)
                {                
                    if(Model.Settings.ContainsKey("smsconfirmed"))
                    {
                        return Model.Settings["smsconfirmed"].ToBool();
                    }
                }
            return false;
            }
            set
            {
                if(Model != null && Model.Settings != null)
                Model.Settings["smsconfirmed"] = (value ? 1:0);
            }
        }

        public SettingsSMSLink ()
		{
			// Model is assigned before BindingContext and InitializeComponent so that bindings
			// evaluated while loading the XAML already see the current user.
			Model = AccountController.UserInfo;

			// Allow binding from UI to this class
			BindingContext = this;

			InitializeComponent ();

			TitleBar.TitleBarText = "SMS";

		}

        protected override async Task<bool> OnBackActionAsync()
        {
            await ShowActivityIndicator(async () =>
            {
                await SettingsController.BackBtnClicked(SettingsPages.SMSLink);
            }, show: false);
            return true;
        }

        async void OnContinue_Clicked(object source, EventArgs args)
        {
            await ShowActivityIndicator(async () =>
            {
                String resp = GetMissingItems();

                // GetMissingItems returns the bare heading label when nothing is missing, so equal
                // lengths mean no lines were appended; for example, an empty phone box adds "\n -
                // " plus the field label, making the string longer and sending control to the
                // alert branch.
                if(resp.Length == AppResources.Get("Label_MissingRequiredInformation").Length)
                {
                    // The cleaned number, not the raw text, is both validated and sent to the
                    // server.
                    string phone = Validator.Instance.PhoneNumber.Clean(SMSPhoneTextBox.Text);

                    if (!Validator.Instance.PhoneNumber.IsValid(phone))
                    {
                        await ShowAlertAsync(AppResources.Get("Settings_SMSAlert"), AppResources.Get("Label_InvalidPhone"));
                    }
                    else
                    {
                        var response = await SettingsController.SetupSMSLink(Model.idUserToken, phone);

                        // Error code -122 is treated as an expired session: the user is alerted,
                        // logged out, and shown the page that Logout returns.
                        if (response.errorCode == -122)
                        {
                            await ShowAlertAsync("Session timed out.", "Please log back in.");
                            NavController.SwitchPage(AccountController.Logout(true), true, PagePushAnimationType.FromRight);
                        }
                        else if (response.error)
                        {
                            // Any other error is raised as a UserException carrying the server's
                            // message under the SMS alert title.
                            throw new UserException(AppResources.Get("Settings_SMSAlert"), response.errorMessage);
                        }
                        else
                        {
                            // A successful response may still carry text in errorMessage, which is
                            // shown as an alert before the flags are updated.
                            if(response.success && !string.IsNullOrEmpty(response.errorMessage))
                            {
                                await ShowAlertAsync(AppResources.Get("Settings_SMSAlert"), response.errorMessage);
                            }
                            // SMS is marked enabled but unconfirmed, and both values are written
                            // into Model.Settings.
                            SMSEnabled = true;
                            SMSConfirmed = false;
                            NavController.SwitchPage(new Settings(), true, PagePushAnimationType.FromRight);
                        }
                    }
                }
                else
                {
                    await ShowAlertAsync(AppResources.Get("Settings_SMSAlert"), resp);
                }
            }, title: AppResources.Get("Settings_SMSAlert"));                      
        }

        async void OnCancel_Clicked(object source, EventArgs args)
        {
            await SettingsController.BackBtnClicked(SettingsPages.SMSLink);            
        }

        async void ViewTerms_Clicked(object sender, EventArgs e)
        {
            // With no terms URL the button does nothing; otherwise the URL opens only if the user
            // answers yes.
            if (!String.IsNullOrEmpty(HomeController.CompanyInfo.nvcTermsOfServiceURL))
            {
                var title = AppResources.Get("AccountTOS_AlertTitle");
                var message = AppResources.Get("AccountTOS_AlertDialogue");
                var answer = await ShowDialog(title, message, AppResources.Get("Website_Alert_Yes"), AppResources.Get("Website_Alert_No"));

                if (answer)
                {
                    NavController.OpenURL(HomeController.CompanyInfo.nvcTermsOfServiceURL);
                }
            }
        }

        async void ViewPrivacy_Clicked(object sender, EventArgs e)
        {
            if (!String.IsNullOrEmpty(HomeController.CompanyInfo.nvcPrivacyPolicyURL))
            {
                var title = AppResources.Get("Privacy_AlertTitle");
                var message = AppResources.Get("Privacy_AlertDialogue");
                var answer = await ShowDialog(title, message, AppResources.Get("Website_Alert_Yes"), AppResources.Get("Website_Alert_No"));

                if (answer)
                {
                    NavController.OpenURL(HomeController.CompanyInfo.nvcPrivacyPolicyURL);
                }
            }
        }

        String GetMissingItems()
        {
            // Starts from the heading label and appends one line for each missing field; only the
            // phone box is checked.
            var response = AppResources.Get("Label_MissingRequiredInformation");
            
            if(String.IsNullOrEmpty(SMSPhoneTextBox.Text))
            {
                response += String.Format("\n - {0}", SMSPhoneTextBox.LabelText);
            }
            return response;
        }

    }
}
