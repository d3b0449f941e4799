/*
 * Registers a bindable Prescription property on this view that holds a PatientProfileHistory.
 */
using TorvaNia.RxWebApi;
using Xamarin.Forms;

namespace TorvaNia.Base.UIControls
{
    public partial class PrescriptionHistoryItem : ContentView
    {
        /// <summary>
        /// The default object is built once here, so every item without its own value shares that
        /// instance.
        /// </summary>
        public static BindableProperty PrescriptionProperty = BindableProperty.Create("Prescription", typeof(PatientProfileHistory), typeof(PrescriptionHistoryItem), new PatientProfileHistory());
    }
}
