/*
 * Xamarin.Forms view whose content comes entirely from its XAML markup.
 */
using Xamarin.Forms;

namespace bravirix.Views.Cells.LessonWidget.UserView
{
    public partial class QuoteWidgetUser : ContentView
    {
        public QuoteWidgetUser()
        {
            // Builds the XAML layout; named elements exist only after this call.
            InitializeComponent();
        }
    }
}
