/*
 * Code-behind for a XAML-compiled content view whose constructor only builds its markup-declared
 * layout.
 */
using Ascetic.UI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace bravirix.Views.Cells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CourseHorizontalNavigationLessonItemCell : ContentView
    {
        #region Constructors
        public CourseHorizontalNavigationLessonItemCell()
        {
            // Must run first, since named child elements stay unassigned until the compiled XAML
            // is loaded.
            InitializeComponent();
        }
        #endregion
    }
}
