/*
 * Code-behind for a content view whose layout comes entirely from its XAML.
 */
using Xamarin.Forms.Xaml;

namespace bravirix.Views.Cells.LessonWidget
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CheckBoxWidget : Xamarin.Forms.ContentView
    {
        public CheckBoxWidget()
        {
            // Builds the XAML-declared elements; without this call the view stays empty.
            InitializeComponent();
        }
    }
}
