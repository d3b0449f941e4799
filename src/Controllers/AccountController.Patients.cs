using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TorvaNia.Base.i18n;
using TorvaNia.Base.Models;
using TorvaNia.Base.Services;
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
        static IPatientsApi PatientsApi => DependencyService.Get<IWebApi>().Patients;

        public static async Task<Page> ShowPrescriptions(AccountPatient patient)
        {
            var response = await PatientsApi.GetPrescriptions(patient.idUserToken, patient.idPatientToken);
            Check(response, "Label_ErrorTitle");
            return new PatientPrescriptions(patient, response.data ?? new List<PatientProfile>());
        }

        public static async Task<Page> ShowVaccinations(AccountPatient patient)
        {
            var response = await PatientsApi.GetVaccinations(patient.idUserToken, patient.idPatientToken);
            Check(response, "Label_ErrorTitle");
            return new VaccinePatientDetails(new VaccinePatientModel { VaccinePatientProfiles = response.data }, patient);
        }

        /// <summary>
        /// Asks the server to text a new PIN to the patient; the server's error, or "" when sent.
        /// </summary>
        public static async Task<string> SendAuthenticationPIN(ValidateInfo pin)
        {
            return ErrorText(await PatientsApi.SendPIN(pin));
        }

        /// <summary>
        /// The server's error, or "" when the patient was removed from the account.
        /// </summary>
        public static async Task<string> RemovePatient(AccountPatient patient)
        {
            var request = new RemovePatientRequest { idUserToken = patient.idUserToken, idPatientToken = patient.idPatientToken };
            return ErrorText(await PatientsApi.RemovePatient(request));
        }

        /// <summary>
        /// The local check before a PIN is sent to the server: digits only, not empty.
        /// </summary>
        public static bool IsValidPIN(string pin)
        {
            return !string.IsNullOrEmpty(pin) && pin.All(char.IsDigit);
        }

        public static async Task<ApiResponse<bool>> ValidatePatientPIN(ValidateInfo pin)
        {
            var response = await PatientsApi.ValidatePIN(pin);
            CheckSession(response);
            return response;
        }

        public static AddPatient ShowAddPatient()
        {
            return new AddPatient(new AddPatientModel());
        }

        /// <summary>
        /// Adds the patient to the signed-in account; a refusal of the server is thrown as a
        /// UserException, so the form stays open.
        /// </summary>
        public static async Task<bool> AddPatient(AddPatientModel data)
        {
            var response = await PatientsApi.AddPatient(new AddPatientRequest
            {
                idUserToken = UserInfo.idUserToken,
                nvcFirstName = data.FirstName,
                nvcLastName = data.LastName,
                dtDOB = data.DOB,
                vcRxNumber = data.RxNumber,
                vcCompanyStoreID = data.SelectedStore?.vcCompanyStoreID,
                vcPassword = data.Password
            });
            Check(response, "AddPatient_AlertTitle");
            return true;
        }

        /// <summary>
        /// The signed-in user's page: the PatientList of the account's patients, or with
        /// Features.IsOnePatientPerAccount the own patient's prescriptions (vaccinations in the
        /// VaccineHistory process).
        /// </summary>
        public static async Task<Page> ShowPatients()
        {
            var response = await PatientsApi.GetPatients(UserInfo.idUserToken);
            Check(response, "Label_ErrorTitle");
            var patients = response.data ?? new List<AccountPatient>();
            if (!Features.IsOnePatientPerAccount)
            {
                return new PatientList(patients);
            }
            // Matching user and patient tokens mark the account's own patient.
            var own = patients.First(p => p.idUserToken == p.idPatientToken);
            return NavController.CurrentProcess.Title == "VaccineHistory" ? await ShowVaccinations(own) : await ShowPrescriptions(own);
        }

        static string ErrorText<T>(ApiResponse<T> response)
        {
            CheckSession(response);
            if (response.success)
            {
                return string.Empty;
            }
            return string.IsNullOrEmpty(response.errorMessage) ? AppResources.Get("Label_GeneralError") : response.errorMessage;
        }
    }
}
