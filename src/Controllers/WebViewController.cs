/*
 * Opens a process's URL in a WebViewPage titled with the process's custom label or its localized
 * HomeMenu_ entry.
 */
using System;
using System.Threading.Tasks;
using TorvaNia.Base.Models;
using TorvaNia.Base.i18n;
using TorvaNia.Base.Views;
using TorvaNia.Configs;

namespace TorvaNia.Base.Controllers
{
    public class WebViewController : IAppProcessController
    {
        public async Task<Xamarin.Forms.Page> GetNextPage(AppProcess process)
        {
            // No URL means no page; callers get null, as the Scheduler process does until its URL
            // is overridden.
            if (string.IsNullOrEmpty(process.URL))
            {
                return null;
            }

            // Default to the localized menu title if Custom Page Title is not set
            string title = !string.IsNullOrEmpty(process.CustomLabel) ? process.CustomLabel : AppResources.Get("HomeMenu_" + process.Title);
            return await Task.FromResult(new WebViewPage(title, process.URL));
        }
    }
}
