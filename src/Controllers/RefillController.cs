using System;
using System.Threading.Tasks;
using TorvaNia.Base.Models;
using TorvaNia.RxWebApi;
using Xamarin.Forms;

namespace TorvaNia.Base.Controllers
{
    /// <summary>
    /// The Refill process: one page per step of RefillModel.
    /// </summary>
    public class RefillController : IAppProcessController
    {
        public Task<Page> GetNextPage(AppProcess process) => throw new NotImplementedException("Refill flow");

        public static Task<Page> GetNextPage(RefillModel data) => throw new NotImplementedException("Refill flow");
        public static Task BackBtnClicked(RefillPages currentPage, RefillModel data) => throw new NotImplementedException("Refill flow");
        public static Task<ApiResponse<StorePickupInfo>> GetStorePickupInfo(CompanyStore store) => throw new NotImplementedException("Refill flow");
    }
}
