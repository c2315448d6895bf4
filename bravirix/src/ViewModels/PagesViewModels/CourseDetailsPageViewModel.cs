/*
 * Loads a course's navigation whenever the page appears with a course id, stores it app-wide and
 * rebuilds the section list from it. Load copies the course header into the page, works out
 * CanControl from the role, and rebuilds SectionsCollection. Sections that were open stay open,
 * matched by SectionId, and lessons are numbered across the whole course. The commands open or
 * close a section, open a lesson through PaymentNavigation, open the teacher's course list and
 * show the control menu, which is enabled only while CanControl is true. ControlCourse takes the
 * course id, title and role as arguments and reads no page state.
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
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;
using Xamarin.Forms;

namespace bravirix.ViewModels.PagesViewModels
{
    /// <summary>
    /// The contents of a course: its sections and lessons from /content/navigation, kept in
    /// App.CourseNavigation for the lesson strip; a teacher also gets the course control menu.
    /// </summary>
    public class CourseDetailsPageViewModel : BasePageViewModel
    {
        private readonly IContentApi contentApi;

        [Reactive] public string CourseId { get; set; }

        [Reactive] public string Title { get; set; }

        [Reactive] public int TeacherId { get; set; }

        [Reactive] public string TeacherName { get; set; }

        [Reactive] public string TeacherPhoto { get; set; }

        [Reactive] public int Role { get; set; }

        /// <summary>
        /// Set by Load: true for the Owner, Admin and Partner roles; it gates ControlCourseCommand.
        /// </summary>
        [Reactive] public bool CanControl { get; set; }

        public ObservableCollection<SectionItemViewModel> SectionsCollection { get; } = new ObservableCollection<SectionItemViewModel>();

        public ReactiveCommand<SectionItemViewModel, Unit> ExpandedSectionViewCommand { get; }

        public ReactiveCommand<LessonItemViewModel, Unit> OpenLessonPageCommand { get; }

        public ReactiveCommand<Unit, Unit> NavigateToTeacherCoursesCommand { get; }

        public ReactiveCommand<Unit, Unit> ControlCourseCommand { get; }

        public CourseDetailsPageViewModel()
        {
            contentApi = Locator.Current.GetService<IContentApi>();

            // Flips the section's own flag; Load reads these flags to keep the same sections open
            // across reloads.
            ExpandedSectionViewCommand = ReactiveCommand.Create<SectionItemViewModel>(section => section.ExpandedViewStatus = !section.ExpandedViewStatus);
            // CourseId is read when the command runs and passed along with the tapped lesson.
            OpenLessonPageCommand = ReactiveCommand.CreateFromTask<LessonItemViewModel>(lesson => PaymentNavigation.OpenLesson(CourseId, lesson));
            NavigateToTeacherCoursesCommand = ReactiveCommand.CreateFromTask(NavigateToTeacherCourses);
            // The second argument is the canExecute stream, so the menu stays disabled until Load
            // has seen an Owner, Admin or Partner role; Title and Role are read when the command
            // runs.
            ControlCourseCommand = ReactiveCommand.CreateFromTask(() => ControlCourse(CourseId, Title, Role), this.WhenAnyValue(vm => vm.CanControl));

            // Reloaded each time the page appears, so changes made on the structure page show.
            LoadOnAppearing(this.WhenAnyValue(vm => vm.CourseId), Load);

            SetupErrors();
        }

        private async Task Load()
        {
            // IsBusy is reset before the success check, so a failed request also clears it.
            IsBusy = true;
            var response = await RequestApi<CourseNavigation>(() => contentApi.Navigation(CourseId));
            IsBusy = false;
            if (!response.IsSuccess)
            {
                // On failure the previous sections, header and App.CourseNavigation stay as they
                // were.
                return;
            }

            var navigation = response.Result;
            // Set together here so the stored navigation and App.CurrentCourseId name the same
            // course.
            App.CourseNavigation = navigation;
            App.CurrentCourseId = CourseId;

            // A response without a course header falls back to an empty Course, so the fields
            // below get its defaults.
            var course = navigation.Course ?? new Course();
            Title = course.Title;
            TeacherId = course.TeacherId;
            TeacherName = course.TeacherName;
            TeacherPhoto = course.TeacherPhoto;
            Role = course.Role;
            // Example: Owner, Admin or Partner gives true; Student or any other value gives false
            // and disables ControlCourseCommand.
            CanControl = Role == (int)UserInCourseRole.Owner || Role == (int)UserInCourseRole.Admin || Role == (int)UserInCourseRole.Partner;

            // The ids of open sections are taken before Clear, because the new items are fresh
            // view models with their own flags.
            var expanded = SectionsCollection.Where(s => s.ExpandedViewStatus).Select(s => s.SectionId).ToList();
            SectionsCollection.Clear();
            // Lesson numbers run across the whole course: with sections of 2 and 3 lessons, the
            // second section's lessons get 3, 4 and 5.
            var serialNumber = 0;
            foreach (var section in navigation.Sections)
            {
                // Example for the open state set below: on a first load with sections 0, 7 and 9,
                // section 0 opens because its id is 0, and section 7 opens because every section
                // added before it has id 0; section 9 stays closed.
                var item = new SectionItemViewModel(section);
                // Count is 0 only before the first Add, so only the first section from the server
                // gets this flag.
                item.IsFirstSection = SectionsCollection.Count == 0;
                // The lessons of no section, and at first the first section, are shown open.
                item.ExpandedViewStatus = item.SectionId == 0 || expanded.Contains(item.SectionId) || (expanded.Count == 0 && SectionsCollection.All(s => s.SectionId == 0));
                foreach (var lesson in item.LessonCollection)
                {
                    // Pre-increment makes the numbering start at 1.
                    lesson.LessonSerialNumber = ++serialNumber;
                }
                SectionsCollection.Add(item);
            }
        }

        private async Task NavigateToTeacherCourses()
        {
            // Name and photo are escaped so spaces or ampersands survive as query values; null
            // becomes an empty value.
            await Interactions.Navigate.Handle($"{Routes.TEACHER_COURSES_PAGE}?teacher_id={TeacherId}&teacher_name={Uri.EscapeDataString(TeacherName ?? "")}&teacher_photo={Uri.EscapeDataString(TeacherPhoto ?? "")}");
        }

        /// <summary>
        /// The course control menu (also on the course's mailings page): people, structure,
        /// mailings and finances.
        /// </summary>
        internal static async Task ControlCourse(string courseId, string title, int role)
        {
            var people = "CourseDetails_People".TryTranslate();
            var structure = "CourseDetails_Structure".TryTranslate();
            var mailings = "CourseDetails_Mailings".TryTranslate();
            var finances = "CourseDetails_Finances".TryTranslate();
            // The result is compared with the same translated strings that were shown; the cancel
            // text or any other value matches no branch and leaves route null.
            var choice = await Interactions.Actions.Handle(new ActionSheetArgs(title, new[] { people, structure, mailings, finances }, "CourseDetails_Cancel".TryTranslate()));

            string route = null;
            if (choice == people)
            {
                // The people page gets the role here, so it does not have to ask the server for
                // it.
                route = $"{Routes.COURSES_PAGE}?course_id={courseId}&role={role}";
            }
            else if (choice == structure)
            {
                route = $"{Routes.EDITCOURSE_PAGE}?course_id={courseId}";
            }
            else if (choice == mailings)
            {
                route = $"{Routes.MAILING_PAGE}?course_id={courseId}";
            }
            else if (choice == finances)
            {
                // Finances has separate tablet and phone pages, chosen from Device.Idiom.
                var page = Device.Idiom == TargetIdiom.Tablet ? Routes.FINANCIAL_INFO_PAGE_TABLET : Routes.FINANCIAL_INFO_PAGE_PHONE;
                route = $"{page}?course_id={courseId}";
            }

            // Nothing is navigated when the sheet is cancelled.
            if (route != null)
            {
                await Interactions.Navigate.Handle(route);
            }
        }
    }
}
