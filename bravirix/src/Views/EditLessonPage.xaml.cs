/*
 * Page bound to EditLessonPageViewModel: Shell's course_id and lesson_id query parameters go
 * unchanged, without unescaping, into the view model's CourseId and LessonId.
 */
using bravirix.ViewModels.PagesViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace bravirix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [QueryProperty(nameof(CourseId), "course_id")]
    [QueryProperty(nameof(LessonId), "lesson_id")]
    public partial class EditLessonPage : BaseContentPage<EditLessonPageViewModel>
    {
        public EditLessonPage()
        {
            InitializeComponent();
        }

        public string CourseId
        {
            set => ViewModel.CourseId = value;
        }

        public string LessonId
        {
            set => ViewModel.LessonId = value;
        }
    }
}
