/*
 * Code-behind for a Xamarin.Forms content view whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace bravirix.Views.Cells.LessonWidget.UserView
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CheckWidgetUser : ContentView
    {
        public CheckWidgetUser()
        {
            // Builds the controls declared in the XAML markup for this view.
            InitializeComponent();
        }
    }
}
