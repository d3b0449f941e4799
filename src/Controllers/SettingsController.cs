/*
 * Routes the settings-related processes to their pages and provides the settings screens' helpers
 * for SMS link setup and back navigation.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using TorvaNia.Base.Controllers;
using TorvaNia.Base.Models;
using TorvaNia.Base.Services;
using TorvaNia.Base.Services.Diagnostics;
using TorvaNia.Base.Views;
using TorvaNia.RxWebApi;

namespace TorvaNia.Base.Controllers
{
    public class SettingsController : IAppProcessController
    {
        /// <summary>
        /// Resolved once through DependencyService when the class is first initialized, then shared
        /// by both SMS link calls.
        /// </summary>
        private static IWebApi WebApi = DependencyService.Get<IWebApi>();
        /// <summary>
        /// Chooses the page by process Title: ChangePassword and ResetPassword go to
        /// AccountController screens, and any other title, including Settings, gets a new Settings
        /// page.
        /// </summary>
        public async Task<Page> GetNextPage(AppProcess process)
        {
            if(process.Title == "ChangePassword")
                return await Task.FromResult(AccountController.ShowSynoLinChangePassword(true));
            if (process.Title == "ResetPassword")
                return await Task.FromResult(AccountController.ShowPasswordReset());
            return await Task.FromResult(new Settings());
        }
        public static void InitSMSLink()
        {
            NavController.SwitchPage(new SettingsSMSLink());
        }
        /// <summary>
        /// Enabling and disabling send the same request shape and differ only in IsEnabled; the API
        /// response is returned unchanged.
        /// </summary>
        public static async Task<ApiResponse<int>> SetupSMSLink(Guid userToken, string mobilePhone)
        {
            return await WebApi.Account.PDXSMSLinkSetupRequest(new SMSLinkInfo { idUserToken = userToken, IsEnabled = true, vcMobileNumber = mobilePhone });
        }
        public static async Task<ApiResponse<int>> DisableSMSLink(Guid userToken, string mobilePhone)
        {
            return await WebApi.Account.PDXSMSLinkSetupRequest(new SMSLinkInfo { idUserToken = userToken, IsEnabled = false, vcMobileNumber = mobilePhone });
        }
        /// <summary>
        /// The main settings page and any unlisted page go home; each listed subpage returns to a
        /// newly built Settings page, passing false as SwitchPage's second argument.
        /// </summary>
        public static async Task BackBtnClicked(SettingsPages currentPage)
        {
            switch (currentPage)
            {
                case SettingsPages.SettingsMain:
                    NavController.GoHome();
                    break;
                case SettingsPages.PrivacyPolicy:
                    NavController.SwitchPage(new Settings(), false);
                    break;
                case SettingsPages.TermsOfUse:
                    NavController.SwitchPage(new Settings(), false);
                    break;
                case SettingsPages.SMSLink:
                    NavController.SwitchPage(new Settings(), false);
                    break;
                case SettingsPages.DebugScreen:
                    NavController.SwitchPage(new Settings(), false);
                    break;
                default:
                    NavController.GoHome();
                    break;
            }

            // Navigation above is synchronous; this await only lets the async method finish with a
            // completed task.
            await Task.FromResult<object>(null);
        }
    }
}
