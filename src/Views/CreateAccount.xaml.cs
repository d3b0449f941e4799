/*
 * Collects account details into a shared CreateAccountModel, checks them and hands the model to
 * AccountController to get the next page. Each refresh sets the title, blanks an unset birthdate,
 * recomputes HasStore and picks the password instructions to show. Store selection sends the same
 * model instance to the store locator, so entered values travel with it through navigation. Cancel
 * and the back action both go to the page returned by AccountController.Validate(false).
 */
using System;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using TorvaNia.Base.Controllers;
using TorvaNia.Base.i18n;
using TorvaNia.Base.Models;
using TorvaNia.Base.Services;

using TorvaNia.Configs;

namespace TorvaNia.Base.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateAccount : BasePage
    {
        public double LabelWidth
        {
            get { return 100 /* App Dependent */; }
        }

        public bool ShowSelectStoreButton { get; set; }
        public bool ShowStoreInfo { get; set; }
        public bool HasStore { get; set; }

        public CreateAccountModel Data { get; set; }

        public CreateAccount(CreateAccountModel data)
        {
            this.Data = data;

            // The page itself is the binding source, so XAML bindings read LabelWidth, the
            // Show/Has flags and Data from here.
            base.Content.BindingContext = this;

            InitializeComponent();
        }

        protected override void OnPageRefreshed()
        {
            base.OnPageRefreshed();

            TitleBar.TitleBarText = AppResources.Get("CreateAccount_Title");

            // DateTime.MinValue means no birthdate was entered, so the field is blanked instead of
            // showing that default date.
            if(Data.Dob == DateTime.MinValue)
            {
                Dob.Text = string.Empty;
            }

            // Recomputed from the model on every refresh rather than stored once.
            this.HasStore = Data.SelectedStore != null;

            string passwordRestrictions = HomeController.CompanyInfo.passwordRequirements;
            // Text supplied by the company info takes priority, and only a null or empty value
            // falls back to one of two resource strings chosen by AppConfigs.IsSynoLin.
            if (string.IsNullOrEmpty(passwordRestrictions))
            {
                if(AppConfigs.IsSynoLin)
                {
                    passwordRestrictions = AppResources.Get("CreateAccount_PasswordRestrictions_SynoLin");
                }
                else
                {
                    passwordRestrictions = AppResources.Get("CreateAccount_PasswordRestrictions_PRILALIO");
                }                
            }
            PasswordInstructions.Text = passwordRestrictions;
        }

        private async  void ViewTerms_Clicked(object sender, EventArgs e)
        {
           
            // With no terms URL set, the button does nothing and no dialog appears.
            if(!String.IsNullOrEmpty(HomeController.CompanyInfo.nvcTermsOfServiceURL))
            {
                string alertTitle = AppResources.Get("AccountTOS_AlertTitle");
                string alertBody = AppResources.Get("AccountTOS_AlertDialogue");
                bool openURL = await ShowDialog(
                    alertTitle,
                    alertBody,
                    AppResources.Get("Website_Alert_Yes"),
                    AppResources.Get("Website_Alert_No"));
                if (openURL)
                {
                    NavController.OpenURL(HomeController.CompanyInfo.nvcTermsOfServiceURL);
                }
            }
        }

        /// <summary>
        /// The getter builds a new Command on each read. Passing Data as ProcessModel gives the
        /// store locator the same model instance this page edits.
        /// </summary>
        public Command StoreClicked
        {
            get
            {
                return new Command(
                    () =>
                    {
                        StoreLocatorModel storeData = new StoreLocatorModel();
                        storeData.Process = MainProcesses.Patient;
                        storeData.ProcessModel = Data;
                        NavController.SwitchPage(StoreLocatorController.ShowStoreSearch(storeData), true, PagePushAnimationType.FromRight);
                    });                
            }
        }

        private async void Create_Clicked(object sender, EventArgs e)
        {
            await ShowActivityIndicator(async () =>
            {
                // The birthdate is checked before terms acceptance, and each failure returns
                // early, so the model stays unchanged unless both checks pass.
                if (!Validator.Instance.Date.IsValidDateOfBirth(Dob.Text))
                {
                    await this.ShowAlertAsync(AppResources.Get("CreateAccount_AlertTitle"), AppResources.Get("Label_InvalidBirthdate"));
                    return;
                }

                if(!this.Data.IsAcceptedTOS)
                {
                    await this.ShowAlertAsync(AppResources.Get("CreateAccount_AlertTitle"), AppResources.Get("AccountTOS_CheckboxAlert"));
                    return;
                }

                // Dob is written only after the text has passed IsValidDateOfBirth, so the
                // conversion works on validated input.
                Data.Dob = SafeConvert.ToDateTime(Dob.Text);
                Data.IsEnteredInfo = true;

                NavController.SwitchPage(await AccountController.CreateAccountControl(Data), true, PagePushAnimationType.FromRight);
            },
            AppResources.Get("CreateAccount_AlertTitle"));
        }

        private async void Cancel_Clicked(object sender, EventArgs e)
        {
            await ShowActivityIndicator(async () =>
            {
                NavController.SwitchPage(await AccountController.Validate(false), false, PagePushAnimationType.FromRight);
            });
        }
        /// <summary>
        /// Navigates the same way as Cancel_Clicked, then returns true after the navigation has
        /// been awaited.
        /// </summary>
        protected override async Task<bool> OnBackActionAsync()
        {
            await ShowActivityIndicator(async () =>
            {
                NavController.SwitchPage(await AccountController.Validate(false), false, PagePushAnimationType.FromRight);
            });

            return true;

        }

        private void OnTermsCheckbox_ValueChanged(object source, EventArgs args)
        {
            // The direct cast throws InvalidCastException if this handler is attached to anything
            // other than a UIControls.CheckBox.
            var checkBox = (UIControls.CheckBox)source;
            this.Data.IsAcceptedTOS = checkBox.Checked;
        }
    }
}
