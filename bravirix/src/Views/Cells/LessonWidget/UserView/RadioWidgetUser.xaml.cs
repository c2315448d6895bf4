/*
 * Code-behind for a XAML view that only builds its layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace bravirix.Views.Cells.LessonWidget.UserView
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class RadioWidgetUser : ContentView
	{
		public RadioWidgetUser()
		{
			// Creates the controls declared in the paired XAML.
			InitializeComponent();
		}
	}
}
