using Xamarin.Forms;

namespace bravirix.Views.Controls
{
    /// <summary>
    /// The web view of the video and audio widgets.
    /// </summary>
    public class CustomWebView : WebView
    {
    }
}
