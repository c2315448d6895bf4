/*
 * Base for backdrop view models. Its close command dismisses the topmost Rg popup if one is open
 * and passes back the code it was given. Exceptions thrown by its commands are throttled and
 * written to the Splat log.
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
    public class BaseBackdropViewModel : BaseViewModel
    {
        public ReactiveCommand<object, object> CloseCommand { get; }

        public BaseBackdropViewModel()
        {
            // The stack count check makes closing with no popup open a no-op rather than a pop on
            // an empty stack. The code comes back unchanged, so observers of the command's results
            // receive the caller's value.
            CloseCommand = ReactiveCommand.CreateFromTask(async (object code) =>
            {
                if (PopupNavigation.Instance.PopupStack.Count > 0)
                    await PopupNavigation.Instance.PopAsync();

                return code;
            });

            Observable.Merge(ThrownExceptions)
                .Throttle(TimeSpan.FromMilliseconds(250), RxApp.MainThreadScheduler)
                .Subscribe((ex) => this.Log().Error(ex))
                .DisposeWith(SubscriptionDisposables);
        }
    }
}
