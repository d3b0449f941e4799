/*
 * A debug page for switching the app's API environment and proxy flag at run time, and for
 * triggering test crashes. Each environment button asks for confirmation. It then writes the
 * chosen level to both the RxWebApi WebApi class and AppConfigs, calls UpdateUrls on the shared
 * IWebApi service and shows the new URL. The proxy checkbox is seeded from the "UseProxy" app
 * property, saves to it, and is followed by the same URL refresh. Back navigation is handed to
 * SettingsController.
 */
using System;
using System.Threading.Tasks;
using TorvaNia.Base.Controllers;
using TorvaNia.Configs;
using TorvaNia.RxWebApi;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorvaNia.Base.Views
{
	public partial class DebugScreen : BasePage
	{
        /// <summary>
        /// Set once in the constructor, before BindingContext is assigned. It raises no change
        /// notice, so later switches update the ActiveAPIUrl label directly instead.
        /// </summary>
        public string ActiveAPI { get; set; }

        /// <summary>
        /// Resolved once through DependencyService and shared by every instance of this page; each
        /// environment or proxy change ends with UpdateUrls on it.
        /// </summary>
        static IWebApi WebApi = DependencyService.Get<IWebApi>();
		public DebugScreen()
		{
            // Runs before BindingContext and InitializeComponent, so ActiveAPI already holds a URL
            // when the page binds to itself.
            SetupAPILabel();

            BindingContext = this;
            
            InitializeComponent();

            TitleBar.TitleBarText = "API Debug";
            // Reads the same stored flag that OnUseProxy_ValueChanged writes, so the checkbox
            // reflects the last saved choice.
            UseProxyCheckbox.Checked = Services.MiscUtils.GetAppBoolProperty("UseProxy");
		}

        protected void SetupAPILabel()
        {
            // Any level other than the three listed falls back to the production URL.
            switch (AppConfigs.ProductionLevel)
            {
                case ApiProductionLevel.Production:
                    ActiveAPI = AppConfigs.ProductionUrl;
                    break;
                case ApiProductionLevel.Staging:
                    ActiveAPI = AppConfigs.StagingUrl;
                    break;
                case ApiProductionLevel.Debug:
                    ActiveAPI = AppConfigs.DebugUrl;
                    break;
                default:
                    ActiveAPI = AppConfigs.ProductionUrl;
                    break;
            }
        }
        // Sometimes this page will be on the main NavigationPage, not the Main XamlPage flex area needed
        // the SettingsController will override this behavior and keep us where we belong
        protected override async Task<bool> OnBackActionAsync()
        {
            // Shows the activity indicator while SettingsController handles the back button for
            // the SMSLink settings page, then returns true.
            await ShowActivityIndicator(async () => await SettingsController.BackBtnClicked(SettingsPages.SMSLink), null, false);
            return true;
        }

        async void Production_Clicked(System.Object sender, System.EventArgs e)
        {
            var choice = await ShowDialog("Update API", "Confirm you want to use the Production API", "Change", "Cancel", TextAlignment.Center);
            // Cancel leaves the level, the URLs and the label untouched.
            if (choice)
            {
                ApiProductionLevel result = ApiProductionLevel.Production;
                // The level is written to WebApi and AppConfigs before UpdateUrls is called; the
                // Staging and Debug handlers keep the same order.
                TorvaNia.RxWebApi.WebApi.ProductionLevel = result;
                AppConfigs.ProductionLevel = result;
                WebApi.UpdateUrls();

                ActiveAPIUrl.Text = AppConfigs.ProductionUrl;
            }
        }

        async void Staging_Clicked(System.Object sender, System.EventArgs e)
        {
            var choice = await ShowDialog("Update API", "Confirm you want to use the Staging API", "Change", "Cancel", TextAlignment.Center);
            if (choice)
            {
                ApiProductionLevel result = ApiProductionLevel.Staging;
                TorvaNia.RxWebApi.WebApi.ProductionLevel = result;
                AppConfigs.ProductionLevel = result;
                WebApi.UpdateUrls();

                ActiveAPIUrl.Text = AppConfigs.StagingUrl;
            }
        }

        async void Debug_Clicked(System.Object sender, System.EventArgs e)
        {
            var choice = await ShowDialog("Update API", "Confirm you want to use the Debug API", "Change", "Cancel", TextAlignment.Center);
            if (choice)
            {
                ApiProductionLevel result = ApiProductionLevel.Debug;
                TorvaNia.RxWebApi.WebApi.ProductionLevel = result;
                AppConfigs.ProductionLevel = result;
                WebApi.UpdateUrls();
                ActiveAPIUrl.Text = TorvaNia.Configs.AppConfigs.DebugUrl;
            }
        }

        async void Crash_Clicked(System.Object sender, System.EventArgs e)
        {
            // How to test in code: https://firebase.google.com/docs/crashlytics/test-implementation?platform=android#java_1
            var random = new Random();
            // Next(4) returns 0 to 3. A 1 picks test 1 and a 2 picks test 2, while both 0 and 3
            // fall to the divide-by-zero test, so that one comes up about half the time.
            var num = random.Next(4);
            if (num == 1)
            {
                var choice = await ShowDialog("Crash Test", "Test 1: Crashlytics built-in crash test", "Crash", "Cancel", TextAlignment.Center);
                if (choice)
                {
                    // Thrown from an async void handler, so nothing in this page catches it and it
                    // surfaces as an unhandled exception.
                    throw new Exception("Try to crash the app");
                }
            }
            else if (num == 2)
            {
                var choice = await ShowDialog("Crash Test", "Test 2: throw an unhandled exception", "Crash", "Cancel", TextAlignment.Center);
                if (choice)
                {
                    throw new Exception("This is a test crash");
                }
            }
            else
            {
                var choice = await ShowDialog("Crash Test", "Test 3: Divide by zero", "Crash", "Cancel", TextAlignment.Center);
                if (choice)
                {
                    var divbyzero = 0;
                    // Integer division by a zero held in a variable throws DivideByZeroException
                    // at run time.
                    var foo = 1 / divbyzero;
                }
            }
        }

        async void OnUseProxy_ValueChanged(object source, EventArgs args)
        {
            // The cast expects the project's own CheckBox control; any other sender type throws
            // InvalidCastException.
            var checkbox = (TorvaNia.Base.UIControls.CheckBox)source;

            if (checkbox.Checked)
            {
                TorvaNia.Base.Services.MiscUtils.UpdateAppProperty("UseProxy", true);
            }
            else
            {
                TorvaNia.Base.Services.MiscUtils.UpdateAppProperty("UseProxy", false);
            }

            // Runs after either branch, once the flag has been saved.
            WebApi.UpdateUrls();
        }
    }
}
