/*
 * A tappable check box view whose state lives in a two-way bindable Checked property; each click
 * flips it and then raises ValueChanged.
 */
using System;
using Xamarin.Forms;

namespace TorvaNia.Base.UIControls
{
    public partial class BatchRefillCheckBox : ContentView
    {
        public BatchRefillCheckBox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The value is flipped before the event fires, so handlers read the new state; setting
        /// Checked directly or through a binding raises no ValueChanged.
        /// </summary>
        void OnClicked(object sender, EventArgs e)
        {
            Checked = !Checked;
            OnValueChanged();
        }

        public event ValueChangedEventHandler ValueChanged;
        public delegate void ValueChangedEventHandler(object source, EventArgs args);

        protected virtual void OnValueChanged()
        {
            ValueChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Starts unchecked, and TwoWay pushes each toggle back to the bound source.
        /// </summary>
        public static BindableProperty CheckedProperty =
            BindableProperty.Create("Checked", typeof(bool), typeof(BatchRefillCheckBox), false, BindingMode.TwoWay);

        public bool Checked
        {
            get { return (bool)GetValue(CheckedProperty); }
            set { SetValue(CheckedProperty, value); }
        }
    }
}
