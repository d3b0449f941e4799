/*
 * A tappable check box view: each click flips the bindable Checked flag and then raises
 * ValueChanged, with Checked binding two-way by default and FontSize defaulting to 45.
 */
using TorvaNia.Base.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorvaNia.Base.UIControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CheckBox : ContentView
    {
        /// <summary>
        /// Starts unchecked; the TwoWay default lets a bound source receive each toggle without
        /// setting a binding mode.
        /// </summary>
        public static BindableProperty CheckedProperty =
            BindableProperty.Create(nameof(Checked), typeof(bool), typeof(CheckBox), false, BindingMode.TwoWay);

        public static readonly BindableProperty FontSizeProperty =
            BindableProperty.Create(nameof(FontSize), typeof(int), typeof(CheckBox), 45, BindingMode.TwoWay);

        public CheckBox()
        {
            InitializeComponent();
        }

        private void OnClicked(object sender, EventArgs e)
        {

            // The toggle runs before the event, so handlers read the new state.
            this.Checked = !this.Checked;
            this.OnValueChanged();
            
        }

        public event ValueChangedEventHandler ValueChanged;
        public delegate void ValueChangedEventHandler(object source, EventArgs args);

        /// <summary>
        /// ValueChanged is raised only from OnClicked, so assigning Checked in code or through a
        /// binding does not raise it.
        /// </summary>
        protected virtual void OnValueChanged()
        {
            if (ValueChanged != null)
                ValueChanged(this, EventArgs.Empty);
        }

        public bool Checked
        {
            get { return (bool)GetValue(CheckedProperty); }
            set { SetValue(CheckedProperty, value); }
        }

        public int FontSize
        {
            get { return (int)GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }

    }
}
