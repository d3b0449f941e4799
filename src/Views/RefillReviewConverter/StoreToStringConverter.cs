namespace TorvaNia.Base.Views.RefillReviewConverter
{
    using TorvaNia.RxWebApi;
    using System;
    using System.Globalization;
    using Xamarin.Forms;

    /// <summary>
    /// The refill review's store text: the same lines as the store views show.
    /// </summary>
    public class StoreToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return TorvaNia.Base.UIControls.SelectedStoreViewConverter.StoreToStringConverter.StoreText(value as CompanyStore);
        }

        /// <summary>
        /// Display only; nothing is converted back to a store.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
