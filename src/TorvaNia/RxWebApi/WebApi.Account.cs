/*
 * Account calls on the pharmacy server. Each AccountApi method POSTs its argument as a JSON body
 * to a path under api/account through the owning WebApi's Send, and answers the ApiResponse that
 * Send reads back. A lost connection, a timeout or an unreadable answer does not throw: it comes
 * back as error = true with NoConnectionErrorCode or BadAnswerErrorCode. AccountApi keeps no state
 * beyond its WebApi.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace TorvaNia.RxWebApi
{
    public interface IAccountApi
    {
        Task<ApiResponse<int>> PDXSMSLinkSetupRequest(SMSLinkInfo info);
        Task<ApiResponse<UserAccount>> Login(LoginRequest request);
        Task<ApiResponse<UserAccount>> CreateAccount(CreateAccountRequest request);
        Task<ApiResponse<bool>> ResetPassword(PasswordResetRequest request);
        Task<ApiResponse<bool>> ChangePassword(ChangePasswordRequest request);
        Task<ApiResponse<bool>> RecoverUsername(RecoverRequest request);
        Task<ApiResponse<bool>> RecoverPassword(RecoverRequest request);
        Task<ApiResponse<bool>> DeleteAccount(DeleteAccountInfo info);
    }

    public partial class WebApi
    {
        class AccountApi : IAccountApi
        {
            /// <summary>
            /// Send reads the WebApi's client field on every call, so a client rebuilt by
            /// UpdateUrls is used without recreating AccountApi.
            /// </summary>
            readonly WebApi api;
            public AccountApi(WebApi api) { this.api = api; }

            public Task<ApiResponse<int>> PDXSMSLinkSetupRequest(SMSLinkInfo info)
            {
                // A null info is sent with no body, because Send only adds JSON content for a
                // non-null body.
                return api.Send<int>(HttpMethod.Post, "api/account/smslink", info);
            }

            public Task<ApiResponse<UserAccount>> Login(LoginRequest request)
            {
                return api.Send<UserAccount>(HttpMethod.Post, "api/account/login", request);
            }

            public Task<ApiResponse<UserAccount>> CreateAccount(CreateAccountRequest request)
            {
                return api.Send<UserAccount>(HttpMethod.Post, "api/account/create", request);
            }

            public Task<ApiResponse<bool>> ResetPassword(PasswordResetRequest request)
            {
                return api.Send<bool>(HttpMethod.Post, "api/account/resetpassword", request);
            }

            public Task<ApiResponse<bool>> ChangePassword(ChangePasswordRequest request)
            {
                return api.Send<bool>(HttpMethod.Post, "api/account/changepassword", request);
            }

            public Task<ApiResponse<bool>> RecoverUsername(RecoverRequest request)
            {
                return api.Send<bool>(HttpMethod.Post, "api/account/recoverusername", request);
            }

            public Task<ApiResponse<bool>> RecoverPassword(RecoverRequest request)
            {
                return api.Send<bool>(HttpMethod.Post, "api/account/recoverpassword", request);
            }

            public Task<ApiResponse<bool>> DeleteAccount(DeleteAccountInfo info)
            {
                // Deletion is a POST like the other account calls, not an HTTP DELETE, so the
                // DeleteAccountInfo travels in the request body.
                return api.Send<bool>(HttpMethod.Post, "api/account/delete", info);
            }
        }
    }
}
