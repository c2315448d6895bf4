using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using bravirix.ViewModels.PagesViewModels;

namespace bravirix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [QueryProperty(nameof(TeacherId),"teacher_id")]
    [QueryProperty(nameof(TeacherName),"teacher_name")]
    [QueryProperty(nameof(TeacherPhoto),"teacher_photo")]
    public partial class TeacherCoursesPage : BaseContentPage<TeacherCoursesPageViewModel>
    {
    }
}
