/*
 * Shows a sign-in page that takes a username and password or offers biometric sign-in, and hands
 * every action to AccountController, passing the page it returns to NavController.SwitchPage. The
 * constructor may start a biometric login on its own. On each refresh the page changes the
 * instruction text for the vaccine-history flow, works out again whether the biometric button is
 * shown, and binds its content to itself so FingerPrintEligible reaches the XAML.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using TorvaNia.Base.Controllers;
using TorvaNia.Base.i18n;
using TorvaNia.Base.Services;
using TorvaNia.Base.Services.Diagnostics;
using TorvaNia.Configs;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorvaNia.Base.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AccountLogin : BasePage
    {
        /// <summary>
        /// Set once in the constructor and passed on only to AccountController.Login.
        /// </summary>
        bool FromSettings;

        public AccountLogin(bool fromSettings = false, bool fromProfile = false, bool fromVaccineHistory = false)
        {
            FromSettings = fromSettings;

            InitializeComponent();

            // Opening from the profile skips the automatic biometric prompt. The constructor does
            // not wait for CheckForFingerprint, so it finishes while that check is still running.
            if(AppConfigs.IsBiometricsEnabled && !fromProfile)
            {
                CheckForFingerprint();
            }
        }

        protected override void OnPageRefreshed()
        {
            base.OnPageRefreshed();
            SetupForVaccineHistory();
            SetFingerPrintButton();
            // Set after SetFingerPrintButton has started, which can still be awaiting when this
            // binding is applied.
            Content.BindingContext = this;
            TitleBar.TitleBarText = AppResources.Get("AccountLogin_Title");
        }

        private void SetupForVaccineHistory()
        {
            // Only this exact title changes the text; any other process keeps the default
            // instructions.
            if(NavController.CurrentProcess.Title == "VaccineHistory")
            {
                LoginInstructionsView.Text = AppResources.Get("AccountLogin_Instruction_Vaccine");
            }
        }

        private async void CheckForFingerprint()
        {
            if(await CrossFingerprint.Current.IsAvailableAsync(true))
            {
                // Without a non-empty username under this brand-prefixed key, no biometric login
                // is tried. SetFingerPrintButton reads the same key, so the automatic prompt and
                // the button follow the same condition.
                if(!string.IsNullOrEmpty(await SecureStorage.GetAsync(AppText.Get("BrandName") + "_torvania_username")))
                {
                    await ShowActivityIndicator(async () =>
                    {
                        NavController.SwitchPage(await AccountController.LoginWithFingerPrint());
                    });
                }
            }
        }

        /// <summary>
        /// Drives the visibility of the biometric icon and its subtitle through the binding set in
        /// OnPageRefreshed. It notifies the binding, so a value set after an await still shows.
        /// </summary>
        public bool FingerPrintEligible
        {
            get => fingerPrintEligible;
            set { fingerPrintEligible = value; OnPropertyChanged(); }
        }
        bool fingerPrintEligible;

        private async void SetFingerPrintButton()
        {
            // Cleared first, so after each refresh the button stays hidden until every check below
            // passes again.
            FingerPrintEligible = false;

            if (AppConfigs.IsBiometricsEnabled && SessionSettings.UseFingerPrint)
            {
                var isAvailable = await CrossFingerprint.Current.IsAvailableAsync(true);
                var authType = await CrossFingerprint.Current.GetAuthenticationTypeAsync();
                // The authentication type is compared by its name text. Only "Face" replaces the
                // icon text; any other type keeps the icon from the XAML.
                if (!string.IsNullOrEmpty(authType.ToString()) && authType.ToString() == "Face")
                {
                    BiometricIcon.Text = "c";
                }
                System.Console.WriteLine("Auth: " + authType.ToString());

                // The button needs the config flag, the session setting, an available sensor and a
                // stored username.
                if (isAvailable)
                {
                    if (!string.IsNullOrEmpty(await SecureStorage.GetAsync(AppText.Get("BrandName") + "_torvania_username")))
                    {
                        FingerPrintEligible = true;
                    }
                }
            }
        }


        async void Login_Clicked(object sender, EventArgs e)
        {
            // A null or empty field stops here with an alert, before analytics is logged or the
            // controller is called.
            if (string.IsNullOrEmpty(Username.Text) || string.IsNullOrEmpty(Password.Text))
            {
                await ShowAlertAsync(AppResources.Get("AccountLogin_AlertTitle"), AppResources.Get("AccountLogin_NoInfo"), null, TextAlignment.Center);
                return;
            }
            Analytics.LogInfo("Button_Login", "Login Clicked");
            await ShowActivityIndicator(async () =>
            {
                NavController.SwitchPage(await AccountController.Login(Username.Text, Password.Text, FromSettings));
            });
        }

        async void Biometric_Clicked(object sender, EventArgs e)
        {
            Analytics.LogInfo("Button_FPLogin", "Biometric login clicked");
            await ShowActivityIndicator(async () =>
            {
                NavController.SwitchPage(await AccountController.LoginWithFingerPrint());
            });
        }

        async void CreateAccount_Clicked(object sender, EventArgs e)
        {
            Analytics.LogInfo("Button_Create_Account", "Create account clicked");
            await ShowActivityIndicator(async () =>
            {
                NavController.SwitchPage(await AccountController.CreateAccountControl());
            });
        }

        void RecoverPassword_Clicked(object sender, EventArgs e)
        {
            Analytics.LogInfo("Button_Password_Recovery", "Password recover clicked");
            // The controller returns this page directly, so no activity indicator is shown.
            NavController.SwitchPage(AccountController.ShowPasswordReset());
        }

        void SynoLin_RecoverUsername_Clicked(object sender, EventArgs e)
        {
            Analytics.LogInfo("Button_Recover_Username", "Recover username clicked");
            NavController.SwitchPage(AccountController.ShowSynoLinRecoverUsername());
        }

        void SynoLin_RecoverPassword_Clicked(object sender, EventArgs e)
        {
            Analytics.LogInfo("Button_Recover_Password", "Recover password clicked");
            NavController.SwitchPage(AccountController.ShowSynoLinRecoverPassword());
        }

        protected override async Task<bool> OnBackActionAsync()
        {
            await ShowActivityIndicator(async () =>
            {
                NavController.GoHome();
                // The lambda has to be async to fit ShowActivityIndicator, and this await only
                // completes it.
                await Task.FromResult(true);
            });

            // Returning true reports the back action as handled.
            return true;
        }
    }
}
