/*
 * Code-behind for a Xamarin.Forms view whose content is built from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace bravirix.Views.Cells.LessonWidget.UserView
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OpenWidgetUser : ContentView
    {
        public OpenWidgetUser()
        {
            // Builds the XAML-defined children, so named elements are null before this call.
            InitializeComponent();
        }
    }
}
