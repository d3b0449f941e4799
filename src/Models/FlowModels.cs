/*
 * Holds the state that the app's multi-page flows gather before anything is sent. The page enums
 * name each flow's steps, and the model classes carry the entered values, the chosen CompanyStore
 * and one IsFinished flag per step. StoreLocatorModel lets the store search open from inside
 * another flow and carry that flow's model, typed only as object. PINResult numbers its values
 * from 1, so default(PINResult), which is 0, matches none of its names.
 */
using System;
using System.Collections.Generic;
using TorvaNia.RxWebApi;

namespace TorvaNia.Base.Models
{
    public enum MainProcesses
    {
        Patient,
        Refill,
        Transfer,
        StoreLocator
    }

    /// <summary>
    /// What the store search works for: the process that opened it and that process's model.
    /// </summary>
    public class StoreLocatorModel
    {
        public MainProcesses Process { get; set; }
        /// <summary>
        /// Typed as object, so a reader must cast it back using Process; a cast to the wrong model
        /// type throws InvalidCastException.
        /// </summary>
        public object ProcessModel { get; set; }
    }

    public enum PINResult
    {
        Ok = 1,
        Cancel = 2,
        Resend = 3
    }

    public enum TransferPages
    {
        PatientInfo,
        OldPharmacyInfo,
        PhotoReview,
        StoreSearch,
        Review,
        Submitted
    }

    public class TransferModel
    {
        public ContactInfo Contact { get; set; }
        public ImageTransfer ImageTransfer { get; set; }
        public CompanyStore SelectedStore { get; set; }
        public bool IsFinishedPatientInfo { get; set; }
        public bool IsFinishedOldPharmacyInfo { get; set; }
        public bool IsFinishedSelectStore { get; set; }
        public bool IsSubmitted { get; set; }

        /// <summary>
        /// Contact is created at once so pages can write its fields without a null check;
        /// ImageTransfer and SelectedStore stay null until a step sets them.
        /// </summary>
        public static TransferModel GetDefault()
        {
            return new TransferModel { Contact = new ContactInfo() };
        }
    }

    public enum RefillPages
    {
        RxNumber,
        Contact,
        StoreSearch,
        Autofill,
        PickupTime,
        Review,
        Submitted
    }

    public class RxNumberInfo
    {
        public string RxNumber { get; set; }
        public bool IsAutofill { get; set; }
        public string Result { get; set; }
        public string RxEntryMethod { get; set; }
        public string vcCompanyStoreID { get; set; }
    }

    public class RefillModel
    {
        /// <summary>
        /// Starts as an empty list, so a new model can take Add calls without a null check.
        /// </summary>
        public List<RxNumberInfo> RxNumbers { get; set; } = new List<RxNumberInfo>();
        /// <summary>
        /// Has no initializer, unlike TransferModel.GetDefault, so it is null on a new RefillModel.
        /// </summary>
        public ContactInfo Contact { get; set; }
        public CompanyStore SelectedStore { get; set; }
        /// <summary>
        /// Nullable: null while no pickup time is chosen, which matches the nullable dtPickupTime
        /// of RefillRequest.
        /// </summary>
        public DateTime? PickupTime { get; set; }
        public bool bTreatAsTransfer { get; set; }
        /// <summary>
        /// The autofill choice shows unless something turns this off.
        /// </summary>
        public bool ShowAutofill { get; set; } = true;
        public bool IsFinishedRxNumber { get; set; }
        public bool IsFinishedContact { get; set; }
        public bool IsFinishedSelectStore { get; set; }
        public bool IsFinishedPickupTime { get; set; }
        public bool IsFinishedReview { get; set; }
    }

    public class AddPatientModel
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        /// <summary>
        /// Not nullable, so it reads DateTime.MinValue until set; HasRequiredInfo does not check
        /// it.
        /// </summary>
        public DateTime DOB { get; set; }
        public string RxNumber { get; set; }
        public string Password { get; set; }
        public CompanyStore SelectedStore { get; set; }

        /// <summary>
        /// Names and RxNumber need non-whitespace text, but Password only needs to be non-empty, so
        /// "   " passes as a password and fails as a name. DOB and SelectedStore are not checked.
        /// </summary>
        public bool HasRequiredInfo()
        {
            return !string.IsNullOrWhiteSpace(FirstName) && !string.IsNullOrWhiteSpace(LastName) &&
                   !string.IsNullOrWhiteSpace(RxNumber) && !string.IsNullOrEmpty(Password);
        }
    }

    public class CreateAccountModel
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public DateTime Dob { get; set; }
        public string RxNumber { get; set; }
        public string Email { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string PasswordConfirm { get; set; }
        public CompanyStore SelectedStore { get; set; }
        public bool IsAcceptedTOS { get; set; }
        public bool IsEnteredInfo { get; set; }
    }

    public class VaccinePatientModel
    {
        /// <summary>
        /// Has no initializer, so it is null until assigned.
        /// </summary>
        public List<VaccinePatientProfile> VaccinePatientProfiles { get; set; }
    }
}
