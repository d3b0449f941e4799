/*
 * Shows one prescription as a reusable Xamarin.Forms view whose state lives in bindable
 * properties, so XAML or code can bind the click command, prescription, refill flag, autofill flag
 * and last-label margin. The constructor that takes a PatientProfile derives IsAutofill and the
 * margin from that profile. Both constructors then build a spoken description from the converter
 * outputs and place it on the view's automation properties.
 */
using TorvaNia.RxWebApi;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TorvaNia.Base.UIControls.PrescriptionItemConverter;
using TorvaNia.Base.i18n;

namespace TorvaNia.Base.UIControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrescriptionItem : ContentView
    {
        /// <summary>
        /// Registered without a default value, so ClickCommand reads null until something assigns
        /// it.
        /// </summary>
        public static readonly BindableProperty ClickCommandProperty =
            BindableProperty.Create(
                propertyName: nameof(ClickCommand),
                returnType: typeof(Command),
                declaringType: typeof(PrescriptionItem)
            );

        /// <summary>
        /// The default PatientProfile is created once, when the property is registered, so every
        /// instance that never gets a Prescription reads that same object. TwoWay lets changes flow
        /// back to a bound source.
        /// </summary>
        public static BindableProperty PrescriptionProperty =
            BindableProperty.Create(
                propertyName: nameof(Prescription),
                returnType: typeof(PatientProfile),
                declaringType: typeof(PrescriptionItem),
                defaultValue: new PatientProfile(),
                defaultBindingMode: BindingMode.TwoWay
            );

        public static BindableProperty IsRefillableProperty =
            BindableProperty.Create(
            nameof(IsRefillable),
            typeof(bool),
            typeof(PrescriptionItem),
                defaultValue: false,
                defaultBindingMode: BindingMode.TwoWay
            );

        /// <summary>
        /// In the shown code, only the profile constructor sets this flag.
        /// </summary>
        public static BindableProperty IsAutofillProperty =
            BindableProperty.Create(
            nameof(IsAutofill),
            typeof(bool),
            typeof(PrescriptionItem),
                defaultValue: false
            );

        /// <summary>
        /// This default equals the non-autofill margin the profile constructor picks.
        /// </summary>
        public static BindableProperty LastLabelMarginProperty =
            BindableProperty.Create(
            nameof(LastLabelMargin),
            typeof(Thickness),
            typeof(PrescriptionItem),
            defaultValue: new Thickness(15, 0, 0, 11)
            );

        public PrescriptionItem()
        {
            InitializeComponent();
            // Here Prescription still holds the default profile, so the accessibility text
            // describes that profile and not a value bound later.
            SetupAccessibility();
        }

        public PrescriptionItem(PatientProfile prescription)
        {
            InitializeComponent();
            this.Prescription = prescription;
            // Only the value 1 counts as autofill, so 0, 2 or any other number gives false.
            this.IsAutofill = Prescription.isAutofill == 1;
            // An autofill item drops the bottom margin from 11 to 0, so the last label sits flush
            // with the bottom.
            this.LastLabelMargin = IsAutofill ? 
                new Thickness(15, 0, 0, 0) : new Thickness(15, 0, 0, 11);
            // This runs after Prescription is assigned, so the spoken text describes the profile
            // that was passed in.
            SetupAccessibility();
        }

        private void SetupAccessibility()
        {
            //sometimes accessibility hints are not read
            //so they're read here, while setting up this control
            var name = PrescriptionConverter.ConvertName(Prescription);
            var rx = PrescriptionConverter.ConvertRx(Prescription);
            var refills = PrescriptionConverter.ConvertRefills(Prescription);
            var expires = PrescriptionConverter.ConvertExpires(Prescription, true);
            // The localized format receives its arguments in the order name, rx, refills, expires.
            var accessibilityText = string.Format(AppText.Get("Accessibility_Prescription_Item_Format"),
                name, rx, refills, expires);
            //use AutomationProperties.Name to convey the information
            this.SetValue(AutomationProperties.NameProperty, accessibilityText);
            //AutomationProperties.HelpText is read automatically when available
            //set it as "double tap to open..." for the users to know what will happen when they activate the control
            this.SetValue(AutomationProperties.HelpTextProperty, AppText.Get("Accessibility_Double_Tap"));
            // Marks the whole view as a single accessible element.
            this.SetValue(AutomationProperties.IsInAccessibleTreeProperty, true);
        }

        /// <summary>
        /// Reads and writes the refillCheckBox field directly, not through a bindable property.
        /// </summary>
        public BatchRefillCheckBox RefillCheckBox
        {
            set { refillCheckBox = value; }
            get { return refillCheckBox; }
        }

        public Command ClickCommand
        {
            set { SetValue(ClickCommandProperty, value); }
            get { return (Command)GetValue(ClickCommandProperty); }
        }

        public PatientProfile Prescription
        {
            set
            {
                // Setting the prescription here does not rebuild the accessibility text,
                // IsAutofill or LastLabelMargin, because those are derived only in the
                // constructors.
                SetValue(PrescriptionProperty, value);
            }
            get { return (PatientProfile)GetValue(PrescriptionProperty); }
        }

        public bool IsRefillable
        {
            set { SetValue(IsRefillableProperty, value); }
            get { return (bool)GetValue(IsRefillableProperty); }
        }

        public bool IsAutofill
        {
            set { SetValue(IsAutofillProperty, value); }
            get { return (bool)GetValue(IsAutofillProperty); }
        }

        public Thickness LastLabelMargin
        {
            set { SetValue(LastLabelMarginProperty, value); }
            get { return (Thickness)GetValue(LastLabelMarginProperty); }
        }
    }
}
