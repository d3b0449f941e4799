using System.Collections.Generic;
using System.Threading.Tasks;
using TorvaNia.Base.Models;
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

        public async Task<Page> GetNextPage(AppProcess process)
        {
            NavController.GoHome();
            return await Task.FromResult<Page>(null);
        }
    }
}
