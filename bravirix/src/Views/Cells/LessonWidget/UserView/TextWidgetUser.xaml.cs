/*
 * Loads the compiled XAML layout for this view and adds no behaviour of its own.
 */
using Xamarin.Forms.Xaml;

namespace bravirix.Views.Cells.LessonWidget.UserView
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TextWidgetUser
    {
        public TextWidgetUser()
        {
            InitializeComponent();
        }
    }
}
