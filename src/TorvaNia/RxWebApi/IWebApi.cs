using System;
using System.Threading.Tasks;

namespace TorvaNia.RxWebApi
{
    /// <summary>
    /// The pharmacy's server, one property per area. WebApi is the implementation registered with
    /// DependencyService.
    /// </summary>
    public interface IWebApi
    {
        IAccountApi Account { get; }
        IContactApi Contact { get; }
        ICompanyApi Company { get; }

        /// <summary>
        /// Rebuilds the client for the base URL of the current ApiProductionLevel and the app
        /// property UseProxy.
        /// </summary>
        void UpdateUrls();
    }

    public interface IAccountApi
    {
        Task<ApiResponse<int>> PDXSMSLinkSetupRequest(SMSLinkInfo info);
    }

    public interface IContactApi
    {
        Task<ApiResponse<string>> SubmitRefillContactInfo(ContactInfo contact);
        Task<ApiResponse<string>> UpdateRefillContactInfo(ContactInfo contact, Guid idContact);
    }

    public interface ICompanyApi
    {
        Task<ApiResponse<CompanyInfo>> GetCompanyInfo();
    }
}
