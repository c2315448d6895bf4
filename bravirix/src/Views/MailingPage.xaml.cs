using System;
using bravirix.ViewModels.PagesViewModels;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace bravirix.Views
{
    [QueryProperty(nameof(CourseId), "course_id")]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MailingPage : BaseContentPage<MailingViewModel>
    {
        public MailingPage()
        {
            InitializeComponent();
            MailingCollection.ItemTemplate = new DataTemplate(new MailingTemplate().LoadDataTemplate);
        }

        public string CourseId
        {
            set => ViewModel.CourseId = Uri.UnescapeDataString(value ?? string.Empty);
        }
    }
}
