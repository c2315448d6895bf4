/*
 * Shows one lesson to a learner and lets them answer tests, open files and images, and mark the
 * lesson done or not done. Load fetches the lesson, rebuilds the lesson strip from the shared
 * App.CourseNavigation, sets IsAdmin from the user's role and rebuilds Widgets. Answers and
 * completion change the shown items in place from the server's reply rather than reloading.
 * Completion also updates the matching strip item and IsCompletedCourse.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using bravirix.Common.Enums;
using bravirix.Common.Helpers;
using bravirix.Models.RestResponse;
using bravirix.Rest.Api;
using bravirix.ViewModels.Cells.Courses;
using bravirix.ViewModels.ItemsViewModels.Courses;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;
using Xamarin.Essentials;

namespace bravirix.ViewModels.PagesViewModels
{
    /// <summary>
    /// A lesson from /content/viewpage: a header item, one item per widget and a footer item,
    /// with the tests' answers and the lesson's completion; the lesson strip shows the course's
    /// lessons from App.CourseNavigation.
    /// </summary>
    public class LessonPageViewModel : BasePageViewModel
    {
        private readonly IContentApi contentApi;
        private readonly ICoursesApi coursesApi;

        /// <summary>
        /// Compared as a string with the navigation's course id before the strip is filled.
        /// </summary>
        [Reactive] public string CourseId { get; set; }

        /// <summary>
        /// Observed for loading, and compared with each strip item's id as a string.
        /// </summary>
        [Reactive] public string LessonId { get; set; }

        /// <summary>
        /// True for the owner, admin and partner roles; it enables EditLessonCommand.
        /// </summary>
        [Reactive] public bool IsAdmin { get; set; }

        [Reactive] public double CourseFrameHeight { get; set; }

        /// <summary>
        /// True only when the strip has lessons and every one is completed.
        /// </summary>
        [Reactive] public bool IsCompletedCourse { get; set; }

        public ObservableCollection<WidgetItemViewModel> Widgets { get; } = new ObservableCollection<WidgetItemViewModel>();

        public ObservableCollection<LessonItemViewModel> LessonsCollection { get; } = new ObservableCollection<LessonItemViewModel>();

        public ReactiveCommand<Unit, Unit> OpenDetailsPageCommand { get; }

        public ReactiveCommand<Unit, Unit> OpenCertificatePageCommand { get; }

        public ReactiveCommand<LessonItemViewModel, Unit> OpenLessonPageCommand { get; }

        public ReactiveCommand<WidgetItemViewModel, Unit> ToAnswerCommand { get; }

        public ReactiveCommand<WidgetItemViewModel, Unit> ToAnswerForOpenQuestionCommand { get; }

        public ReactiveCommand<WidgetItemViewModel, Unit> OpenFileCommand { get; }

        public ReactiveCommand<WidgetItemViewModel, Unit> ZoomImageCommand { get; }

        public ReactiveCommand<WidgetItemViewModel, Unit> CompleteTheLessonCommand { get; }

        public ReactiveCommand<Unit, Unit> EditLessonCommand { get; }

        public LessonPageViewModel()
        {
            contentApi = Locator.Current.GetService<IContentApi>();
            coursesApi = Locator.Current.GetService<ICoursesApi>();

            // The ids of checked options are joined with commas: options 4 and 7 checked give
            // "4,7", and none checked gives an empty string.
            ToAnswerCommand = ReactiveCommand.CreateFromTask<WidgetItemViewModel>(item =>
                SendAnswer(item, string.Join(",", item.OtherTestAnswer.Where(x => x.IsChecked).Select(x => x.Id))));
            // An open answer that was never typed is sent as an empty string.
            ToAnswerForOpenQuestionCommand = ReactiveCommand.CreateFromTask<WidgetItemViewModel>(item =>
                SendAnswer(item, item.UserOpenTestAnswer ?? string.Empty));
            OpenFileCommand = ReactiveCommand.CreateFromTask<WidgetItemViewModel>(item => Browser.OpenAsync(item.FileLink));
            ZoomImageCommand = ReactiveCommand.CreateFromTask<WidgetItemViewModel>(async item =>
                await Interactions.Popup<ImageZoomPopupViewModel>.Interaction.Handle(popup => popup.Image = item.Image));
            CompleteTheLessonCommand = ReactiveCommand.CreateFromTask<WidgetItemViewModel>(CompleteTheLesson);
            // The command stays disabled until a load sets IsAdmin to true.
            EditLessonCommand = ReactiveCommand.CreateFromTask(EditLesson, this.WhenAnyValue(vm => vm.IsAdmin));
            OpenDetailsPageCommand = ReactiveCommand.CreateFromTask(async () =>
            {
                await Interactions.Navigate.Handle($"{Routes.COURSE_DETAILS_PAGE}?course_id={CourseId}");
            });
            OpenCertificatePageCommand = ReactiveCommand.CreateFromTask(OpenCertificate);
            OpenLessonPageCommand = ReactiveCommand.CreateFromTask<LessonItemViewModel>(lesson => PaymentNavigation.OpenLesson(CourseId, lesson));

            LoadOnAppearing(this.WhenAnyValue(vm => vm.LessonId), Load);

            SetupErrors();
        }

        private async Task Load()
        {
            IsBusy = true;
            var response = await RequestApi<Lesson>(() => contentApi.Lesson(LessonId));
            // IsBusy is cleared before the check, so a failed request leaves the old widgets and
            // strip shown.
            IsBusy = false;
            if (!response.IsSuccess)
            {
                return;
            }

            var lesson = response.Result;
            // The strip uses whatever App.CourseNavigation holds at this moment, which may be
            // another course's.
            FillLessons();
            // Any other role, including no role, leaves editing off.
            IsAdmin = lesson.Role == (int)UserInCourseRole.Owner || lesson.Role == (int)UserInCourseRole.Admin || lesson.Role == (int)UserInCourseRole.Partner;

            Widgets.Clear();
            Widgets.Add(new WidgetItemViewModel(null, false)
            {
                LessonTitle = lesson.Title,
                LessonImage = lesson.Image
            });
            // Widgets follow WidgetSort ascending; OrderBy is stable, so equal sorts keep the
            // server's order.
            foreach (var widget in lesson.Widgets.OrderBy(w => w.WidgetSort))
            {
                Widgets.Add(new WidgetItemViewModel(widget, false));
            }
            // The footer carries the lesson's completion and points, which CompleteTheLesson later
            // flips.
            Widgets.Add(new WidgetItemViewModel(null, false)
            {
                WidgetType = TypeOfWidget.LessonFooter,
                Completed = lesson.Completed,
                Points = lesson.Points
            });
        }

        /// <summary>
        /// The server stores the answer and gives the widget back with it; the item takes the
        /// result and points read from that widget.
        /// </summary>
        private async Task SendAnswer(WidgetItemViewModel item, string answer)
        {
            // The widget id is sent as a string together with the joined answer.
            var response = await RequestApi<Widget>(() => contentApi.SendTestWidgetAnswer(item.WidgetId.ToString(), answer));
            if (!response.IsSuccess)
            {
                return;
            }

            // A throwaway item built from the returned widget reads the result fields. Only these
            // four values are copied into the shown item, so the rest of its state, such as
            // checked options, is kept.
            var answered = new WidgetItemViewModel(response.Result, false);
            item.CorrectAnswer = answered.CorrectAnswer;
            item.UncorrectAnswer = answered.UncorrectAnswer;
            item.NoAnswer = answered.NoAnswer;
            item.UserPoints = answered.UserPoints;
        }

        private async Task CompleteTheLesson(WidgetItemViewModel footer)
        {
            // The call is the opposite of the current state: a completed lesson is uncompleted,
            // and any other lesson is completed.
            var response = footer.Completed
                ? await RequestApi<object>(() => contentApi.UncompleteLesson(LessonId))
                : await RequestApi<object>(() => contentApi.CompleteLesson(LessonId));
            if (response.IsSuccess)
            {
                // The footer is flipped only after the server accepted the change.
                footer.Completed = !footer.Completed;
                // No strip item is found when the strip is empty, for example when the navigation
                // belongs to another course. Then only the footer changes.
                var current = LessonsCollection.FirstOrDefault(l => l.LessonId.ToString() == LessonId);
                if (current != null)
                {
                    current.Lesson.Completed = footer.Completed;
                    current.IsCompletedLesson = footer.Completed;
                    current.SecondViewStatus = footer.Completed;
                    // The strip is non-empty here, since it holds the current lesson, so All is
                    // not vacuously true.
                    IsCompletedCourse = LessonsCollection.All(l => l.IsCompletedLesson);
                }
            }
        }

        /// <summary>
        /// The strip's lessons: every lesson of the course from App.CourseNavigation, numbered in
        /// order, when that navigation is of this lesson's course.
        /// </summary>
        private void FillLessons()
        {
            LessonsCollection.Clear();
            var navigation = App.CourseNavigation;
            // A missing navigation, or one of another course, leaves the strip empty and the
            // course not completed.
            if (navigation?.Course == null || navigation.Course.Id.ToString() != CourseId)
            {
                IsCompletedCourse = false;
                return;
            }

            // Lessons of all sections are flattened in section order and numbered from 1. Sections
            // of 2 and 3 lessons give numbers 1 to 5, with only lesson 1 marked first.
            foreach (var item in navigation.Sections.SelectMany(s => s.Lessons).Select(l => new LessonItemViewModel(l)))
            {
                item.LessonSerialNumber = LessonsCollection.Count + 1;
                item.IsFirstLesson = LessonsCollection.Count == 0;
                LessonsCollection.Add(item);
            }
            if (LessonsCollection.Count > 0)
            {
                LessonsCollection.Last().IsLastLesson = true;
            }
            // The count check is needed because All returns true on an empty list.
            IsCompletedCourse = LessonsCollection.Count > 0 && LessonsCollection.All(l => l.IsCompletedLesson);
        }

        /// <summary>
        /// The server gives the certificate's link once every lesson of the course is completed,
        /// and its error otherwise.
        /// </summary>
        private async Task OpenCertificate()
        {
            // On success the returned string is opened as a link in the browser.
            var response = await RequestApi<string>(() => coursesApi.Certificate(CourseId));
            if (response.IsSuccess)
            {
                await Browser.OpenAsync(response.Result);
            }
        }

        /// <summary>
        /// The edit page gets both the course id and the lesson id in its query.
        /// </summary>
        private async Task EditLesson()
        {
            await Interactions.Navigate.Handle($"{Routes.EDITLESSONPAGE}?course_id={CourseId}&lesson_id={LessonId}");
        }
    }
}
