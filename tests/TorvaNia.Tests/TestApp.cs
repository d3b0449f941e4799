using System;
using TorvaNia.Droid;
using Xamarin.Essentials;
using Xamarin.Forms.Platform.Android;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TorvaNia.Tests
{
    /// <summary>
    /// Starts the app as the head does, on the text screen, with its settings.
    /// </summary>
    public static class TestApp
    {
        public static void Start(string config = null)
        {
            TextScreen.OnCrash = e => throw new Exception("the app crashed", e);
            DeviceLog.Clear();
            Environment.SetEnvironmentVariable("TORVANIA_CONFIG", config);
            TextScreen.Start(MainActivity.Start);
        }

        public static bool Logged(string text)
        {
            lock (DeviceLog.Lines)
            {
                return DeviceLog.Lines.Exists(line => line.Contains(text));
            }
        }
    }
}
