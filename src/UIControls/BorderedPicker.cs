using Xamarin.Forms;

namespace TorvaNia.Base.UIControls
{
    /// <summary>
    /// A picker that a phone's renderer draws with a border in BorderColor.
    /// </summary>
    public class BorderedPicker : Picker
    {
        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(BorderedPicker), Color.Default);

        public Color BorderColor
        {
            get { return (Color)GetValue(BorderColorProperty); }
            set { SetValue(BorderColorProperty, value); }
        }
    }
}
