/*
 * Builds the course start list as groups of CourseItemViewModel and replaces the whole collection
 * on each load. Every time the page appears it resets the app colours and reloads. A search string
 * that settles also reloads and then asks the page to scroll to the start. Without a search,
 * LoadCourses fetches the user's courses and the recommended list in parallel; with one, it shows
 * only the catalog's search result. OpenCourse routes a tapped course by role and payment state
 * after storing it as the current course. While the page is showing, new-student and purchase
 * pushes open the people or finance page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using bravirix.Common.Enums;
using bravirix.Common.Helpers;
using bravirix.Common.Managers;
using bravirix.Models.RestResponse;
using bravirix.Rest.Api;
using bravirix.ViewModels.ItemsViewModels.Courses;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;

namespace bravirix.ViewModels.PagesViewModels
{
    /// <summary>
    /// The course start page: group 0 holds the user's courses, group 1 the recommended ones; a
    /// search string replaces both with the catalog's answer.
    /// </summary>
    public class CoursesStartPageViewModel : BasePageViewModel
    {
        private readonly ICoursesApi coursesApi;

        /// <summary>
        /// Replaced as a whole by LoadCourses rather than edited in place, so [Reactive] raises the
        /// change for the page.
        /// </summary>
        [Reactive] public ObservableCollection<CoursesGroup> CoursesCollection { get; set; } = new ObservableCollection<CoursesGroup>();

        [Reactive] public string SearchString { get; set; }

        /// <summary>
        /// Set to true after a pull to refresh or a search reload; nothing in this class sets it
        /// back to false.
        /// </summary>
        [Reactive] public bool ScrollToStart { get; set; }

        [Reactive] public double CourseFrameHeight { get; set; }

        /// <summary>
        /// True only when both groups of a load without search are empty; false during any load,
        /// and it stays false after a search.
        /// </summary>
        [Reactive] public bool Ready { get; set; }

        [Reactive] public bool IsRefreshing { get; set; }

        /// <summary>
        /// Tells whether group 0 has items; during a search group 0 is the search result, so it
        /// then reflects the matches.
        /// </summary>
        [Reactive] public bool MyCoursesIsNotEmpty { get; set; }

        [Reactive] public bool IsNotAppleAdmin { get; set; } = true;

        public ReactiveCommand<Unit, Unit> NavigateToCreateCoursePageCommand { get; }

        public ReactiveCommand<CourseItemViewModel, Unit> NavigateToListOfDialogsCommand { get; }

        public ReactiveCommand<Unit, Unit> CourseIsConfirmedInfoCommand { get; }

        public CoursesStartPageViewModel()
        {
            coursesApi = Locator.Current.GetService<ICoursesApi>();

            // A pull to refresh, like a search, brings the replaced list back to its start. It is
            // read first, since the refresh view clears it while the command runs.
            ReloadContentCommand = ReactiveCommand.CreateFromTask<bool>(async _ =>
            {
                var pulled = IsRefreshing;
                await LoadCourses();
                IsRefreshing = false;
                if (pulled)
                {
                    ScrollToStart = true;
                }
            });
            NavigateToCreateCoursePageCommand = ReactiveCommand.CreateFromTask(async () => { await Interactions.Navigate.Handle(Routes.CREATECOURSE_PAGE); });
            // Uses the static OpenCourse, which needs no state from this page.
            NavigateToListOfDialogsCommand = ReactiveCommand.CreateFromTask<CourseItemViewModel>(OpenCourse);
            CourseIsConfirmedInfoCommand = ReactiveCommand.CreateFromTask(async () =>
            {
                await Interactions.Alerts.Handle(new AlertArgs("CourseStartPage_ConfirmedTitle".TryTranslate(), "CourseStartPage_ConfirmedInfo".TryTranslate()));
            });

            // The list is loaded each time the page appears, in the user's own colours rather
            // than those of a course left.
            IsAppearingObservable
                .Where(x => x)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ =>
                {
                    Extensions.SetDefaultColor();
                    // The observable from Execute runs the command only once subscribed, hence the
                    // empty Subscribe.
                    ReloadContentCommand.Execute(false).Subscribe();
                })
                .DisposeWith(SubscriptionDisposables);

            // Skip(1) ignores the initial value, and Throttle waits for 500 ms of quiet; clearing
            // the text also passes and brings both groups back. The scroll is set in the command's
            // result, so it happens after the load.
            this.WhenAnyValue(vm => vm.SearchString)
                .Skip(1)
                .Throttle(TimeSpan.FromMilliseconds(500))
                .DistinctUntilChanged()
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ => ReloadContentCommand.Execute(false).Subscribe(__ => ScrollToStart = true))
                .DisposeWith(SubscriptionDisposables);

            // A push that is not for the messenger opens its page from here once the page is shown.
            _userManager.PushDataObservable
                .CombineLatest(IsAppearingObservable, (push, appearing) => appearing ? push : null)
                .Where(push => push != null && (push.Type == "new_student" || push.Type == "buy" || push.Type == "buy_page"))
                .Select(PushRoute)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(async route => await OpenPush(route))
                .DisposeWith(SubscriptionDisposables);

            SetupErrors();
        }

        private async Task LoadCourses()
        {
            // Ready is cleared first, so the empty-state view does not show while loading.
            IsBusy = true;
            Ready = false;
            try
            {
                var groups = new ObservableCollection<CoursesGroup>();
                if (!string.IsNullOrEmpty(SearchString))
                {
                    var found = await RequestApi<List<Course>>(() => coursesApi.SearchCourses(SearchString));
                    if (!found.IsSuccess)
                    {
                        // On failure the previous collection stays, and finally still clears
                        // IsBusy.
                        return;
                    }
                    // A search shows a single group with its header hidden.
                    groups.Add(new CoursesGroup(found.Result.Select(c => new CourseItemViewModel(c))) { Visible = false });
                    MyCoursesIsNotEmpty = groups[0].Count != 0;
                }
                else
                {
                    // Both requests start before either is awaited, so they run at the same time.
                    var myTask = RequestApi<List<Course>>(() => coursesApi.Courses());
                    var recommendedTask = RequestApi<List<Course>>(() => coursesApi.NewCoursesList());
                    await Task.WhenAll(myTask, recommendedTask);
                    // If either request fails, the old list stays; neither result is shown alone.
                    if (!myTask.Result.IsSuccess || !recommendedTask.Result.IsSuccess)
                    {
                        return;
                    }
                    // Group 0, the user's courses, hides its header; group 1, the recommended
                    // courses, shows it.
                    groups.Add(new CoursesGroup(myTask.Result.Result.Select(c => new CourseItemViewModel(c))) { Visible = false });
                    groups.Add(new CoursesGroup(recommendedTask.Result.Result.Select(c => new CourseItemViewModel(c))) { Visible = true });
                    MyCoursesIsNotEmpty = groups[0].Count != 0;
                    // Example: 0 own and 3 recommended courses give MyCoursesIsNotEmpty false and
                    // Ready false; 0 and 0 give Ready true.
                    Ready = groups.All(g => g.Count == 0);
                }
                CoursesCollection = groups;
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// A teacher role opens the course's dialogs, a student the chat with the course; an unpaid
        /// student course opens its payment.
        /// </summary>
        internal static async Task OpenCourse(CourseItemViewModel course)
        {
            if (course == null)
            {
                return;
            }

            // Stored before any branch, the payment branch included.
            App.CurrentCourseId = course.CourseId.ToString();
            App.CurrentCourseDesign = course.Design;

            // Owner, admin and partner all open the dialogs list with isstudent=0.
            if (course.IsOwner || course.IsAdmin || course.IsPartner)
            {
                App.SetColorCourse();
                await Interactions.Navigate.Handle($"{Routes.DIALOGS_PAGE}?course_id={course.CourseId}&isstudent=0&design={Uri.EscapeDataString(course.Design ?? string.Empty)}");
            }
            else if (course.Paid)
            {
                App.SetColorCourse();
                // A student's chat is with the course teacher, passed as user_id.
                await Interactions.Navigate.Handle($"{Routes.MESSAGES_PAGE}?course_id={course.CourseId}&user_id={course.TeacherId}&isstudent=1&design={Uri.EscapeDataString(course.Design ?? string.Empty)}&name={Uri.EscapeDataString(course.Title ?? string.Empty)}");
            }
            else
            {
                // No course colour is set on this branch.
                await PaymentNavigation.OpenCoursePayment(course.CourseId, course.Title, course.FullPrice, course.Period, course.Design, course.SubscriptionState);
            }
        }

        /// <summary>
        /// The page a push opens; the push is used up, so it opens once.
        /// </summary>
        private static string PushRoute(PushData push)
        {
            // Any other type, which upstream is buy or buy_page, opens the phone finance page
            // whatever the device idiom.
            var route = push.Type == "new_student"
                ? $"{Routes.COURSES_PAGE}?course_id={push.CourseId}&ispush=1"
                : $"{Routes.FINANCIAL_INFO_PAGE_PHONE}?course_id={push.CourseId}&ispush=1";
            push.Clear();
            return route;
        }

        private async Task OpenPush(string route)
        {
            // The subscriber is an async lambda that nothing awaits, so a failed navigation is
            // caught here, logged and added to Errors.
            try
            {
                await Interactions.Navigate.Handle(route);
            }
            catch (Exception ex)
            {
                this.Log().Error(ex);
                Errors.Add(ex.Message);
            }
        }
    }
}
