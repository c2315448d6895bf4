using System;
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

            // The own-message cells (iOS) and the attachment rows are built in code; the XAML
            // templates take the attachment rows as the dynamic resource AttachmentTemplate. On
            // Android the XAML's native cells show the messages.
            Resources["AttachmentTemplate"] = CreateAttachmentTemplate();
            var selector = (MessengerDataTemplateSelector)Resources["MessegerDataTemplateSelector"];
            selector.MyMessagesType_ios = CreateOwnMessageTemplate();
            selector.MyMessagesTypeStudent_ios = new DataTemplate(CreateOwnMessageCell);

            SubscribePageEvents();
        }

        public string CourseId
        {
            set => ViewModel.CourseId = Uri.UnescapeDataString(value ?? string.Empty);
        }

        public string UserId
        {
            set => ViewModel.UserId = Uri.UnescapeDataString(value ?? string.Empty);
        }

        public string IsStudent
        {
            set => ViewModel.IsStudent = value == "1" || value == "true";
        }

        public string Design
        {
            set => ViewModel.Design = Uri.UnescapeDataString(value ?? string.Empty);
        }

        public string Name
        {
            set => ViewModel.Name = Uri.UnescapeDataString(value ?? string.Empty);
        }

        public string IsStudentsPage
        {
            set => ViewModel.IsStudentsPage = value == "1" || value == "true";
        }

        /// <summary>
        /// Loads the chat again, through the cache of the server calls.
        /// </summary>
        private void GetCachedMessagesToListView()
        {
            ViewModel.ReloadContentCommand.Execute(false).Subscribe();
        }
    }
}
