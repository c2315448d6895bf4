/*
 * Code-behind for a compiled XAML content view; all of its layout comes from its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace bravirix.Views.Cells.LessonWidget.UserView
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class HeaderTextWidgetUser : ContentView
	{
		public HeaderTextWidgetUser()
		{
			InitializeComponent();
		}
	}
}
