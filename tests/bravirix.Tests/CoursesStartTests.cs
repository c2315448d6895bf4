/*
 * Exercises the course start page: landing on it after start or sign-in, its two course groups,
 * search, pull-to-refresh, error display, scrolling, and the routes a tapped card or opened push
 * asks for. Tests start the app as a seeded user and read the page's CoursesStartPageViewModel,
 * catching routes with CatchNavigation so no page opens. Tests that change the in-memory server
 * state do it under its Sync lock and undo it in a finally block, so later tests see the seed. The
 * last tests call the course API directly, or build CourseItemViewModel objects to check lesson
 * labels, paid status and progress.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using bravirix.Common.Helpers;
using bravirix.Common.Managers;
using bravirix.Models.RestResponse;
using bravirix.Models.RestResponse.Courses;
using bravirix.Rest;
using bravirix.Rest.Api;
using bravirix.ViewModels.ItemsViewModels.Courses;
using bravirix.ViewModels.PagesViewModels;
using bravirix.Views;
using Plugin.FirebasePushNotification;
using ReactiveUI;
using Server;
using Splat;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace bravirix.Tests
{
    /// <summary>
    /// The course start page (C1), opening a course from its card (C2), and the start landing on it.
    /// </summary>
    public class CoursesStartTests
    {
        private const string Teacher = "teacher@example.com";
        private const string Student = "student@example.com";

        private static CoursesStartPageViewModel StartAs(string email)
        {
            AppHost.StartWithServer(("accessToken", AppHost.TokenOf(email)));
            // The cast throws if the app landed on a page whose binding context is not the start
            // page's view model.
            return (CoursesStartPageViewModel)Host.CurrentPage.BindingContext;
        }

        private static List<string> Titles(CoursesGroup group)
        {
            return group.Select(c => c.Title).ToList();
        }

        /// <summary>
        /// Catches the app's navigation requests (newest handler first) until disposed.
        /// </summary>
        private static IDisposable CatchNavigation(List<string> routes)
        {
            return Interactions.Navigate.RegisterHandler(i =>
            {
                routes.Add(i.Input);
                i.SetOutput(null);
            });
        }

        /// <summary>
        /// Lets wall-clock time pass before pumping. The search and scroll tests wait 800 and 900
        /// ms this way before asserting.
        /// </summary>
        private static void WaitAndPump(int milliseconds)
        {
            Thread.Sleep(milliseconds);
            AppHost.Pump();
        }

        /// <summary>
        /// Pumps until the condition holds (the first server call of the process is slow).
        /// </summary>
        private static void PumpUntil(Func<bool> condition)
        {
            // Pumps once, then every 100 ms until the condition holds or 10 seconds pass. On
            // timeout it returns without failing, so the caller's own assertions report the
            // failure.
            var end = DateTime.UtcNow.AddSeconds(10);
            AppHost.Pump();
            while (!condition() && DateTime.UtcNow < end)
            {
                WaitAndPump(100);
            }
        }

        [Fact]
        public void StoredTokenLandsOnCoursesStartPage()
        {
            StartAs(Teacher);

            Assert.Equal("//CoursesStartPage", Shell.Current.CurrentState.Location.OriginalString);
            Assert.IsType<CoursesStartPage>(Host.CurrentPage);
        }

        [Fact]
        public void SignInLandsOnCourseStartPage()
        {
            AppHost.StartWithServer();

            Screen.Type("#login", "89167654321");
            Screen.Type("#password", "student123");
            Screen.Tap("#signin");
            // The wait needs both the route change and the student's course on screen, since the
            // list may arrive after the route.
            PumpUntil(() => Shell.Current.CurrentState.Location.OriginalString == "//CoursesStartPage" && Screen.Contains("Free sketching"));

            Assert.Equal("//CoursesStartPage", Shell.Current.CurrentState.Location.OriginalString);
            Assert.True(Screen.Contains("Free sketching"), Screen.Print());
        }

        [Fact]
        public void StartPageShowsMyCoursesThenRecommended()
        {
            var viewModel = StartAs(Student);

            Assert.True(Screen.Contains("Watercolour course"), Screen.Print());
            Assert.True(Screen.Contains("English for beginners"), Screen.Print());
            Assert.True(Screen.Contains("1 TEST"), Screen.Print());
            Assert.True(Screen.Contains("5 LESSONS"), Screen.Print());
            // Group 0 holds the user's own courses and group 1 the recommended ones. The own group
            // is not Visible while the recommended one is, and Ready is false here, unlike the
            // empty-state test where it is true.
            Assert.Equal(new[] { "Watercolour course", "Free sketching" }, Titles(viewModel.CoursesCollection[0]));
            Assert.Equal(new[] { "Drawing basics", "English for beginners" }, Titles(viewModel.CoursesCollection[1]));
            Assert.False(viewModel.CoursesCollection[0].Visible);
            Assert.True(viewModel.CoursesCollection[1].Visible);
            Assert.True(viewModel.MyCoursesIsNotEmpty);
            Assert.False(viewModel.Ready);
            Assert.False(viewModel.IsBusy);
        }

        [Fact]
        public void SearchFillsTheListFromTheCatalog()
        {
            var viewModel = StartAs(Student);

            // The field is found by its translated text. The upper-case query still finds English
            // for beginners, and the result replaces both groups with one; clearing SearchString
            // brings back two.
            Screen.Type("Courses_SearchField".TryTranslate(), "ENGLISH");
            WaitAndPump(800);

            Assert.Single(viewModel.CoursesCollection);
            Assert.Equal(new[] { "English for beginners" }, Titles(viewModel.CoursesCollection[0]));
            Assert.False(Screen.Contains("Free sketching"), Screen.Print());

            viewModel.SearchString = "";
            WaitAndPump(800);
            Assert.Equal(2, viewModel.CoursesCollection.Count);
        }

        [Fact]
        public void PullToRefreshShowsACourseJoinedMeanwhile()
        {
            var viewModel = StartAs(Student);
            Assert.DoesNotContain("English for beginners", Titles(viewModel.CoursesCollection[0]));

            lock (AppHost.ServerState.Sync)
            {
                // Joining the student to course 4 meanwhile must, after a refresh, move it from
                // the recommended group into the own group. The finally block removes that
                // membership again.
                AppHost.ServerState.Members.Add(new MemberRecord { CourseId = 4, UserId = 2, Role = 4 });
            }
            try
            {
                Screen.Refresh();
                AppHost.Pump();

                Assert.Contains("English for beginners", Titles(viewModel.CoursesCollection[0]));
                Assert.DoesNotContain("English for beginners", Titles(viewModel.CoursesCollection[1]));
                // The refresh indicator must be off again once the reload is done.
                Assert.False(((Page)Host.CurrentPage).FindByName<RefreshView>("CourseCollection").IsRefreshing);
            }
            finally
            {
                lock (AppHost.ServerState.Sync)
                {
                    AppHost.ServerState.Members.RemoveAll(m => m.CourseId == 4 && m.UserId == 2);
                }
            }
        }

        [Fact]
        public void UserWithoutAnyCourseSeesTheEmptyState()
        {
            List<CourseRecord> confirmed;
            lock (AppHost.ServerState.Sync)
            {
                // Every confirmed course is unconfirmed and a user with no memberships is added.
                // The assertions then expect no own course and English for beginners not shown.
                // The finally block restores exactly the courses changed here and removes the
                // user.
                confirmed = AppHost.ServerState.Courses.Where(c => c.IsConfirmed == 1).ToList();
                confirmed.ForEach(c => c.IsConfirmed = 0);
                AppHost.ServerState.Users.Add(new UserRecord { Id = 90, Name = "New", Email = "new@example.com", Password = "new12345", Language = "en" });
            }
            try
            {
                var viewModel = StartAs("new@example.com");

                Assert.True(viewModel.Ready);
                Assert.False(viewModel.MyCoursesIsNotEmpty);
                // The translated empty-state text is trimmed before it is searched for on screen.
                Assert.True(Screen.Contains("Courses_EmptyField_1".TryTranslate().Trim()), Screen.Print());
                Assert.False(Screen.Contains("English for beginners"), Screen.Print());

                var routes = new List<string>();
                using (CatchNavigation(routes))
                {
                    Screen.Tap("Courses_EmptyField_2".TryTranslate());
                    AppHost.Pump();
                }
                Assert.Equal(new[] { "CreateCoursePage" }, routes);
            }
            finally
            {
                lock (AppHost.ServerState.Sync)
                {
                    confirmed.ForEach(c => c.IsConfirmed = 1);
                    AppHost.ServerState.Users.RemoveAll(u => u.Id == 90);
                }
            }
        }

        /// <summary>
        /// Captures the item the course list is asked to scroll to, sets ScrollToStart, and after
        /// 900 ms checks that the view model has reset the flag to false.
        /// </summary>
        private static object ScrollToStart(CoursesStartPageViewModel viewModel)
        {
            object scrolledTo = null;
            var list = ((Page)Host.CurrentPage).FindByName<CollectionView>("CoursesCollection");
            list.ScrollToRequested += (s, e) => scrolledTo = e.Item;

            viewModel.ScrollToStart = true;
            WaitAndPump(900);

            Assert.False(viewModel.ScrollToStart);
            return scrolledTo;
        }

        [Fact]
        public void ScrollToStartGoesToTheFirstOwnCourse()
        {
            var viewModel = StartAs(Student);

            // With own courses, the scroll target is the first course of group 0.
            Assert.Same(viewModel.CoursesCollection[0][0], ScrollToStart(viewModel));
        }

        [Fact]
        public void ScrollToStartWithoutOwnCoursesGoesToTheFirstRecommended()
        {
            lock (AppHost.ServerState.Sync)
            {
                AppHost.ServerState.Users.Add(new UserRecord { Id = 91, Name = "Newcomer", Email = "newcomer@example.com", Password = "new12345", Language = "en" });
            }
            try
            {
                var viewModel = StartAs("newcomer@example.com");

                Assert.False(viewModel.MyCoursesIsNotEmpty);
                // The newcomer has no memberships, yet group 1 still holds the recommended
                // courses, and its first course is the target.
                Assert.Same(viewModel.CoursesCollection[1][0], ScrollToStart(viewModel));
            }
            finally
            {
                lock (AppHost.ServerState.Sync)
                {
                    AppHost.ServerState.Users.RemoveAll(u => u.Id == 91);
                }
            }
        }

        [Fact]
        public void ServerErrorShowsInTheErrorsFrame()
        {
            var viewModel = StartAs(Student);
            lock (AppHost.ServerState.Sync)
            {
                // Removing the stored token on the server side makes the next request
                // unauthorized. After a refresh the server's message appears both in Errors and on
                // screen.
                AppHost.ServerState.Tokens.Remove(Settings.AccessToken);
            }

            Screen.Refresh();
            AppHost.Pump();

            Assert.Contains(Server.Messages.Unauthorized, viewModel.Errors);
            Assert.True(Screen.Contains(Server.Messages.Unauthorized), Screen.Print());
        }

        [Fact]
        public void TeacherOpensTheCoursesDialogsWithItsDesign()
        {
            StartAs(Teacher);
            var routes = new List<string>();
            using (CatchNavigation(routes))
            {
                Screen.Tap("Drawing basics");
                AppHost.Pump();
            }

            Assert.Single(routes);
            // Only the start of the route is compared, since the design value follows it. Opening
            // the course also sets App.CurrentCourseId and CurrentCourseDesign and puts the
            // design's colour into the FirstColor resource.
            Assert.StartsWith("ListOfDialogsPage?course_id=1&isstudent=0&design=", routes[0]);
            Assert.Equal("1", App.CurrentCourseId);
            Assert.Contains("#E3E0D9", App.CurrentCourseDesign);
            Assert.Equal(Color.FromHex("#E3E0D9"), Application.Current.Resources["FirstColor"]);
        }

        [Fact]
        public void StudentOpensTheChatOfAFreeCourse()
        {
            StartAs(Student);
            var routes = new List<string>();
            using (CatchNavigation(routes))
            {
                Screen.Tap("Free sketching");
                AppHost.Pump();
            }

            // For a student the chat route carries isstudent=1, a user_id, an empty design and the
            // course name URL-encoded.
            Assert.Equal(new[] { "ListOfMessagesPage?course_id=3&user_id=1&isstudent=1&design=&name=Free%20sketching" }, routes);
        }

        [Fact]
        public void UnpaidPricedCourseDoesNotOpenTheChat()
        {
            var viewModel = StartAs(Student);
            // Watercolour course is in the student's own group and not Paid, so tapping it must
            // request no route.
            var unpaid = viewModel.CoursesCollection[0].Single(c => c.Title == "Watercolour course");
            Assert.False(unpaid.Paid);
            var routes = new List<string>();
            using (CatchNavigation(routes))
            {
                Screen.Tap("Watercolour course");
                AppHost.Pump();
            }

            Assert.Empty(routes);
        }

        [Fact]
        public void ConfirmedMarkExplainsItself()
        {
            StartAs(Student);

            Screen.Tap("\uE001");
            AppHost.Pump();

            Assert.NotNull(Host.Dialog);
            Assert.Equal("alert", Host.Dialog.Kind);
            Assert.False(string.IsNullOrEmpty(Host.Dialog.Message));
        }

        [Fact]
        public void CreateCourseButtonOpensCreateCoursePage()
        {
            var viewModel = StartAs(Teacher);
            var routes = new List<string>();
            using (CatchNavigation(routes))
            {
                // ReactiveCommand.Execute returns an observable that runs the command only once
                // subscribed, hence the Subscribe call.
                viewModel.NavigateToCreateCoursePageCommand.Execute().Subscribe();
                AppHost.Pump();
            }

            Assert.Equal(new[] { "CreateCoursePage" }, routes);
        }

        [Theory]
        [InlineData("new_student", "CoursesPage?course_id=1&ispush=1")]
        [InlineData("buy", "FinancialInfoPageForPhone?course_id=1&ispush=1")]
        [InlineData("buy_page", "FinancialInfoPageForPhone?course_id=1&ispush=1")]
        public void OpenedPushOpensItsPageFromTheStartPage(string type, string route)
        {
            StartAs(Teacher);
            var routes = new List<string>();
            using (CatchNavigation(routes))
            {
                // The push carries its type and course_id. new_student opens CoursesPage, while
                // buy and buy_page both open the finance page, each with ispush=1. Afterwards the
                // pending push route is used up, so RouteAvailable is false.
                CrossFirebasePushNotification.Current.RaiseNotificationOpened(new Dictionary<string, object> { ["type"] = type, ["course_id"] = "1" });
                AppHost.Pump();
            }

            // Apps of earlier tests still listen to the push plugin, so the same route may come more
            // than once; it must be this route only.
            Assert.NotEmpty(routes);
            Assert.All(routes, r => Assert.Equal(route, r));
            Assert.False(App.CurrentPushData.RouteAvailable);
        }

        [Fact]
        public void ServerListsFollowMembershipAndConfirmation()
        {
            StartAs(Student);
            var api = Locator.Current.GetService<ICoursesApi>();
            var service = Locator.Current.GetService<IApiService>();

            // Each request runs on the thread pool while the test blocks for its result, so the
            // calls do not rely on the test thread's synchronization context.
            var mine = Task.Run(() => service.RequestAsync<List<Course>>(() => api.Courses())).GetAwaiter().GetResult();
            var recommended = Task.Run(() => service.RequestAsync<List<Course>>(() => api.NewCoursesList())).GetAwaiter().GetResult();
            var byTeacher = Task.Run(() => service.RequestAsync<List<Course>>(() => api.SearchCourses("", 1))).GetAwaiter().GetResult();
            var missing = Task.Run(() => service.RequestAsync<Course>(() => api.View("77"))).GetAwaiter().GetResult();

            // The student belongs to courses 2 and 3 with Role 4 and gets no Password back.
            // Recommended lists 1 and 4 with Role 0, SearchCourses with an empty query and 1
            // returns 1, 2 and 3, and course 77 fails with CourseNotFound.
            Assert.Equal(new[] { 2, 3 }, mine.Result.Select(c => c.Id));
            Assert.All(mine.Result, c => Assert.Equal(4, c.Role));
            Assert.Null(mine.Result[0].Password);
            Assert.Equal(new[] { 1, 4 }, recommended.Result.Select(c => c.Id));
            Assert.All(recommended.Result, c => Assert.Equal(0, c.Role));
            Assert.Equal(new[] { 1, 2, 3 }, byTeacher.Result.Select(c => c.Id));
            Assert.False(missing.IsSuccess);
            Assert.Equal(Server.Messages.CourseNotFound, missing.Error);
        }

        [Fact]
        public void CourseCardLabelsFollowTheUsersLanguage()
        {
            StartAs(Teacher);
            // The teacher's language gives Russian plural forms: 1 and 21 take the singular, 3 and
            // 22 the few form, and 0, 5, 11 and 12 the many form, because 11 to 14 take it
            // whatever their last digit. Restarting as the student gives English labels, singular
            // only for 1.
            var ru = new[] { (1, "1 УРОК"), (3, "3 УРОКА"), (5, "5 УРОКОВ"), (11, "11 УРОКОВ"), (12, "12 УРОКОВ"), (21, "21 УРОК"), (22, "22 УРОКА"), (0, "0 УРОКОВ") };
            foreach (var (count, label) in ru)
            {
                Assert.Equal(label, new CourseItemViewModel(new Course { NotTestLessons = count }).NumberOfLessons);
            }
            Assert.Equal("1 ТЕСТ", new CourseItemViewModel(new Course { TestLessons = 1 }).NumberOfTests);
            Assert.Equal("4 ТЕСТА", new CourseItemViewModel(new Course { TestLessons = 4 }).NumberOfTests);
            Assert.Equal("13 ТЕСТОВ", new CourseItemViewModel(new Course { TestLessons = 13 }).NumberOfTests);

            StartAs(Student);
            Assert.Equal("1 LESSON", new CourseItemViewModel(new Course { NotTestLessons = 1 }).NumberOfLessons);
            Assert.Equal("0 LESSONS", new CourseItemViewModel(new Course { NotTestLessons = 0 }).NumberOfLessons);
            Assert.Equal("1 TEST", new CourseItemViewModel(new Course { TestLessons = 1 }).NumberOfTests);
            Assert.Equal("2 TESTS", new CourseItemViewModel(new Course { TestLessons = 2 }).NumberOfTests);
        }

        [Fact]
        public void OnlyAStudentOfAPricedCourseNotPaidUpCountsAsUnpaid()
        {
            StartAs(Student);
            var past = DateTimeOffset.UtcNow.AddDays(-1).ToUnixTimeSeconds();
            var future = DateTimeOffset.UtcNow.AddDays(30).ToUnixTimeSeconds();

            // Only Role 4 with FullPrice above 0 and PaidUntil in the past or 0 counts as unpaid.
            // A future PaidUntil, a free course, or Role 1 or 3 counts as paid whatever the dates.
            Assert.False(new CourseItemViewModel(new Course { Role = 4, FullPrice = 500, PaidUntil = past }).Paid);
            Assert.False(new CourseItemViewModel(new Course { Role = 4, FullPrice = 500, PaidUntil = 0 }).Paid);
            Assert.True(new CourseItemViewModel(new Course { Role = 4, FullPrice = 500, PaidUntil = future }).Paid);
            Assert.True(new CourseItemViewModel(new Course { Role = 4, FullPrice = 0, PaidUntil = 0 }).Paid);
            Assert.True(new CourseItemViewModel(new Course { Role = 1, FullPrice = 500, PaidUntil = 0 }).Paid);
            Assert.True(new CourseItemViewModel(new Course { Role = 3, FullPrice = 500, PaidUntil = past }).Paid);
        }

        [Fact]
        public void ACoursesProgressIsTheShareOfItsPointsEarned()
        {
            StartAs(Student);
            var statistics = new List<CourseStatistics>
            {
                new CourseStatistics { Statistics = new List<StatisticsList> { new StatisticsList { Points = 5 } } }
            };
            // UserPointsPercent is UserPoints over Points: 50 of 200 gives 25, 260 of 200 is
            // capped at 100, and 0 of 0 gives 0 rather than failing on the division.
            int Percent(int points, int userPoints) => new CourseItemViewModel(new Course { Points = points, UserPoints = userPoints, Statistics = statistics }).UserPointsPercent;

            Assert.Equal(25, Percent(200, 50));
            Assert.Equal(100, Percent(200, 200));
            Assert.Equal(100, Percent(200, 260));
            Assert.Equal(0, Percent(0, 0));
        }
    }
}
