using System;
using TorvaNia.RxWebApi;

namespace TorvaNia.Base.ViewModels
{
    public class PatientViewModel
    {
        public PatientViewModel(AccountPatient patient, Action<AccountPatient> clicked, Action<AccountPatient> delete) => throw new NotImplementedException("Patients, PIN validation, prescriptions, Rx image and vaccine history");
    }
}
