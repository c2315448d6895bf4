/*
 * Defines a Xamarin.Forms content view; the constructor's InitializeComponent call builds its
 * contents from the paired XAML markup.
 */
using Xamarin.Forms;

namespace bravirix.Views.Cells.LessonWidget
{
    public partial class UnknownWidget : ContentView
    {
        public UnknownWidget()
        {
            InitializeComponent();
        }
    }
}
