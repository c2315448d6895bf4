// Stand-in for the Xamarin.Essentials package: only the members this app calls, plus host hooks.
using System;

namespace Xamarin.Essentials
{
    /// <summary>
    /// The device is an Android one; the host may make it a tablet and name it.
    /// </summary>
    public static class DeviceInfo
    {
        public static DevicePlatform Platform
        {
            get { return DevicePlatform.Android; }
        }

        /// <summary>
        /// Host hook: Phone (default) or Tablet.
        /// </summary>
        public static DeviceIdiom Idiom { get; set; } = DeviceIdiom.Phone;

        public static string Model { get; set; } = "Android phone";

        public static string Manufacturer { get; set; } = "Android";

        public static string Name { get; set; } = "Android device";

        public static Version Version { get; set; } = new Version(11, 0);
    }
}
