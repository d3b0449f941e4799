using System;
using System.Threading.Tasks;
using TorvaNia.Base.Models;
using TorvaNia.Base.Views;
using Xamarin.Forms;

namespace TorvaNia.Base.Controllers
{
    /// <summary>
    /// The StoreLocator process and the store search that the other flows open.
    /// </summary>
    public class StoreLocatorController : IAppProcessController
    {
        public Task<Page> GetNextPage(AppProcess process) => throw new NotImplementedException("Store search, choosing a store, and the StoreLocator process");

        public static BasePage ShowStoreSearch(StoreLocatorModel model) => throw new NotImplementedException("Store search, choosing a store, and the StoreLocator process");
    }
}
