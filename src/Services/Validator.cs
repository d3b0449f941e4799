/*
 * Groups the form checks under one shared Instance, with one nested validator per kind of input.
 * No check throws: null or empty input returns false. The phone check strips every non-digit, and
 * the other checks trim before matching, so leading or trailing spaces do not fail a value.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net.Mail;
using System.Text.RegularExpressions;
using TorvaNia.Base.Extensions;

namespace TorvaNia.Base.Services
{
    /// <summary>
    /// Input checks shared by the forms.
    /// </summary>
    public class Validator
    {
        /// <summary>
        /// The nested validators keep no fields, so every caller can share this one object.
        /// </summary>
        public static Validator Instance { get; } = new Validator();

        public PhoneNumberValidator PhoneNumber { get; } = new PhoneNumberValidator();
        public RxNumberValidator RxNumber { get; } = new RxNumberValidator();
        public DateValidator Date { get; } = new DateValidator();
        public EmailValidator Email { get; } = new EmailValidator();
        public ZipCodeValidator ZipCode { get; } = new ZipCodeValidator();

        public class PhoneNumberValidator
        {
            /// <summary>
            /// Keeps the digits only; null gives an empty string.
            /// </summary>
            public string Clean(string value)
            {
                // char.IsDigit also accepts non-ASCII decimal digits. For example, "(555)
                // 123-4567" gives "5551234567".
                return string.IsNullOrEmpty(value) ? string.Empty : new string(value.Where(char.IsDigit).ToArray());
            }

            /// <summary>
            /// Ten digits, or eleven starting with the country code 1.
            /// </summary>
            public bool IsValid(string value)
            {
                var digits = Clean(value);
                // "1-555-123-4567" cleans to 11 digits that start with 1 and passes; 11 digits
                // that start with 2 fail. Letters in the input are dropped, not rejected.
                return digits.Length == 10 || (digits.Length == 11 && digits[0] == '1');
            }

            public string Format(string value)
            {
                // Formats whatever digits remain through the ToPhoneNumber extension, without
                // calling IsValid first.
                return Clean(value).ToPhoneNumber();
            }
        }

        public class RxNumberValidator
        {
            /// <summary>
            /// A store Rx number: 6 to 12 digits.
            /// </summary>
            public bool IsValid(string value)
            {
                // "1234567" passes and "12345" fails for having only five digits. In .NET, \d also
                // matches non-ASCII digits.
                return !string.IsNullOrEmpty(value) && Regex.IsMatch(value.Trim(), @"^\d{6,12}$");
            }

            /// <summary>
            /// Another pharmacy's Rx number: 4 to 20 letters, digits or dashes.
            /// </summary>
            public bool IsValidForTransfers(string value)
            {
                // "AB-1234" passes, while "AB 1234" fails because a space is not allowed.
                return !string.IsNullOrEmpty(value) && Regex.IsMatch(value.Trim(), @"^[A-Za-z0-9-]{4,20}$");
            }
        }

        public class DateValidator
        {
            /// <summary>
            /// A date written mm/dd/yyyy, not in the future and not before 1900.
            /// </summary>
            public bool IsValidDateOfBirth(string value)
            {
                // Only these two exact layouts parse, so "1/5/1980" and "01/05/1980" pass and
                // "1980-01-05" fails, unlike SafeConvert.ToDateTime, which falls back to a general
                // parse.
                if (string.IsNullOrWhiteSpace(value) ||
                    !DateTime.TryParseExact(value.Trim(), new[] { "MM/dd/yyyy", "M/d/yyyy" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date))
                {
                    return false;
                }
                // The parsed date has no time and DateTime.Today is midnight, so today's date
                // passes; any date in 1899 fails.
                return date.Year >= 1900 && date <= DateTime.Today;
            }
        }

        public class EmailValidator
        {
            public bool IsValid(string value)
            {
                if (string.IsNullOrWhiteSpace(value))
                {
                    return false;
                }
                try
                {
                    // MailAddress throws FormatException on text it cannot parse; the catch below
                    // turns that into false.
                    var address = new MailAddress(value.Trim());
                    return address.Address == value.Trim() && address.Host.Contains('.');
                }
                catch (FormatException)
                {
                    return false;
                }
            }
        }

        public class ZipCodeValidator
        {
            public bool IsValid(string value)
            {
                // "12345" and "12345-6789" pass; "123456789" fails because it has no dash.
                return !string.IsNullOrEmpty(value) && Regex.IsMatch(value.Trim(), @"^\d{5}(-\d{4})?$");
            }
        }
    }
}
