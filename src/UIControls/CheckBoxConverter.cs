/*
 * Inverts a check box's bool for bindings: true gives false, and false, null or any non-bool gives
 * true. ConvertBack returns null.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace TorvaNia.Base.UIControls.CheckBoxConverter
{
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
}
