/*
 * Covers the student's lesson page in two ways. End-to-end tests open a lesson of course 3 against
 * the test server, tap, type and answer on screen, then check the screen text and the answers
 * stored on the server. The later tests build WidgetItemViewModel objects straight from JSON to
 * check how a widget's kind, answers and table are read. Answer climbs from a question to its
 * enclosing ContentView and clicks the one button there with a command. StoredAnswer reads user
 * 2's saved answer for a widget under the state lock. Widgets 6, 7 and 8 of lesson 8 are the
 * radio, checkbox and open tests used below.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using bravirix.Common.Helpers;
using bravirix.Models.RestResponse;
using bravirix.ViewModels;
using bravirix.ViewModels.ItemsViewModels.Courses;
using bravirix.ViewModels.PagesViewModels;
using bravirix.Views;
using Server;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace bravirix.Tests
{
    /// <summary>
    /// The lesson page: reading a lesson (L1), answering its tests (L2), opening a file (L3),
    /// completing it (L4).
    /// </summary>
    public class LessonTests
    {
        private const string Student = "student@example.com";

        /// <summary>
        /// The student opens course 3's contents and taps the lesson.
        /// </summary>
        private static void OpenLesson(string lesson)
        {
            AppHost.StartWithServer(("accessToken", AppHost.TokenOf(Student)));
            Shell.Current.GoToAsync("CourseDetailsPage?course_id=3");
            AppHost.Pump();
            Screen.Tap(lesson);
            AppHost.Pump();
            Assert.IsType<LessonPage>(Host.CurrentPage);
        }

        /// <summary>
        /// Clicks the Answer button of the test whose question this is.
        /// </summary>
        private static void Answer(string question)
        {
            // The question label is found first, and its parents are climbed until the first
            // ContentView, which is taken as the test's cell.
            Element cell = Screen.Find(question);
            while (!(cell is ContentView))
            {
                cell = cell.Parent;
            }
            // Within that cell, the single button with a Command is the Answer button, and Single
            // throws if there is none or more than one. SendClicked then runs it as a tap would.
            var button = Descendants(cell).OfType<Button>().Single(b => b.Command != null);
            ((IButtonController)button).SendClicked();
            AppHost.Pump();
        }

        private static IEnumerable<Element> Descendants(Element element)
        {
            // Walks the logical children depth first, yielding each child before its own
            // descendants.
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                yield return child;
                foreach (var descendant in Descendants(child))
                {
                    yield return descendant;
                }
            }
        }

        private static string StoredAnswer(int widgetId)
        {
            lock (AppHost.ServerState.Sync)
            {
                var widget = AppHost.ServerState.Widgets.Single(w => w.Id == widgetId);
                string answer;
                // A widget's answers are keyed by user id, with 2 being the student here, and null
                // means nothing is stored for that user.
                return widget.Answers.TryGetValue(2, out answer) ? answer : null;
            }
        }

        [Fact]
        public void LessonShowsHeaderWidgetsAndFooter()
        {
            OpenLesson("Lines");

            var screen = Screen.Print();
            Assert.True(Screen.Contains("Straight lines"), screen);
            Assert.True(Screen.Contains("Draw ten lines without a ruler."), screen);
            Assert.True(Screen.Contains("A line is a dot that went for a walk."), screen);
            Assert.True(Screen.Contains("4B"), screen);
            Assert.True(Screen.Contains("soft"), screen);
            Assert.True(Screen.Contains("Which pencil is softest?"), screen);
            Assert.True(Screen.Contains("Which are soft pencils?"), screen);
            Assert.True(Screen.Contains("What do we draw lines with?"), screen);
            Assert.True(Screen.Contains("lines.pdf"), screen);
            // Lesson 8 is already completed for the student, so the footer shows only the
            // completed text.
            Assert.True(Screen.Contains("Lesson_Completed".TryTranslate()), screen);
            Assert.False(Screen.Contains("Lesson_NotCompleted".TryTranslate()), screen);
            // The view model's list starts with a LessonHeader carrying the lesson title and ends
            // with a LessonFooter, and IsAdmin is false for the student.
            var items = ((LessonPageViewModel)Host.CurrentPage.BindingContext).Widgets;
            Assert.Equal(TypeOfWidget.LessonHeader, items.First().WidgetType);
            Assert.Equal("Lines", items.First().LessonTitle);
            Assert.Equal(TypeOfWidget.LessonFooter, items.Last().WidgetType);
            Assert.False(((LessonPageViewModel)Host.CurrentPage.BindingContext).IsAdmin);
        }

        [Fact]
        public void RadioTestAnsweredWrongThenRight()
        {
            OpenLesson("Lines");

            // Answering 2H stores "1" and shows the wrong-answer text. Answering 4B then stores
            // "3", replaces that text with the right-answer text and gives the widget 2 points.
            Screen.Tap("2H");
            Answer("Which pencil is softest?");
            Assert.True(Screen.Contains("Lesson_UncorrectAnswer".TryTranslate()), Screen.Print());
            Assert.Equal("1", StoredAnswer(6));

            Screen.Tap("4B");
            Answer("Which pencil is softest?");
            Assert.True(Screen.Contains("Lesson_CorrectAnswer".TryTranslate()), Screen.Print());
            Assert.False(Screen.Contains("Lesson_UncorrectAnswer".TryTranslate()));
            Assert.Equal("3", StoredAnswer(6));
            var radio = ((LessonPageViewModel)Host.CurrentPage.BindingContext).Widgets.Single(w => w.WidgetId == 6);
            Assert.Equal(2, radio.UserPoints);
        }

        [Fact]
        public void CheckboxTestNeedsEveryRightAnswer()
        {
            OpenLesson("Lines");

            // 2B alone is wrong. Adding 6B completes the selection, stored as the ids "1,3", so a
            // checkbox test counts as right only when every right answer is checked.
            Screen.Tap("2B");
            Answer("Which are soft pencils?");
            Assert.True(Screen.Contains("Lesson_UncorrectAnswer".TryTranslate()), Screen.Print());

            Screen.Tap("6B");
            Answer("Which are soft pencils?");
            Assert.True(Screen.Contains("Lesson_CorrectAnswer".TryTranslate()), Screen.Print());
            Assert.Equal("1,3", StoredAnswer(7));
        }

        [Fact]
        public void OpenQuestionMatchesWithoutCase()
        {
            OpenLesson("Lines");

            // The answer goes into the field found by its translated placeholder, and the trailing
            // space is gone by the time it is stored as "pencil".
            Screen.Type("Lesson_EnterYourAnswer".TryTranslate(), "pencil ");
            Answer("What do we draw lines with?");

            Assert.True(Screen.Contains("Lesson_CorrectAnswer".TryTranslate()), Screen.Print());
            Assert.Equal("pencil", StoredAnswer(8));
        }

        [Fact]
        public void FileWidgetOpensTheFileAddress()
        {
            OpenLesson("Lines");

            Screen.Tap("lines.pdf");
            AppHost.Pump();

            // Tapping a file widget opens its address in the browser, a link ending in /files/
            // plus the file name.
            Assert.EndsWith("/files/lines.pdf", Browser.Opened.Last().OriginalString);
        }

        [Fact]
        public void AudioWidgetTakesItsPlayerFromTheOEmbedSetting()
        {
            lock (AppHost.ServerState.Sync)
            {
                // An audio widget is added to lesson 9 at Sort 5, and the oEmbed address setting
                // points at the test server. The player HTML must start with an iframe and carry
                // the track link escaped with EscapeDataString.
                AppHost.ServerState.Widgets.Add(new WidgetRecord { Id = 100, LessonId = 9, Sort = 5, Type = "onlinemusic", Content = System.Text.Json.Nodes.JsonNode.Parse("{\"Link\": \"https://soundcloud.com/artist/track\"}") });
            }
            AppHost.StartWithServer(("accessToken", AppHost.TokenOf(Student)), ("oembedbaseaddress", AppHost.Server.BaseAddress()));
            Shell.Current.GoToAsync("CourseDetailsPage?course_id=3");
            AppHost.Pump();
            Screen.Tap("Hatching");
            AppHost.Pump();

            var audio = ((LessonPageViewModel)Host.CurrentPage.BindingContext).Widgets.Single(w => w.WidgetId == 100);
            Assert.Equal(TypeOfWidget.WidgetAudio, audio.WidgetType);
            Assert.StartsWith("<html><body> <iframe style=", audio.SoundCloudLink.Html);
            Assert.Contains(System.Uri.EscapeDataString("https://soundcloud.com/artist/track"), audio.SoundCloudLink.Html);
        }

        [Fact]
        public void ImageWidgetZoomsInAPopup()
        {
            // The image link points at the test server's files path, and tapping the image by its
            // file name opens the zoom popup bound to that same link.
            var link = AppHost.Server.BaseAddress() + "/files/sketch.png";
            lock (AppHost.ServerState.Sync)
            {
                AppHost.ServerState.Widgets.Add(new WidgetRecord { Id = 101, LessonId = 9, Sort = 5, Type = "image", Content = System.Text.Json.Nodes.JsonNode.Parse("{\"Link\": \"" + link + "\"}") });
            }
            OpenLesson("Hatching");

            Screen.Tap("sketch.png");
            AppHost.Pump();

            Assert.IsType<ImageZoomPopup>(Host.TopPopup);
            Assert.Equal(link, ((ImageZoomPopupViewModel)Host.TopPopup.BindingContext).Image);
        }

        [Fact]
        public void FooterCompletesAndUncompletesTheLesson()
        {
            OpenLesson("Hatching");
            Assert.True(Screen.Contains("Lesson_NotCompleted".TryTranslate()), Screen.Print());

            Screen.Tap("Lesson_NotCompleted".TryTranslate());
            AppHost.Pump();
            Assert.True(Screen.Contains("Lesson_Completed".TryTranslate()), Screen.Print());
            Assert.False(Screen.Contains("Lesson_NotCompleted".TryTranslate()));
            lock (AppHost.ServerState.Sync)
            {
                // CompletedBy holds user ids, and the footer toggles user 2 into and back out of
                // lesson 9's list.
                Assert.Contains(2, AppHost.ServerState.Lessons.Single(l => l.Id == 9).CompletedBy);
            }

            Screen.Tap("Lesson_Completed".TryTranslate());
            AppHost.Pump();
            Assert.True(Screen.Contains("Lesson_NotCompleted".TryTranslate()), Screen.Print());
            lock (AppHost.ServerState.Sync)
            {
                Assert.DoesNotContain(2, AppHost.ServerState.Lessons.Single(l => l.Id == 9).CompletedBy);
            }
        }

        [Fact]
        public void ServerRejectsAnAnswerOutsideTheOptions()
        {
            OpenLesson("Lines");
            var radio = ((LessonPageViewModel)Host.CurrentPage.BindingContext).Widgets.Single(w => w.WidgetId == 6);
            // The view model is edited directly to add a fourth option, id 4, and check only that
            // one, an answer the screen never offers. The server refuses it with BadAnswer and
            // stores nothing for widget 6.
            radio.OtherTestAnswer[0].IsChecked = true;
            radio.OtherTestAnswer.Add(new AnswerItem { Id = "4", IsChecked = false });
            radio.OtherTestAnswer[0].IsChecked = false;
            radio.OtherTestAnswer[3].IsChecked = true;

            Answer("Which pencil is softest?");

            Assert.True(Screen.Contains(LessonEndpoints.BadAnswer), Screen.Print());
            Assert.Null(StoredAnswer(6));
        }

        private static Widget TestWidget(string content, string type = "test")
        {
            // Builds a bare widget with id 1 worth 5 points. The type defaults to test, so the
            // content's own Type field picks the test kind.
            return new Widget { WidgetId = 1, WidgetPoints = 5, WidgetType = type, WidgetContent = JsonDocument.Parse(content).RootElement };
        }

        [Fact]
        public void TenthAnswerIsNotTakenForTheFirst()
        {
            // Ten answers are keyed 1 to 10, and both the user answer and the right answer are
            // "10". The assertions show that only option 10, not option 1, ends up checked and
            // right, and that the answer counts as correct.
            var answers = string.Join(",", Enumerable.Range(1, 10).Select(i => $"\"{i}\": \"a{i}\""));
            var item = new WidgetItemViewModel(TestWidget("{\"Type\": \"radio\", \"Question\": \"q\", \"Answers\": {" + answers + "}, \"RightAnswers\": \"10\", \"UserAnswer\": [\"10\"]}"), false);

            Assert.Equal(new[] { "10" }, item.OtherTestAnswer.Where(a => a.IsChecked).Select(a => a.Id));
            Assert.Equal(new[] { "10" }, item.OtherTestAnswer.Where(a => a.IsRightAnswer).Select(a => a.Id));
            Assert.True(item.CorrectAnswer);
            Assert.False(item.UncorrectAnswer);
        }

        /// <summary>
        /// For text widgets, Style picks header, text or quote. onlinevideo, table and file map
        /// from their type, and a test widget's kind comes from its Type field. An unrecognised
        /// type such as poll gives UnknownWidget.
        /// </summary>
        [Theory]
        [InlineData("text", "{\"Text\": \"t\", \"Style\": \"header\", \"Align\": \"left\"}", TypeOfWidget.WidgetHeader)]
        [InlineData("text", "{\"Text\": \"t\", \"Style\": \"text\", \"Align\": \"center\"}", TypeOfWidget.WidgetText)]
        [InlineData("text", "{\"Text\": \"t\", \"Style\": \"quote\"}", TypeOfWidget.WidgetQoute)]
        [InlineData("onlinevideo", "{\"Link\": \"https://youtu.be/abc\"}", TypeOfWidget.WidgetVideo)]
        [InlineData("table", "[[\"a\", \"b\"], [\"c\", \"d\"]]", TypeOfWidget.WidgetTable)]
        [InlineData("test", "{\"Type\": \"open\", \"Question\": \"q\", \"Answers\": \"x\", \"UserAnswer\": \"\"}", TypeOfWidget.WidgetOpen)]
        [InlineData("test", "{\"Type\": \"checkbox\", \"Question\": \"q\", \"Answers\": {\"1\": \"a\"}, \"RightAnswers\": \"1\", \"UserAnswer\": []}", TypeOfWidget.WidgetCheckbox)]
        [InlineData("test", "{\"Type\": \"radio\", \"Question\": \"q\", \"Answers\": {\"1\": \"a\"}, \"RightAnswers\": \"1\", \"UserAnswer\": []}", TypeOfWidget.WidgetRadiobox)]
        [InlineData("file", "{\"Name\": \"n\", \"Link\": \"l\", \"FileSize\": 3}", TypeOfWidget.WidgetFile)]
        [InlineData("poll", "{}", TypeOfWidget.UnknownWidget)]
        public void WidgetKindIsReadFromTypeAndContent(string type, string content, TypeOfWidget expected)
        {
            Assert.Equal(expected, new WidgetItemViewModel(TestWidget(content, type), false).WidgetType);
        }

        [Fact]
        public void TableIsReadRowByRow()
        {
            // TableArray keeps rows in order, so flattening the 2 by 2 table gives a, b, c, d,
            // read row by row.
            var item = new WidgetItemViewModel(TestWidget("[[\"a\", \"b\"], [\"c\", \"d\"]]", "table"), false);

            Assert.Equal(new[] { "a", "b", "c", "d" }, item.TableArray.SelectMany(r => r).Select(c => c.Cell));
        }
    }
}
