/*
 * Tracks one screen state (Default, Busy, Loaded or Error) and mirrors it into four bool flags for
 * binding. State is the source: each distinct State change rewrites all four flags, so right after
 * a change exactly one of them is true. IsBusy is the only flag with a public setter. Setting it
 * to true pushes State to Busy, while setting it to false leaves State as it was. Dispose ends
 * both internal subscriptions.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace bravirix.Common.Helpers
{
    public class ContentState : ReactiveObject, IDisposable
    {
        public enum ContentStateEnum
        {
            Default,
            Busy,
            Loaded,
            Error
        }

        [Reactive] public ContentStateEnum State { get; private set; }
        public IObservable<ContentStateEnum> StateObservable { get; }

        public IObservable<bool> IsBusyObservable { get; }

        [Reactive] public bool IsBusy { get; set; }
        [Reactive] public bool IsLoaded { get; private set; }
        [Reactive] public bool IsError { get; private set; }
        [Reactive] public bool IsDefault { get; private set; }

        private System.Reactive.Disposables.CompositeDisposable SubscriptionDisposables = new System.Reactive.Disposables.CompositeDisposable();

        public ContentState(ContentStateEnum defaultState = ContentStateEnum.Default)
        {
            State = defaultState;
            // WhenAnyValue emits the current value on subscription, so the flags below are set
            // from defaultState straight away. For example, Loaded gives IsLoaded true and the
            // other three flags false.
            StateObservable = this.WhenAnyValue(x => x.State).AsObservable();
            IsBusyObservable = this.WhenAnyValue(x => x.IsBusy).AsObservable();

            //управляем выставлением флагов состояния по State:
            StateObservable
                .DistinctUntilChanged()
                .Subscribe(x =>
                {
                    IsLoaded = x == ContentStateEnum.Loaded;
                    IsError = x == ContentStateEnum.Error;
                    IsDefault = x == ContentStateEnum.Default;
                    IsBusy = x == ContentStateEnum.Busy;

                })
                .DisposeWith(SubscriptionDisposables);

            //следим за IsBusy
            IsBusyObservable
                .DistinctUntilChanged()
                .Where(x => x)
                .Subscribe(x => 
                {
                    // This also runs again when a State change to Busy sets IsBusy to true. That
                    // is harmless: DistinctUntilChanged drops the repeat, and assigning the same
                    // State value raises no change.
                    State = ContentStateEnum.Busy;
                }
                )
                .DisposeWith(SubscriptionDisposables);
        }

        public void SetState(ContentStateEnum value)
        {
            State = value;
        }

        public void SetLoadedOrError(bool isLoaded)
        {
            State = isLoaded ? ContentStateEnum.Loaded : ContentStateEnum.Error;
        }

        public void SetBusy()
        {
            State = ContentStateEnum.Busy;
        }



        public void Dispose()
        {
            SubscriptionDisposables.Dispose();
        }
    }
}
