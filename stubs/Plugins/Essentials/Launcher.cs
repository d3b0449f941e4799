// Stand-in for Xamarin.Essentials Launcher (the NuGet build throws off a phone), called members
// only. The other apps on the "phone" are listed in the environment variable
// TORVANIA_INSTALLED_APPS (comma-separated, read at each call): CanOpenAsync is true only when an
// entry equals the uri's scheme (a trailing ":" or "://" on the entry is ignored) or the whole
// uri, case ignored. OpenAsync opens nothing: it prints "launcher: open <uri>" through DeviceLog.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Launcher
    {
        public const string InstalledAppsVariable = "TORVANIA_INSTALLED_APPS";

        public static Task<bool> CanOpenAsync(string uri)
        {
            if (string.IsNullOrWhiteSpace(uri))
                throw new ArgumentNullException(nameof(uri));

            string scheme = SchemeOf(uri.Trim());
            string installed = Environment.GetEnvironmentVariable(InstalledAppsVariable) ?? "";
            foreach (string item in installed.Split(','))
            {
                string entry = item.Trim();
                if (entry.Length == 0)
                    continue;
                if (string.Equals(entry, uri.Trim(), StringComparison.OrdinalIgnoreCase))
                    return Task.FromResult(true);
                string entryScheme = entry.TrimEnd('/').TrimEnd(':');
                if (scheme != null && string.Equals(entryScheme, scheme, StringComparison.OrdinalIgnoreCase))
                    return Task.FromResult(true);
            }
            return Task.FromResult(false);
        }

        public static Task<bool> OpenAsync(string uri)
        {
            DeviceLog.Write("launcher: open " + uri);
            return Task.FromResult(true);
        }

        public static Task OpenAsync(Uri uri)
        {
            DeviceLog.Write("launcher: open " + uri);
            return Task.CompletedTask;
        }

        // The text before the first ":", or null when there is none.
        static string SchemeOf(string uri)
        {
            int colon = uri.IndexOf(':');
            return colon > 0 ? uri.Substring(0, colon) : null;
        }
    }
}
