// Stand-in for Xamarin.Forms' Android activity: LoadApplication starts the app and plays the part
// of the renderers (the current page is created and kept live; see Host and Screen).
using Android.App;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : Activity
    {
        public Application Application { get; private set; }

        protected void LoadApplication(Application application)
        {
            Application = application;
            Application.SetCurrentApplication(application);
            Host.Start(application);
            application.SendStart();
            Host.Show();
        }
    }
}
