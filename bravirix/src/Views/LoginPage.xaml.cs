/*
 * The login screen: InitializeComponent builds its view from the compiled XAML, and the page is
 * typed to LoginPageViewModel.
 */
using bravirix.ViewModels.PagesViewModels;
using Xamarin.Forms.Xaml;

namespace bravirix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : BaseContentPage<LoginPageViewModel>
    {
        public LoginPage()
        {
            InitializeComponent();
        }
    }
}
