/*
 * Loads one author's courses through SearchCourses with the current search text, and on each
 * successful load replaces CoursesCollection as a whole. A load starts when the page appears with
 * a TeacherId set, when the search text settles after typing, and on each ReloadContentCommand.
 * IsRefreshing is cleared after every load, a failed or skipped one included. Opening a course
 * reuses the start page's course opening.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using bravirix.Common.Helpers;
using bravirix.Models.RestResponse;
using bravirix.Rest.Api;
using bravirix.ViewModels.ItemsViewModels.Courses;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;

namespace bravirix.ViewModels.PagesViewModels
{
    /// <summary>
    /// One author's courses from the catalog, narrowed by the search string.
    /// </summary>
    public class TeacherCoursesPageViewModel : BasePageViewModel
    {
        private readonly ICoursesApi coursesApi;

        [Reactive] public string TeacherId { get; set; }

        [Reactive] public string TeacherName { get; set; }

        [Reactive] public string TeacherPhoto { get; set; }

        [Reactive] public string SearchString { get; set; }

        [Reactive] public double CourseFrameHeight { get; set; }

        [Reactive] public bool IsRefreshing { get; set; }

        /// <summary>
        /// Replaced rather than cleared on each load, so the view must follow the property, not
        /// keep the first collection.
        /// </summary>
        [Reactive] public ObservableCollection<CourseItemViewModel> CoursesCollection { get; set; } = new ObservableCollection<CourseItemViewModel>();

        public ReactiveCommand<Unit, Unit> NavigateToMainPageCommand { get; }

        public ReactiveCommand<Unit, Unit> NavigateToTeacherCourseCommand { get; }

        public ReactiveCommand<Unit, Unit> NavigateToCreateCoursePageCommand { get; }

        public ReactiveCommand<CourseItemViewModel, Unit> NavigateToListOfDialogsCommand { get; }

        public ReactiveCommand<Unit, Unit> CourseIsConfirmedInfoCommand { get; }

        public TeacherCoursesPageViewModel()
        {
            coursesApi = Locator.Current.GetService<ICoursesApi>();

            // The bool is ignored.
            ReloadContentCommand = ReactiveCommand.CreateFromTask<bool>(_ => LoadCourses());
            // IsBusy covers loads only.
            ReloadContentCommand.IsExecuting.BindTo(this, vm => vm.IsBusy);
            NavigateToMainPageCommand = ReactiveCommand.Create(GoToCourseStartPage);
            // The author's photo starts the list over: the whole list of the author, unfiltered.
            NavigateToTeacherCourseCommand = ReactiveCommand.Create(() => { SearchString = null; });
            NavigateToCreateCoursePageCommand = ReactiveCommand.CreateFromTask(async () => { await Interactions.Navigate.Handle(Routes.CREATECOURSE_PAGE); });
            // Opens a course the same way the start page does.
            NavigateToListOfDialogsCommand = ReactiveCommand.CreateFromTask<CourseItemViewModel>(CoursesStartPageViewModel.OpenCourse);
            CourseIsConfirmedInfoCommand = ReactiveCommand.CreateFromTask(async () =>
            {
                await Interactions.Alerts.Handle(new AlertArgs("CourseStartPage_ConfirmedTitle".TryTranslate(), "CourseStartPage_ConfirmedInfo".TryTranslate()));
            });

            // Loaded once the page shows with its author, again on each change of the search.
            this.WhenAnyValue(vm => vm.TeacherId)
                .CombineLatest(IsAppearingObservable, (id, appearing) => appearing ? id : null)
                .Where(id => !string.IsNullOrEmpty(id))
                .DistinctUntilChanged()
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ => ReloadContentCommand.Execute(false).Subscribe())
                .DisposeWith(SubscriptionDisposables);

            // Skip(1) drops the initial value so nothing loads before the author is known;
            // Throttle waits for 500 ms without typing, and DistinctUntilChanged then drops a
            // settled text equal to the last one. Throttle emits off the main thread, hence
            // ObserveOn before the command.
            this.WhenAnyValue(vm => vm.SearchString)
                .Skip(1)
                .Throttle(TimeSpan.FromMilliseconds(500))
                .DistinctUntilChanged()
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ => ReloadContentCommand.Execute(false).Subscribe())
                .DisposeWith(SubscriptionDisposables);

            SetupErrors();
        }

        private async Task LoadCourses()
        {
            try
            {
                // A missing or non-numeric TeacherId loads nothing and leaves the list as it was.
                if (!int.TryParse(TeacherId, out var teacherId))
                {
                    return;
                }

                // A null search is sent as an empty string.
                var response = await RequestApi<List<Course>>(() => coursesApi.SearchCourses(SearchString ?? string.Empty, teacherId));
                if (response.IsSuccess)
                {
                    CoursesCollection = new ObservableCollection<CourseItemViewModel>(response.Result.Select(c => new CourseItemViewModel(c)));
                }
            }
            finally
            {
                // In finally so the refresh spinner stops even when the call throws or TeacherId
                // is not a number.
                IsRefreshing = false;
            }
        }
    }
}
