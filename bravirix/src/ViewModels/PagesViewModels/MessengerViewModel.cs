using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using bravirix.Common.Helpers;
using bravirix.Common.Managers;
using bravirix.Models.RestResponse;
using bravirix.Rest.Api;
using bravirix.ViewModels.ItemsViewModels.Courses;
using bravirix.ViewModels.ItemsViewModels.Messenger;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;
using static bravirix.Common.Helpers.Interactions;

namespace bravirix.ViewModels.PagesViewModels
{
    /// <summary>
    /// The messenger tab: the user's courses with their unread counts. A course opens its
    /// dialogs (teacher) or its chat (student); an opened "to_user" / "to_course" push opens that
    /// chat or that course's dialogs.
    /// </summary>
    public class MessengerViewModel : BasePageViewModel
    {
        private readonly ICoursesApi coursesApi;
        private readonly Dictionary<int, Course> courses = new Dictionary<int, Course>();

        public ObservableCollection<CourseItemViewModelForMessenger> CoursesCollection { get; } = new ObservableCollection<CourseItemViewModelForMessenger>();

        [Reactive] public bool IsRefreshing { get; set; }

        public ReactiveCommand<CourseItemViewModelForMessenger, Unit> NavigateToListOfDialogsCommand { get; }

        public MessengerViewModel()
        {
            coursesApi = Locator.Current.GetService<ICoursesApi>();

            ReloadContentCommand = ReactiveCommand.CreateFromTask<bool>(async _ =>
            {
                await LoadCourses();
                IsRefreshing = false;
            });
            ReloadContentCommand.IsExecuting.BindTo(this, vm => vm.IsBusy);
            NavigateToListOfDialogsCommand = ReactiveCommand.CreateFromTask<CourseItemViewModelForMessenger>(item => OpenCourse(item.CourseId));

            // The counts change as messages are read, so the list loads each time the tab shows,
            // in the user's own colours rather than those of a course left.
            IsAppearingObservable
                .Where(appearing => appearing)
                .Do(_ => Extensions.SetDefaultColor())
                .Select(_ => true)
                .InvokeCommand(this, vm => vm.ReloadContentCommand)
                .DisposeWith(SubscriptionDisposables);

            _userManager.PushDataObservable
                .Where(data => data.RouteAvailable && (data.Type == "to_user" || data.Type == "to_course"))
                .Select(TakePush)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(async push => await OpenPush(push))
                .DisposeWith(SubscriptionDisposables);

            SetupErrors();
        }

        private async Task LoadCourses()
        {
            var response = await RequestApi<List<Course>>(() => coursesApi.Courses());
            if (response.IsSuccess)
            {
                courses.Clear();
                CoursesCollection.Clear();
                foreach (var course in response.Result ?? new List<Course>())
                {
                    courses[course.Id] = course;
                    CoursesCollection.Add(new CourseItemViewModelForMessenger(course));
                }
            }
        }

        /// <summary>
        /// A teacher gets the course's dialogs, a student the one chat with the course.
        /// </summary>
        private async Task OpenCourse(int courseId)
        {
            if (!courses.TryGetValue(courseId, out var course))
            {
                return;
            }

            var item = new CourseItemViewModelForMessenger(course);
            var design = Uri.EscapeDataString(course.DisignOfCourse ?? string.Empty);
            var card = new CourseItemViewModel(course);
            if (!card.Paid)
            {
                await PaymentNavigation.OpenCoursePayment(card.CourseId, card.Title, card.FullPrice, card.Period, card.Design, card.SubscriptionState);
            }
            else if (item.IsStudent)
            {
                await Navigate.Handle($"{Routes.MESSAGES_PAGE}?course_id={course.Id}&user_id={course.TeacherId}&isstudent=1&design={design}&name={Uri.EscapeDataString(course.Title ?? string.Empty)}");
            }
            else
            {
                await Navigate.Handle($"{Routes.DIALOGS_PAGE}?course_id={course.Id}&isstudent=0&design={design}");
            }
        }

        /// <summary>
        /// The push's values; the push itself is cleared, so it is handled once.
        /// </summary>
        private static (string Type, int CourseId, string UserId, string Name) TakePush(PushData data)
        {
            int.TryParse(data.CourseId, out var courseId);
            data.Data.TryGetValue("name", out var name);
            var push = (data.Type, courseId, data.UserId, name);
            data.Clear();
            return push;
        }

        /// <summary>
        /// "to_course" (a student wrote to the course) opens the course's dialogs, "to_user" the
        /// chat it names.
        /// </summary>
        private async Task OpenPush((string Type, int CourseId, string UserId, string Name) push)
        {
            var (type, courseId, userId, name) = push;

            if (!courses.ContainsKey(courseId))
            {
                await LoadCourses();
            }
            if (!courses.TryGetValue(courseId, out var course))
            {
                return;
            }

            if (type == "to_course" || new CourseItemViewModelForMessenger(course).IsStudent)
            {
                await OpenCourse(courseId);
            }
            else
            {
                await Navigate.Handle($"{Routes.MESSAGES_PAGE}?course_id={course.Id}&user_id={userId}&isstudent=0&design={Uri.EscapeDataString(course.DisignOfCourse ?? string.Empty)}&name={Uri.EscapeDataString(name ?? string.Empty)}");
            }
        }
    }
}
