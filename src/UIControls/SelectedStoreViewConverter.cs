/*
 * Value converters that turn a bound CompanyStore into display text or into a bool. Every
 * converter relies on the one HasStore test: a store counts only when it is non-null and has a
 * non-empty vcCompanyStoreID. StoreText builds the multi-line text. NewStoreToStringConverter
 * reuses it and puts a localized placeholder in place of the empty result. ConvertBack returns
 * null in each converter, so nothing is converted back to a store.
 */
using System;
using System.Globalization;
using TorvaNia.Base.Extensions;
using TorvaNia.Base.i18n;
using TorvaNia.RxWebApi;
using Xamarin.Forms;

namespace TorvaNia.Base.UIControls.SelectedStoreViewConverter
{
    /// <summary>
    /// A store as four lines: name, address, "city, state zip", formatted phone. Null, or a store
    /// with no vcCompanyStoreID (the views' default empty store), gives "".
    /// </summary>
    public class StoreToStringConverter : IValueConverter
    {
        public static string StoreText(CompanyStore store)
        {
            if (!IsHaveStoreConverter.HasStore(store))
            {
                return "";
            }
            // TrimEnd drops trailing whitespace, so an empty last field leaves no dangling newline
            // or space at the end of the text.
            return $"{store.nvcStoreName}\n{store.nvcAddress}\n{store.nvcCity}, {store.vcState} {store.vcZip}\n{store.vcPharmacyPhone.ToPhoneNumber()}".TrimEnd();
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A value that is not a CompanyStore becomes null through the cast, and StoreText
            // turns that into "".
            return StoreText(value as CompanyStore);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// As StoreToStringConverter, but with no store it shows the "NewRefillStoreView_NoStore"
    /// string.
    /// </summary>
    public class NewStoreToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var store = value as CompanyStore;
            if (!IsHaveStoreConverter.HasStore(store))
            {
                // Checked here, before StoreText, because StoreText would otherwise give "" and
                // the placeholder would never show.
                return AppResources.Get("NewRefillStoreView_NoStore");
            }
            return StoreToStringConverter.StoreText(store);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// Gives true when the bound value passes HasStore; anything that is not a CompanyStore counts
    /// as no store.
    /// </summary>
    public class IsHaveStoreConverter : IValueConverter
    {
        /// <summary>
        /// The one store test the other converters share. Changing it changes what every store view
        /// treats as empty.
        /// </summary>
        public static bool HasStore(CompanyStore store)
        {
            return store != null && !string.IsNullOrEmpty(store.vcCompanyStoreID);
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return HasStore(value as CompanyStore);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    public class IsNoStoreConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Exactly the negation of IsHaveStoreConverter, so a view can pair the two to show one
            // element or the other.
            return !IsHaveStoreConverter.HasStore(value as CompanyStore);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
