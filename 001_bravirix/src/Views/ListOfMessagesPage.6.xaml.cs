using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;

namespace bravirix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [QueryProperty(nameof(CourseId), "course_id")]
    [QueryProperty(nameof(UserId), "user_id")]
    [QueryProperty(nameof(IsStudent), "isstudent")]
    [QueryProperty(nameof(Design), "design")]
    [QueryProperty(nameof(Name), "name")]
    [QueryProperty(nameof(IsStudentsPage), "isstudentspage")]
    public partial class ListOfMessagesPage : BaseContentPage<ViewModels.PagesViewModels.ListOfMessagesPageViewModel>
    {
        /// <summary>
        /// Query parameters are mapped onto CourseId, UserId, IsStudent, Design, Name and
        /// IsStudentsPage by the QueryProperty attributes, which need those properties to have
        /// public setters.
        /// </summary>
        public ListOfMessagesPage()
        {
            // XAML-compiled resources, including the MessageCell template, are built here and are
            // used only once this call has run.
            InitializeComponent();
        }
    }
}
