using System.Collections.Generic;
using System.Threading.Tasks;
using TorvaNia.Base.Models;
using TorvaNia.Base.Services;
using TorvaNia.Base.Services.Diagnostics;
using TorvaNia.RxWebApi;
using Xamarin.Forms;

namespace TorvaNia.Base.Controllers
{
    /// <summary>
    /// The Home process, and the company info the home screen and the settings read.
    /// </summary>
    public class HomeController : IAppProcessController
    {
        /// <summary>
        /// The company as the server sent it; an empty company until then.
        /// </summary>
        public static CompanyInfo CompanyInfo { get; set; } = new CompanyInfo { Pages = new List<BannerPage>() };

        /// <summary>
        /// Banner height as a share of the screen width.
        /// </summary>
        public static double BannerRatio { get; set; } = 0.5;

        /// <summary>
        /// Asks the server for the company and sets the feature switches from it; on failure the
        /// company stays as it was.
        /// </summary>
        public static async Task LoadCompanyInfo()
        {
            var response = await DependencyService.Get<IWebApi>().Company.GetCompanyInfo();
            if (response.error || response.data == null)
            {
                Analytics.LogInfo("Company_Info", response.errorMessage);
                return;
            }
            CompanyInfo = response.data;
            CompanyInfo.Pages = CompanyInfo.Pages ?? new List<BannerPage>();
            Features.IsEnableRxTransfer = CompanyInfo.bEnableRxTransfer;
            Features.IsEnableRxAccount = CompanyInfo.bEnableRxAccount;
            Features.IsEnableGrocery = CompanyInfo.bEnableGrocery;
            Features.IsEnableAutoRefill = CompanyInfo.bEnableAutoRefill;
            Features.IsEnableRefillPickupTime = CompanyInfo.bEnableRefillPickupTime;
            Features.IsOnePatientPerAccount = CompanyInfo.bOnePatientPerAccount;
        }

        public async Task<Page> GetNextPage(AppProcess process)
        {
            NavController.GoHome();
            return await Task.FromResult<Page>(null);
        }
    }
}
