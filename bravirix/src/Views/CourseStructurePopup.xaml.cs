/*
 * Popup whose content and bindings come from its compiled XAML over CourseStructurePopupViewModel.
 */
using bravirix.ViewModels;
using Xamarin.Forms.Xaml;

namespace bravirix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CourseStructurePopup : BasePopupPage<CourseStructurePopupViewModel>
    {
        public CourseStructurePopup()
        {
            InitializeComponent();
        }
    }
}
