using System;
using System.Collections.Generic;
using System.Linq;
using bravirix.Common.Helpers;
using bravirix.ViewModels.PagesViewModels;
using Server;
using Xamarin.Essentials;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace bravirix.Tests
{
    /// <summary>
    /// The chat on Android shows its messages through the native cells (M4): the other party's
    /// message with initials or photo, my own with their attachments and the deleter under a swipe.
    /// </summary>
    public class AndroidCellsTests
    {
        /// <summary>
        /// The app signs in as this user, and NewChat looks up the same e-mail, so the chat's
        /// StudentId and the token's user are the same account.
        /// </summary>
        private const string Student = "student@example.com";

        /// <summary>
        /// A course of the seed teacher with the seed student in it, whose chat has the teacher's
        /// message, the student's message with a photo and a file, and the student's plain message.
        /// </summary>
        private static CourseRecord NewChat()
        {
            // All reads and writes of ServerState in these tests hold its Sync lock, the same lock
            // the AppHost helpers take.
            lock (AppHost.ServerState.Sync)
            {
                var state = AppHost.ServerState;
                var teacher = state.Users.Single(u => u.Email == "teacher@example.com").Id;
                var student = state.Users.Single(u => u.Email == Student).Id;
                var course = new CourseRecord { Id = ServerState.NextId(state.Courses, c => c.Id), Title = "Native cells", TeacherId = teacher };
                state.Courses.Add(course);
                // The teacher joins with role 1 and the student with role 4, the values
                // CourseAdminTests expects for a course's creator and for an accepted student.
                state.Members.Add(new MemberRecord { CourseId = course.Id, UserId = teacher, Role = 1 });
                state.Members.Add(new MemberRecord { CourseId = course.Id, UserId = student, Role = 4 });
                // Each message is one hour after the previous one, starting a day back, so the
                // dates rise in the order of texts.
                var start = DateTimeOffset.UtcNow.AddDays(-1);
                var texts = new[] { "teacher writes", "with files", "plain mine" };
                for (var i = 0; i < texts.Length; i++)
                {
                    // Only message 0 is sent by the teacher; messages 1 and 2 have the student as
                    // sender and FromStudent set, so they are the signed-in user's own.
                    var message = new MessageRecord
                    {
                        Id = ServerState.NextId(state.ChatMessages, m => m.Id),
                        CourseId = course.Id,
                        StudentId = student,
                        SenderId = i == 0 ? teacher : student,
                        FromStudent = i > 0,
                        Text = texts[i],
                        Date = start.AddHours(i).ToUnixTimeSeconds()
                    };
                    // Message 1 carries one image and one PDF, so its row must show both a picture
                    // and a file name.
                    if (i == 1)
                    {
                        message.Files.Add(new MessageFile { Name = "photo.jpg", ContentType = "image/jpeg", Content = new byte[] { 1 } });
                        message.Files.Add(new MessageFile { Name = "notes.pdf", ContentType = "application/pdf", Content = new byte[] { 2 } });
                    }

                    state.ChatMessages.Add(message);
                }

                return course;
            }
        }

        /// <summary>
        /// The token goes into preferences as accessToken before MainActivity starts, so the app
        /// opens already signed in. Each tap is followed by a Pump so the navigation settles before
        /// the next tap.
        /// </summary>
        private static void OpenChat(CourseRecord course)
        {
            string token;
            lock (AppHost.ServerState.Sync)
            {
                token = AppHost.ServerState.IssueToken(AppHost.ServerState.Users.Single(u => u.Email == Student));
            }

            AppHost.StartWithServer(("accessToken", token));
            Screen.Tap("Messenger_Title".TryTranslate());
            AppHost.Pump();
            Screen.Tap(course.Title);
            AppHost.Pump();
        }

        /// <summary>
        /// The printed lines of the row that shows the text: from its "• " line to the next one.
        /// </summary>
        private static List<string> RowOf(string text)
        {
            var lines = Screen.Print().Split('\n').Select(l => l.Trim()).ToList();
            var at = lines.FindIndex(l => l == $"\"{text}\"");
            // On failure the message is the whole printed screen, so a missing text shows what was
            // there instead.
            Assert.True(at >= 0, Screen.Print());
            var start = lines.FindLastIndex(at, l => l.StartsWith("•"));
            return lines.Skip(start + 1).TakeWhile(l => !l.StartsWith("•")).ToList();
        }

        [Fact]
        public void ChatShowsMessagesThroughNativeCellsWithTheirActions()
        {
            var course = NewChat();
            OpenChat(course);
            var caption = "Messenger_SendDate".TryTranslate();

            var teacherRow = RowOf("teacher writes");
            Assert.Contains("\"NC\"", teacherRow);
            // The send-date caption begins a line and is followed by the time in the same quoted
            // string.
            Assert.Contains(teacherRow, l => l.StartsWith("\"" + caption));
            var filesRow = RowOf("with files");
            // The photo shows as a tappable network image whose address ends with its file name;
            // the PDF shows by name next to an icon.
            Assert.Contains(filesRow, l => l.StartsWith("[image http") && l.EndsWith("/photo.jpg] (tap)"));
            Assert.Contains("[image svgocc45cdc253.png]", filesRow);
            Assert.Contains("\"notes.pdf\"", filesRow);
            Assert.Contains("\"IS\"", filesRow);
            Assert.Contains(filesRow, l => l.StartsWith("\"" + caption));
            // Before any swipe, the deleter's icon is not in the plain message's row.
            Assert.DoesNotContain("[image close_large_icon.png] (tap)", RowOf("plain mine"));

            // Clearing Opened first lets Single() below see only the address opened by tapping the
            // PDF's name.
            Browser.ClearOpened();
            Screen.Tap("notes.pdf");
            AppHost.Pump();
            Assert.EndsWith("/notes.pdf", Browser.Opened.Single().ToString());

            // The swipe is what reveals the deleter; tapping its icon then deletes the message on
            // screen and on the server.
            Screen.Swipe("left", "plain mine");
            AppHost.Pump();
            Assert.Contains("[image close_large_icon.png] (tap)", RowOf("plain mine"));
            Screen.Tap("close_large_icon.png");
            AppHost.Pump();

            Assert.False(Screen.Contains("plain mine"), Screen.Print());
            lock (AppHost.ServerState.Sync)
            {
                // Assert.Equal compares the sequences in order, so the two remaining messages must
                // also keep their stored order.
                Assert.Equal(new[] { "teacher writes", "with files" }, AppHost.ServerState.ChatMessages.Where(m => m.CourseId == course.Id).Select(m => m.Text));
            }
        }

        [Fact]
        public void ChangedMessageUpdatesOnlyItsOwnRow()
        {
            var course = NewChat();
            OpenChat(course);
            // The page's BindingContext is the view model whose MessagesCollection items feed the
            // rows.
            var chat = (ListOfMessagesPageViewModel)Host.CurrentPage.BindingContext;

            // Baseline: before any edit, the file name appears only in the row of the message that
            // has files.
            Assert.DoesNotContain("\"notes.pdf\"", RowOf("plain mine"));
            Assert.Contains("\"notes.pdf\"", RowOf("with files"));

            // Both own messages change on screen: each row shows its own message's change.
            var plain = chat.MessagesCollection.Single(m => m.Message == "plain mine");
            var files = chat.MessagesCollection.Single(m => m.Message == "with files");
            // The items are edited in place, not replaced in the collection, so each row has to
            // follow its own item's property changes.
            plain.Message = "edited plain";
            plain.TimeMessage = "23:59";
            files.Message = "edited files";
            AppHost.Pump();

            var plainRow = RowOf("edited plain");
            Assert.Contains("\"" + "Messenger_SendDate".TryTranslate() + "23:59\"", plainRow);
            Assert.DoesNotContain("\"notes.pdf\"", plainRow);
            // No line holds "23:59" on its own, so the new time shows only joined to the caption.
            Assert.DoesNotContain("\"23:59\"", Screen.Print());
            var filesRow = RowOf("edited files");
            Assert.Contains("\"notes.pdf\"", filesRow);
            // The files row must not pick up the other item's new time.
            Assert.DoesNotContain(filesRow, l => l.Contains("23:59"));
        }
    }
}
