using System;
using System.Reflection;
using System.Threading.Tasks;
using Android.Content;
using TorvaNia.Base.BarcodeScanner;
using TorvaNia.Base.Controllers;
using TorvaNia.Base.i18n;
using TorvaNia.Base.Services;
using TorvaNia.Base.Views;
using TorvaNia.Configs;
using TorvaNia.RxWebApi;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace TorvaNia.Droid
{
    /// <summary>
    /// The start of the Android head, run on the text screen that stands in for the phone.
    /// </summary>
    public static class MainActivity
    {
        public static void Main(string[] args)
        {
            TextScreen.Run(Start, Console.In, Console.Out);
        }

        /// <summary>
        /// What the activity did before loading the app: platform services, the brand's set-up and
        /// the device's text size. Runs on the main thread.
        /// </summary>
        public static Application Start()
        {
            Forms.Init(new Context());
            DependencyService.Register<ILocalize, Localize>();
            DependencyService.Register<IScanner, Scanner>();
            TransferOldPharmacyInfo.IsScandit = true;
            AppResources.ProjectName = "TorvaNia";
            ApplySettings(Environment.GetEnvironmentVariable("TORVANIA_API_URL"), null);
            DependencyService.Get<IWebApi>().UpdateUrls();
            // The company's switches come first, so the brand's settings can override them.
            Task.Run(HomeController.LoadCompanyInfo).Wait();
            ApplySettings(null, Environment.GetEnvironmentVariable("TORVANIA_CONFIG"));

            ProcessControllerFactory.Init();
            ProcessControllerFactory.SetOpenAppURLs(new[]
            {
                new OpenAppURL
                {
                    ProcessKey = "Grocery",
                    AndroidAppKey = "torvaniagrocery://",
                    AndroidStoreURL = "https://play.google.com/store/apps/details?id=com.torvania.grocery",
                    IOSAppKey = "torvaniagrocery://",
                    IOSStoreURL = "https://apps.apple.com/app/torvania-grocery/id000000000"
                }
            });
            ProcessControllerFactory.SetOverrideURLs(new[]
            {
                new OverrideURL { Key = "Scheduler", URL = "https://scheduler.pharmacy-app.example/book" }
            });

            var app = new App();
            TorvaNia.Base.FontSize.FontSize.SetDynamicTypeFonts(Environment.GetEnvironmentVariable("TORVANIA_TEXT_SIZE") ?? "Large");
            return app;
        }

        /// <summary>
        /// apiUrl replaces every API base URL; config is "Name=value,..." for the bool switches of
        /// AppConfigs and Features.
        /// </summary>
        public static void ApplySettings(string apiUrl, string config)
        {
            if (!string.IsNullOrEmpty(apiUrl))
            {
                AppConfigs.ProductionUrl = AppConfigs.StagingUrl = AppConfigs.DebugUrl = apiUrl;
            }
            if (string.IsNullOrEmpty(config))
            {
                return;
            }
            foreach (var pair in config.Split(',', StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = pair.Split('=', 2);
                var property = typeof(AppConfigs).GetProperty(parts[0].Trim(), BindingFlags.Public | BindingFlags.Static)
                    ?? typeof(Features).GetProperty(parts[0].Trim(), BindingFlags.Public | BindingFlags.Static);
                if (property == null || property.PropertyType != typeof(bool) || !property.CanWrite || parts.Length < 2)
                {
                    Console.WriteLine($"TORVANIA_CONFIG: {pair} is not a switch");
                    continue;
                }
                property.SetValue(null, bool.Parse(parts[1].Trim()));
            }
        }
    }
}
