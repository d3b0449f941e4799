/*
 * Formats fields of a VaccinePatientProfile as text. VaccinePatientDetailsConverter holds the
 * rules as static methods. Each IValueConverter casts its bound value and calls the matching
 * method, with the date converters always using the numeric form. A value that is not a
 * VaccinePatientProfile counts as null and gives "". ConvertBack returns null in every converter.
 */
using System;
using System.Globalization;
using TorvaNia.RxWebApi;
using Xamarin.Forms;

namespace TorvaNia.Base.UIControls.VaccinePatientDetailsItemConverter
{
    /// <summary>
    /// The text of a vaccination card's fields; the converters and the card's spoken summary both
    /// use these. A null record gives "".
    /// </summary>
    public static class VaccinePatientDetailsConverter
    {
        public static string ConvertName(VaccinePatientProfile vaccine)
        {
            if (vaccine == null)
            {
                return "";
            }
            // Null names interpolate as empty, and Trim removes the joining space. Only a first
            // name "Ann" gives "Ann", and no names give "".
            return $"{vaccine.nvcFirstName} {vaccine.nvcLastName}".Trim();
        }

        /// <summary>
        /// forAccessibility picks the spelled-out date form for the spoken summary instead of the
        /// numeric one.
        /// </summary>
        public static string ConvertDOB(VaccinePatientProfile vaccine, bool forAccessibility)
        {
            return vaccine == null ? "" : ConvertDate(vaccine.dtDOB, forAccessibility);
        }

        public static string ConvertSold(VaccinePatientProfile vaccine, bool forAccessibility)
        {
            return vaccine == null ? "" : ConvertDate(vaccine.dtSold, forAccessibility);
        }

        public static string ConvertVaccineName(VaccinePatientProfile vaccine)
        {
            // A null record and a null vaccine name both give "".
            return vaccine?.nvcVaccineName ?? "";
        }

        public static string ConvertLocation(VaccinePatientProfile vaccine)
        {
            return vaccine?.nvcLocation ?? "";
        }

        /// <summary>
        /// MM/dd/yyyy, or "MMMM d, yyyy" when forAccessibility; DateTime.MinValue (unset) gives "".
        /// </summary>
        static string ConvertDate(DateTime date, bool forAccessibility)
        {
            // An unset DateTime field holds default(DateTime), which equals MinValue, so such a
            // date shows nothing rather than 01/01/0001.
            if (date == DateTime.MinValue)
            {
                return "";
            }
            // The invariant culture keeps English month names and slash separators on every
            // device. March 4, 1980 gives "03/04/1980", or "March 4, 1980" in the accessible form.
            return date.ToString(forAccessibility ? "MMMM d, yyyy" : "MM/dd/yyyy", CultureInfo.InvariantCulture);
        }
    }

    public class PatientNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return VaccinePatientDetailsConverter.ConvertName(value as VaccinePatientProfile);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    public class DOBConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Bindings get the numeric form; false is fixed here and in SoldDateConverter.
            return VaccinePatientDetailsConverter.ConvertDOB(value as VaccinePatientProfile, false);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    public class SoldDateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Same rules as the date of birth, applied to dtSold.
            return VaccinePatientDetailsConverter.ConvertSold(value as VaccinePatientProfile, false);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    public class VaccineNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return VaccinePatientDetailsConverter.ConvertVaccineName(value as VaccinePatientProfile);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    public class LocationConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return VaccinePatientDetailsConverter.ConvertLocation(value as VaccinePatientProfile);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
