/*
 * Store search made through WebApi.Send: a GET of api/stores with the text in the search query
 * parameter.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace TorvaNia.RxWebApi
{
    public interface IStoresApi
    {
        /// <summary>Stores whose name, address, city or zip contains text.</summary>
        Task<ApiResponse<List<CompanyStore>>> Search(string text);
    }

    public partial class WebApi
    {
        class StoresApi : IStoresApi
        {
            readonly WebApi api;
            public StoresApi(WebApi api) { this.api = api; }

            public Task<ApiResponse<List<CompanyStore>>> Search(string text)
            {
                // The text is percent-escaped, so "Main St" is sent as search=Main%20St. A null
                // text is sent as an empty search= rather than throwing.
                return api.Send<List<CompanyStore>>(HttpMethod.Get, "api/stores?search=" + Uri.EscapeDataString(text ?? ""));
            }
        }
    }
}
