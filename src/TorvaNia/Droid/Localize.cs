using System.Globalization;
using TorvaNia.Base.i18n;

namespace TorvaNia.Droid
{
    /// <summary>
    /// The device's language for the app's strings.
    /// </summary>
    public class Localize : ILocalize
    {
        public CultureInfo GetCurrentCultureInfo()
        {
            return CultureInfo.CurrentUICulture;
        }
    }
}
