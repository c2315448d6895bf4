// Stand-in for the Plugin.DeviceOrientation package: only the members this app calls.
namespace Plugin.DeviceOrientation.Abstractions
{
    public enum DeviceOrientations
    {
        Unknown,
        Portrait,
        Landscape,
        PortraitUpsideDown,
        LandscapeRight
    }
}
