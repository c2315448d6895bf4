using Xamarin.Forms;

namespace bravirix
{
    /// <summary>
    /// The app's long-lived objects that pages address directly.
    /// </summary>
    public static class Container
    {
        /// <summary>
        /// The running app's Shell: the subscriber of the pages' MessagingCenter events.
        /// </summary>
        public static AppShell AppShell => Application.Current?.MainPage as AppShell;
    }
}
