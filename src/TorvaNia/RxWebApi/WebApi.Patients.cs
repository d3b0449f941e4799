using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace TorvaNia.RxWebApi
{
    public interface IPatientsApi
    {

    }

    public partial class WebApi
    {
        class PatientsApi : IPatientsApi
        {
            readonly WebApi api;
            public PatientsApi(WebApi api) { this.api = api; }
        }
    }
}
