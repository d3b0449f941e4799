/*
 * Keeps screen figures that Initialize computes once from Xamarin.Essentials' main display info.
 */
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TorvaNia.Base.Services
{
    public static class Screen
    {
        /// <summary>
        /// Width in device-independent units; 0 until Initialize runs.
        /// </summary>
        public static double Width { get; private set; }
        public static double iOSStatusBarHeight { get; private set; }

        public static void Initialize()
        {
            var display = DeviceDisplay.MainDisplayInfo;
            // Converts pixels to units; for example 1080 px at density 3 gives 360.
            Width = display.Width / display.Density;
            // A fixed 20 on iOS and 0 elsewhere, not measured from the device.
            iOSStatusBarHeight = Device.RuntimePlatform == Device.iOS ? 20 : 0;
        }
    }
}
