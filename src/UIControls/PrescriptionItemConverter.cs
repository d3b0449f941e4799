/*
 * Turns a PatientProfile into the text of a prescription card's fields. PrescriptionConverter
 * holds the formatting as static methods. Each IValueConverter class casts the bound value with as
 * and calls one of those methods, so a value that is not a PatientProfile is shown like null, as
 * "". Every converter is one-way, and ConvertBack returns null.
 */
using System;
using System.Globalization;
using TorvaNia.RxWebApi;
using Xamarin.Forms;

namespace TorvaNia.Base.UIControls.PrescriptionItemConverter
{
    /// <summary>
    /// The text of a prescription card's fields; the converters and the card's spoken summary
    /// both use these. A null prescription gives "".
    /// </summary>
    public static class PrescriptionConverter
    {
        public static string ConvertName(PatientProfile prescription)
        {
            return prescription?.nvcDrugName ?? "";
        }

        public static string ConvertRx(PatientProfile prescription)
        {
            return prescription?.vcRxNumber ?? "";
        }

        public static string ConvertRefills(PatientProfile prescription)
        {
            // The invariant culture keeps the count independent of the device's culture: 3 gives
            // "3", and 0 is still shown as "0".
            return prescription == null ? "" : prescription.iRefillsRemaining.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// MM/dd/yyyy, or "MMMM d, yyyy" (words a screen reader says well) when forAccessibility.
        /// An unset date gives "".
        /// </summary>
        public static string ConvertExpires(PatientProfile prescription, bool forAccessibility)
        {
            // A DateTime left at its default MinValue would otherwise print as 01/01/0001.
            if (prescription == null || prescription.dtExpires == DateTime.MinValue)
            {
                return "";
            }
            // The invariant culture fixes English month names and the literal slashes. MM and dd
            // pad to two digits, so the fifth of March gives 03/05 followed by the four-digit
            // year, or "March 5," and the year when forAccessibility is true.
            return prescription.dtExpires.ToString(forAccessibility ? "MMMM d, yyyy" : "MM/dd/yyyy", CultureInfo.InvariantCulture);
        }

        public static string ConvertFacilityId(PatientProfile prescription)
        {
            return prescription?.vcFacilityID ?? "";
        }
    }

    public class DrugNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return PrescriptionConverter.ConvertName(value as PatientProfile);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    public class RxConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return PrescriptionConverter.ConvertRx(value as PatientProfile);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// Shows the remaining refill count through ConvertRefills, so a null or non-PatientProfile
    /// value gives "" rather than "0".
    /// </summary>
    public class RefillRemainConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return PrescriptionConverter.ConvertRefills(value as PatientProfile);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// Always passes false, so bound text shows the numeric MM/dd/yyyy form. The spoken form comes
    /// from calling ConvertExpires directly with true.
    /// </summary>
    public class ExpiresConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return PrescriptionConverter.ConvertExpires(value as PatientProfile, false);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    public class FacilityIdConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return PrescriptionConverter.ConvertFacilityId(value as PatientProfile);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
