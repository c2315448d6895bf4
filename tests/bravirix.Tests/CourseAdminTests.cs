using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using bravirix.Common.Helpers;
using bravirix.ViewModels.PagesViewModels;
using bravirix.Views;
using Server;
using SkiaSharp;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace bravirix.Tests
{
    /// <summary>
    /// Creating a course (C3), joining one by an invitation link (C4), an author's courses (C5)
    /// and a course's people (C6).
    /// </summary>
    public class CourseAdminTests
    {
        private const string Teacher = "teacher@example.com";
        private const string Student = "student@example.com";
        /// <summary>
        /// Seed id of the user whose request to join course 1 is pending; the accepting test puts
        /// that membership back to role 5 afterwards.
        /// </summary>
        private const int OlgaId = 3;

        /// <summary>
        /// The lock is held for the whole delegate, so a query such as Single() over Members runs
        /// under the same lock the AppHost helpers take.
        /// </summary>
        private static T Read<T>(Func<ServerState, T> read)
        {
            lock (AppHost.ServerState.Sync)
            {
                return read(AppHost.ServerState);
            }
        }

        private static void Change(Action<ServerState> change)
        {
            lock (AppHost.ServerState.Sync)
            {
                change(AppHost.ServerState);
            }
        }

        /// <summary>
        /// GoToAsync's task is not awaited; Pump runs the looper until idle so the navigation has
        /// finished before the test goes on.
        /// </summary>
        private static void GoTo(string route)
        {
            Shell.Current.GoToAsync(route);
            AppHost.Pump();
        }

        /// <summary>
        /// Writes a solid PNG of the given size to a unique temp path. The 400×300 source used
        /// below has a 4:3 shape, which the cover flow has to bring to CoverRatio.
        /// </summary>
        private static string PickablePhoto(int width, int height)
        {
            var path = Path.Combine(Path.GetTempPath(), $"course-cover-{Guid.NewGuid():N}.png");
            using (var bitmap = new SKBitmap(width, height))
            {
                bitmap.Erase(SKColors.Coral);
                using (var data = bitmap.Encode(SKEncodedImageFormat.Png, 100))
                using (var file = File.OpenWrite(path))
                {
                    data.SaveTo(file);
                }
            }
            return path;
        }

        /// <summary>
        /// A course's memberships are removed together with it, so no member row is left pointing
        /// at a deleted course id.
        /// </summary>
        private static void RemoveCourses(Func<CourseRecord, bool> which)
        {
            Change(state =>
            {
                var ids = state.Courses.Where(which).Select(c => c.Id).ToList();
                state.Courses.RemoveAll(c => ids.Contains(c.Id));
                state.Members.RemoveAll(m => ids.Contains(m.CourseId));
            });
        }

        [Fact]
        public void CreateCourseWithNameAndCroppedCover()
        {
            const string title = "Oil painting";
            AppHost.StartWithServer(("accessToken", AppHost.TokenOf(Teacher)));
            try
            {
                Screen.Tap("Создать курс");
                AppHost.Pump();
                Assert.IsType<CreateCoursePage>(Host.CurrentPage);

                Screen.Type("Название курса", title);
                // The photo is queued before the upload tap so that the pick it starts finds this
                // file.
                EssentialsHost.Queue(PickablePhoto(400, 300));
                Screen.Tap("Загрузить обложку");
                // PumpUntil rather than Pump, since the pick and the editor's opening may leave
                // the looper idle for a while.
                AppHost.PumpUntil(() => Host.CurrentPage is PhotoEditorCoursesPage);
                Assert.IsType<PhotoEditorCoursesPage>(Host.CurrentPage);
                Screen.Tap("Сохранить");
                // Saving in the editor returns to the form, and the wait lasts until its view
                // model holds the edited image.
                AppHost.PumpUntil(() => Host.CurrentPage is CreateCoursePage page && page.ViewModel.Image != null);
                Assert.NotNull(((CreateCoursePage)Host.CurrentPage).ViewModel.Image);

                Screen.Tap("Далее");
                AppHost.PumpUntil(() => Host.CurrentPage is EditCoursePage);

                // Single() proves that "Далее" created exactly one course with this title. Its
                // TeacherId and its only membership's role are both expected to be 1.
                var course = Read(state => state.Courses.Single(c => c.Title == title));
                Assert.Equal(1, course.TeacherId);
                Assert.Equal(1, Read(state => state.Members.Single(m => m.CourseId == course.Id).Role));
                Assert.IsType<EditCoursePage>(Host.CurrentPage);
                // Both ids are compared as strings, whatever type CourseId has.
                Assert.Equal(course.Id.ToString(), ((EditCoursePage)Host.CurrentPage).ViewModel.CourseId.ToString());
                // The create-course route must be gone from the Shell location, so the form is not
                // left behind the edit page.
                Assert.DoesNotContain(Routes.CREATECOURSE_PAGE, Shell.Current.CurrentState.Location.OriginalString);

                // The cover is the picked photo cut to the cover frame's ratio, as JPEG.
                using (var client = new HttpClient())
                using (var cover = SKBitmap.Decode(client.GetByteArrayAsync(course.Image).GetAwaiter().GetResult()))
                {
                    // With precision 1 both ratios are rounded to one decimal before comparing, so
                    // a pixel of rounding in the crop still passes.
                    Assert.Equal(CreateCoursePageViewModel.CoverRatio, (double)cover.Width / cover.Height, 1);
                }
            }
            finally
            {
                // Runs even when an assert fails, so the new course does not stay in the server's
                // state.
                RemoveCourses(c => c.Title == title);
            }
        }

        [Fact]
        public void EmptyCourseNameIsRefusedBeforeAnyCall()
        {
            AppHost.StartWithServer(("accessToken", AppHost.TokenOf(Teacher)));
            // The course count is taken before the attempt, so the last assert can show that
            // nothing was created.
            var count = Read(state => state.Courses.Count);
            GoTo(Routes.CREATECOURSE_PAGE);

            // A title of spaces only has to be refused the same way as an empty one.
            Screen.Type("Название курса", "   ");
            Screen.Tap("Далее");
            AppHost.Pump();

            Assert.True(Screen.Contains("Введите название курса"), Screen.Print());
            Assert.IsType<CreateCoursePage>(Host.CurrentPage);
            Assert.Equal(count, Read(state => state.Courses.Count));
        }

        [Fact]
        public void InvitationLinkSendsARequestAndShowsTheWelcomePage()
        {
            AppHost.StartWithServer(("accessToken", AppHost.TokenOf(Student)));
            try
            {
                // The app-link callback is raised directly, as opening a join link would raise it.
                // Course 1's link with its password ends with a membership of role 5 and the
                // request-sent text.
                Application.Current.SendOnAppLinkRequestReceived(new Uri("https://app.learnhub.example/join?course_id=1&password=draw2024"));
                AppHost.PumpUntil(() => Host.CurrentPage is CourseWelcomePassPage page && page.ViewModel.Course != null);

                // UserId 2 is the signed-in student's seed id, as these asserts expect.
                Assert.Equal(5, Read(state => state.Members.Single(m => m.CourseId == 1 && m.UserId == 2).Role));
                Assert.IsType<CourseWelcomePassPage>(Host.CurrentPage);
                Assert.True(Screen.Contains("Drawing basics"), Screen.Print());
                Assert.True(Screen.Contains("CourseWelcome_RequestSent".TryTranslate()), Screen.Print());
            }
            finally
            {
                Change(state => state.Members.RemoveAll(m => m.CourseId == 1 && m.UserId == 2));
            }
        }

        [Fact]
        public void WrongLinkPasswordShowsTheServersErrorAndJoinsNothing()
        {
            AppHost.StartWithServer(("accessToken", AppHost.TokenOf(Student)));

            Application.Current.SendOnAppLinkRequestReceived(new Uri("https://app.learnhub.example/join?course_id=1&password=guess"));
            AppHost.PumpUntil(() => Host.Dialog != null);

            // The dialog shows the server's own error text, and no membership row of any role is
            // created.
            Assert.Equal("Неверный пароль курса", Host.Dialog.Message);
            Assert.Null(Read(state => state.Members.FirstOrDefault(m => m.CourseId == 1 && m.UserId == 2)));
            Assert.IsNotType<CourseWelcomePassPage>(Host.CurrentPage);
        }

        [Fact]
        public void OpenCourseLetsTheStudentInAndTheCardOpensItsContents()
        {
            AppHost.StartWithServer(("accessToken", AppHost.TokenOf(Student)));
            try
            {
                // A join link on another host is handled too. For course 4 the student gets role 4
                // at once and the joined text.
                Application.Current.SendOnAppLinkRequestReceived(new Uri("https://links.learnhub.example/join?course_id=4&password=english2024"));
                AppHost.PumpUntil(() => Host.CurrentPage is CourseWelcomePassPage page && page.ViewModel.Course != null);
                Assert.Equal(4, Read(state => state.Members.Single(m => m.CourseId == 4 && m.UserId == 2).Role));
                Assert.True(Screen.Contains("CourseWelcome_Joined".TryTranslate()), Screen.Print());

                // Once the welcome animation is over the start page lists the course among the
                // student's own, and the tab bar is back.
                var start = (CoursesStartPageViewModel)((IShellContentController)Shell.Current.Items.SelectMany(i => i.Items).Single(t => t.Route == Routes.COURSESTART_PAGE).CurrentItem).Page.BindingContext;
                // The first group of the start page's CoursesCollection must come to include
                // course 4; waiting covers the reload after the welcome page.
                AppHost.PumpUntil(() => start.CoursesCollection.Count > 0 && start.CoursesCollection[0].Any(c => c.CourseId == 4));
                Assert.Contains(start.CoursesCollection[0], c => c.Title == "English for beginners");
                Assert.True(Shell.GetTabBarIsVisible(Host.CurrentPage));

                // The welcome card leads to the course contents, and the welcome route must be
                // dropped from the location.
                Screen.Tap("#welcomecourse");
                AppHost.PumpUntil(() => Host.CurrentPage is CourseDetailsPage);

                Assert.IsType<CourseDetailsPage>(Host.CurrentPage);
                Assert.Equal("4", ((CourseDetailsPage)Host.CurrentPage).ViewModel.CourseId.ToString());
                Assert.DoesNotContain(Routes.COURSE_WECLOME_PASS_PAGE, Shell.Current.CurrentState.Location.OriginalString);
            }
            finally
            {
                Change(state => state.Members.RemoveAll(m => m.CourseId == 4 && m.UserId == 2));
            }
        }

        [Fact]
        public void AuthorsCoursesAreHisOnlyAndFollowTheSearch()
        {
            AppHost.StartWithServer(("accessToken", AppHost.TokenOf(Teacher)));
            // The teacher's name arrives URL-escaped in the query, and the page shows it with a
            // plain space.
            GoTo($"{Routes.TEACHER_COURSES_PAGE}?teacher_id=1&teacher_name=Anna%20Teacher");
            var viewModel = (TeacherCoursesPageViewModel)Host.CurrentPage.BindingContext;
            AppHost.PumpUntil(() => viewModel.CoursesCollection.Count > 0);

            // Only teacher 1's courses are listed, in this exact order; a course of another
            // teacher must be missing.
            Assert.Equal(new[] { "Drawing basics", "Watercolour course", "Free sketching" }, viewModel.CoursesCollection.Select(c => c.Title));
            Assert.True(Screen.Contains("Anna Teacher"), Screen.Print());
            Assert.False(Screen.Contains("English for beginners"), Screen.Print());

            // The search "water" leaves just "Watercolour course", so the match ignores letter
            // case.
            Screen.Type("Поиск", "water");
            AppHost.PumpUntil(() => viewModel.CoursesCollection.Count == 1);

            Assert.Equal("Watercolour course", viewModel.CoursesCollection.Single().Title);
            Assert.False(Screen.Contains("Free sketching"), Screen.Print());
        }

        [Fact]
        public void AcceptingARequestMakesTheUserAStudent()
        {
            AppHost.StartWithServer(("accessToken", AppHost.TokenOf(Teacher)));
            try
            {
                // The role comes from the query, here role 1, the course owner's role.
                GoTo($"{Routes.COURSES_PAGE}?course_id=1&role=1");
                var viewModel = (CoursesPageViewModel)Host.CurrentPage.BindingContext;
                // Waits for the server's people lists, with the one pending request loaded.
                AppHost.PumpUntil(() => viewModel.Requests.Count == 1);
                Assert.Equal(new[] { "Anna Teacher" }, viewModel.Organizers.Select(s => s.Name));
                Assert.True(Screen.Contains("Olga Learner"), Screen.Print());

                Screen.Tap("Принять");
                AppHost.PumpUntil(() => viewModel.Students.Count == 1);

                // Accepting turns the requester's role 5 into role 4 on the server and moves them
                // from Requests to Students.
                Assert.Equal(4, Read(state => state.Members.Single(m => m.CourseId == 1 && m.UserId == OlgaId).Role));
                Assert.Empty(viewModel.Requests);
                Assert.Equal("Olga Learner", viewModel.Students.Single().Name);
                Assert.True(Screen.Contains("Заявка принята"), Screen.Print());
            }
            finally
            {
                // Puts the membership back to role 5, the pending request the seed starts with.
                Change(state => state.Members.Single(m => m.CourseId == 1 && m.UserId == OlgaId).Role = 5);
            }
        }

        [Fact]
        public void CategoryPickerShowsOneListWithItsCounter()
        {
            AppHost.StartWithServer(("accessToken", AppHost.TokenOf(Teacher)));
            GoTo($"{Routes.COURSES_PAGE}?course_id=1&role=1");
            var viewModel = (CoursesPageViewModel)Host.CurrentPage.BindingContext;
            AppHost.PumpUntil(() => viewModel.Requests.Count == 1);
            // Back on the page after another one, the list still opens once.
            var page = Host.CurrentPage;
            GoTo("MailingPage?course_id=1");
            Screen.Back();
            AppHost.Pump();
            Assert.Same(page, Host.CurrentPage);

            Screen.Tap("#category");
            AppHost.PumpUntil(() => Screen.Contains("Заявки (1)"));
            AppHost.Pump();
            // With the list open, PickerList's HeightRequest must be 96.
            Assert.Equal(96, page.FindByName<StackLayout>("PickerList").HeightRequest);
            Assert.True(Screen.Contains("Организаторы (1)"), Screen.Print());
            Screen.Tap("Заявки (1)");
            AppHost.Pump();

            // Choosing a category closes the picker and shows only that category's people.
            Assert.False(viewModel.ShowPickerState);
            Assert.True(Screen.Contains("Olga Learner"), Screen.Print());
            Assert.False(Screen.Contains("Anna Teacher"), Screen.Print());
        }

        [Fact]
        public void PeoplePageFromAPushShowsRequestsWithTheRoleFromTheCourse()
        {
            AppHost.StartWithServer(("accessToken", AppHost.TokenOf(Teacher)));
            // No role in the query: the page has to learn it from the course itself and open on
            // the requests category.
            GoTo($"{Routes.COURSES_PAGE}?course_id=1&ispush=1");
            var viewModel = (CoursesPageViewModel)Host.CurrentPage.BindingContext;
            AppHost.PumpUntil(() => viewModel.Requests.Count == 1);

            Assert.True(viewModel.CanManage);
            Assert.Equal("requests", viewModel.SelectedCategory.Alias);
            Assert.True(Screen.Contains("Принять"), Screen.Print());
        }

        [Fact]
        public void OwnerCannotBeRemovedAndAStudentCannotSeeThePeople()
        {
            AppHost.StartWithServer(("accessToken", AppHost.TokenOf(Teacher)));
            GoTo($"{Routes.COURSES_PAGE}?course_id=1&role=1");
            var viewModel = (CoursesPageViewModel)Host.CurrentPage.BindingContext;
            AppHost.PumpUntil(() => viewModel.Organizers.Count == 1);

            // The only organizer is the owner; the server refuses the removal, the error is shown,
            // and the role stays 1.
            Screen.Tap("Удалить");
            AppHost.PumpUntil(() => viewModel.Errors.Count > 0);
            Assert.True(Screen.Contains("Роль владельца курса изменить нельзя"), Screen.Print());
            Assert.Equal(1, Read(state => state.Members.Single(m => m.CourseId == 1 && m.UserId == 1).Role));

            // The app restarts in the same test as the student, who has role 4 in course 3. The
            // server refuses the people list and CanManage stays false.
            AppHost.StartWithServer(("accessToken", AppHost.TokenOf(Student)));
            GoTo($"{Routes.COURSES_PAGE}?course_id=3&role=4");
            viewModel = (CoursesPageViewModel)Host.CurrentPage.BindingContext;
            AppHost.PumpUntil(() => viewModel.Errors.Count > 0);
            Assert.True(Screen.Contains("Недостаточно прав в этом курсе"), Screen.Print());
            Assert.False(viewModel.CanManage);
        }
    }
}
