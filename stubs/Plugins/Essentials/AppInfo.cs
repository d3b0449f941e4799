// Stand-in for Xamarin.Essentials AppInfo (the NuGet build throws off a phone), called members
// only. The "app" is the entry assembly (the head when run with dotnet run): VersionString is its
// version as major.minor.build, BuildString its revision (or "0"), Name and PackageName its
// name. Without an entry assembly, version "1.0.0" and name "TorvaNia". ShowSettingsUI prints
// "appinfo: show settings" through DeviceLog.
using System;
using System.Reflection;

namespace Xamarin.Essentials
{
    public static class AppInfo
    {
        public static string VersionString => Version().ToString(3);

        public static string BuildString
        {
            get
            {
                int revision = Version().Revision;
                return revision < 0 ? "0" : revision.ToString();
            }
        }

        public static string Name => Assembly.GetEntryAssembly()?.GetName().Name ?? "TorvaNia";

        public static string PackageName => Name;

        public static void ShowSettingsUI()
        {
            DeviceLog.Write("appinfo: show settings");
        }

        // Missing parts of the version (e.g. build) count as 0, so ToString(3) always works.
        static Version Version()
        {
            Version version = Assembly.GetEntryAssembly()?.GetName().Version ?? new Version(1, 0, 0);
            return new Version(version.Major, version.Minor, Math.Max(version.Build, 0), Math.Max(version.Revision, 0));
        }
    }
}
