/*
 * Popup whose view is its compiled XAML over ImageZoomPopupViewModel, with no logic in code.
 */
using bravirix.ViewModels;
using Xamarin.Forms.Xaml;

namespace bravirix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ImageZoomPopup : BasePopupPage<ImageZoomPopupViewModel>
    {
        public ImageZoomPopup()
        {
            InitializeComponent();
        }
    }
}
