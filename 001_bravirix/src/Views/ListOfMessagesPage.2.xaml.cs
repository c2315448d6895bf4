using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using bravirix.Services;
using bravirix.Services.Models;
using bravirix.Services.Models.Messenger;
using bravirix.Services.Services;
using bravirix.ViewModels.PagesViewModels;

using View = Xamarin.Forms.View;

namespace bravirix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [QueryProperty(nameof(CourseId), "course_id")]
    [QueryProperty(nameof(UserId), "user_id")]
    [QueryProperty(nameof(IsStudent), "isstudent")]
    [QueryProperty(nameof(Design), "design")]
    [QueryProperty(nameof(Name), "name")]
    [QueryProperty(nameof(IsStudentsPage), "isstudentspage")]
    public partial class ListOfMessagesPage : BaseContentPage<ListOfMessagesPageViewModel>
    {

    }
}
