/*
 * Code-behind for a compiled XAML content view whose constructor only builds the children defined
 * in markup.
 */
using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace bravirix.Views.Cells.LessonWidget.UserView
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ImageWidgetUser : ContentView
	{
		public ImageWidgetUser()
		{
			InitializeComponent();
		}
	}
}
