/*
 * Refill calls made through WebApi.Send. A RefillRequest is POSTed to api/refills, and a store's
 * pickup details are read with a GET of api/stores/{id}/pickup.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace TorvaNia.RxWebApi
{
    public interface IRefillsApi
    {
        /// <summary>Sends a refill; answers the refill number.</summary>
        Task<ApiResponse<int>> SubmitRefill(RefillRequest request);
        Task<ApiResponse<StorePickupInfo>> GetStorePickupInfo(string vcCompanyStoreID);
    }

    public partial class WebApi
    {
        class RefillsApi : IRefillsApi
        {
            readonly WebApi api;
            public RefillsApi(WebApi api) { this.api = api; }

            public Task<ApiResponse<int>> SubmitRefill(RefillRequest request)
            {
                return api.Send<int>(HttpMethod.Post, "api/refills", request);
            }

            public Task<ApiResponse<StorePickupInfo>> GetStorePickupInfo(string vcCompanyStoreID)
            {
                // EscapeDataString keeps the store ID as a single path segment, so a '/' or a
                // space in it cannot change the route. A null ID becomes an empty segment, giving
                // api/stores//pickup.
                return api.Send<StorePickupInfo>(HttpMethod.Get, "api/stores/" + Uri.EscapeDataString(vcCompanyStoreID ?? "") + "/pickup");
            }
        }
    }
}
