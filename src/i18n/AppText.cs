/*
 * XAML markup extension that turns its Text key into a localized string through AppResources, with
 * one key reserved for the app's version and build.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;

namespace TorvaNia.Base.i18n
{
    [ContentProperty("Text")]
    public class AppText : IMarkupExtension
    {
        #region Public Properties
        public string Text { get; set; }

        public string DisplayVersion => string.Format("Version: {0} Build: {1}", AppInfo.VersionString, AppInfo.BuildString);
        #endregion

        #region Public Functions
        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (string.IsNullOrEmpty(Text))
                return string.Empty;

            // The literal key "DisplayVersion" is answered from AppInfo and never looked up in the
            // resource table.
            if (Text == "DisplayVersion")
                return DisplayVersion;
            else
                return AppResources.Get(Text);
        }

        public static string Get(string key) => AppResources.Get(key);
        #endregion Public Functions
    }
}
