using System.Linq;
using TorvaNia.Base.Controllers;
using TorvaNia.Base.i18n;
using TorvaNia.Base.Views;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TorvaNia.Base.Services
{
    public static class RateApp
    {
        const string AskedKey = "RateAppAsked";

        /// <summary>
        /// Asks once per install whether to rate the app; yes opens its store page. The question
        /// is queued, so it shows on the page the caller goes to next.
        /// </summary>
        public static void ManageRating()
        {
            if (Preferences.Get(AskedKey, false))
            {
                return;
            }
            Preferences.Set(AskedKey, true);
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (NavController.Navigation.NavigationStack.Last() is BasePage page &&
                    await page.ShowDialog(AppResources.Get("RateApp_Title"), AppResources.Get("RateApp_Message")))
                {
                    NavController.OpenURL("https://play.google.com/store/apps/details?id=" + AppInfo.PackageName);
                }
            });
        }
    }
}
