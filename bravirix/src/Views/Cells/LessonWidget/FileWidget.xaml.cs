/*
 * A content view whose layout comes entirely from compiled XAML, with no added behavior.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace bravirix.Views.Cells.LessonWidget
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FileWidget : ContentView
    {
        public FileWidget()
        {
            // Builds the XAML-defined children; they do not exist until this call runs.
            InitializeComponent();
        }
    }
}
