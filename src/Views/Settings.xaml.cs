/*
 * Builds a settings page from the signed-in account and the company configuration. The constructor
 * computes its flags and labels first, then sets the page as its own BindingContext, then calls
 * InitializeComponent, and only after that touches named controls such as ReceiveSMS and
 * DisplayVersionLabel. SMS state is not kept on the page: it lives in the account's Settings
 * dictionary under "smsenabled" and "smsconfirmed". The page reads and writes that state through
 * properties, so OnAppearing and the SMS toggle handler can bring the checkbox and pending label
 * back in line with it. The remaining handlers confirm with a dialog where needed, then open
 * links, place calls or switch pages through NavController.
 */
using TorvaNia.Base.i18n;
using TorvaNia.Base.Services;
using TorvaNia.RxWebApi;
using Newtonsoft.Json;
using TorvaNia.Base.Services.Diagnostics;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TorvaNia.Configs;
using TorvaNia.Base.UIControls;
using TorvaNia.Base.Controllers;
using TorvaNia.Base.Models;
using CheckBox = TorvaNia.Base.UIControls.CheckBox;

namespace TorvaNia.Base.Views
{
    /// <summary>
    /// Displays settings such as push notification toggle. Accessed via hamburger menu in main screen
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Settings : BasePage
    {
        #region attributes

        /// <summary>
        /// Taken from AccountController.UserInfo in the constructor, and null means nobody is
        /// logged in. The SMS properties check for null before touching its Settings.
        /// </summary>
        public UserAccount Model { get; set; }
        public bool IsLoggedIn { get; set; }
        public bool NotLoggedIn { get; set; }
        /// <summary>
        /// True only when a user is logged in and the company has bRxNotifications set.
        /// </summary>
        public bool IsLoggedInRxSMS { get; set; }

        /// <summary>
        /// Set to 30 when the Rx SMS option applies and to 0 otherwise, so whatever binds to it
        /// collapses when hidden.
        /// </summary>
        public int BindingHeight { get; set; }
        public bool ContainsHipaa { get; set;}
        public bool ContainsSupportNumber { get; set; }
        public bool ContainsSupportNumberPrompt {get; set; }
        public bool ContainsFeedbackEmail { get; set; }
        public bool EnabledHealthSMS { get; set; }

        public bool IsShowChangePasswordButton { get; set; }
        public bool IsShowResetPasswordButton { get; set; }
        public bool IsShowContactUs { get; set; }
        public bool IsShowPatientPrivacyCallButton { get; set; }
        /// <summary>
        /// True when either health or Rx SMS notifications apply.
        /// </summary>
        public bool IsShowNotificationsSection { get; set; }
        public bool IsShowPrivacyPolicy { get; set; }
        public bool IsShowTerms { get; set; }
        /// <summary>
        /// Set only when the resolved privacy phone parses as a whole number. When it stays null,
        /// PatientPrivacy_Clicked shows a plain alert instead of offering a call.
        /// </summary>
        public string PatientPrivacyNumber { get; set; }
        public string SupportNumberPrompt { get; set; }
        /// <summary>
        /// Holds the token of the last Urban Airship channel found in PushHandler.PushTokens, or
        /// null if none matched.
        /// </summary>
        public string UADisplayToken { get; set;}

        //SMS
        public bool IsPending { get { return SMSEnabled && !SMSConfirmed; } }
        /// <summary>
        /// Complement of IsPending, which is true only while SMS is enabled but not yet confirmed.
        /// </summary>
        public bool IsNotPending { get { return !IsPending; } }
        /// <summary>
        /// Stored in Model.Settings as 1 or 0 and read back through SafeConvert.ToBool. A missing
        /// key, a null Model or null Settings all read as false. The setter does nothing when Model
        /// or Settings is null.
        /// </summary>
        public bool SMSEnabled
        {
            get
            {
                bool result = false;
                if (Model != null && Model.Settings != null)
                {
                    var hasSMSEnabled = Model.Settings.ContainsKey("smsenabled");
                    if (hasSMSEnabled)
                    {
                        result = SafeConvert.ToBool(Model.Settings["smsenabled"]);
                    }
                }
                return result;
            }
            set
            {
                if (Model != null && Model.Settings != null)
                {
                    Model.Settings["smsenabled"] = value ? 1 : 0;
                }
            }
        }
        /// <summary>
        /// Same storage pattern as SMSEnabled, under the "smsconfirmed" key, with the same false
        /// default and the same silent setter when no model is present.
        /// </summary>
        public bool SMSConfirmed
        {
            get
            {
                bool result = false;
                if (Model != null && Model.Settings != null)
                {
                    var hasSMSConfirmed = Model.Settings.ContainsKey("smsconfirmed");
                    if (hasSMSConfirmed)
                    {
                        result = SafeConvert.ToBool(Model.Settings["smsconfirmed"]);
                    }
                }

                return result;
            }
            set
            {
                if (Model != null && Model.Settings != null)
                {
                    Model.Settings["smsconfirmed"] = value ? 1 : 0;
                }
            }
        }

        /// <summary>
        /// Counts taps on the version label for the hidden support screen. It is reset to 0 in the
        /// constructor and is not saved between visits.
        /// </summary>
        int TapsOnVersion { get; set; }

        public String PatientPrivacyLabel {
            get {
                String returnLabel = "Patient Privacy";
                // AppText.Get returns the key itself when no text exists for it. In that case the
                // label stays "Patient Privacy"; otherwise the looked-up text replaces it.
                if (AppText.Get("Settings_PatientPrivacyLabel") != "Settings_PatientPrivacyLabel")
                {
                    returnLabel = AppText.Get("Settings_PatientPrivacyLabel");
                }
                return returnLabel;
            }
        }

        /// <summary>
        /// Filled by SetupPatientPrivacy and shown as the body of the revoke-permissions dialog.
        /// </summary>
        public string PatientPrivacyMessage { get; set; }
        #endregion

        #region init

        /// <summary>
        /// Order matters here: flags first, then BindingContext, then InitializeComponent, then
        /// named controls. Those controls do not exist until InitializeComponent has run.
        /// </summary>
        public Settings()
        {
            Model = AccountController.UserInfo;
            IsLoggedIn = Model != null;

            NotLoggedIn = !IsLoggedIn;
            IsLoggedInRxSMS = IsLoggedIn && HomeController.CompanyInfo.bRxNotifications;
            ContainsHipaa = !string.IsNullOrEmpty(HomeController.CompanyInfo.hipaaUrl);
            ContainsSupportNumber = !string.IsNullOrEmpty(HomeController.CompanyInfo.supportNumber);
            ContainsFeedbackEmail = !string.IsNullOrEmpty(HomeController.CompanyInfo.feedbackEmail);
            ContainsSupportNumberPrompt = !string.IsNullOrEmpty(HomeController.CompanyInfo.supportNumberPrompt);

            EnabledHealthSMS = HomeController.CompanyInfo.bHealthNotifications;
            IsShowNotificationsSection = EnabledHealthSMS || IsLoggedInRxSMS;
            IsShowContactUs = ContainsSupportNumber || ContainsFeedbackEmail;
            SupportNumberPrompt = HomeController.CompanyInfo.supportNumberPrompt;
            
            // Cleared before SetupPatientPrivacy runs, which turns it on when a support or store
            // phone is found.
            IsShowPatientPrivacyCallButton = false;
            IsShowPrivacyPolicy = !string.IsNullOrEmpty(HomeController.CompanyInfo.nvcPrivacyPolicyURL);
            IsShowTerms = !string.IsNullOrEmpty(HomeController.CompanyInfo.nvcTermsOfServiceURL);

            // Populate Patient Privacy message cell UI
            SetupPatientPrivacy();

            // The special patient profile hides both the logged-in and the logged-out states.
            // Because this runs before the password-button choice below, neither password button
            // shows. IsLoggedInRxSMS was already computed from the real login state and stays as
            // it was.
            if (AppConfigs.IsSpecialPatientProfile)
            {
                IsLoggedIn = false;
                NotLoggedIn = false;
            }

            if(AppConfigs.IsSynoLin)
            {
                // SynoLin builds offer change password. All others offer reset password, and only
                // when logged in.
                IsShowChangePasswordButton = IsLoggedIn;
                IsShowResetPasswordButton = false;
            }
            else
            {
                IsShowChangePasswordButton = false;
                IsShowResetPasswordButton = IsLoggedIn;
            }

            // The token is refreshed before the scan below, so the scan sees the latest channel.
            if (AppConfigs.EnableUrbanAirship)
            {
                // pull from Urban Airship
                PushHandler.RefreshUrbanAirshipToken(); 
            }

            // Each Urban Airship channel token overwrites UADisplayToken, so with several matches
            // the last one in the list is shown.
            foreach (PushToken pt in PushHandler.PushTokens)
            {
                if (pt.vcPlatform == "UAChannel_android" || pt.vcPlatform == "UAChannel_iOS")
                {
                    SetupUATokenDisplay(pt);
                }
            }


            BindingHeight = IsLoggedInRxSMS ? 30 : 0;

            // Set before InitializeComponent so that bindings created from the XAML resolve
            // against the values computed above.
            BindingContext = this;

            InitializeComponent();

            TitleBar.TitleBarText = "Settings";

            // Hide fingerprint if not enabled
            if (!AppConfigs.IsBiometricsEnabled || AppConfigs.IsSpecialPatientProfile)
            {
                // All three biometric elements are hidden together, so the section leaves no stray
                // label or divider behind.
                BiometricLabel.IsVisible = false;
                FingerprintView.IsVisible = false;
                BiometricDivider.IsVisible = false;
            }

            //Now that it is all bound, make the updates 
            ReceivePush.Checked = PushHandler.PushNotificationsEnabled;
            // Read from Model.Settings through SMSEnabled, so the box is unchecked when no account
            // is loaded.
            ReceiveSMS.Checked = SMSEnabled;
            EnableFingerprint.Checked = SessionSettings.UseFingerPrint;

            TapsOnVersion = 0;

            // The version label gets a tap recognizer in code rather than a handler in markup;
            // each tap runs Version_Clicked.
            var gestureRecognizer = new TapGestureRecognizer();
            DisplayVersionLabel.GestureRecognizers.Add(gestureRecognizer);
            gestureRecognizer.Tapped += Version_Clicked;
        }

        protected void SetupUATokenDisplay(PushToken pt)
        {
            UADisplayToken = pt.vcToken; 
        }

        /// <summary>
        /// Finds a phone number in order of preference: the company's supportNumberRaw, then the
        /// "selectStore" pharmacy saved in the application properties, then the "." placeholder.
        /// The placeholder fails the number parse below, so no call number is set.
        /// </summary>
        protected void SetupPatientPrivacy()
        {
            // Determine phone to use for patient privacy call in button (if and when applicable
            // Default patient privacy message to call support (in case we don't have a phone number set up
            string privacySupportPhone = ".";
            if (!string.IsNullOrEmpty(HomeController.CompanyInfo.supportNumberRaw))
            {
                privacySupportPhone = HomeController.CompanyInfo.supportNumberRaw;
                IsShowPatientPrivacyCallButton = true;
            }
            else if (Application.Current.Properties.ContainsKey("selectStore"))
            {
                // The saved store is JSON text and is deserialized into CompanyStore only to read
                // vcPharmacyPhone.
                string serializedPharmacyData = Application.Current.Properties["selectStore"].ToString();
                CompanyStore companyStoreData = JsonConvert.DeserializeObject<CompanyStore>(serializedPharmacyData);
                privacySupportPhone = companyStoreData.vcPharmacyPhone;
                IsShowPatientPrivacyCallButton = true;
            }

            // Defaults to "." so the message still ends as a sentence when no usable number was
            // found.
            string phoneFormatted = ".";
            long parsedPhoneSupport;

            // long.TryParse accepts only plain digits, with no dashes, spaces or parentheses. A
            // found number that fails to parse still leaves the call button flag on but gives no
            // PatientPrivacyNumber.
            if (!string.IsNullOrEmpty(privacySupportPhone) && long.TryParse(privacySupportPhone, out parsedPhoneSupport))
            {
                PatientPrivacyNumber = privacySupportPhone;
                // An 11-digit value such as 18005551234 gives " at 1 (800) 555-1234". A 10-digit
                // value such as 8005551234 gives " at (800) 555-1234". Any other length keeps the
                // number for calling but leaves the text ending in ".".
                if (privacySupportPhone.Length == 11)
                {
                    phoneFormatted = " at " + string.Format("{0:# (###) ###-####}", parsedPhoneSupport);
                }
                else if (privacySupportPhone.Length == 10)
                {
                    phoneFormatted = " at " + string.Format("{0:(###) ###-####}", parsedPhoneSupport);
                }
            }

#region patientPrivacyEntry
            /*Some text is too long (and keeps changing) so this as it will be easier to manage*/
            PatientPrivacyMessage = "The mobile and web applications offer the ability to create an account and access prescription history. Additionally, users can create access to family member history. " +
                                    "This requires the family member to explicitly authorize access by providing a PIN for the primary user to unlock records." +
                                    " Primary users may add and delete family accounts when logged in to the primary account. Family members that previously authorized a primary user access to their records" +
                                    " may revoke that access by calling the pharmacy. Family members added as minors automatically have their access revoked on their 18th birthday." +
                                    " For more information or to request that authorization be revoked, call the pharmacy" + phoneFormatted;
#endregion 
        }

        #endregion
        
        #region ui actions

        /// <summary>
        /// Returns home under the activity indicator and reports the back action as handled by
        /// returning true.
        /// </summary>
        protected override async Task<bool> OnBackActionAsync()
        {
            await ShowActivityIndicator(async () =>
            {
                NavController.GoHome();
                await Task.FromResult(true);
            });

            return true;
        }

        /// <summary>
        /// The checkbox is written straight into PushHandler, with no confirmation or model update
        /// on this page.
        /// </summary>
        void OnPush_ValueChanged(object source, EventArgs args)
        {
            CheckBox checkbox = (CheckBox)source;
            PushHandler.PushNotificationsEnabled = checkbox.Checked;
        }

        /// <summary>
        /// Turning biometrics off also clears the saved username and password. Their keys combine
        /// the BrandName text with a fixed suffix, and each entry is removed only if it is present.
        /// </summary>
        async void OnFingerprint_ValueChanged(object source, EventArgs args)
        {
            CheckBox checkbox = (CheckBox)source;
            SessionSettings.UseFingerPrint = checkbox.Checked;

            // Prompt to remove previously stored username and password for this Rx service
            if (!checkbox.Checked)
            {
                string storedUsernameKey = string.Format("{0}_torvania_username", AppText.Get("BrandName"));
                string storedUsername = await SecureStorage.GetAsync(storedUsernameKey);
                if (!String.IsNullOrEmpty(storedUsername))
                {
                    SecureStorage.Remove(storedUsernameKey);
                }
                string storedPasswordKey = string.Format("{0}_torvania_pw", AppText.Get("BrandName"));
                string storedPassword = await SecureStorage.GetAsync(storedPasswordKey);
                if (!String.IsNullOrEmpty(storedPassword))
                {
                    SecureStorage.Remove(storedPasswordKey);
                }

                // Written false again after the awaits that read secure storage.
                SessionSettings.UseFingerPrint = false;
            }
        }

        //Refresh to show SMS Status change
        protected override void OnAppearing()
        {
            // Reads the state back from Model.Settings, so changes made while another page was
            // shown, such as an SMS link set up there, appear on return.
            ReceiveSMS.Checked = SMSEnabled;
            SMSPendingLabel.IsVisible = IsPending;
            base.OnAppearing(); //Keep whatever the base is doing

        }

        /// <summary>
        /// Checking the box only starts the SMS link through SettingsController; the model is not
        /// changed here. Unchecking asks for confirmation and then calls the server. In every path
        /// the checkbox is reset from SMSEnabled at the end, so it reverts unless the stored state
        /// actually changed.
        /// </summary>
        async void OnSMS_ValueChanged(object source, EventArgs args)
        {
            CheckBox checkbox = (CheckBox)source;
            bool newValue = checkbox.Checked;

            if (newValue)
            {
                // try to set up SMSes
                SettingsController.InitSMSLink();
            }
            else
            {
                // Cancelling the dialog skips the server call and falls through to reset the
                // checkbox to the stored value.
                bool result = await ShowDialog(AppResources.Get("Settings_SMS_Optout_Title"), AppResources.Get("Settings_SMS_Optout_Text"),
                    AppResources.Get("Btn_Confirm"), AppResources.Get("Btn_Cancel"));

                if (result)
                {
                    await ShowActivityIndicator(async () =>
                    {
                        //Set to false;
                        var response = await SettingsController.DisableSMSLink(Model.idUserToken, Model.Phone);

                        // Error code -122 is treated as an expired session: the user is told,
                        // logged out, and moved to the page that Logout returns.
                        if (response.errorCode == -122)
                        {
                            //Kick out
                            await ShowAlertAsync("Session timed out.", "Please log back in.");
                            NavController.SwitchPage(AccountController.Logout(), true, NavType.Settings);
                        }
                        else if (response.error)
                        {
                            // Other errors are thrown as a UserException from inside the
                            // ShowActivityIndicator callback, with the SMS alert title and the
                            // server message.
                            throw new UserException(AppResources.Get("Settings_SMSAlert"), response.errorMessage);
                        }
                        else
                        {
                            //Show the message, if there
                            if (response.success && !string.IsNullOrEmpty(response.errorMessage))
                            {
                                await ShowAlertAsync(AppResources.Get("Settings_SMSAlert"), response.errorMessage);
                            }

                            // newValue is false on this path, so SMS is stored as off and any
                            // confirmation is cleared. The page then stops counting as pending.
                            SMSEnabled = newValue;
                            SMSConfirmed = false;
                        }
                        
                    }, AppResources.Get("Settings_SMSAlert"), true);
                }
            }

            //Update
            SMSPendingLabel.IsVisible = IsPending;
            // Brings the checkbox back in line with the stored state after every path above,
            // including cancel and error.
            checkbox.Checked = SMSEnabled;
        }

        void Feedback_Clicked(object sender, EventArgs e)
        {
           // Hands off to MiscUtils to compose the feedback email.
           TorvaNia.Base.Services.MiscUtils.LeaveFeedbackEmail();
        }

        async void Login_Clicked(object sender, EventArgs e)
        {
            // AccountController.Validate decides which page to show, and this page is named as the
            // one to return to.
            var page = await AccountController.Validate(true);
            NavController.SwitchPage(page, false, NavType.Settings);
        }

        void SynoLin_ChangePassword_Clicked(object sender, System.EventArgs e)
        {
            // Track the button click
            Analytics.LogInfo("Button_Change_Password", "Change password clicked");

            // Logs the click before navigating, so the event is recorded even if navigation fails.
            var page = AccountController.ShowSynoLinChangePassword(true);
            NavController.SwitchPage(page, true, NavType.Settings);
        }

        void ResetPassword_Clicked(object sender, System.EventArgs e)
        {
            // Track the button click
            Analytics.LogInfo("Button_Reset_Password", "Reset password clicked");

            // Same logging-then-navigate pattern as the change-password handler, using the reset
            // flow.
            PasswordRecovery page = AccountController.ShowPasswordReset();
            NavController.SwitchPage(page, true, NavType.Settings);
        }

        async void Privacy_Clicked(object sender, System.EventArgs e)
        {
            // The URL is checked again at click time, and the user must confirm leaving the app
            // before it opens.
            if (!string.IsNullOrEmpty(HomeController.CompanyInfo.nvcPrivacyPolicyURL))
            {
                string titleText = AppResources.Get("Privacy_AlertTitle");
                string bodyText = AppResources.Get("Privacy_AlertDialogue");
                bool results = await ShowDialog(titleText, bodyText, AppResources.Get("Website_Alert_Yes"), AppResources.Get("Website_Alert_No"));
                if (results)
                {
                    NavController.OpenURL(HomeController.CompanyInfo.nvcPrivacyPolicyURL);
                }
            }
        }

        async void HIPAA_Clicked(object sender, System.EventArgs e)
        {
            // Same confirm-then-open pattern as the privacy policy, using the HIPAA URL.
            if (!string.IsNullOrEmpty(HomeController.CompanyInfo.hipaaUrl))
            {
                string titleText = AppResources.Get("HIPAA_AlertTitle");
                string bodyText = AppResources.Get("HIPAA_AlertDialogue");
                bool results = await ShowDialog(titleText, bodyText, AppResources.Get("Website_Alert_Yes"), AppResources.Get("Website_Alert_No"));
                if (results)
                {
                    NavController.OpenURL(HomeController.CompanyInfo.hipaaUrl);
                }
            }
        }

        async void Terms_Clicked(object sender, System.EventArgs e)
        {
            // Same confirm-then-open pattern, using the terms-of-service URL.
            if (!string.IsNullOrEmpty(HomeController.CompanyInfo.nvcTermsOfServiceURL))
            {
                string titleText = AppResources.Get("AccountTOS_AlertTitle");
                string bodyText = AppResources.Get("AccountTOS_AlertDialogue");
                bool results = await ShowDialog(titleText, bodyText, AppResources.Get("Website_Alert_Yes"), AppResources.Get("Website_Alert_No"));
                if (results)
                {
                    NavController.OpenURL(HomeController.CompanyInfo.nvcTermsOfServiceURL);
                }
            }
        }

        void CallSupport_Clicked(object sender, System.EventArgs e)
        {
            // Dials the display supportNumber, not the supportNumberRaw value used for the privacy
            // call.
            MiscUtils.MakePhoneCall(HomeController.CompanyInfo.supportNumber);
        }

        async void PatientPrivacy_Clicked(object sender, System.EventArgs e)
        {
            // With a parsed number the dialog offers a call to it. Without one, the else branch
            // shows the same message with only an Ok button.
            if (!string.IsNullOrEmpty(PatientPrivacyNumber))
            {
                string titleText = "Revoke Account Permissions";
                string bodyText = PatientPrivacyMessage;

                bool results = await ShowDialog(titleText, bodyText, "Call", "Cancel");
                if (results)
                {
                    MiscUtils.MakePhoneCall(PatientPrivacyNumber);
                }
            }
            else
            {
                string titleText = "Revoke Account Permissions";
                string bodyText = PatientPrivacyMessage;
                await ShowAlert(titleText, bodyText, "Ok");
            }
        }

        /// <summary>
        /// Taps 1 to 4 do nothing visible. Taps 5 to 9 show the count next to the version, for
        /// example "…, Taps: 7". From the tenth tap on, each tap opens DebugScreen, because the
        /// counter is never reset while the page lives.
        /// </summary>
        async void Version_Clicked(object sender, EventArgs e)
        {
            TapsOnVersion++;
            // This is for customer support
            if (TapsOnVersion >= 10)
            {
                var debug = new DebugScreen();
                NavController.SwitchPage(debug, true, NavType.Settings);
            }
            else if (TapsOnVersion >= 5) {
                DisplayVersionLabel.Text = new AppText().DisplayVersion + ", Taps: " + TapsOnVersion;
            }
        }

        async void DeleteAccount_Clicked(object sender, System.EventArgs e)
        {
            // Nothing is sent unless the user confirms this dialog.
            bool results = await ShowDialog(AppResources.Get("Settings_DeleteAccount_AlertTitle"), AppResources.Get("Settings_DeleteAccount_AlertDialogue"),
                AppResources.Get("Btn_Yes"), AppResources.Get("Btn_No"));

            if (results)
            {
                // The token comes from AccountController.UserInfo directly rather than from Model.
                var request = new DeleteAccountInfo
                {
                    idUserToken = AccountController.UserInfo.idUserToken
                };

                var response = await AccountController.DeleteAccount(request);

                if (!response.success)
                {
                    await ShowAlert("Error", response.errorMessage);
                }
                else
                {
                    // A server message replaces the default success text when present. The user is
                    // then logged out and moved to the page that Logout returns.
                    await ShowAlert("Account Deleted", !string.IsNullOrEmpty(response.errorMessage) ? response.errorMessage : AppResources.Get("Settings_DeleteAccount_AlertSuccess"));
                    NavController.SwitchPage(AccountController.Logout(), true, NavType.Settings);
                }

            }
        }
        #endregion

    }
}
