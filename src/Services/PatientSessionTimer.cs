using System;

namespace TorvaNia.Base.Services
{
    /// <summary>
    /// Closes a patient's data and goes home when the user leaves it idle.
    /// </summary>
    public class PatientSessionTimer
    {
        public void ResetTimer() => throw new NotImplementedException("Patients, PIN validation, prescriptions, Rx image and vaccine history");
        public void StopTimer() => throw new NotImplementedException("Patients, PIN validation, prescriptions, Rx image and vaccine history");
    }
}
