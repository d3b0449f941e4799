using System;
using Xamarin.Forms;

namespace TorvaNia.Base.UIControls
{
    public class PatientListCell : ViewCell
    {
        public PatientListCell() => throw new NotImplementedException("Patients, PIN validation, prescriptions, Rx image and vaccine history");
    }
}
