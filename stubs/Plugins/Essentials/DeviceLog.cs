// Not part of Xamarin.Essentials: the record of what the device stand-ins in this project
// (camera, fingerprint, app info, launcher, browser, dialer, e-mail) printed. Write prints the
// line to Console.Out and appends it to Lines, so tests can read what the app asked the device
// to do. Writers lock Lines; a reader that enumerates it while the app runs should lock it too.
using System;
using System.Collections.Generic;

namespace Xamarin.Essentials
{
    public static class DeviceLog
    {
        public static readonly List<string> Lines = new List<string>();

        public static void Write(string line)
        {
            lock (Lines)
            {
                Console.Out.WriteLine(line);
                Lines.Add(line);
            }
        }

        public static void Clear()
        {
            lock (Lines)
            {
                Lines.Clear();
            }
        }
    }
}
