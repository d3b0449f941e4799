using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace TorvaNia.RxWebApi
{
    public interface IStoresApi
    {

    }

    public partial class WebApi
    {
        class StoresApi : IStoresApi
        {
            readonly WebApi api;
            public StoresApi(WebApi api) { this.api = api; }
        }
    }
}
