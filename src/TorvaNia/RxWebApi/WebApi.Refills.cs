using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace TorvaNia.RxWebApi
{
    public interface IRefillsApi
    {

    }

    public partial class WebApi
    {
        class RefillsApi : IRefillsApi
        {
            readonly WebApi api;
            public RefillsApi(WebApi api) { this.api = api; }
        }
    }
}
