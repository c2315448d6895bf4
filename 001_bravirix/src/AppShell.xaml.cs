using System.Reactive.Disposables;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace bravirix
{
    /// <summary>
    /// The app's Shell: the sign-in page, the tabs, the routes of the other pages, and the
    /// handlers of the shared interactions.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppShell : Shell
    {
        private readonly CompositeDisposable handlers = new CompositeDisposable();

        public AppShell()
        {
            InitializeComponent();
        }
    }
}
