/*
 * Code-behind for a XAML-defined content view whose constructor only loads the markup.
 */
using bravirix.Views.Effects;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;

namespace bravirix.Views.Cells.LessonWidget
{

    public partial class RadioBoxWidget : ContentView
    {
        public RadioBoxWidget ()
        {
            // Builds the paired XAML tree, so named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
