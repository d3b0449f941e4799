using System;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using TorvaNia.Base.i18n;
using TorvaNia.Base.Models;
using TorvaNia.Base.Services;
using TorvaNia.Base.Views;
using TorvaNia.RxWebApi;
using Xamarin.Essentials;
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

        static IAccountApi AccountApi => DependencyService.Get<IWebApi>().Account;

        /// <summary>
        /// The SecureStorage keys of the credentials kept for fingerprint sign-in (AccountLogin and
        /// Settings read them too).
        /// </summary>
        static string UsernameKey => AppText.Get("BrandName") + "_torvania_username";
        static string PasswordKey => AppText.Get("BrandName") + "_torvania_pw";

        /// <summary>
        /// The sign-in page when nobody is signed in (it starts the fingerprint prompt only when
        /// useBiometric), else the signed-in user's patients.
        /// </summary>
        public static async Task<Page> Validate(bool useBiometric)
        {
            if (UserInfo == null)
            {
                return new AccountLogin(fromProfile: !useBiometric);
            }
            return await ShowPatients();
        }

        public static async Task<Page> Login(string username, string password, bool fromSettings)
        {
            var response = await AccountApi.Login(new LoginRequest { vcUsername = username, vcPassword = password });
            await SignIn(Check(response, "AccountLogin_AlertTitle"), username, password);
            if (fromSettings)
            {
                return new Settings();
            }
            return await Validate(false);
        }

        /// <summary>
        /// Signs in with the stored credentials once the finger matches; null (stay on the sign-in
        /// page) when nothing is stored or the finger does not match.
        /// </summary>
        public static async Task<Page> LoginWithFingerPrint()
        {
            string username = await SecureStorage.GetAsync(UsernameKey);
            string password = await SecureStorage.GetAsync(PasswordKey);
            if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
            {
                return null;
            }
            var result = await CrossFingerprint.Current.AuthenticateAsync(
                new AuthenticationRequestConfiguration(AppResources.Get("AccountLogin_Title"), AppResources.Get("AccountLogin_BiometricprintSubTitle")));
            if (!result.Authenticated)
            {
                return null;
            }
            return await Login(username, password, false);
        }

        public static Task<Page> CreateAccountControl()
        {
            return Task.FromResult<Page>(new CreateAccount(new CreateAccountModel()));
        }

        /// <summary>
        /// The form until the user sends it (IsEnteredInfo); then checks what the form leaves to
        /// it, creates the account, signs in and gives the next page. The flag is used up, so a
        /// store chosen after a rejected attempt comes back to the form.
        /// </summary>
        public static async Task<Page> CreateAccountControl(CreateAccountModel data)
        {
            if (!data.IsEnteredInfo)
            {
                return new CreateAccount(data);
            }
            data.IsEnteredInfo = false;

            string title = AppResources.Get("CreateAccount_AlertTitle");
            string problem = null;
            if (new[] { data.FirstName, data.LastName, data.RxNumber, data.Email, data.Username, data.Password, data.PasswordConfirm }.Any(string.IsNullOrWhiteSpace))
                problem = "CreateAccount_NoInfo";
            else if (!Validator.Instance.Email.IsValid(data.Email))
                problem = "Label_InvalidEmail";
            else if (data.Password != data.PasswordConfirm)
                problem = "CreateAccount_PasswordNoMatch";
            else if (!Validator.Instance.RxNumber.IsValid(data.RxNumber))
                problem = "Label_InvalidRxNumber";
            else if (data.SelectedStore == null)
                problem = "CreateAccount_NoStore";
            if (problem != null)
            {
                throw new UserException(title, AppResources.Get(problem));
            }

            var response = await AccountApi.CreateAccount(new CreateAccountRequest
            {
                vcUsername = data.Username.Trim(),
                vcPassword = data.Password,
                nvcFirstName = data.FirstName.Trim(),
                nvcLastName = data.LastName.Trim(),
                dtDOB = data.Dob,
                vcRxNumber = data.RxNumber.Trim(),
                vcEmail = data.Email.Trim(),
                vcCompanyStoreID = data.SelectedStore.vcCompanyStoreID
            });
            await SignIn(Check(response, "CreateAccount_AlertTitle"), data.Username.Trim(), data.Password);
            return await Validate(false);
        }

        public static PasswordRecovery ShowPasswordReset()
        {
            return new PasswordRecovery();
        }

        /// <summary>
        /// Sets a new password for the account the details name; the server's message, or a
        /// UserException with its error.
        /// </summary>
        public static async Task<string> SubmitPasswordReset(string username, string email, string lastName, string phone, string zipCode, string password)
        {
            var response = await AccountApi.ResetPassword(new PasswordResetRequest
            {
                vcUsername = username,
                vcEmail = email,
                nvcLastName = lastName,
                vcPhone = phone,
                vcZip = zipCode,
                vcNewPassword = password
            });
            Check(response, "RecoverPassword_AlertTitle");
            if (string.Equals(await SecureStorage.GetAsync(UsernameKey), username, StringComparison.OrdinalIgnoreCase))
            {
                await KeepCredentials(username, password);
            }
            return response.errorMessage;
        }

        public static SynoLinChangePassword ShowSynoLinChangePassword(bool showCancelBtn)
        {
            return new SynoLinChangePassword(showCancelBtn);
        }

        public static async Task<string> SubmitSynoLinChangePassword(string oldPassword, string newPassword)
        {
            var response = await AccountApi.ChangePassword(new ChangePasswordRequest
            {
                idUserToken = UserInfo?.idUserToken ?? Guid.Empty,
                vcOldPassword = oldPassword,
                vcNewPassword = newPassword
            });
            Check(response, "SynoLin_ChangePassword_AlertTitle");
            await KeepCredentials(UserInfo.vcUsername, newPassword);
            return response.errorMessage;
        }

        public static Page ShowSynoLinRecoverUsername()
        {
            return new SynoLinRecover(recoverUsername: true);
        }

        public static Page ShowSynoLinRecoverPassword()
        {
            return new SynoLinRecover(recoverUsername: false);
        }

        /// <summary>
        /// The server e-mails the username, or a temporary password; its message, or a
        /// UserException with its error.
        /// </summary>
        public static async Task<string> SubmitSynoLinRecover(bool recoverUsername, string email)
        {
            var request = new RecoverRequest { vcEmail = email.Trim() };
            var response = recoverUsername ? await AccountApi.RecoverUsername(request) : await AccountApi.RecoverPassword(request);
            Check(response, recoverUsername ? "SynoLin_RecoverUsername_Title" : "SynoLin_RecoverPassword_Title");
            return response.errorMessage;
        }

        public static AccountLogin Logout(bool fromSettings = false, bool fromProfile = false)
        {
            ClearUser();
            return new AccountLogin(fromSettings, fromProfile);
        }

        public static void ClearUser()
        {
            UserInfo = null;
        }

        /// <summary>
        /// The server's answer; once the account is gone its stored credentials go too.
        /// </summary>
        public static async Task<ApiResponse<bool>> DeleteAccount(DeleteAccountInfo info)
        {
            var response = await AccountApi.DeleteAccount(info);
            if (response.success)
            {
                SecureStorage.Remove(UsernameKey);
                SecureStorage.Remove(PasswordKey);
            }
            return response;
        }

        static async Task SignIn(UserAccount user, string username, string password)
        {
            UserInfo = user;
            await KeepCredentials(username, password);
        }

        /// <summary>
        /// Keeps the credentials for fingerprint sign-in while that is on.
        /// </summary>
        static async Task KeepCredentials(string username, string password)
        {
            if (SessionSettings.UseFingerPrint)
            {
                await SecureStorage.SetAsync(UsernameKey, username);
                await SecureStorage.SetAsync(PasswordKey, password);
            }
        }

        /// <summary>
        /// An answer of -122 ends the session: a UserException signs the user out and, once its
        /// alert is seen, opens the sign-in page (as Settings does).
        /// </summary>
        public static void CheckSession<T>(ApiResponse<T> response)
        {
            if (response.errorCode == -122)
            {
                throw new UserException("Session timed out.", "Please log back in.") { NextPage = Logout() };
            }
        }

        /// <summary>
        /// The answer's data; a failed call becomes a UserException with the server's error (for an
        /// ended session, ErrorText throws CheckSession's).
        /// </summary>
        static T Check<T>(ApiResponse<T> response, string titleKey)
        {
            if (!response.success)
            {
                throw new UserException(AppResources.Get(titleKey), ErrorText(response));
            }
            return response.data;
        }
    }
}
