using Android.Text.Method;

namespace bravirix.Droid.Renderers
{
    /// <summary>
    /// The movement method of a message's text: links in it are tappable, as with
    /// LinkMovementMethod.
    /// </summary>
    public class CustomLinkMovementMethod : LinkMovementMethod
    {
    }
}
