/*
 * Abstract base for popup view models. CloseCommand pops the top Rg popup when the stack is
 * non-empty and returns the caller's code. Exceptions from commands are throttled before being
 * logged through Splat.
 */
using System;
using System.Reactive;
using static bravirix.Common.Helpers.Interactions;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using ReactiveUI;
using Splat;
using Rg.Plugins.Popup.Services;

namespace bravirix.ViewModels
{
    public abstract class BasePopupViewModel : BaseViewModel
    {
        /// <summary>
        /// Has no initializer, so its value is 0.
        /// </summary>
        public static readonly int DEFAULT_RESULT_CODE;

        public ReactiveCommand<Unit, Unit> LoginCommand { get; set; }

        public ReactiveCommand<object, object> CloseCommand { get; }

        protected BasePopupViewModel()
        {
            CloseCommand = ReactiveCommand.CreateFromTask(async (object code) =>
            {
                if (PopupNavigation.Instance.PopupStack.Count > 0)
                    await PopupNavigation.Instance.PopAsync();

                return code;
            });

            // Throttle logs an exception only after 250 ms with no newer one, so in a burst only
            // the last is logged.
            Observable.Merge(ThrownExceptions)
                .Throttle(TimeSpan.FromMilliseconds(250), RxApp.MainThreadScheduler)
                .Subscribe((ex) => this.Log().Error(ex))
                .DisposeWith(SubscriptionDisposables);
        }
    }
}
