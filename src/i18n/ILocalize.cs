using System.Globalization;

namespace TorvaNia.Base.i18n
{
    /// <summary>
    /// The platform's language; the head registers its implementation with DependencyService.
    /// </summary>
    public interface ILocalize
    {
        CultureInfo GetCurrentCultureInfo();
    }
}
