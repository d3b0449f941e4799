/*
 * Declares the data exchanged with the pharmacy server. Each answer comes wrapped in
 * ApiResponse<T>, and the request classes further down are what the calls send. The classes are
 * plain property bags, except ImageTransfer, which adds HasTransferImage. The Guid tokens
 * idUserToken and idPatientToken recur across requests, and a store is always named by a
 * vcCompanyStoreID string.
 */
using System;
using System.Collections.Generic;

namespace TorvaNia.RxWebApi
{
    /// <summary>
    /// Every server call answers with this envelope; error is set when the call failed, with the
    /// server's errorCode (-122: the session expired) and errorMessage.
    /// </summary>
    public class ApiResponse<T>
    {
        /// <summary>
        /// Check error before reading this; a failed call reports itself through error, errorCode
        /// and errorMessage.
        /// </summary>
        public T data { get; set; }
        /// <summary>
        /// success and error are separate fields, and nothing here keeps them opposite.
        /// </summary>
        public bool success { get; set; }
        public bool error { get; set; }
        /// <summary>
        /// A newly constructed response holds 0 here, the default for int.
        /// </summary>
        public int errorCode { get; set; }
        public string errorMessage { get; set; }
        public string message { get; set; }
    }

    public class CompanyInfo
    {
        public string nvcCompanyName { get; set; }
        public string nvcTermsOfServiceURL { get; set; }
        public string nvcPrivacyPolicyURL { get; set; }
        public string hipaaUrl { get; set; }
        public string supportNumber { get; set; }
        public string supportNumberRaw { get; set; }
        public string supportNumberPrompt { get; set; }
        /// <summary>
        /// MiscUtils.LeaveFeedbackEmail returns false when this is null or empty and opens no
        /// e-mail app.
        /// </summary>
        public string feedbackEmail { get; set; }
        public string passwordRequirements { get; set; }
        /// <summary>
        /// MainActivity.Start loads company info before it applies TORVANIA_CONFIG, so a Features
        /// switch named in the config is set after anything this info sets.
        /// </summary>
        public bool bRxNotifications { get; set; }
        public bool bHealthNotifications { get; set; }
        public bool bEnableRxTransfer { get; set; }
        public bool bEnableRxAccount { get; set; }
        public bool bEnableGrocery { get; set; }
        public bool bEnableAutoRefill { get; set; }
        public bool bEnableRefillPickupTime { get; set; }
        public bool bOnePatientPerAccount { get; set; }
        /// <summary>
        /// Has no initializer, so it is null on a new object.
        /// </summary>
        public List<BannerPage> Pages { get; set; }
    }

    public class BannerPage
    {
        public string nvcTitle { get; set; }
        public string imageUrl { get; set; }
        public string linkUrl { get; set; }
    }

    public class CompanyStore
    {
        /// <summary>
        /// The same field name carries a store id in RxNumberInfo, ImageTransfer,
        /// CreateAccountRequest, AddPatientRequest, RefillRequest and StorePickupInfo.
        /// </summary>
        public string vcCompanyStoreID { get; set; }
        public string nvcStoreName { get; set; }
        public string nvcAddress { get; set; }
        public string nvcCity { get; set; }
        public string vcState { get; set; }
        public string vcZip { get; set; }
        public string vcPharmacyPhone { get; set; }
        public string nvcHours { get; set; }
    }

    public class ContactInfo
    {
        public string nvcFirstName { get; set; }
        public string nvcLastName { get; set; }
        public string vcPhone { get; set; }
        /// <summary>
        /// Not nullable: a ContactInfo made by TransferModel.GetDefault holds DateTime.MinValue
        /// here until it is set.
        /// </summary>
        public DateTime dtDOB { get; set; }
    }

    public class SMSLinkInfo
    {
        public Guid idUserToken { get; set; }
        public bool IsEnabled { get; set; }
        public string vcMobileNumber { get; set; }
    }

    public class DeleteAccountInfo
    {
        public Guid idUserToken { get; set; }
    }

    public class UserAccount
    {
        public Guid idUserToken { get; set; }
        public string vcUsername { get; set; }
        public string nvcFirstName { get; set; }
        public string nvcLastName { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        /// <summary>
        /// Values are untyped; SafeConvert.ToBool reads them without throwing, for example "yes" or
        /// 1 as true and null as false.
        /// </summary>
        public Dictionary<string, object> Settings { get; set; }
    }

    public class AccountPatient
    {
        public Guid idUserToken { get; set; }
        public Guid idPatientToken { get; set; }
        public string nvcFirstName { get; set; }
        public string nvcLastName { get; set; }
        public DateTime dtDOB { get; set; }
        public string primaryPhone { get; set; }
        public bool iActivated { get; set; }
        public bool isMobile { get; set; }
        public bool isSMS { get; set; }
    }

    public class ValidateInfo
    {
        public Guid idUserToken { get; set; }
        public Guid idPatientToken { get; set; }
        public string vcPIN { get; set; }
        public bool optInToSMS { get; set; }
        public bool isShowSMSCheckbox { get; set; }
    }

    public class PatientProfile
    {
        public string vcRxNumber { get; set; }
        public string nvcDrugName { get; set; }
        public int iRefillsRemaining { get; set; }
        public DateTime dtExpires { get; set; }
        public string vcFacilityID { get; set; }
        public bool bRefillable { get; set; }
        /// <summary>
        /// An int, unlike the bool autofill fields of RxNumberInfo and RefillRxNumber; read through
        /// SafeConvert.ToBool, any non-zero value, such as 2, is true.
        /// </summary>
        public int isAutofill { get; set; }
        public string imageUrl { get; set; }
    }

    public class PatientProfileHistory
    {
        public string vcRxNumber { get; set; }
        public string nvcDrugName { get; set; }
        public DateTime dtSold { get; set; }
    }

    public class VaccinePatientProfile
    {
        public string nvcFirstName { get; set; }
        public string nvcLastName { get; set; }
        public DateTime dtDOB { get; set; }
        public DateTime dtSold { get; set; }
        public string nvcVaccineName { get; set; }
        public string nvcLocation { get; set; }
    }

    public class PushToken
    {
        /// <summary>
        /// PushHandler.RefreshUrbanAirshipToken adds an entry with "UAChannel_android" only when
        /// none exists, so it never adds a second one.
        /// </summary>
        public string vcPlatform { get; set; }
        public string vcToken { get; set; }
    }

    /// <summary>
    /// The transfer request: the old pharmacy's phone, the Rx number there, and the label photo.
    /// </summary>
    public class ImageTransfer
    {
        public string vcStorePhone { get; set; }
        public string vcOriginatingRxNumber { get; set; }
        public string vcCompanyStoreID { get; set; }
        /// <summary>
        /// A string, like SessionSettings.ContactId and RefillRequest.idContact.
        /// </summary>
        public string idContact { get; set; }
        public byte[] bTransferImage { get; set; }
        /// <summary>
        /// Null and zero-length arrays both count as no image; new byte[0] gives false.
        /// </summary>
        public bool HasTransferImage => bTransferImage != null && bTransferImage.Length > 0;
    }
    // ----- Requests and answers of the server calls (shared with stubs/PharmacyServer) -----

    public class LoginRequest
    {
        public string vcUsername { get; set; }
        public string vcPassword { get; set; }
    }

    public class CreateAccountRequest
    {
        public string vcUsername { get; set; }
        public string vcPassword { get; set; }
        public string nvcFirstName { get; set; }
        public string nvcLastName { get; set; }
        public DateTime dtDOB { get; set; }
        public string vcRxNumber { get; set; }
        public string vcEmail { get; set; }
        public string vcPhone { get; set; }
        public string vcZip { get; set; }
        public string vcCompanyStoreID { get; set; }
    }

    public class PasswordResetRequest
    {
        public string vcUsername { get; set; }
        public string nvcLastName { get; set; }
        public string vcEmail { get; set; }
        public string vcPhone { get; set; }
        public string vcZip { get; set; }
        public string vcNewPassword { get; set; }
    }

    public class ChangePasswordRequest
    {
        public Guid idUserToken { get; set; }
        public string vcOldPassword { get; set; }
        public string vcNewPassword { get; set; }
    }

    /// <summary>
    /// Recover username and recover password: the e-mail address of the account.
    /// </summary>
    public class RecoverRequest
    {
        public string vcEmail { get; set; }
    }

    /// <summary>
    /// Adds a family member to the account. vcPassword is the account's password; when it is
    /// given the server checks it.
    /// </summary>
    public class AddPatientRequest
    {
        public Guid idUserToken { get; set; }
        public string nvcFirstName { get; set; }
        public string nvcLastName { get; set; }
        public DateTime dtDOB { get; set; }
        public string vcRxNumber { get; set; }
        public string vcCompanyStoreID { get; set; }
        /// <summary>
        /// AddPatientModel.HasRequiredInfo demands a non-empty password before this is filled from
        /// it.
        /// </summary>
        public string vcPassword { get; set; }
    }

    public class RemovePatientRequest
    {
        public Guid idUserToken { get; set; }
        public Guid idPatientToken { get; set; }
    }

    public class RefillRxNumber
    {
        public string vcRxNumber { get; set; }
        public bool bAutofill { get; set; }
    }

    /// <summary>
    /// A refill: the Rx numbers (each with the autofill choice), the store, the pickup time when
    /// one was chosen, and who asks: the contact id from the contact call and/or a signed-in
    /// user's token (Guid.Empty when nobody is signed in).
    /// </summary>
    public class RefillRequest
    {
        public Guid idUserToken { get; set; }
        public string idContact { get; set; }
        public string vcCompanyStoreID { get; set; }
        /// <summary>
        /// Null means no pickup time was chosen, the same as RefillModel.PickupTime.
        /// </summary>
        public DateTime? dtPickupTime { get; set; }
        /// <summary>
        /// Starts as an empty list, so a new request can take Add calls at once.
        /// </summary>
        public List<RefillRxNumber> RxNumbers { get; set; } = new List<RefillRxNumber>();
    }

    /// <summary>
    /// The times a store offers for picking up a refill.
    /// </summary>
    public class StorePickupInfo
    {
        public string vcCompanyStoreID { get; set; }
        public string nvcStoreName { get; set; }
        /// <summary>
        /// Starts as an empty list rather than null on a new object.
        /// </summary>
        public List<DateTime> PickupTimes { get; set; } = new List<DateTime>();
    }
}
