/*
 * Code-behind for a compiled-XAML popup page, typed to ConfirmPopupViewModel through its generic
 * base page.
 */
using Rg.Plugins.Popup.Pages;

using Xamarin.CommunityToolkit.Behaviors;

using Xamarin.Forms;
using Xamarin.Forms.StyleSheets;
using Xamarin.Forms.Xaml;

using bravirix.ViewModels;

namespace bravirix.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ConfirmPopup : BasePopupPage<ConfirmPopupViewModel>
	{
		public ConfirmPopup()
		{
			// Builds the page's XAML-declared elements, which are unavailable until this call
			// runs.
			InitializeComponent();
		}
	}
}
