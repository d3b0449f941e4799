/*
 * Sends refill contact details through WebApi.Send. A new contact is POSTed to api/contacts, and
 * an existing one is PUT to api/contacts/ followed by its id, each with the ContactInfo as a JSON
 * body.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace TorvaNia.RxWebApi
{
    public interface IContactApi
    {
        Task<ApiResponse<string>> SubmitRefillContactInfo(ContactInfo contact);
        Task<ApiResponse<string>> UpdateRefillContactInfo(ContactInfo contact, Guid idContact);
    }

    public partial class WebApi
    {
        class ContactApi : IContactApi
        {
            readonly WebApi api;
            public ContactApi(WebApi api) { this.api = api; }

            public Task<ApiResponse<string>> SubmitRefillContactInfo(ContactInfo contact)
            {
                return api.Send<string>(HttpMethod.Post, "api/contacts", contact);
            }

            public Task<ApiResponse<string>> UpdateRefillContactInfo(ContactInfo contact, Guid idContact)
            {
                // Guid.ToString() gives the hyphenated 36-character form, which holds only hex
                // digits and hyphens, so the path needs no escaping.
                return api.Send<string>(HttpMethod.Put, "api/contacts/" + idContact.ToString(), contact);
            }
        }
    }
}
