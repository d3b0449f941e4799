using System;
using System.Threading.Tasks;
using TorvaNia.Base.Models;
using TorvaNia.Base.Views;
using TorvaNia.RxWebApi;
using Xamarin.Forms;

namespace TorvaNia.Base.Controllers
{
    /// <summary>
    /// The Patient and VaccineHistory processes: the signed-in user, the account's patients and
    /// the account pages.
    /// </summary>
    public partial class AccountController : IAppProcessController
    {
        /// <summary>
        /// The signed-in account; null when nobody is signed in.
        /// </summary>
        public static UserAccount UserInfo { get; set; }

        public async Task<Page> GetNextPage(AppProcess process)
        {
            return await Validate(useBiometric: true);
        }

        public static Task<Page> Validate(bool useBiometric) => throw new NotImplementedException("Sign in, fingerprint sign in, create account, passwords and log out");
        public static Task<Page> Login(string username, string password, bool fromSettings) => throw new NotImplementedException("Sign in, fingerprint sign in, create account, passwords and log out");
        public static Task<Page> LoginWithFingerPrint() => throw new NotImplementedException("Sign in, fingerprint sign in, create account, passwords and log out");
        public static Task<Page> CreateAccountControl() => throw new NotImplementedException("Sign in, fingerprint sign in, create account, passwords and log out");
        public static Task<Page> CreateAccountControl(CreateAccountModel data) => throw new NotImplementedException("Sign in, fingerprint sign in, create account, passwords and log out");
        public static PasswordRecovery ShowPasswordReset() => throw new NotImplementedException("Sign in, fingerprint sign in, create account, passwords and log out");
        public static Task<string> SubmitPasswordReset(string username, string email, string lastName, string phone, string zipCode, string password) => throw new NotImplementedException("Sign in, fingerprint sign in, create account, passwords and log out");
        public static SynoLinChangePassword ShowSynoLinChangePassword(bool showCancelBtn) => throw new NotImplementedException("Sign in, fingerprint sign in, create account, passwords and log out");
        public static Task<string> SubmitSynoLinChangePassword(string oldPassword, string newPassword) => throw new NotImplementedException("Sign in, fingerprint sign in, create account, passwords and log out");
        public static Page ShowSynoLinRecoverUsername() => throw new NotImplementedException("Sign in, fingerprint sign in, create account, passwords and log out");
        public static Page ShowSynoLinRecoverPassword() => throw new NotImplementedException("Sign in, fingerprint sign in, create account, passwords and log out");
        public static AccountLogin Logout(bool fromSettings = false, bool fromProfile = false) => throw new NotImplementedException("Sign in, fingerprint sign in, create account, passwords and log out");
        public static void ClearUser() => throw new NotImplementedException("Sign in, fingerprint sign in, create account, passwords and log out");
        public static Task<ApiResponse<bool>> DeleteAccount(DeleteAccountInfo info) => throw new NotImplementedException("Sign in, fingerprint sign in, create account, passwords and log out");
    }
}
