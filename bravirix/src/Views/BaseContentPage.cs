/*
 * Base for full pages that create their BaseViewModel on construction, forward appearing and
 * disappearing to it when it implements IPageVisibilityListener, and let the back button close
 * open popups first.
 */
using System;
using System.Reactive.Linq;
using ReactiveUI.XamForms;
using bravirix.ViewModels;
using Rg.Plugins.Popup.Services;

namespace bravirix.Views
{
    public class BaseContentPage<TPageModel> : ReactiveContentPage<TPageModel> where TPageModel : BaseViewModel
    {
        public BaseContentPage()
        {
            ViewModel = Activator.CreateInstance<TPageModel>();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (ViewModel is IPageVisibilityListener vm)
            {
                vm.OnAppearing();
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            if (ViewModel is IPageVisibilityListener vm)
            {
                vm.OnDisappearing();
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // While any popup is on the Rg popup stack, back closes the topmost one and returns
            // true to stop page navigation; PopAsync is not awaited.
            if (PopupNavigation.Instance.PopupStack.Count > 0)
            {
                PopupNavigation.Instance.PopAsync();
                return true;
            }
            else
            {
                return base.OnBackButtonPressed();
            }
        }
    }
}
