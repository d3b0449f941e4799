using System;
using System.Threading.Tasks;
using TorvaNia.Base.Models;
using TorvaNia.Base.Views;
using TorvaNia.RxWebApi;
using Xamarin.Forms;

namespace TorvaNia.Base.Controllers
{
    /// <summary>
    /// The account's patients: validation by PIN, prescriptions and vaccinations.
    /// </summary>
    public partial class AccountController
    {
        public static Task<Page> ShowPrescriptions(AccountPatient patient) => throw new NotImplementedException("Patients, PIN validation, prescriptions, Rx image and vaccine history");
        public static Task<Page> ShowVaccinations(AccountPatient patient) => throw new NotImplementedException("Patients, PIN validation, prescriptions, Rx image and vaccine history");
        public static Task<string> SendAuthenticationPIN(ValidateInfo pin) => throw new NotImplementedException("Patients, PIN validation, prescriptions, Rx image and vaccine history");
        public static Task<string> RemovePatient(AccountPatient patient) => throw new NotImplementedException("Patients, PIN validation, prescriptions, Rx image and vaccine history");
        public static bool IsValidPIN(string pin) => throw new NotImplementedException("Patients, PIN validation, prescriptions, Rx image and vaccine history");
        public static Task<ApiResponse<bool>> ValidatePatientPIN(ValidateInfo pin) => throw new NotImplementedException("Patients, PIN validation, prescriptions, Rx image and vaccine history");
        public static AddPatient ShowAddPatient() => throw new NotImplementedException("Patients, PIN validation, prescriptions, Rx image and vaccine history");
        public static Task<bool> AddPatient(AddPatientModel data) => throw new NotImplementedException("Patients, PIN validation, prescriptions, Rx image and vaccine history");
        public static Task<Page> ShowPatients() => throw new NotImplementedException("Patients, PIN validation, prescriptions, Rx image and vaccine history");
    }
}
