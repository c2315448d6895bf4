/*
 * Base for bottom-to-top backdrop popups bound to a BaseBackdropViewModel: the constructor creates
 * the view model, the ViewModel bindable property stores it for ReactiveUI's IViewFor, and
 * appearing and disappearing are forwarded to it when it implements IPageVisibilityListener.
 */
using Rg.Plugins.Popup.Pages;
using System.Reactive.Disposables;
using Xamarin.Forms;
using ReactiveUI;
using System;
using System.Reactive;
using System.Reactive.Linq;
using bravirix.ViewModels;

namespace bravirix.Views
{
    public class BaseBackdropPage<TViewModel> : BottomToTopBackdropPopupPage, IBaseBackdrop<TViewModel> where TViewModel : BaseBackdropViewModel
    {
        private static void OnViewModelChanged(BindableObject bindableObject, object oldValue, object newValue)
        {
            bindableObject.BindingContext = newValue;
        }

        public static readonly BindableProperty ViewModelProperty = BindableProperty.Create(
            nameof(ViewModel),
            typeof(TViewModel),
            typeof(BaseBackdropPage<TViewModel>),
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

        public BaseBackdropPage()
        {
            ViewModel = Activator.CreateInstance<TViewModel>();
            // The ViewModel assignment above already made the view model the BindingContext
            // through OnViewModelChanged; this line replaces it with the page itself, so bindings
            // resolve against the page until ViewModel is set again.
            BindingContext = this;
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
