// Stand-in for the Xamarin.Essentials package: only the members this app calls, plus host hooks.
namespace Xamarin.Essentials
{
    public enum DisplayOrientation
    {
        Unknown,
        Portrait,
        Landscape
    }

    /// <summary>
    /// The screen in pixels; Density is pixels per device-independent unit.
    /// </summary>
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

        public override string ToString()
        {
            return Width + "x" + Height + " @" + Density + " " + Orientation;
        }
    }

    public static class DeviceDisplay
    {
        /// <summary>
        /// Host hook: the screen (default a 1080x1920 portrait phone at density 3).
        /// </summary>
        public static DisplayInfo MainDisplayInfo { get; set; } = new DisplayInfo(1080, 1920, 3, DisplayOrientation.Portrait);
    }
}
