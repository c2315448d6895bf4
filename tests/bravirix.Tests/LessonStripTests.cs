/*
 * Checks the numbered lesson strip on the lesson page for a student in course 3. The strip has
 * tiles for lessons, a home tile and a certificate tile. Each test opens lesson 8, "Lines", from
 * the course contents, then taps a tile and checks the page, popup, opened link or message that
 * follows. Some tests first change which lessons user 2 has completed in the server state, under
 * its lock, before the app starts.
 */
using System.Linq;
using bravirix.Common.Helpers;
using bravirix.Views;
using bravirix.ViewModels.PagesViewModels;
using Server;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace bravirix.Tests
{
    /// <summary>
    /// The lesson strip on the lesson page (L1): the course's lessons, home, the certificate.
    /// </summary>
    public class LessonStripTests
    {
        private const string Student = "student@example.com";

        /// <summary>
        /// The student opens course 3's contents and taps its first lesson, "Lines".
        /// </summary>
        private static void OpenFirstLesson()
        {
            string token;
            lock (AppHost.ServerState.Sync)
            {
                var state = AppHost.ServerState;
                // The token is issued straight from the server state for the student's user
                // record, so the state lock is held while the record is found and the token is
                // made.
                token = state.IssueToken(state.Users.Single(u => u.Email == Student));
            }
            AppHost.StartWithServer(("accessToken", token));
            Shell.Current.GoToAsync("CourseDetailsPage?course_id=3");
            AppHost.Pump();
            Screen.Tap("Lines");
            AppHost.Pump();
            Assert.IsType<LessonPage>(Host.CurrentPage);
        }

        /// <summary>
        /// Reads the view model of whatever lesson page is current, so it reflects the lesson after
        /// each tile tap.
        /// </summary>
        private static LessonPageViewModel Lesson => ((LessonPage)Host.CurrentPage).ViewModel;

        [Fact]
        public void LessonTileOpensThatLesson()
        {
            OpenFirstLesson();
            Assert.Equal("8", Lesson.LessonId);
            Assert.True(Screen.Contains("3"), Screen.Print());

            // Tiles are labelled by position in the course: tile 2 opens lesson 9, while tile 3 is
            // unpaid and opens the payment popup with lesson 8 still showing.
            Screen.Tap("2");
            AppHost.Pump();

            Assert.IsType<LessonPage>(Host.CurrentPage);
            Assert.Equal("9", Lesson.LessonId);
        }

        [Fact]
        public void UnpaidLessonTileOpensThePaymentNotTheLesson()
        {
            OpenFirstLesson();

            Screen.Tap("3");
            AppHost.Pump();

            Assert.IsType<CoursePaymentPopup>(Host.TopPopup);
            Assert.Equal("8", Lesson.LessonId);
        }

        [Fact]
        public void HomeTileOpensTheCourseContents()
        {
            OpenFirstLesson();

            Screen.Tap("home_icon.png");
            AppHost.Pump();

            Assert.IsType<CourseDetailsPage>(Host.CurrentPage);
            Assert.True(Screen.Contains("Hatching"), Screen.Print());
        }

        [Fact]
        public void CertificateOfAnUnfinishedCourseShowsTheServersError()
        {
            OpenFirstLesson();
            // The count of opened links is read first so the test can show that the error opened
            // no new link.
            var opened = Browser.Opened.Count;

            Screen.Tap("file_icon.png");
            AppHost.Pump();

            Assert.True(Screen.Contains(CertificateEndpoints.CourseNotCompleted), Screen.Print());
            Assert.Equal(opened, Browser.Opened.Count);
        }

        [Fact]
        public void CertificateOfAFinishedCourseOpensItsLink()
        {
            lock (AppHost.ServerState.Sync)
            {
                // User 2 is marked as having completed every lesson of course 3, skipping lessons
                // already marked so no id is added twice.
                foreach (var lesson in AppHost.ServerState.Lessons.Where(l => l.CourseId == 3 && !l.CompletedBy.Contains(2)))
                {
                    lesson.CompletedBy.Add(2);
                }
            }
            OpenFirstLesson();
            Assert.True(Lesson.IsCompletedCourse);

            Screen.Tap("file_icon.png");
            AppHost.Pump();

            // The certificate link ends with the course id and the user id, here 3-2.
            Assert.EndsWith("/certificates/3-2.pdf", Browser.Opened.Last().OriginalString);
        }

        [Fact]
        public void CompletingTheLastOpenLessonCompletesTheCourseOnTheStrip()
        {
            lock (AppHost.ServerState.Sync)
            {
                // With lesson 10 done beforehand and lesson 8 already completed, completing lesson
                // 9 from its footer leaves no open lesson, so the course turns completed and every
                // tile shows its lesson as done.
                AppHost.ServerState.Lessons.Single(l => l.Id == 10).CompletedBy.Add(2);
            }
            OpenFirstLesson();
            Screen.Tap("2");
            AppHost.Pump();
            Assert.False(Lesson.IsCompletedCourse);

            Screen.Tap("Lesson_NotCompleted".TryTranslate());
            AppHost.Pump();

            Assert.True(Lesson.IsCompletedCourse);
            Assert.True(Lesson.LessonsCollection.All(l => l.IsCompletedLesson));
        }
    }
}
