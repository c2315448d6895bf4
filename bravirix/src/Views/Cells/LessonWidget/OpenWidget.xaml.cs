/*
 * Code-behind for a XAML-defined Xamarin.Forms view with no added behavior.
 */
using Xamarin.Forms;

namespace bravirix.Views.Cells.LessonWidget
{
    public partial class OpenWidget : ContentView
    {
        public OpenWidget()
        {
            // Builds the XAML layout; named child elements exist only afterwards.
            InitializeComponent();
        }
    }
}
