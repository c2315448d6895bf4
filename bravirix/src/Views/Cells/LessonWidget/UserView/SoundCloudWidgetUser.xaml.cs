/*
 * Gives the web view a 16:9 height based on the width less 40 units, only on Android in landscape.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace bravirix.Views.Cells.LessonWidget.UserView
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SoundCloudWidgetUser : ContentView
    {
        public SoundCloudWidgetUser()
        {
            InitializeComponent();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            if (DeviceDisplay.MainDisplayInfo.Orientation == DisplayOrientation.Landscape && Device.RuntimePlatform == Device.Android)
            {
                // Example: a width of 400 gives 9 * 360 / 16 = 202.5; in other cases the height
                // request stays as it was.
                web.HeightRequest = ((9 * (width - 40)) / 16);
            }
        }
    }
}
