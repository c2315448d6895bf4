using System.Linq;
using bravirix.Views;
using Server;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace bravirix.Tests
{
    /// <summary>
    /// Editing a lesson (L5): the teacher's edit page with the lesson's widgets, deleting and
    /// moving a widget, adding a text widget through the phone's widgets popup.
    /// </summary>
    public class LessonEditTests
    {
        private const string Teacher = "teacher@example.com";
        private const string Student = "student@example.com";

        private static string TokenOf(string email)
        {
            lock (AppHost.ServerState.Sync)
            {
                var state = AppHost.ServerState;
                return state.IssueToken(state.Users.Single(u => u.Email == email));
            }
        }

        /// <summary>
        /// Lesson 8 "Lines" of course 3, on the edit page.
        /// </summary>
        private static void OpenEditPage(string email)
        {
            AppHost.StartWithServer(("accessToken", TokenOf(email)));
            Shell.Current.GoToAsync("EditLessonPage?course_id=3&lesson_id=8");
            AppHost.Pump();
            Assert.IsType<EditLessonPage>(Host.CurrentPage);
        }

        private static int[] WidgetOrder()
        {
            lock (AppHost.ServerState.Sync)
            {
                return AppHost.ServerState.Widgets.Where(w => w.LessonId == 8).OrderBy(w => w.Sort).Select(w => w.Id).ToArray();
            }
        }

        [Fact]
        public void TeacherOpensTheEditPageFromTheLesson()
        {
            AppHost.StartWithServer(("accessToken", TokenOf(Teacher)));
            Shell.Current.GoToAsync("CourseDetailsPage?course_id=3");
            AppHost.Pump();
            Screen.Tap("Lines");
            AppHost.Pump();
            Screen.Tap("Редактировать урок");
            AppHost.Pump();

            Assert.IsType<EditLessonPage>(Host.CurrentPage);
            var screen = Screen.Print();
            Assert.True(Screen.Contains("Straight lines"), screen);
            Assert.True(Screen.Contains("Which pencil is softest?"), screen);
            Assert.True(Screen.Contains("#delete_9"), screen);

            Screen.Tap("Завершить редактирование");
            AppHost.Pump();
            Assert.IsType<LessonPage>(Host.CurrentPage);
        }

        [Fact]
        public void TeacherDeletesAWidget()
        {
            OpenEditPage(Teacher);
            Screen.Tap("#delete_2");
            AppHost.Pump();

            Assert.Equal(new[] { 1, 3, 4, 5, 6, 7, 8, 9 }, WidgetOrder());
            Assert.False(Screen.Contains("Draw ten lines without a ruler."), Screen.Print());
            Assert.True(Screen.Contains("Straight lines"));
        }

        [Fact]
        public void TeacherMovesAWidgetDownAndUp()
        {
            OpenEditPage(Teacher);
            Screen.Tap("#down_1");
            AppHost.Pump();
            Assert.Equal(new[] { 2, 1, 3, 4, 5, 6, 7, 8, 9 }, WidgetOrder());

            Screen.Tap("#up_3");
            AppHost.Pump();
            Assert.Equal(new[] { 2, 3, 1, 4, 5, 6, 7, 8, 9 }, WidgetOrder());
            lock (AppHost.ServerState.Sync)
            {
                Assert.Equal(Enumerable.Range(0, 9), AppHost.ServerState.Widgets.Where(w => w.LessonId == 8).OrderBy(w => w.Sort).Select(w => w.Sort));
            }
        }

        [Fact]
        public void TheEndsDoNotMoveFurther()
        {
            OpenEditPage(Teacher);
            Screen.Tap("#up_1");
            AppHost.Pump();
            Screen.Tap("#down_9");
            AppHost.Pump();

            Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 7, 8, 9 }, WidgetOrder());
        }

        [Fact]
        public void TeacherAddsATextWidgetBelowAnother()
        {
            OpenEditPage(Teacher);
            Screen.Tap("#add_1");
            AppHost.Pump();
            Assert.IsType<LessonWidgetsPopup>(Host.TopPopup);
            Screen.Type("#widgettext", "Press lightly.");
            Screen.Tap("#savewidget");
            AppHost.Pump();

            Assert.Null(Host.TopPopup);
            var order = WidgetOrder();
            Assert.Equal(10, order.Length);
            Assert.Equal(1, order[0]);
            Assert.Equal(2, order[2]);
            lock (AppHost.ServerState.Sync)
            {
                var added = AppHost.ServerState.Widgets.Single(w => w.Id == order[1]);
                Assert.Equal("text", added.Type);
                Assert.Equal("Press lightly.", (string)added.Content["Text"]);
            }
            Assert.True(Screen.Contains("Press lightly."), Screen.Print());
        }

        [Fact]
        public void TeacherAddsATextWidgetAtTheTop()
        {
            OpenEditPage(Teacher);
            Screen.Tap("#addfirst");
            AppHost.Pump();
            Screen.Type("#widgettext", "Before we start");
            Screen.Tap("#savewidget");
            AppHost.Pump();

            Assert.Equal(1, WidgetOrder()[1]);
            Assert.Equal(10, WidgetOrder().Length);
            Assert.True(Screen.Contains("Before we start"), Screen.Print());
        }

        [Fact]
        public void CancelOrAnEmptyTextAddsNothing()
        {
            OpenEditPage(Teacher);
            Screen.Tap("#add_1");
            AppHost.Pump();
            Screen.Type("#widgettext", "Not this");
            Screen.Tap("Отмена");
            AppHost.Pump();
            Assert.Equal(9, WidgetOrder().Length);

            Screen.Tap("#add_1");
            AppHost.Pump();
            Screen.Tap("#savewidget");
            AppHost.Pump();
            Assert.Equal(9, WidgetOrder().Length);
            Assert.True(Screen.Contains(WidgetEndpoints.BadContent), Screen.Print());
        }

        [Fact]
        public void AStudentMayNotDeleteOrMoveAWidget()
        {
            OpenEditPage(Student);
            Screen.Tap("#delete_2");
            AppHost.Pump();
            Screen.Tap("#down_1");
            AppHost.Pump();

            Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 7, 8, 9 }, WidgetOrder());
            Assert.True(Screen.Contains(WidgetEndpoints.NoEditRights), Screen.Print());
        }
    }
}
