using System;
using TorvaNia.Resources.Localization;
using TorvaNia.RxWebApi;
using Xamarin.Forms;
using DateTime = System.DateTime;
using Double = System.Double;
using Label = Xamarin.Forms.Label;
using String = System.String;

namespace TorvaNia.Base.UIControls
{
    public partial class PrescriptionItem : ContentView
    {
        public static readonly BindableProperty ClickCommandProperty = BindableProperty.Create("ClickCommand",
            typeof(Command), typeof(SelectedStoreView));

        /// <summary>
        /// One default PatientProfile is created here and shared by every item left unbound;
        /// bindings default to two-way.
        /// </summary>
        public static BindableProperty PrescriptionProperty = BindableProperty.Create("Prescription", typeof(PatientProfile),
            typeof(PrescriptionItem), new PatientProfile(), BindingMode.TwoWay);

        public static BindableProperty IsRefillableProperty = BindableProperty.Create("IsRefillable", typeof(bool),
            typeof(PrescriptionItem), false, BindingMode.TwoWay);

        /// <summary>
        /// Unlike IsRefillable, this binds one-way unless a binding sets its mode.
        /// </summary>
        public static BindableProperty IsAutofillProperty = BindableProperty.Create("IsAutofill", typeof(bool),
            typeof(PrescriptionItem), false);

        public static BindableProperty LastLabelMarginProperty = BindableProperty.Create("LastLabelMargin",
            typeof(Thickness), typeof(PrescriptionItem), new Thickness(0.0, 0, 0, 0.0));
    }
}
