/*
 * Code-behind for a Xamarin.Forms content view whose XAML layout is compiled at build time.
 */
using bravirix.Views.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace bravirix.Views.Cells.LessonWidget
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TextWidgetQuote : ContentView
    {
        public TextWidgetQuote()
        {
            // Builds the XAML-declared elements; they don't exist until this returns.
            InitializeComponent();
        }
    }
}
