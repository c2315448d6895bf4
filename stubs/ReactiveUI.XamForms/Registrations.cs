// Stand-in for the ReactiveUI.XamForms package: only the members this app calls.
using Splat;

namespace ReactiveUI.XamForms
{
    /// <summary>
    /// Registers the Xamarin.Forms activation fetcher in Splat's current resolver, and again in any
    /// resolver that later replaces it, once. Called from ReactiveContentPage's static
    /// constructor, so the first page built turns it on. (Not named Registrations: ReactiveUI
    /// would try to create a class of that name itself.)
    /// </summary>
    internal static class ActivationRegistration
    {
        private static readonly object Gate = new object();
        private static bool registered;

        public static void Register()
        {
            lock (Gate)
            {
                if (registered)
                {
                    return;
                }

                registered = true;
            }

            Locator.RegisterResolverCallbackChanged(() =>
            {
                Locator.CurrentMutable?.RegisterConstant(new ActivationForViewFetcher(), typeof(IActivationForViewFetcher));
            });
        }
    }
}
