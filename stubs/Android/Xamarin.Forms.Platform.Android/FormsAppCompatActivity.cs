// Stand-in for Xamarin.Forms' Android activity: LoadApplication starts the app.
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
            application.SendStart();
        }
    }
}
