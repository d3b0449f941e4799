/*
 * Shows one vaccination record as a Xamarin.Forms view and gives screen readers a single spoken
 * summary of it. The constructor that takes a profile loads the XAML, stores the profile in the
 * bindable Vaccine property, then reads it back to build the accessibility label from the
 * converter's formatted fields.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TorvaNia.Base.i18n;
using TorvaNia.RxWebApi;
using TorvaNia.Base.UIControls.VaccinePatientDetailsItemConverter;

namespace TorvaNia.Base.UIControls
{
    public partial class VaccinePatientDetailsItem : ContentView
    {

        #region Bindable Properties

        /// <summary>
        /// The default is one profile object created when the property is registered, so every
        /// instance that never sets Vaccine shares it.
        /// </summary>
        public static BindableProperty VaccineProperty =
            BindableProperty.Create("Vaccine", typeof(VaccinePatientProfile),
                                    typeof(VaccinePatientDetailsItem),
                                    new VaccinePatientProfile());

        #endregion

        #region Public Properties

        public VaccinePatientProfile Vaccine
        {
            get { return (VaccinePatientProfile)GetValue(VaccineProperty); }
            set { SetValue(VaccineProperty, value); }
        }

        #endregion

        #region Class constructors

        public VaccinePatientDetailsItem()
        {
        }

        public VaccinePatientDetailsItem(VaccinePatientProfile vaccine)
        {
            InitializeComponent();

            // Must come before SetupAccessibility, which reads the label fields from Vaccine.
            Vaccine = vaccine;
            SetupAccessibility();
        }
        #endregion

        #region Private Methods

        private void SetupAccessibility()
        {
            var name = VaccinePatientDetailsConverter.ConvertName(Vaccine);
            var dob = VaccinePatientDetailsConverter.ConvertDOB(Vaccine, true);
            var soldDate = VaccinePatientDetailsConverter.ConvertSold(Vaccine, true);
            var vaccineName = VaccinePatientDetailsConverter.ConvertVaccineName(Vaccine);
            var location = VaccinePatientDetailsConverter.ConvertLocation(Vaccine);

            // The localized format takes five arguments in this order, {0} to {4}: name, birth date,
            // date given, vaccine and location.
            var vaccinationHistoryItemInfo = string.Format(AppText.Get("Accessibility_Prescription_History_Item_Format"),
                                                           name, dob, soldDate, vaccineName, location);
            // The label is built only here, and the property has no change callback, so assigning
            // Vaccine later leaves the spoken text unchanged.
            SetValue(AutomationProperties.NameProperty, vaccinationHistoryItemInfo);
            SetValue(AutomationProperties.IsInAccessibleTreeProperty, true);
        }
        #endregion
    }
}
