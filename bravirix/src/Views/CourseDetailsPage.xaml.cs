/*
 * Page bound to CourseDetailsPageViewModel: Shell's course_id query parameter is handed as is to
 * the view model's CourseId, with no unescaping or null handling.
 */
using bravirix.ViewModels.PagesViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace bravirix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [QueryProperty(nameof(CourseId), "course_id")]
    public partial class CourseDetailsPage : BaseContentPage<CourseDetailsPageViewModel>
    {
        public CourseDetailsPage()
        {
            InitializeComponent();
        }

        public string CourseId
        {
            set => ViewModel.CourseId = value;
        }
    }
}
