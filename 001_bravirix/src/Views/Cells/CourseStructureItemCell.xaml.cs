using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static bravirix.Views.Cells.ExpandableCell;

namespace bravirix.Views.Cells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CourseStructureItemCell : ContentView
    {
        public CourseStructureItemCell()
        {
            // Builds the view from its compiled XAML; named elements are null before this.
            InitializeComponent();
        }
    }
}
