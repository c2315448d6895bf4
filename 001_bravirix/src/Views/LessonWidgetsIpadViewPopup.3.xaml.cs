using bravirix.ViewModels;
using Xamarin.Forms.Xaml;

namespace bravirix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LessonWidgetsIpadViewPopup : BasePopupPage<LessonWidgetsPopupViewModel>
    {
        /// <summary>
        /// Behaviour comes from BasePopupPage with LessonWidgetsPopupViewModel; this only loads the
        /// tablet XAML layout.
        /// </summary>
        public LessonWidgetsIpadViewPopup()
		{
            // Builds the XAML-compiled tree; required before any named element is used.
            InitializeComponent ();
		}
	}
}
