using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace bravirix.Views.Cells.LessonWidget
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AudioWidget : ContentView
    {
        /// <summary>
        /// The web view swallows taps, so the edit tap sits on its row (the move icon's column).
        /// </summary>
        public AudioWidget()
        {
            InitializeComponent();
        }
    }
}
