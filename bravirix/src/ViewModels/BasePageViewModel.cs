/*
 * Base for page view models, tracking whether the page is visible and whether the user is
 * authorised. OnAppearing and OnDisappearing push into a visibility subject. That subject gates
 * the user manager's auth stream into IsAuthed and triggers loads set up through LoadOnAppearing.
 * Subclasses must let those two hooks run, or neither pipeline sees visibility changes.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Acr.UserDialogs;
using bravirix.Common.Helpers;
using static bravirix.Common.Helpers.Interactions;

namespace bravirix.ViewModels
{
    public class BasePageViewModel : BaseViewModel, IPageVisibilityListener
    {
        public enum ScreenModeEnum
        {
            Default,
            Loaded,
            Error,
            NotFound,
            Busy,
        }

        public ReactiveCommand<Unit, Unit> LoginCommand { get; set; }
        public ReactiveCommand<bool, Unit> ReloadContentCommand { get; set; }
        public ReactiveCommand<Unit, Unit> BackCommand { get; }

        [ObservableAsProperty] public ScreenModeEnum ScreenMode { get; }

        [ObservableAsProperty] public bool IsAuthed { get; }

        [Reactive] public ContentState MainContentState { get; private set; }

        protected ISubject<bool> _isAppearing { get; }
        protected IObservable<bool> IsAppearingObservable => _isAppearing.AsObservable();

        protected ISubject<bool> _isAuthed { get; }
        protected IObservable<bool> IsAuthedObservable => _isAuthed.AsObservable();

        public BasePageViewModel()
        {
            MainContentState = new ContentState(ContentState.ContentStateEnum.Default);

            // Both subjects start at false, so IsAuthed reads false until the page first appears.
            _isAppearing = new BehaviorSubject<bool>(false);
            _isAuthed = new BehaviorSubject<bool>(false);

            // MainContentState is disposed together with the view model's subscriptions.
            SubscriptionDisposables.Add(MainContentState);

            IsAuthedObservable.ToPropertyEx(this, vm => vm.IsAuthed);

            LoginCommand = ReactiveCommand.CreateFromTask(LoginTask);
            BackCommand = ReactiveCommand.Create(() => GoBack());

            // Auth changes reach _isAuthed only while the page is visible; while it is hidden they
            // are held back. Tuple equality is by value. Hiding with auth true gives (true,false),
            // which is filtered out. Appearing again gives (true,true), which differs from the
            // previous pair, so the current auth value is re-emitted.
            _userManager
                .IsAuthorisedObservable                
                .CombineLatest(IsAppearingObservable, (auth, appearing) => new Tuple<bool, bool>(auth, appearing))
                .DistinctUntilChanged()                
                .ObserveOn(RxApp.MainThreadScheduler)
                .Where(x => x.Item2 == true)
                .Select(x => x.Item1)
                .Do(x => _isAuthed.OnNext(x))
                .Subscribe()
                .DisposeWith(SubscriptionDisposables);
        }

        /// <summary>
        /// Runs load each time the page appears, once the page's id (set from its query) has a
        /// value.
        /// </summary>
        protected void LoadOnAppearing(IObservable<string> id, Func<Task> load)
        {
            // Each appearance starts a fresh wait for the first non-empty id. Switch drops a wait
            // left over from an earlier appearance. Take(1) limits each appearance to one load.
            // SelectMany lets a new load start before an earlier one finishes.
            IsAppearingObservable
                .Where(appearing => appearing)
                .Select(_ => id.Where(value => !string.IsNullOrEmpty(value)).Take(1))
                .Switch()
                .SelectMany(_ => Observable.FromAsync(load))
                .Subscribe()
                .DisposeWith(SubscriptionDisposables);
        }

        protected async Task LoginTask()
        {
        }

        /// <summary>
        /// Passes the relative route ".." to the Navigate interaction and waits for its handler.
        /// </summary>
        public async void GoBack()
        {
            await Navigate.Handle("..");
        }

        public async void GoToCourseStartPage()
        {
            await Navigate.Handle(Routes.GetAbsoluteRoute("CoursesStartPage"));
        }

        /// <summary>
        /// An override that skips this base call stops both the auth gating and the LoadOnAppearing
        /// loads.
        /// </summary>
        public virtual void OnAppearing()
        {
            _isAppearing.OnNext(true);
        }

	    public virtual void OnDisappearing()
	    {
		    _isAppearing.OnNext(false);
		}
    }
}
