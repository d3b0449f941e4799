// Stand-in for Xamarin.Essentials DeviceDisplay (the NuGet build throws off a phone), called
// members only. The screen is a fixed phone-sized portrait display: 1080 x 1920 pixels at
// density 2.625.
namespace Xamarin.Essentials
{
    public static class DeviceDisplay
    {
        public static DisplayInfo MainDisplayInfo => new DisplayInfo(1080, 1920, 2.625, DisplayOrientation.Portrait);
    }

    public readonly struct DisplayInfo
    {
        public DisplayInfo(double width, double height, double density, DisplayOrientation orientation)
        {
            Width = width;
            Height = height;
            Density = density;
            Orientation = orientation;
        }

        public double Width { get; }
        public double Height { get; }
        public double Density { get; }
        public DisplayOrientation Orientation { get; }
    }

    public enum DisplayOrientation
    {
        Unknown,
        Portrait,
        Landscape
    }
}
