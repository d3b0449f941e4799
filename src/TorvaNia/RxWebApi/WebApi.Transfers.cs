/*
 * Sends an image transfer. WebApi.Send serializes the ImageTransfer to JSON and POSTs it to
 * api/transfers, answering an int. Failures come back as error = true, not as exceptions.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace TorvaNia.RxWebApi
{
    public interface ITransfersApi
    {
        Task<ApiResponse<int>> SubmitTransfer(ImageTransfer transfer);
    }

    public partial class WebApi
    {
        class TransfersApi : ITransfersApi
        {
            readonly WebApi api;
            public TransfersApi(WebApi api) { this.api = api; }

            public Task<ApiResponse<int>> SubmitTransfer(ImageTransfer transfer)
            {
                return api.Send<int>(HttpMethod.Post, "api/transfers", transfer);
            }
        }
    }
}
