/*
 * Turns a ContactInfo into display text: an empty string for null, otherwise the last name, with
 * the first name in front when the AppConfigs flag is on.
 */
namespace TorvaNia.Base.Views.RefillReviewConverter
{
    using TorvaNia.Configs;
    using TorvaNia.RxWebApi;
    using System;
    using System.Globalization;
    using Xamarin.Forms;

    class ContactToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value casts without error and yields an empty string, but a value of any
            // other type throws here.
            ContactInfo info = (ContactInfo)value;
            if (info == null)
            {
                return "";
            }

            if (AppConfigs.EnableFirstNameForRefill)
            {
                return $"{info.nvcFirstName} {info.nvcLastName}";
            }
            return $"{info.nvcLastName}";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
