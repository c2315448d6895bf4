// Stand-in for the Rg.Plugins.Popup package: only the members this app calls.
namespace Rg.Plugins.Popup.Enums
{
    /// <summary>
    /// The side a popup moves in from or out to.
    /// </summary>
    public enum MoveAnimationOptions
    {
        Center,
        Left,
        Right,
        Top,
        Bottom
    }
}
