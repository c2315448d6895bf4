using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace bravirix.Views
{
    /// <summary>
    /// The content editors of a lesson widget, shared by the phone and the tablet widgets popup;
    /// its BindingContext is the popup's LessonWidgetsPopupViewModel.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LessonWidgetEditorsView : ContentView
    {
        public LessonWidgetEditorsView()
        {
            InitializeComponent();
        }
    }
}
