// Stand-in for Xamarin.Essentials PhoneDialer, called members only. No call is placed: Open
// prints "dialer: call <number>" through DeviceLog. A null or empty number throws
// ArgumentNullException, as the dialer refuses it.
using System;

namespace Xamarin.Essentials
{
    public static class PhoneDialer
    {
        public static void Open(string number)
        {
            if (string.IsNullOrEmpty(number))
                throw new ArgumentNullException(nameof(number));
            DeviceLog.Write("dialer: call " + number);
        }
    }
}
