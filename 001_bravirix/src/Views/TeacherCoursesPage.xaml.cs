using bravirix.ViewModels.PagesViewModels;
using bravirix.Services.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace bravirix.Views
{
    [QueryProperty(nameof(TeacherId), "teacher_id")]
    [QueryProperty(nameof(TeacherName), "teacher_name")]
    [QueryProperty(nameof(TeacherPhoto), "teacher_photo")]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TeacherCoursesPage : BaseContentPage<TeacherCoursesPageViewModel>
    {
        /// <summary>
        /// Shell navigation builds the page through this parameterless constructor.
        /// </summary>
        public TeacherCoursesPage()
        {
            // Builds the XAML tree; named elements such as CoursesCollection are null until this
            // runs.
            InitializeComponent();
        }
    }
}
