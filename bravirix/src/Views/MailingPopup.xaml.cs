/*
 * Defines a XAML-compiled popup page whose generic base page is parameterized with the mailing
 * popup view model.
 */
using Rg.Plugins.Popup.Pages;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace bravirix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MailingPopup : BasePopupPage<ViewModels.MailingPopupViewModel>
    {
        public MailingPopup()
        {
            // Loads the compiled XAML layout, so named elements exist only after this call.
            InitializeComponent();
        }
    }
}
