using Xamarin.Forms;

namespace bravirix.Views
{
    /// <summary>
    /// The app's plain layout grid.
    /// </summary>
    public class LightGrid : Grid
    {
    }
}
