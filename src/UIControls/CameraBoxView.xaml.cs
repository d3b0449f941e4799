/*
 * A reusable Xamarin.Forms content view that holds a click command, a label text, an instruction
 * text, an "after" flag and an icon as bindable properties. The paired markup is loaded by
 * InitializeComponent. XAML can create the view through the parameterless constructor and set or
 * bind each property. Code can instead pass the values straight to the second constructor.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorvaNia.Base.UIControls {
    public partial class CameraBoxView : ContentView {

        /// <summary>
        /// Defaults to null and uses OneWay binding, so values flow from a binding source into this
        /// view but never back out.
        /// </summary>
        public static readonly BindableProperty ClickCommandProperty =
            BindableProperty.Create(
                nameof(ClickCommand),
                typeof(Command),
                typeof(CameraBoxView),
                default(Command),
                BindingMode.OneWay);

        /// <summary>
        /// The wrapper only casts what the bindable property store holds, so setting it through
        /// SetValue from elsewhere has the same effect.
        /// </summary>
        public Command ClickCommand {
            get { return (Command)GetValue(ClickCommandProperty); }
            set { SetValue(ClickCommandProperty, value); }
        }

        /// <summary>
        /// Defaults to an empty string rather than null, so an unset label reads as "".
        /// </summary>
        public static readonly BindableProperty LabelTextProperty =
            BindableProperty.Create(
                nameof(LabelText),
                typeof(string),
                typeof(CameraBoxView),
                "",
                BindingMode.OneWay);

        public string LabelText {
            get { return (string)GetValue(LabelTextProperty); }
            set { SetValue(LabelTextProperty, value); }
        }

        public static readonly BindableProperty InstructionTextProperty =
            BindableProperty.Create(
                nameof(InstructionText),
                typeof(string),
                typeof(CameraBoxView),
                "",
                BindingMode.OneWay);

        public string InstructionText {
            get { return (string)GetValue(InstructionTextProperty); }
            set { SetValue(InstructionTextProperty, value); }
        }

        /// <summary>
        /// Defaults to false, which the second constructor also uses when isAfter is omitted.
        /// </summary>
        public static readonly BindableProperty IsAfterProperty =
            BindableProperty.Create(
                nameof(IsAfter),
                typeof(bool),
                typeof(CameraBoxView),
                false,
                BindingMode.OneWay);

        public bool IsAfter {
            get { return (bool)GetValue(IsAfterProperty); }
            set { SetValue(IsAfterProperty, value); }
        }

        /// <summary>
        /// Defaults to null, so a view created without an icon has no image source.
        /// </summary>
        public static readonly BindableProperty IconSourceProperty =
            BindableProperty.Create(
                nameof(IconSource),
                typeof(ImageSource),
                typeof(CameraBoxView),
                null,
                BindingMode.OneWay);

        public ImageSource IconSource {
            get { return (ImageSource)GetValue(IconSourceProperty); }
            set { SetValue(IconSourceProperty, value); }
        }

        public CameraBoxView() {
            InitializeComponent();
        }

        /// <summary>
        /// The properties are assigned before InitializeComponent, so they already hold the passed
        /// values when the markup is loaded.
        /// </summary>
        public CameraBoxView(
            Command clickCommand,
            string cameraBoxLabelText,
            string instruction,
            ImageSource iconSource = null,
            bool isAfter = false) {
            ClickCommand = clickCommand;
            LabelText = cameraBoxLabelText;
            InstructionText = instruction;
            IsAfter = isAfter;
            IconSource = iconSource;

            InitializeComponent();
        }
    }
}
