/*
 * Handles the logout process entry by returning whatever page AccountController.Logout produces
 * with both flags false, wrapped in an already completed task.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using TorvaNia.Base.Controllers;
using TorvaNia.Base.Models;
using TorvaNia.Base.Services;
using TorvaNia.RxWebApi;
using TorvaNia.Base.Services.Diagnostics;
using TorvaNia.Base.Views;
using TorvaNia.Base.i18n;

namespace TorvaNia.Base.Controllers
{
    public class LogoutController : IAppProcessController
    {
        public async Task<Page> GetNextPage(AppProcess process)
        {
            return await Task.FromResult(AccountController.Logout(false, false));
        }
    }
}
