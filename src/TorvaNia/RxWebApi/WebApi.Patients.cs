/*
 * Patient calls on the pharmacy server, all made through WebApi.Send. Reads of the patient list,
 * prescriptions and vaccinations are GETs that carry the user token, and where needed the patient
 * token, in the query string. Adding and removing a patient, sending a PIN and checking it are
 * POSTs with the request as a JSON body. SendPIN and ValidatePIN take the same ValidateInfo and
 * differ only in path.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace TorvaNia.RxWebApi
{
    public interface IPatientsApi
    {
        Task<ApiResponse<List<AccountPatient>>> GetPatients(Guid userToken);
        Task<ApiResponse<AccountPatient>> AddPatient(AddPatientRequest request);
        Task<ApiResponse<bool>> RemovePatient(RemovePatientRequest request);
        Task<ApiResponse<bool>> SendPIN(ValidateInfo info);
        Task<ApiResponse<bool>> ValidatePIN(ValidateInfo info);
        Task<ApiResponse<List<PatientProfile>>> GetPrescriptions(Guid userToken, Guid patientToken);
        Task<ApiResponse<List<VaccinePatientProfile>>> GetVaccinations(Guid userToken, Guid patientToken);
    }

    public partial class WebApi
    {
        class PatientsApi : IPatientsApi
        {
            readonly WebApi api;
            public PatientsApi(WebApi api) { this.api = api; }

            public Task<ApiResponse<List<AccountPatient>>> GetPatients(Guid userToken)
            {
                // The list is read from api/account/patients, while every other patient call here
                // uses api/patients. The interpolated Guid holds only hex digits and hyphens, so
                // the query needs no escaping.
                return api.Send<List<AccountPatient>>(HttpMethod.Get, $"api/account/patients?token={userToken}");
            }

            public Task<ApiResponse<AccountPatient>> AddPatient(AddPatientRequest request)
            {
                return api.Send<AccountPatient>(HttpMethod.Post, "api/patients/add", request);
            }

            public Task<ApiResponse<bool>> RemovePatient(RemovePatientRequest request)
            {
                return api.Send<bool>(HttpMethod.Post, "api/patients/remove", request);
            }

            public Task<ApiResponse<bool>> SendPIN(ValidateInfo info)
            {
                return api.Send<bool>(HttpMethod.Post, "api/patients/sendpin", info);
            }

            public Task<ApiResponse<bool>> ValidatePIN(ValidateInfo info)
            {
                return api.Send<bool>(HttpMethod.Post, "api/patients/validate", info);
            }

            public Task<ApiResponse<List<PatientProfile>>> GetPrescriptions(Guid userToken, Guid patientToken)
            {
                // The path comes out as api/patients/prescriptions?token=<user
                // guid>&patient=<patient guid>. Both parameters are Guids, so passing the
                // arguments in the wrong order still compiles and sends each token under the
                // other's name.
                return api.Send<List<PatientProfile>>(HttpMethod.Get, $"api/patients/prescriptions?token={userToken}&patient={patientToken}");
            }

            public Task<ApiResponse<List<VaccinePatientProfile>>> GetVaccinations(Guid userToken, Guid patientToken)
            {
                // Same query shape as GetPrescriptions, with userToken first and patientToken
                // second.
                return api.Send<List<VaccinePatientProfile>>(HttpMethod.Get, $"api/patients/vaccinations?token={userToken}&patient={patientToken}");
            }
        }
    }
}
