/*
 * Two one-way value converters for a batch-refill check box. Both read a bool and treat null or
 * any non-bool as unchecked, and ConvertBack returns null.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace TorvaNia.Base.UIControls.BatchRefillCheckBoxConverter
{
    /// <summary>
    /// Inverts the checked state: true gives false, while false, null or any non-bool gives true.
    /// </summary>
    public class IsNotCheckedConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool && (bool)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// A checked box takes the "PrescriptionRefillCheckBoxOn" colour (a light teal when the
    /// application has none); an unchecked one is white.
    /// </summary>
    public class BackgroundColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is bool && (bool)value))
            {
                return Color.White;
            }
            // The resource is looked up on every conversion, so a colour replaced at run time is
            // used the next time the binding updates. A resource of another type, or no running
            // Application, falls through to the fixed teal.
            if (Application.Current != null && Application.Current.Resources.TryGetValue("PrescriptionRefillCheckBoxOn", out object color) && color is Color)
            {
                return color;
            }
            return Color.FromHex("#B2DFDB");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
