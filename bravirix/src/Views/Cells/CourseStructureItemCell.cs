/*
 * A Xamarin.Forms content view whose layout is compiled from XAML, holding a title grid, two stack
 * layouts and a nested lesson-item template class.
 */
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace bravirix.Views.Cells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CourseStructureItemCell : ContentView
    {
        public CourseStructureItemCell()
        {
            // Builds the view's content from the compiled XAML; without this call the cell shows
            // nothing.
            InitializeComponent();
        }

        private CourseStructureItemCell @this;

        private LightGrid SectionTitleLayout;

        private StackLayout SectionControlLayout;

        private StackLayout LessonsCollectionLayout;

        private sealed partial class LessonItemTemplate
        {
            internal object[] parentValues;

            internal CourseStructureItemCell root;
        }
    }
}
