/*
 * Base for Rg popup pages bound to a BasePopupViewModel: it creates the view model on
 * construction, exposes it through a bindable ViewModel property for ReactiveUI's IViewFor, and
 * passes appearing and disappearing to it when it implements IPageVisibilityListener.
 */
using Rg.Plugins.Popup.Pages;
using ReactiveUI;
using System.Reactive.Disposables;
using Xamarin.Forms;
using System;
using System.Reactive;
using System.Reactive.Linq;
using bravirix.ViewModels;

namespace bravirix.Views
{
    public class BasePopupPage<TViewModel> : PopupPage, IBasePopup<TViewModel> where TViewModel : BasePopupViewModel
    {
        private static void OnViewModelChanged(BindableObject bindableObject, object oldValue, object newValue)
        {
            // Keeps the BindingContext on the current view model; unlike the backdrop page, the
            // constructor does not override it, so bindings resolve against the view model.
            bindableObject.BindingContext = newValue;
        }

        public static readonly BindableProperty ViewModelProperty = BindableProperty.Create(
            nameof(ViewModel),
            typeof(TViewModel),
            typeof(BasePopupPage<TViewModel>),
            default(TViewModel),
            BindingMode.TwoWay,
            propertyChanged: OnViewModelChanged);

        public TViewModel ViewModel
        {
            get { return (TViewModel)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }

        object IViewFor.ViewModel
        {
            get { return ViewModel; }
            // A null passes this cast; an object of any other type throws InvalidCastException.
            set { ViewModel = (TViewModel)value; }
        }

        public BasePopupPage()
        {
            ViewModel = Activator.CreateInstance<TViewModel>();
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
    }
}
