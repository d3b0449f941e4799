using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace TorvaNia.RxWebApi
{
    public interface ITransfersApi
    {

    }

    public partial class WebApi
    {
        class TransfersApi : ITransfersApi
        {
            readonly WebApi api;
            public TransfersApi(WebApi api) { this.api = api; }
        }
    }
}
