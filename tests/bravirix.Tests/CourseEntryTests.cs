/*
 * Checks, for the teacher and the student, that tapping a course card on the start page opens that
 * course's messenger page for the role, and that its #contents button then shows the course
 * details with the given section. StartAs takes the token from ServerState.IssueToken under the
 * Sync lock and starts the app with it.
 */
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace bravirix.Tests
{
    public class CourseEntryTests
    {
        private static void StartAs(string email)
        {
            string token;
            lock (AppHost.ServerState.Sync)
            {
                token = AppHost.ServerState.IssueToken(AppHost.ServerState.Users.Single(u => u.Email == email));
            }
            AppHost.StartWithServer(("accessToken", token));
        }

        [Theory]
        [InlineData("teacher@example.com", "Drawing basics", "ListOfDialogsPage", "Materials")]
        [InlineData("student@example.com", "Free sketching", "ListOfMessagesPage", "Warm-up")]
        public void CourseContentsOpenFromTheCoursesMessenger(string email, string course, string messengerPage, string section)
        {
            StartAs(email);

            Screen.Tap(course);
            AppHost.Pump();
            Assert.Contains(messengerPage, Shell.Current.CurrentState.Location.OriginalString);

            Screen.Tap("#contents");
            AppHost.Pump();
            Assert.Contains("CourseDetailsPage", Shell.Current.CurrentState.Location.OriginalString);
            Assert.True(Screen.Contains(section), Screen.Print());
        }
    }
}
