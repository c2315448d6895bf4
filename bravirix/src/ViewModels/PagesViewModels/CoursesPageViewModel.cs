/*
 * Shows a course's members in three lists: organizers, students and join requests. A category
 * picker switches which lists are visible, and each category carries a counter. Loading runs
 * through ReloadContentCommand when the page appears for a new course id or when the search text
 * settles. LoadPeople first fills in a missing role from the course, then makes two member
 * requests and splits the second by role. The accept, make-admin and remove commands all post a
 * role through SetRole, reload the lists on success and then show a translated confirmation
 * through SuccessInteraction. SelectedCategory drives the three visibility flags, and IsPush picks
 * its starting value.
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
using bravirix.Models.RestResponse;
using bravirix.Rest.Api;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;

namespace bravirix.ViewModels.PagesViewModels
{
    /// <summary>
    /// The people of a course: organizers, students and join requests, with a picker that shows
    /// one of the lists or all; the owner and the admins accept requests, make admins and remove
    /// members.
    /// </summary>
    public class CoursesPageViewModel : BasePageViewModel
    {
        /// <summary>
        /// Aliases identify the categories apart from their translated names; every lookup below
        /// goes by alias.
        /// </summary>
        private const string AllAlias = "all";
        private const string OrganizersAlias = "organizers";
        private const string StudentsAlias = "students";
        private const string RequestsAlias = "requests";

        private readonly IStudentApi studentApi;
        private readonly ICoursesApi coursesApi;

        /// <summary>
        /// Zero means no course yet; the load subscription filters it out.
        /// </summary>
        [Reactive] public int CourseId { get; set; }

        /// <summary>
        /// The caller's role as a number in text form; empty when the page was opened without one.
        /// </summary>
        [Reactive] public string Role { get; set; }

        [Reactive] public bool IsPush { get; set; }

        [Reactive] public bool ShowPickerState { get; set; }

        [Reactive] public string SearchString { get; set; }

        /// <summary>
        /// Set by LoadPeople: true for the Owner and Admin roles only, so Partner is not included.
        /// </summary>
        [Reactive] public bool CanManage { get; set; }

        [Reactive] public bool IsRefreshing { get; set; }

        [Reactive] public Category SelectedCategory { get; set; }

        [Reactive] public bool OrganizersIsVisible { get; set; }

        [Reactive] public bool StudentsIsVisible { get; set; }

        [Reactive] public bool RequestIsVisible { get; set; }

        public ObservableCollection<Student> Organizers { get; } = new ObservableCollection<Student>();

        public ObservableCollection<Student> Students { get; } = new ObservableCollection<Student>();

        public ObservableCollection<Student> Requests { get; } = new ObservableCollection<Student>();

        public ObservableCollection<Category> Categories { get; } = new ObservableCollection<Category>();

        /// <summary>
        /// The page handles this to show the message; SetRole awaits it, so the command keeps
        /// executing until the handler returns.
        /// </summary>
        public Interaction<string, Unit> SuccessInteraction { get; } = new Interaction<string, Unit>();

        public ReactiveCommand<Unit, Unit> ShowPickerCommand { get; }

        public ReactiveCommand<Category, Unit> SelectedItemCommand { get; }

        public ReactiveCommand<Student, Unit> AcceptRequestCommand { get; }

        public ReactiveCommand<Student, Unit> MakeAdminCommand { get; }

        public ReactiveCommand<Student, Unit> RemoveCommand { get; }

        public CoursesPageViewModel()
        {
            studentApi = Locator.Current.GetService<IStudentApi>();
            coursesApi = Locator.Current.GetService<ICoursesApi>();

            // This order is the picker's order; LoadPeople fills in the counters.
            Categories.Add(new Category { CategoryName = "CoursesPage_All".TryTranslate(), Alias = AllAlias });
            Categories.Add(new Category { CategoryName = "CoursesPage_Organizers".TryTranslate(), Alias = OrganizersAlias });
            Categories.Add(new Category { CategoryName = "CoursesPage_Students".TryTranslate(), Alias = StudentsAlias });
            Categories.Add(new Category { CategoryName = "CoursesPage_Requests".TryTranslate(), Alias = RequestsAlias });

            // The bool parameter is unused, and both callers pass false. IsRefreshing is cleared
            // after the load, even when LoadPeople returned early.
            ReloadContentCommand = ReactiveCommand.CreateFromTask<bool>(async _ =>
            {
                await LoadPeople();
                IsRefreshing = false;
            });
            // IsBusy follows IsExecuting, so it covers every request LoadPeople makes.
            ReloadContentCommand.IsExecuting.BindTo(this, vm => vm.IsBusy);
            ShowPickerCommand = ReactiveCommand.Create(() => { ShowPickerState = !ShowPickerState; });
            SelectedItemCommand = ReactiveCommand.Create<Category>(category =>
            {
                SelectedCategory = category;
                // Choosing a category also closes the picker.
                ShowPickerState = false;
            });
            // Accepting a request gives the Student role; all three member actions go through
            // SetRole.
            AcceptRequestCommand = ReactiveCommand.CreateFromTask<Student>(student => SetRole(student, UserInCourseRole.Student, "CoursesPage_RequestAccepted"));
            MakeAdminCommand = ReactiveCommand.CreateFromTask<Student>(student => SetRole(student, UserInCourseRole.Admin, "CoursesPage_AdminAdded"));
            // Role 0 takes the member out of the course.
            RemoveCommand = ReactiveCommand.CreateFromTask<Student>(student => SetRole(student, 0, "CoursesPage_UserRemoved"));

            // The all category sets all three flags; each other category shows only its own list.
            // Null is skipped, so the flags keep their values until the first selection.
            this.WhenAnyValue(vm => vm.SelectedCategory)
                .Where(category => category != null)
                .Subscribe(category =>
                {
                    OrganizersIsVisible = category.Alias == AllAlias || category.Alias == OrganizersAlias;
                    StudentsIsVisible = category.Alias == AllAlias || category.Alias == StudentsAlias;
                    RequestIsVisible = category.Alias == AllAlias || category.Alias == RequestsAlias;
                });

            // A page opened from a "new student" push shows the requests.
            this.WhenAnyValue(vm => vm.IsPush)
                .Subscribe(push => SelectedCategory = Categories.First(c => c.Alias == (push ? RequestsAlias : AllAlias)));

            // The id passes only while the page is appearing, because disappearing maps it to 0,
            // which is filtered out. DistinctUntilChanged then drops repeats, so returning to the
            // same course does not reload, while a different course id does.
            this.WhenAnyValue(vm => vm.CourseId)
                .CombineLatest(IsAppearingObservable, (id, appearing) => appearing ? id : 0)
                .Where(id => id != 0)
                .DistinctUntilChanged()
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ => ReloadContentCommand.Execute(false).Subscribe())
                .DisposeWith(SubscriptionDisposables);

            // Skip(1) drops the initial value, and Throttle waits for 500 ms without typing, so
            // typing "abc" quickly sends one reload. The throttled value comes off the UI thread,
            // hence ObserveOn before the command runs.
            this.WhenAnyValue(vm => vm.SearchString)
                .Skip(1)
                .Throttle(TimeSpan.FromMilliseconds(500))
                .DistinctUntilChanged()
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ => ReloadContentCommand.Execute(false).Subscribe())
                .DisposeWith(SubscriptionDisposables);

            SetupErrors();
        }

        private async Task LoadPeople()
        {
            // Opened from a push the page gets no role: the course tells it.
            if (string.IsNullOrEmpty(Role))
            {
                // CourseId is an int here, while the APIs take strings.
                var course = await RequestApi<Course>(() => coursesApi.View(CourseId.ToString()));
                if (!course.IsSuccess)
                {
                    // Without a role nothing loads, and the lists keep their previous contents.
                    return;
                }
                // Stored, so later reloads skip this request.
                Role = course.Result.Role.ToString();
            }
            // Role is compared as text against each role's numeric value turned into a string; any
            // other role leaves CanManage false.
            CanManage = Role == ((int)UserInCourseRole.Owner).ToString() || Role == ((int)UserInCourseRole.Admin).ToString();

            // admin 1 asks for the organizers, admin 0 for the rest: students and requests.
            var organizers = await RequestApi<List<Student>>(() => studentApi.StudentsList(CourseId.ToString(), "0", 1, 0, "100", "0", SearchString ?? string.Empty));
            // Both requests must succeed before any list is touched, so a failure leaves all three
            // lists as they were.
            if (!organizers.IsSuccess)
            {
                return;
            }
            // The two requests run one after the other, not in parallel.
            var members = await RequestApi<List<Student>>(() => studentApi.StudentsList(CourseId.ToString(), "0", 0, 0, "100", "0", SearchString ?? string.Empty));
            if (!members.IsSuccess)
            {
                return;
            }

            // Organizers are shown as returned; the second list is split by role, and members with
            // any other role appear in no list.
            Fill(Organizers, organizers.Result);
            Fill(Students, members.Result.Where(s => s.Role == (int)UserInCourseRole.Student));
            Fill(Requests, members.Result.Where(s => s.Role == (int)UserInCourseRole.Request));

            // The page draws the counter straight after the name, so it carries its own separator.
            Categories.First(c => c.Alias == AllAlias).Counter = $" ({Organizers.Count + Students.Count + Requests.Count})";
            // Example: 2 organizers, 5 students and 1 request give " (8)" for all, then " (2)", "
            // (5)" and " (1)".
            Categories.First(c => c.Alias == OrganizersAlias).Counter = $" ({Organizers.Count})";
            Categories.First(c => c.Alias == StudentsAlias).Counter = $" ({Students.Count})";
            Categories.First(c => c.Alias == RequestsAlias).Counter = $" ({Requests.Count})";
        }

        /// <summary>
        /// Clears and refills the same collection instance, since the list properties are get-only
        /// and the page stays bound to them.
        /// </summary>
        private static void Fill(ObservableCollection<Student> list, IEnumerable<Student> items)
        {
            list.Clear();
            foreach (var item in items)
            {
                list.Add(item);
            }
        }

        private async Task SetRole(Student student, UserInCourseRole role, string successKey)
        {
            if (student == null)
            {
                return;
            }

            // The role is sent as its numeric value in text form.
            var response = await RequestApi<object>(() => studentApi.SetRole(student.Id.ToString(), CourseId.ToString(), ((int)role).ToString()));
            if (response.IsSuccess)
            {
                // The lists are reloaded before the confirmation shows; a reload that returns
                // early still lets the message show.
                await LoadPeople();
                await SuccessInteraction.Handle(successKey.TryTranslate());
            }
        }
    }
}
