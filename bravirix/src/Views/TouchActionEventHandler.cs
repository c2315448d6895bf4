/*
 * Declares the touch event delegate and an enum of six touch action phases.
 */
namespace bravirix.Views
{
    public delegate void TouchActionEventHandler(object sender, TouchActionEventArgs args);

    public enum TouchActionType
    {
        Entered,
        Pressed,
        Moved,
        Released,
        Exited,
        Cancelled
    }
}
