using System;
using System.Globalization;

namespace TorvaNia.Base.Services
{
    /// <summary>
    /// Conversions that never throw; both the extension and the static call form meet these.
    /// </summary>
    public static class SafeConvert
    {
        /// <summary>
        /// true, a non-zero number, or the texts "true", "1", "yes" give true; anything else false.
        /// </summary>
        public static bool ToBool(this object value)
        {
            switch (value)
            {
                case null:
                    return false;
                case bool b:
                    return b;
                case string s:
                    s = s.Trim().ToLowerInvariant();
                    return s == "true" || s == "1" || s == "yes";
                case IConvertible c:
                    try
                    {
                        return c.ToDouble(CultureInfo.InvariantCulture) != 0;
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                default:
                    return ToBool(value.ToString());
            }
        }

        /// <summary>
        /// Reads mm/dd/yyyy (or any invariant date); DateTime.MinValue when it is not a date.
        /// </summary>
        public static DateTime ToDateTime(this string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return DateTime.MinValue;
            }
            if (DateTime.TryParseExact(value.Trim(), new[] { "MM/dd/yyyy", "M/d/yyyy" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date) ||
                DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
            {
                return date;
            }
            return DateTime.MinValue;
        }
    }
}
