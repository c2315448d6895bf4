/*
 * Loads the compiled XAML layout; the view's content and bindings are all defined there.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace bravirix.Views.Cells.LessonWidget.UserView
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VideoWidgetUser : ContentView
    {
        public VideoWidgetUser()
        {
            InitializeComponent();
        }
    }
}
