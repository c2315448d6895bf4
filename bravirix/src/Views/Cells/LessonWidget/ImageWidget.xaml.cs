/*
 * Code-behind for a Xamarin.Forms ContentView whose layout comes from XAML.
 */
namespace bravirix.Views.Cells.LessonWidget
{
    using Xamarin.Forms;

    public partial class ImageWidget : ContentView
    {
        /// <summary>
        /// InitializeComponent builds the XAML-defined content; without it the view stays empty.
        /// </summary>
        public ImageWidget() => InitializeComponent();
    }
}
