/*
 * Builds the display text and tap commands for one patient row from an AccountPatient, or an inert
 * blank row when the patient is null.
 */
using System;
using TorvaNia.Base.i18n;
using TorvaNia.RxWebApi;
using Xamarin.Forms;

namespace TorvaNia.Base.ViewModels
{
    /// <summary>
    /// One row of the patient list. The blank item (no patient) shows nothing and does nothing.
    /// </summary>
    public class PatientViewModel
    {
        public string Name { get; }
        public string Status { get; }
        public bool HasPatient { get; }
        public Command ClickedCommand { get; }
        public Command DeleteCommand { get; }

        public PatientViewModel(AccountPatient patient, Action<AccountPatient> clicked, Action<AccountPatient> delete)
        {
            HasPatient = patient != null;
            Name = HasPatient ? $"{patient.nvcFirstName} {patient.nvcLastName}".Trim() : string.Empty;
            // iActivated picks between the two localized status strings.
            Status = HasPatient ? AppResources.Get(patient.iActivated ? "PatientList_Validated" : "PatientList_NotValidated") : string.Empty;
            // The commands capture the patient. The HasPatient guard makes them do nothing on the
            // blank row, and a null action is skipped as well.
            ClickedCommand = new Command(() => { if (HasPatient) clicked?.Invoke(patient); });
            DeleteCommand = new Command(() => { if (HasPatient) delete?.Invoke(patient); });
        }
    }
}
