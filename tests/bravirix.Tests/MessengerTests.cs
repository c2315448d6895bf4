/*
 * These tests drive the app's messenger screens end to end against the in-process server state.
 * Each test seeds courses, memberships and chat messages into AppHost.ServerState under its Sync
 * lock. It then starts the app with the seed teacher's or student's token, taps and types through
 * Screen, and calls AppHost.Pump before asserting on the screen print, the current page's view
 * model or the server's records. NewChat and the users list record what a test creates so Dispose
 * can remove it afterwards. Course titles carry a random four-character suffix so rows left by
 * other tests never match. A few facts check view-model rules directly, without starting the app.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using bravirix.Models.Messenger;
using bravirix.Models.RestResponse;
using bravirix.ViewModels.ItemsViewModels.Messenger;
using Plugin.FirebasePushNotification;
using bravirix.Common.Helpers;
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
    /// The messenger: the tab of courses (M1), a course's dialogs (M2) and the chat (M3).
    /// </summary>
    public class MessengerTests : IDisposable
    {
        /// <summary>
        /// The seed accounts; AppHost.UserId and AppHost.TokenOf look them up by these addresses,
        /// and the seed student shows on screen as Ivan Student.
        /// </summary>
        private const string Teacher = "teacher@example.com";
        private const string Student = "student@example.com";

        /// <summary>
        /// Ids of the courses and users this instance created. xUnit builds a new instance for each
        /// fact, so these lists only ever hold one test's records.
        /// </summary>
        private readonly List<int> courses = new List<int>();
        private readonly List<int> users = new List<int>();

        /// <summary>
        /// The server keeps one state for every test: the courses, users and messages a test made
        /// go with it.
        /// </summary>
        public void Dispose()
        {
            // Every read and write of the server state in this file goes through Sync.
            lock (AppHost.ServerState.Sync)
            {
                var state = AppHost.ServerState;
                state.Courses.RemoveAll(c => courses.Contains(c.Id));
                // Members and messages are removed by course id, so they go with the course,
                // including the pupils' memberships added by DialogsLoadAPageAtATime; the pupils
                // themselves are removed through users.
                state.Members.RemoveAll(m => courses.Contains(m.CourseId));
                state.ChatMessages.RemoveAll(m => courses.Contains(m.CourseId));
                state.Users.RemoveAll(u => users.Contains(u.Id));
            }
        }
        /// <summary>
        /// A free course of the seed teacher with the seed student in it, and its chat: each text
        /// a message, from the student when it starts with "s:", an hour apart from the given time.
        /// </summary>
        private CourseRecord NewChat(string title, DateTimeOffset start, params string[] texts)
        {
            lock (AppHost.ServerState.Sync)
            {
                var state = AppHost.ServerState;
                var teacher = AppHost.UserId(Teacher);
                var student = AppHost.UserId(Student);
                // The id goes into courses right away, so Dispose removes the course even if a
                // later step or assertion throws.
                var course = new CourseRecord { Id = ServerState.NextId(state.Courses, c => c.Id), Title = title, TeacherId = teacher };
                state.Courses.Add(course);
                courses.Add(course.Id);
                // The teacher joins with role 1 and the student with role 4, the role
                // DialogsLoadAPageAtATime also gives its pupils.
                state.Members.Add(new MemberRecord { CourseId = course.Id, UserId = teacher, Role = 1 });
                state.Members.Add(new MemberRecord { CourseId = course.Id, UserId = student, Role = 4 });
                // Example: with texts "s:one" and "hi" and start T, "one" is stored as the
                // student's message dated T, and "hi" as the teacher's message dated T plus one
                // hour, both in Unix seconds.
                for (var i = 0; i < texts.Length; i++)
                {
                    // Substring(2) strips the prefix, so "s:" alone yields a student message with
                    // empty text.
                    var fromStudent = texts[i].StartsWith("s:");
                    state.ChatMessages.Add(new MessageRecord
                    {
                        Id = ServerState.NextId(state.ChatMessages, m => m.Id),
                        CourseId = course.Id,
                        StudentId = student,
                        SenderId = fromStudent ? student : teacher,
                        FromStudent = fromStudent,
                        Text = fromStudent ? texts[i].Substring(2) : texts[i],
                        Date = start.AddHours(i).ToUnixTimeSeconds()
                    });
                }
                return course;
            }
        }

        /// <summary>
        /// Starts the app with the account's access token and taps the tab by its translated title.
        /// Tests also call it mid-way to switch from the teacher to the student.
        /// </summary>
        private static void OpenMessengerTab(string email)
        {
            AppHost.StartWithServer(("accessToken", AppHost.TokenOf(email)));
            Screen.Tap("Messenger_Title".TryTranslate());
            AppHost.Pump();
        }

        /// <summary>
        /// Runs the main looper for the given time before pumping. The search tests use 800 ms
        /// after typing, before they check the filtered list.
        /// </summary>
        private static void Pump(int milliseconds)
        {
            MainLooper.RunFor(TimeSpan.FromMilliseconds(milliseconds));
            AppHost.Pump();
        }

        /// <summary>
        /// The cast throws InvalidCastException if the current page's binding context is not the
        /// chat's view model.
        /// </summary>
        private static ListOfMessagesPageViewModel Chat()
        {
            return (ListOfMessagesPageViewModel)Host.CurrentPage.BindingContext;
        }

        /// <summary>
        /// The matching messages are copied into a new list under the lock, so assertions never
        /// enumerate the shared list.
        /// </summary>
        private static List<MessageRecord> ServerChat(int courseId)
        {
            lock (AppHost.ServerState.Sync)
            {
                return AppHost.ServerState.ChatMessages.Where(m => m.CourseId == courseId).ToList();
            }
        }

        /// <summary>
        /// The lines printed under the row that shows the text, up to the next row.
        /// </summary>
        private static List<string> RowOf(string text)
        {
            // Rows in the print start with "•" and texts are quoted. Example: for the lines
            // "Badges ab12" (quoted), "3" (quoted) and "• Other", RowOf("Badges ab12") returns
            // just the quoted "3".
            var lines = Screen.Print().Split('\n').Select(l => l.Trim()).ToList();
            var at = lines.FindIndex(l => l == $"\"{text}\"");
            // When the text is missing, the failure message is the whole screen print.
            Assert.True(at >= 0, Screen.Print());
            // TakeWhile stops at the next bullet; for the last row it runs to the end of the
            // print.
            return lines.Skip(at + 1).TakeWhile(l => !l.StartsWith("•")).ToList();
        }

        [Fact]
        public void MessengerTabShowsTheCoursesWithTheirUnreadCount()
        {
            // Three student messages the teacher has not read, so the course row must show a badge
            // of 3.
            var course = NewChat("Badges " + Guid.NewGuid().ToString("N").Substring(0, 4), DateTimeOffset.UtcNow.AddDays(-1), "s:one", "s:two", "s:three");

            OpenMessengerTab(Teacher);

            // Substring(5) drops the "nav: " prefix of the log line.
            Assert.Equal("//MessengerPage", Host.Log.Last(l => l.StartsWith("nav: ")).Substring(5));
            Assert.Contains("\"3\"", RowOf(course.Title));
            // Watercolour course has no messages: no badge.
            Assert.DoesNotContain(RowOf("Watercolour course"), l => l.Trim('"').All(char.IsDigit));
        }

        [Fact]
        public void ReadingTheChatClearsTheBadge()
        {
            var course = NewChat("Read " + Guid.NewGuid().ToString("N").Substring(0, 4), DateTimeOffset.UtcNow.AddDays(-1), "s:unread one", "s:unread two");
            OpenMessengerTab(Teacher);
            // The teacher goes course, then dialogs, then the dialog with the seed student, which
            // marks both messages seen.
            Screen.Tap(course.Title);
            AppHost.Pump();
            Screen.Tap("Ivan Student");
            AppHost.Pump();

            // Two backs return from the chat to the dialogs and then to the messenger tab, whose
            // row must no longer show 2.
            Screen.Back();
            AppHost.Pump();
            Screen.Back();
            AppHost.Pump();

            Assert.IsType<MessengerPage>(Host.CurrentPage);
            Assert.DoesNotContain("\"2\"", RowOf(course.Title));
            // The server's own unseen count for the teacher must also be zero, not only the
            // screen.
            lock (AppHost.ServerState.Sync)
            {
                Assert.Equal(0, AppHost.ServerState.UnseenMessages(course.Id, AppHost.UserId(Teacher)));
            }
        }

        [Fact]
        public void UnreadBadgeShowsOnlyAboveZero()
        {
            // The badge flag is set only for counts above zero, so a negative count hides it too.
            Assert.False(new CourseItemViewModelForMessenger(new Course { UnseenMessages = 0 }).UnseenMessagesState);
            Assert.False(new CourseItemViewModelForMessenger(new Course { UnseenMessages = -1 }).UnseenMessagesState);
            Assert.True(new CourseItemViewModelForMessenger(new Course { UnseenMessages = 1 }).UnseenMessagesState);
        }

        [Fact]
        public void StudentsCourseCardOpensTheChatWithTheCourse()
        {
            // One teacher message and one student message: the student's badge counts only the
            // teacher's, so it reads 1.
            var course = NewChat("Student card " + Guid.NewGuid().ToString("N").Substring(0, 4), DateTimeOffset.UtcNow.AddDays(-1), "Welcome to the course", "s:Thank you");

            OpenMessengerTab(Student);
            Assert.Contains("\"1\"", RowOf(course.Title));
            Screen.Tap(course.Title);
            AppHost.Pump();

            // A student's tap on a course goes straight to the chat, while a teacher's tap opens
            // the dialogs list (see TeacherSearchesAndDeletesADialog).
            Assert.IsType<ListOfMessagesPage>(Host.CurrentPage);
            Assert.True(Screen.Contains("Welcome to the course"), Screen.Print());
            // For the student the chat is named after the course, and IsStudent is set.
            Assert.Equal(course.Title, Chat().Name);
            Assert.True(Chat().IsStudent);
        }

        [Fact]
        public void TeacherSearchesAndDeletesADialog()
        {
            var course = NewChat("Dialogs " + Guid.NewGuid().ToString("N").Substring(0, 4), DateTimeOffset.UtcNow.AddDays(-1), "s:May I ask?");
            OpenMessengerTab(Teacher);
            Screen.Tap(course.Title);
            AppHost.Pump();
            Assert.IsType<ListOfDialogsPage>(Host.CurrentPage);
            Assert.True(Screen.Contains("May I ask?"), Screen.Print());

            // "nobody" must hide the dialog and "ivan" must show Ivan Student again, so the search
            // matches the name regardless of case.
            Screen.Type("Students_SearchField".TryTranslate(), "nobody");
            Pump(800);
            Assert.False(Screen.Contains("Ivan Student"), Screen.Print());
            Screen.Type("Students_SearchField".TryTranslate(), "ivan");
            Pump(800);
            Assert.True(Screen.Contains("Ivan Student"), Screen.Print());

            // Swiping left shows the delete icon. Deleting the dialog removes every message of
            // this course's chat on the server, not only the row.
            Screen.Swipe("left", "Ivan Student");
            AppHost.Pump();
            Screen.Tap("close_large_icon.png");
            AppHost.Pump();

            Assert.False(Screen.Contains("Ivan Student"), Screen.Print());
            Assert.Empty(ServerChat(course.Id));
        }

        [Fact]
        public void DialogsLoadAPageAtATime()
        {
            // No texts are given, so the course starts with the two seed members and no messages.
            var course = NewChat("Many " + Guid.NewGuid().ToString("N").Substring(0, 4), DateTimeOffset.UtcNow.AddDays(-1));
            lock (AppHost.ServerState.Sync)
            {
                var state = AppHost.ServerState;
                // Twenty-five pupils, each with one message whose date grows by one second with i,
                // so Pupil 25 has the newest dialog and must lead the list.
                for (var i = 1; i <= 25; i++)
                {
                    var student = new UserRecord { Id = ServerState.NextId(state.Users, u => u.Id), Name = $"Pupil {i:00}", Password = "-" };
                    state.Users.Add(student);
                    users.Add(student.Id);
                    state.Members.Add(new MemberRecord { CourseId = course.Id, UserId = student.Id, Role = 4 });
                    state.ChatMessages.Add(new MessageRecord { Id = ServerState.NextId(state.ChatMessages, m => m.Id), CourseId = course.Id, StudentId = student.Id, SenderId = student.Id, FromStudent = true, Text = $"hi from {i}", Date = 1765000000 + i });
                }
            }
            OpenMessengerTab(Teacher);
            Screen.Tap(course.Title);
            AppHost.Pump();
            var dialogs = (ListOfDialogsPageViewModel)Host.CurrentPage.BindingContext;
            // The first load holds exactly one page of dialogs.
            Assert.Equal(ListOfDialogsPageViewModel.PageSize, dialogs.DialoguesCollection.Count);
            Assert.Equal("Pupil 25", dialogs.DialoguesCollection.First().Name);

            Screen.ScrollToEnd();
            AppHost.Pump();
            Screen.ScrollToEnd();
            AppHost.Pump();

            // After two scrolls to the end, the names must run Pupil 25 down to Pupil 01 in order,
            // so pages neither overlap nor skip.
            Assert.Equal(Enumerable.Range(1, 25).Reverse().Select(i => $"Pupil {i:00}"), dialogs.DialoguesCollection.Select(d => d.Name));
        }

        [Fact]
        public void DialogsPullToRefreshStops()
        {
            var course = NewChat("Refresh " + Guid.NewGuid().ToString("N").Substring(0, 4), DateTimeOffset.UtcNow.AddDays(-1), "s:first");
            OpenMessengerTab(Teacher);
            Screen.Tap(course.Title);
            AppHost.Pump();
            // This message arrives after the dialogs loaded, so it can only show up through the
            // pull to refresh.
            NewMessage(course.Id, true, "second");

            Screen.Refresh();
            AppHost.Pump();

            Assert.True(Screen.Contains("second"), Screen.Print());
            // The print must not keep the refreshing marker, so the indicator was switched off
            // once the reload ended.
            Assert.DoesNotContain("(refreshing)", Screen.Print());
        }

        /// <summary>
        /// Adds one message, dated now, between the seed student and teacher. Unlike NewChat it
        /// records nothing, because the course already belongs to the test.
        /// </summary>
        private static void NewMessage(int courseId, bool fromStudent, string text)
        {
            lock (AppHost.ServerState.Sync)
            {
                var state = AppHost.ServerState;
                state.ChatMessages.Add(new MessageRecord
                {
                    Id = ServerState.NextId(state.ChatMessages, m => m.Id),
                    CourseId = courseId,
                    StudentId = AppHost.UserId(Student),
                    SenderId = fromStudent ? AppHost.UserId(Student) : AppHost.UserId(Teacher),
                    FromStudent = fromStudent,
                    Text = text,
                    Date = DateTimeOffset.UtcNow.ToUnixTimeSeconds()
                });
            }
        }

        [Fact]
        public void TeacherSendsAFileAndTheStudentOpensIt()
        {
            var course = NewChat("Files " + Guid.NewGuid().ToString("N").Substring(0, 4), DateTimeOffset.UtcNow.AddDays(-1), "s:Where is the task?");
            // A randomly named file in the temp folder, whose text reads back byte for byte once
            // decoded as UTF-8.
            var file = Path.Combine(Path.GetTempPath(), "task-" + Guid.NewGuid().ToString("N").Substring(0, 6) + ".pdf");
            File.WriteAllText(file, "%PDF-1.4 the task");
            OpenMessengerTab(Teacher);
            Screen.Tap(course.Title);
            AppHost.Pump();
            Screen.Tap("Ivan Student");
            AppHost.Pump();

            Screen.Type("Messenger_SendField".TryTranslate(), "Here it is");
            // The file is queued before the attachment icon is tapped, so the pick that the tap
            // leads to finds it.
            EssentialsHost.Queue(file);
            Screen.Tap("attachment_icon.png");
            AppHost.Pump();
            // Chooses the file option in the dialog the attachment icon opens; the file's name
            // must then show as pending.
            Host.Dialog.Answer("Messenger_File".TryTranslate());
            AppHost.Pump();
            Assert.True(Screen.Contains(Path.GetFileName(file)), Screen.Print());
            Screen.Tap("#send");
            AppHost.Pump();

            // The newest server message is the one just sent; its text, sender side and single
            // file's bytes must match.
            var sent = ServerChat(course.Id).Last();
            Assert.Equal("Here it is", sent.Text);
            Assert.False(sent.FromStudent);
            Assert.Equal("%PDF-1.4 the task", System.Text.Encoding.UTF8.GetString(sent.Files.Single().Content));
            // After a send the chat shows no errors, drops its pending attachments and empties the
            // input.
            Assert.True(Chat().Errors.Count == 0, string.Join(";", Chat().Errors));
            Assert.Empty(Chat().Attachments);
            Assert.Equal("", Chat().CurrentMessage);

            OpenMessengerTab(Student);
            Screen.Tap(course.Title);
            AppHost.Pump();
            Assert.True(Screen.Contains("Here it is"), Screen.Print());
            // Clearing first makes Single see only the link this tap opened.
            Browser.ClearOpened();
            Screen.Tap(Path.GetFileName(file));
            AppHost.Pump();

            var link = Browser.Opened.Single();
            // Downloading the opened link must return the uploaded text, so the link serves the
            // stored file.
            using (var client = new System.Net.Http.HttpClient())
            {
                Assert.Equal("%PDF-1.4 the task", client.GetStringAsync(link).GetAwaiter().GetResult());
            }
        }

        [Fact]
        public void StudentSendsTextAndItShowsAsOwn()
        {
            var course = NewChat("Own " + Guid.NewGuid().ToString("N").Substring(0, 4), DateTimeOffset.UtcNow.AddDays(-1), "Ask anything");
            OpenMessengerTab(Student);
            Screen.Tap(course.Title);
            AppHost.Pump();

            // The padding must be trimmed before sending, as the server's text and the shown item
            // read "My question".
            Screen.Type("Messenger_SendField".TryTranslate(), "  My question  ");
            // The send icon's press animation runs on the main thread, as views must.
            var sendIcon = ((Layout<View>)Screen.Find("#send").Parent).Children.OfType<Image>().Single();
            // Records, for each change of the send icon's Scale, whether it ran on the main
            // thread.
            var scaleThreads = new List<bool>();
            sendIcon.PropertyChanged += (o, e) => { if (e.PropertyName == nameof(VisualElement.Scale)) scaleThreads.Add(MainLooper.IsMainThread); };
            Screen.Tap("#send");
            // Pumps until twenty Scale changes are seen; the next assert requires all twenty on
            // the main thread.
            AppHost.PumpUntil(() => scaleThreads.Count == 20);

            Assert.Equal(Enumerable.Repeat(true, 20), scaleThreads);
            var sent = ServerChat(course.Id).Last();
            Assert.Equal("My question", sent.Text);
            Assert.True(sent.FromStudent);
            // The newest message comes first in the collection and is shown on the student's own
            // side.
            var item = Chat().MessagesCollection.First();
            Assert.Equal("My question", item.Message);
            Assert.Equal(MessageItemType.MyMessagesStudent, item.MessagesItemType);
        }

        [Fact]
        public void EmptyMessageIsNotSent()
        {
            var course = NewChat("Empty " + Guid.NewGuid().ToString("N").Substring(0, 4), DateTimeOffset.UtcNow.AddDays(-1), "Hello");
            OpenMessengerTab(Student);
            Screen.Tap(course.Title);
            AppHost.Pump();

            // Whitespace alone counts as empty: the server keeps only the seed "Hello".
            Screen.Type("Messenger_SendField".TryTranslate(), "   ");
            Screen.Tap("#send");
            AppHost.Pump();

            Assert.Single(ServerChat(course.Id));
        }

        [Fact]
        public void OlderMessagesLoadWhenTheOldestComesIntoView()
        {
            // Twenty-five teacher messages, one hour apart from three days back, so message 25 is
            // the newest.
            var texts = Enumerable.Range(1, 25).Select(i => $"message {i}").ToArray();
            var course = NewChat("Paging " + Guid.NewGuid().ToString("N").Substring(0, 4), DateTimeOffset.UtcNow.AddDays(-3), texts);
            OpenMessengerTab(Student);
            Screen.Tap(course.Title);
            AppHost.Pump();

            // Day headers are left out so only messages are counted.
            var messages = Chat().MessagesCollection.Where(m => m.MessagesItemType != MessageItemType.Header).ToList();
            // Newest first, message 25 down to message 6 is 20 messages, the page size these
            // asserts imply.
            Assert.Equal(ListOfMessagesPageViewModel.PageSize, messages.Count);
            Assert.Equal("message 25", messages.First().Message);
            Assert.Equal("message 6", messages.Last().Message);

            Screen.ScrollToEnd();
            AppHost.Pump();

            messages = Chat().MessagesCollection.Where(m => m.MessagesItemType != MessageItemType.Header).ToList();
            // Reaching the oldest loaded message fetches the remaining five, so all 25 are present
            // and message 1 is last.
            Assert.Equal(25, messages.Count);
            Assert.Equal("message 1", messages.Last().Message);
            Assert.True(Chat().OldItemCount >= 5);

            // Everything is loaded: the end brings no further call.
            Screen.ScrollToEnd();
            AppHost.Pump();
            Assert.Equal(25, Chat().MessagesCollection.Count(m => m.MessagesItemType != MessageItemType.Header));
        }

        [Fact]
        public void EachDayEndsWithItsHeader()
        {
            // Two days ago at 9:00 local time, so NewChat's messages at 9:00 and 10:00 share one
            // day and "today" falls on another.
            var start = new DateTimeOffset(DateTime.Today.AddDays(-2).AddHours(9));
            var course = NewChat("Days " + Guid.NewGuid().ToString("N").Substring(0, 4), start, "s:day one a", "day one b");
            NewMessage(course.Id, true, "today");
            OpenMessengerTab(Student);
            Screen.Tap(course.Title);
            AppHost.Pump();

            // Each item becomes its text or "header" plus its date, so the whole order is checked
            // in one assert.
            var items = Chat().MessagesCollection.Select(m => m.MessagesItemType == MessageItemType.Header ? "header " + m.DateMessage.ToString("yyyy-MM-dd") : m.Message).ToList();
            // Newest first, each day's header sits after that day's oldest message, and today's
            // header comes before the older day's messages.
            Assert.Equal(new[]
            {
                "today", "header " + DateTime.Today.ToString("yyyy-MM-dd"),
                "day one b", "day one a", "header " + start.LocalDateTime.ToString("yyyy-MM-dd")
            }, items);
        }

        [Fact]
        public void SearchShowsOnlyMatchingMessages()
        {
            var course = NewChat("Search " + Guid.NewGuid().ToString("N").Substring(0, 4), DateTimeOffset.UtcNow.AddDays(-1), "about pencils", "s:about paper", "more pencils");
            OpenMessengerTab(Student);
            Screen.Tap(course.Title);
            AppHost.Pump();

            // "pencil" matches inside "pencils" in both teacher messages and not in the student's
            // "about paper".
            Screen.Type("Messenger_SearchField".TryTranslate(), "pencil");
            Pump(800);

            Assert.True(Screen.Contains("about pencils"), Screen.Print());
            Assert.True(Screen.Contains("more pencils"), Screen.Print());
            Assert.False(Screen.Contains("about paper"), Screen.Print());
        }

        [Fact]
        public void OwnMessageIsDeletedAfterASwipe()
        {
            var course = NewChat("Delete " + Guid.NewGuid().ToString("N").Substring(0, 4), DateTimeOffset.UtcNow.AddDays(-1), "teacher says", "s:student says");
            OpenMessengerTab(Student);
            Screen.Tap(course.Title);
            AppHost.Pump();

            // The student swipes their own message and deletes it; only the teacher's message
            // stays on the server.
            Screen.Swipe("left", "student says");
            AppHost.Pump();
            Screen.Tap("close_large_icon.png");
            AppHost.Pump();

            Assert.False(Screen.Contains("student says"), Screen.Print());
            Assert.Equal(new[] { "teacher says" }, ServerChat(course.Id).Select(m => m.Text));
        }

        [Fact]
        public void OnlyTheSenderDeletesAMessage()
        {
            var course = NewChat("Not mine " + Guid.NewGuid().ToString("N").Substring(0, 4), DateTimeOffset.UtcNow.AddDays(-1), "teacher says");
            OpenMessengerTab(Student);
            Screen.Tap(course.Title);
            AppHost.Pump();

            // The delete command runs directly on the teacher's message, first in the collection.
            // The error handler keeps a failed call from throwing out of Subscribe.
            Chat().DeleteMessageCommand.Execute(Chat().MessagesCollection.First()).Subscribe(_ => { }, _ => { });
            AppHost.Pump();

            // The server refuses, its NotOwnMessage text shows on screen and the message remains.
            Assert.True(Screen.Contains(MessengerEndpoints.NotOwnMessage), Screen.Print());
            Assert.Single(ServerChat(course.Id));
        }

        [Fact]
        public void SenderSideFollowsRoleAndSign()
        {
            // The side follows the sign of CourseId read with the role string. For "1", a negative
            // id is the student's own message and a positive one the other side's; for "0" it is
            // the reverse: 3 is own and -3 is the other side.
            Assert.Equal(MessageItemType.MyMessagesStudent, new MessageItemViewModel(new bravirix.Models.Messenger.Messages { CourseId = -3 }, "1").MessagesItemType);
            Assert.Equal(MessageItemType.InterlocutorMessagesStudent, new MessageItemViewModel(new bravirix.Models.Messenger.Messages { CourseId = 3 }, "1").MessagesItemType);
            Assert.Equal(MessageItemType.MyMessages, new MessageItemViewModel(new bravirix.Models.Messenger.Messages { CourseId = 3 }, "0").MessagesItemType);
            Assert.Equal(MessageItemType.InterlocutorMessages, new MessageItemViewModel(new bravirix.Models.Messenger.Messages { CourseId = -3 }, "0").MessagesItemType);
        }

        [Fact]
        public void ChatWithSomeoneOutsideTheCourseShowsTheServersError()
        {
            AppHost.StartWithServer(("accessToken", AppHost.TokenOf(Teacher)));
            // Opens a chat by route with a user the server rejects as not a student of course 3;
            // the server's NotStudent text must show.
            Shell.Current.GoToAsync("//MessengerPage/ListOfMessagesPage?course_id=3&user_id=999&isstudent=0&name=Nobody");
            AppHost.Pump();

            Assert.True(Screen.Contains(MessengerEndpoints.NotStudent), Screen.Print());
        }

        [Fact]
        public void OpenedToUserPushRoutesToTheMessengerAndOpensTheChat()
        {
            var course = NewChat("Push " + Guid.NewGuid().ToString("N").Substring(0, 4), DateTimeOffset.UtcNow.AddDays(-1), "A new lesson is out");
            AppHost.StartWithServer(("accessToken", AppHost.TokenOf(Student)));

            // Acts as a tap on a "to_user" push from the teacher. The app must pass through the
            // messenger, open the chat, and then report no pending route.
            CrossFirebasePushNotification.Current.RaiseNotificationOpened(new Dictionary<string, object> { ["type"] = "to_user", ["course_id"] = course.Id.ToString(), ["user_id"] = AppHost.UserId(Teacher).ToString() });
            AppHost.Pump();

            var navigations = Host.Log.Where(l => l.StartsWith("nav: ")).ToList();
            Assert.Contains("nav: //MessengerPage", navigations);
            Assert.IsType<ListOfMessagesPage>(Host.CurrentPage);
            Assert.True(Screen.Contains("A new lesson is out"), Screen.Print());
            Assert.False(bravirix.App.CurrentPushData.RouteAvailable);
        }

        [Fact]
        public void OpenedToCoursePushOpensTheCoursesDialogs()
        {
            var course = NewChat("Push course " + Guid.NewGuid().ToString("N").Substring(0, 4), DateTimeOffset.UtcNow.AddDays(-1), "s:I have a question");
            AppHost.StartWithServer(("accessToken", AppHost.TokenOf(Teacher)));

            // A "to_course" push for the teacher opens that course's dialogs list rather than a
            // chat.
            CrossFirebasePushNotification.Current.RaiseNotificationOpened(new Dictionary<string, object> { ["type"] = "to_course", ["course_id"] = course.Id.ToString(), ["user_id"] = AppHost.UserId(Student).ToString() });
            AppHost.Pump();

            Assert.IsType<ListOfDialogsPage>(Host.CurrentPage);
            Assert.True(Screen.Contains("I have a question"), Screen.Print());
        }

        [Fact]
        public void PendingPushRouteAtStartLandsOnTheMessenger()
        {
            try
            {
                // The push data is stored before the app starts and has no user_id, and the app
                // must end on the messenger page itself.
                bravirix.App.CurrentPushData.Update(new Dictionary<string, object> { ["type"] = "to_user", ["course_id"] = "3" }, Device.Android);
                AppHost.StartWithServer(("accessToken", AppHost.TokenOf(Student)));

                Assert.Equal("nav: //MessengerPage", Host.Log.Last(l => l.StartsWith("nav: ")));
                Assert.IsType<MessengerPage>(Host.CurrentPage);
            }
            finally
            {
                // Clears the stored push data even when an assert fails, so later tests do not
                // start with this route.
                bravirix.App.CurrentPushData.Clear();
            }
        }
    }
}
