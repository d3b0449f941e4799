using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace TorvaNia.RxWebApi
{
    public interface IAccountApi
    {
        Task<ApiResponse<int>> PDXSMSLinkSetupRequest(SMSLinkInfo info);
    }

    public partial class WebApi
    {
        class AccountApi : IAccountApi
        {
            readonly WebApi api;
            public AccountApi(WebApi api) { this.api = api; }

            public Task<ApiResponse<int>> PDXSMSLinkSetupRequest(SMSLinkInfo info)
            {
                return api.Send<int>(HttpMethod.Post, "api/account/smslink", info);
            }
        }
    }
}
