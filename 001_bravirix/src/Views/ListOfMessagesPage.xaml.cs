using bravirix.ViewModels.PagesViewModels;
using Xamarin.Forms;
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
    public partial class ListOfMessagesPage : BaseContentPage<ListOfMessagesPageViewModel>
    {
        /// <summary>
        /// Shell sets the query properties, such as course_id and name, only after construction, so
        /// this constructor cannot rely on them.
        /// </summary>
        public ListOfMessagesPage()
        {
            // Builds the XAML tree; named elements such as MessagesCollectionView exist only after
            // this call.
            InitializeComponent();
        }
    }
}
