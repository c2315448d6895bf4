/*
 * Code-behind for a Xamarin.Forms content view whose layout comes entirely from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace bravirix.Views.Cells.LessonWidget.UserView
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FileWidgetUser : ContentView
    {
        public FileWidgetUser()
        {
            // Builds the elements declared in the XAML; they don't exist until this call runs.
            InitializeComponent();
        }
    }
}
