/*
 * Named pages of the settings screens.
 */
namespace TorvaNia.Base.Controllers
{
    public enum SettingsPages
    {
        SettingsMain,
        PrivacyPolicy,
        TermsOfUse,
        SMSLink,
        DebugScreen
    }
}
