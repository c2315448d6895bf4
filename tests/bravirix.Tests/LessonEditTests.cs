/*
 * Exercises lesson editing against the test server's state. A test signs in, opens lesson 8 of
 * course 3 on the edit page and drives the widgets popup through taps and typed values. It then
 * reads the stored widgets back under the state's lock. WidgetOrder, Added and ContentOf are the
 * read side: ids ordered by Sort, the one new id, and a widget's JSON content. The seed gives
 * lesson 8 widgets 1 to 9, and server refusals show up as message text on screen while the stored
 * order stays as it was.
 */
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Xamarin.Essentials;
using bravirix.Views;
using Server;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace bravirix.Tests
{
    /// <summary>
    /// Editing a lesson (L5): the teacher's edit page with the lesson's admin cells, adding,
    /// editing and deleting widgets in the phone and the tablet widgets popup, moving a widget by
    /// dragging it.
    /// </summary>
    public class LessonEditTests
    {
        private const string Teacher = "teacher@example.com";
        private const string Student = "student@example.com";

        /// <summary>
        /// Lesson 8 "Lines" of course 3, on the edit page.
        /// </summary>
        private static void OpenEditPage(string email)
        {
            // Signing in is done by seeding the accessToken setting with a token for the email,
            // and navigation goes straight to the edit route without passing through the lesson
            // page.
            AppHost.StartWithServer(("accessToken", AppHost.TokenOf(email)));
            Shell.Current.GoToAsync("EditLessonPage?course_id=3&lesson_id=8");
            AppHost.Pump();
            Assert.IsType<EditLessonPage>(Host.CurrentPage);
        }

        private static int[] WidgetOrder()
        {
            // Every read of the server lists in these tests locks Sync first, matching how the
            // tests that change the lists also hold it.
            lock (AppHost.ServerState.Sync)
            {
                return AppHost.ServerState.Widgets.Where(w => w.LessonId == 8).OrderBy(w => w.Sort).Select(w => w.Id).ToArray();
            }
        }

        /// <summary>
        /// The widget of lesson 8 that the seed does not have.
        /// </summary>
        private static int Added()
        {
            // Single throws unless exactly one id above 9 exists, so calling it also checks that
            // exactly one widget was added.
            return WidgetOrder().Single(id => id > 9);
        }

        private static JsonNode ContentOf(int widgetId)
        {
            lock (AppHost.ServerState.Sync)
            {
                return AppHost.ServerState.Widgets.Single(w => w.Id == widgetId).Content;
            }
        }

        [Fact]
        public void TeacherOpensTheEditPageFromTheLesson()
        {
            AppHost.StartWithServer(("accessToken", AppHost.TokenOf(Teacher)));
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
            Assert.True(Screen.Contains("lines.pdf"), screen);
            // The edit page shows an add button for each position, #add_9 included, along with
            // every seeded widget's content.
            Assert.True(Screen.Contains("#add_9"), screen);

            Screen.Tap("Завершить редактирование");
            AppHost.Pump();
            Assert.IsType<LessonPage>(Host.CurrentPage);
        }

        [Fact]
        public void TeacherAddsAQuoteBelowAWidget()
        {
            OpenEditPage(Teacher);
            // #add_N inserts after widget N: #add_0 puts the new widget at the top, #add_1 puts it
            // below widget 1, and #add_9 puts it after the last seeded widget.
            Screen.Tap("#add_1");
            AppHost.Pump();
            Assert.IsType<LessonWidgetsPopup>(Host.TopPopup);
            Screen.Tap("Текст");
            Screen.Type("#widgettext", "Press lightly.");
            Screen.Type("#style", "Цитата");
            Screen.Type("#align", "По центру");
            Screen.Tap("#savewidget");
            AppHost.Pump();

            Assert.Null(Host.TopPopup);
            var order = WidgetOrder();
            // Inserting below widget 1 gives the order 1, new, 2, so the new widget takes second
            // place and the rest shift down by one.
            Assert.Equal(new[] { 1, Added(), 2 }, order.Take(3));
            var content = ContentOf(Added());
            Assert.Equal("Press lightly.", (string)content["Text"]);
            // The picker captions are stored as codes: "Цитата" becomes quote and "По центру"
            // becomes center.
            Assert.Equal("quote", (string)content["Style"]);
            Assert.Equal("center", (string)content["Align"]);
            Assert.True(Screen.Contains("Press lightly."), Screen.Print());
        }

        [Fact]
        public void TeacherAddsARadioTestWithItsAnswersAtTheTop()
        {
            OpenEditPage(Teacher);
            Screen.Tap("#add_0");
            AppHost.Pump();
            Screen.Tap("Тест");
            Screen.Type("#question", "Which line is longer?");
            Screen.Type("#answer_1", "The top one");
            Screen.Type("#answer_2", "Both the same");
            Screen.Tap("#addanswer");
            Screen.Type("#answer_3", "The bottom one");
            // Dragging answer 3 onto answer 1 moves it to the top and renumbers the answers, so
            // the answer typed third is stored under key 1 and the other two move to keys 2 and 3.
            Screen.Drag("#answer_3", "#answer_1");
            // The right mark goes on #right_2, the row first typed as answer 2, and it is stored
            // as "3" after the renumbering, so the mark follows its row rather than its position.
            Screen.Tap("#right_2");
            Screen.Tap("#savewidget");
            AppHost.Pump();

            Assert.Equal(Added(), WidgetOrder()[0]);
            var content = ContentOf(Added());
            Assert.Equal("radio", (string)content["Type"]);
            Assert.Equal("The bottom one", (string)content["Answers"]["1"]);
            Assert.Equal("The top one", (string)content["Answers"]["2"]);
            Assert.Equal("Both the same", (string)content["Answers"]["3"]);
            Assert.Equal("3", (string)content["RightAnswers"]);
            Assert.True(Screen.Contains("Which line is longer?"), Screen.Print());
        }

        [Fact]
        public void TeacherEditsAWidgetThenDeletesIt()
        {
            OpenEditPage(Teacher);
            // Tapping a widget's text opens it for editing, with its current text in #widgettext
            // and a delete button shown.
            Screen.Tap("Draw ten lines without a ruler.");
            AppHost.Pump();
            Assert.True(Screen.Contains("#deletewidget"), Screen.Print());
            Assert.Equal("Draw ten lines without a ruler.", ((Editor)Screen.Find("#widgettext")).Text);
            Screen.Type("#widgettext", "Draw twenty lines.");
            Screen.Tap("#savewidget");
            AppHost.Pump();

            Assert.Equal("Draw twenty lines.", (string)ContentOf(2)["Text"]);
            // Align is stored as justify even though only the text was typed, so the save keeps
            // fields the editor did not change.
            Assert.Equal("justify", (string)ContentOf(2)["Align"]);
            Screen.Tap("Draw twenty lines.");
            AppHost.Pump();
            Screen.Tap("#deletewidget");
            AppHost.Pump();

            // Deleting widget 2 removes it from the lesson and leaves the other widgets in the
            // same relative order.
            Assert.Equal(new[] { 1, 3, 4, 5, 6, 7, 8, 9 }, WidgetOrder());
            Assert.False(Screen.Contains("Draw twenty lines."), Screen.Print());
        }

        [Fact]
        public void TeacherChangesATestsRightAnswer()
        {
            OpenEditPage(Teacher);
            // Tapping "Баллы" opens widget 6, the radio test whose second answer is HB, and
            // marking answer 1 as right stores RightAnswers as "1".
            Screen.Tap("Баллы");
            AppHost.Pump();
            Assert.Equal("HB", ((Entry)Screen.Find("#answer_2")).Text);
            Screen.Tap("#right_1");
            Screen.Tap("#savewidget");
            AppHost.Pump();

            Assert.Equal("1", (string)ContentOf(6)["RightAnswers"]);
        }

        [Fact]
        public void TeacherMovesAWidgetByDraggingIt()
        {
            OpenEditPage(Teacher);
            Screen.Drag("Straight lines", "Which pencil is softest?");
            AppHost.Pump();

            // Dragging widget 1 onto widget 6 places it right after 6, and the Sort values are
            // rewritten to 0 through 8 with no gaps or duplicates.
            Assert.Equal(new[] { 2, 3, 4, 5, 6, 1, 7, 8, 9 }, WidgetOrder());
            lock (AppHost.ServerState.Sync)
            {
                Assert.Equal(Enumerable.Range(0, 9), AppHost.ServerState.Widgets.Where(w => w.LessonId == 8).OrderBy(w => w.Sort).Select(w => w.Sort));
            }
        }

        [Fact]
        public void TeacherAddsAFile()
        {
            // A unique temporary name keeps runs from clashing, and the stored Name is only the
            // file's name without its folder.
            var file = Path.Combine(Path.GetTempPath(), "grid-" + System.Guid.NewGuid().ToString("N").Substring(0, 6) + ".pdf");
            File.WriteAllText(file, "%PDF-1.4 a grid to draw on");
            OpenEditPage(Teacher);
            Screen.Tap("#add_9");
            AppHost.Pump();
            Screen.Tap("Файл");
            Screen.Tap("#savewidget");
            AppHost.Pump();
            // Saving a file widget before any file is picked is refused on screen with "Сначала
            // выберите файл".
            Assert.True(Screen.Contains("Сначала выберите файл"), Screen.Print());

            // The path is queued for the picker before #pickfile is tapped, so the pick returns
            // this file.
            EssentialsHost.Queue(file);
            Screen.Tap("#pickfile");
            AppHost.Pump();
            Screen.Tap("#savewidget");
            AppHost.Pump();

            // Because #add_9 appends after the ninth seeded widget, the new widget sits at index
            // 9, the tenth place.
            Assert.Equal(Added(), WidgetOrder()[9]);
            Assert.Equal(Path.GetFileName(file), (string)ContentOf(Added())["Name"]);
            Assert.True(Screen.Contains(Path.GetFileName(file)), Screen.Print());
        }

        [Fact]
        public void OnATabletTheTabletPopupAddsAVideo()
        {
            // The host idiom decides which popup opens, here the tablet one; the finally block
            // restores Phone so later tests get the phone popup again.
            Forms.HostIdiom = TargetIdiom.Tablet;
            try
            {
                OpenEditPage(Teacher);
                Screen.Tap("#add_0");
                AppHost.Pump();
                Assert.IsType<LessonWidgetsIpadViewPopup>(Host.TopPopup);
                Screen.Tap("Видео");
                Screen.Type("#link", "https://www.youtube.com/watch?v=line42");
                Screen.Tap("#savewidget");
                AppHost.Pump();

                Assert.Null(Host.TopPopup);
                Assert.Equal(Added(), WidgetOrder()[0]);
                Assert.Equal("https://www.youtube.com/watch?v=line42", (string)ContentOf(Added())["Link"]);
            }
            finally
            {
                Forms.HostIdiom = TargetIdiom.Phone;
            }
        }

        [Fact]
        public void CancelOrAnEmptyTextAddsNothing()
        {
            OpenEditPage(Teacher);
            Screen.Tap("#add_1");
            AppHost.Pump();
            Screen.Tap("Текст");
            Screen.Type("#widgettext", "Not this");
            // Cancel closes the popup without saving. Saving an empty text is refused with
            // WidgetEndpoints.BadContent shown on screen, and the count stays at 9 both times.
            Screen.Tap("Отмена");
            AppHost.Pump();
            Assert.Equal(9, WidgetOrder().Length);

            Screen.Tap("#add_1");
            AppHost.Pump();
            Screen.Tap("Текст");
            Screen.Tap("#savewidget");
            AppHost.Pump();
            Assert.Equal(9, WidgetOrder().Length);
            Assert.True(Screen.Contains(WidgetEndpoints.BadContent), Screen.Print());
        }

        [Fact]
        public void AStudentMayNotMoveAWidget()
        {
            OpenEditPage(Student);
            // The student's drag comes back as WidgetEndpoints.NoEditRights text, and the stored
            // order stays 1 to 9.
            Screen.Drag("Straight lines", "Which pencil is softest?");
            AppHost.Pump();

            Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 7, 8, 9 }, WidgetOrder());
            Assert.True(Screen.Contains(WidgetEndpoints.NoEditRights), Screen.Print());
        }
    }
}
