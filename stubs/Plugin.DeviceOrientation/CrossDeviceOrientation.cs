// Stand-in for the Plugin.DeviceOrientation package: only the members this app calls.
using Plugin.DeviceOrientation.Abstractions;

namespace Plugin.DeviceOrientation
{
    public static class CrossDeviceOrientation
    {
        public static DeviceOrientationImplementation Current { get; } = new DeviceOrientationImplementation();
    }

    /// <summary>
    /// How the device is held: Portrait until the host sets CurrentOrientation.
    /// </summary>
    public class DeviceOrientationImplementation
    {
        public DeviceOrientations CurrentOrientation { get; set; } = DeviceOrientations.Portrait;
    }
}
