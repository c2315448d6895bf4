// Stand-in for the Rg.Plugins.Popup package: only the members this app calls.
namespace Rg.Plugins.Popup.Enums
{
    /// <summary>
    /// Names of the Xamarin.Forms easing functions a popup animation may use.
    /// </summary>
    public enum EasingType
    {
        Linear,
        SinIn,
        SinOut,
        SinInOut,
        CubicIn,
        CubicOut,
        CubicInOut,
        BounceIn,
        BounceOut,
        SpringIn,
        SpringOut
    }
}
