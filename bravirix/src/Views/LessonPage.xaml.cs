/*
 * Page bound to LessonPageViewModel. Shell's course_id and lesson_id go unchanged to the view
 * model, and every size allocation recomputes CourseFrameHeight from the page width.
 */
using bravirix.ViewModels.PagesViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace bravirix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [QueryProperty(nameof(CourseId), "course_id")]
    [QueryProperty(nameof(LessonId), "lesson_id")]
    public partial class LessonPage : BaseContentPage<LessonPageViewModel>
    {
        public LessonPage()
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

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // Layout can report a width of -1 or 0 before the real size, which would give a height
            // that is negative or too small. For width 410, the height is 360 / CoverRatio.
            if (width > 0)
            {
                // The lesson image frame has the course cards' proportions.
                ViewModel.CourseFrameHeight = (width - 50) / CreateCoursePageViewModel.CoverRatio;
            }
        }
    }
}
