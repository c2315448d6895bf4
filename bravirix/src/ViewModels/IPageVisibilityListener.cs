/*
 * Callback pair that notifies an object when its page appears or disappears.
 */
namespace bravirix.ViewModels
{
    public interface IPageVisibilityListener
    {
        void OnAppearing();
        void OnDisappearing();
    }
}
