/*
 * Page bound to EditCoursePageViewModel: Shell's course_id query parameter goes unchanged into the
 * view model's CourseId, with no unescaping or null handling.
 */
using bravirix.ViewModels.PagesViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace bravirix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [QueryProperty(nameof(CourseId), "course_id")]
    public partial class EditCoursePage : BaseContentPage<EditCoursePageViewModel>
    {
        public EditCoursePage()
        {
            InitializeComponent();
        }

        public string CourseId
        {
            set => ViewModel.CourseId = value;
        }
    }
}
