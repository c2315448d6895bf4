using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace bravirix.Views.Cells.LessonWidget
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TextWidget : ContentView
    {
        /// <summary>
        /// The admin cell of text and header widgets; a header widget takes the Subheader style.
        /// </summary>
        public TextWidget()
        {
            InitializeComponent();
        }
    }
}
