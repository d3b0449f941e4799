// Stand-in for Xamarin.Essentials Browser, called members only. No browser opens: OpenAsync
// prints "browser: open <uri>" through DeviceLog, whatever the launch mode.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Browser
    {
        public static Task OpenAsync(string uri, BrowserLaunchMode mode = BrowserLaunchMode.SystemPreferred)
        {
            DeviceLog.Write("browser: open " + uri);
            return Task.CompletedTask;
        }

        public static Task OpenAsync(Uri uri, BrowserLaunchMode mode = BrowserLaunchMode.SystemPreferred)
        {
            DeviceLog.Write("browser: open " + uri);
            return Task.CompletedTask;
        }
    }

    public enum BrowserLaunchMode
    {
        SystemPreferred,
        External
    }
}
