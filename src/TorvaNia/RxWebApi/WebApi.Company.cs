/*
 * Reads the company details with a GET of api/company through WebApi.Send, with no body. A
 * transport or parse failure comes back as an ApiResponse with error = true instead of an
 * exception.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace TorvaNia.RxWebApi
{
    public interface ICompanyApi
    {
        Task<ApiResponse<CompanyInfo>> GetCompanyInfo();
    }

    public partial class WebApi
    {
        class CompanyApi : ICompanyApi
        {
            readonly WebApi api;
            public CompanyApi(WebApi api) { this.api = api; }

            public Task<ApiResponse<CompanyInfo>> GetCompanyInfo()
            {
                return api.Send<CompanyInfo>(HttpMethod.Get, "api/company");
            }
        }
    }
}
