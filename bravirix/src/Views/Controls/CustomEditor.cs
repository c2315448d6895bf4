using Xamarin.Forms;

namespace bravirix.Views.Controls
{
    /// <summary>
    /// The chat's text field: an Editor its platform renderers style.
    /// </summary>
    public class CustomEditor : Editor
    {
    }
}
