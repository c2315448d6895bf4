/*
 * The mailing settings screen: InitializeComponent builds its view from the compiled XAML, and the
 * page is typed to MailingSettingsPageViewModel.
 */
using bravirix.ViewModels.PagesViewModels;
using Xamarin.Forms.Xaml;

namespace bravirix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MailingSettingsPage : BaseContentPage<MailingSettingsPageViewModel>
    {
        public MailingSettingsPage()
        {
            InitializeComponent();
        }
    }
}
