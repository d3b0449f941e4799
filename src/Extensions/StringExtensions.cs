/*
 * Formats phone strings by their digit count and masks e-mail addresses for display, returning an
 * empty string for blank or unparseable input.
 */
using System;
using System.Net.Mail;
using System.Text.RegularExpressions;

namespace TorvaNia.Base.Extensions
{
    public static class StringExtensions
    {
        public static string ToPhoneNumber(this string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return string.Empty;
            }
            // Only digits are kept, so "(555) 123-4567" becomes "5551234567", takes the 10-digit
            // branch and gives "555-123-4567"; any other length comes back as bare digits.
            value = new Regex(@"\D").Replace(value, string.Empty);
            switch (value.Length)
            {
                case 7:
                    return Convert.ToInt64(value).ToString("###-####");
                case 10:
                    return Convert.ToInt64(value).ToString("###-###-####");
                case 11:
                    return Convert.ToInt64(value).ToString("#-###-###-####");
                default:
                    return value;
            }
        }

        public static string ToMaskedEmail(this string value)
        {
            // Keeps the first two characters and stars the rest, and from five characters on also
            // keeps the last two: "ab" stays as it is, "abcd" gives "ab**", "johnsmith" gives
            // "jo*****th".
            string MaskText(string text)
            {
                if (string.IsNullOrWhiteSpace(text))
                {
                    return string.Empty;
                }

                if (text.Length <= 2)
                {
                    return text;
                }

                if (text.Length > 2 && text.Length <= 4)
                {
                    var last = text.Substring(2);
                    return text.Substring(0, 2) + new string('*', last.Length);
                }

                var hidden = text.Substring(2, text.Length - 4);
                return text.Substring(0, 2) + new string('*', hidden.Length) + text.Substring(text.Length - 2);
            }

            try
            {
                // MailAddress parses the input and splits it into User and Host, which are masked
                // separately; invalid or empty input makes it throw, and the catch turns that into
                // an empty string.
                var email = new MailAddress(value);

                var user = MaskText(email.User);
                var host = MaskText(email.Host);

                return $"{user}@{host}";
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
    }
}
