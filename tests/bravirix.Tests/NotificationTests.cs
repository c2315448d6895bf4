/*
 * These tests drive the notifications tab and the teacher's mailing pages against the in-process
 * server state. Notification tests add records for a seed account and remove them in finally
 * blocks. Each mailing test first calls SetMailings, which replaces all of course 3's mailings, so
 * it never depends on what an earlier test left. Mailings returns copies read under the lock.
 * Badge and Counters inspect the view tree around a title for icons, colours and numbers.
 * CatchNavigation records the routes the app requests through Interactions.Navigate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using bravirix.Common.Helpers;
using bravirix.ViewModels.PagesViewModels;
using bravirix.Views;
using bravirix.Views.Effects;
using ReactiveUI;
using Server;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace bravirix.Tests
{
    /// <summary>
    /// The notifications tab (N1) and a course's mailings with their popup and settings page (N2).
    /// </summary>
    public class NotificationTests
    {
        private const string Teacher = "teacher@example.com";
        private const string Student = "student@example.com";

        /// <summary>
        /// The teacher's free course; the mailing tests put their own mailings into it.
        /// </summary>
        private const int CourseId = 3;

        private static void OpenNotificationsTab(string email)
        {
            AppHost.StartWithServer(("accessToken", AppHost.TokenOf(email)));
            Screen.Tap("Notifications_Title".TryTranslate());
            AppHost.Pump();
        }

        /// <summary>
        /// The record goes to the account with this email; Single throws if no user or more than
        /// one has it. Callers remove what they add in a finally block.
        /// </summary>
        private static NotificationRecord AddNotification(string email, string title, string type = "mailing", long date = 1700000000)
        {
            lock (AppHost.ServerState.Sync)
            {
                var state = AppHost.ServerState;
                var notification = new NotificationRecord
                {
                    Id = ServerState.NextId(state.Notifications, n => n.Id),
                    UserId = state.Users.Single(u => u.Email == email).Id,
                    CourseId = CourseId,
                    Title = title,
                    Text = "text of " + title,
                    Type = type,
                    Date = date
                };
                state.Notifications.Add(notification);
                return notification;
            }
        }

        /// <summary>
        /// Removes every notification the predicate selects, under the lock.
        /// </summary>
        private static void RemoveNotifications(Func<NotificationRecord, bool> which)
        {
            lock (AppHost.ServerState.Sync)
            {
                AppHost.ServerState.Notifications.RemoveAll(n => which(n));
            }
        }

        /// <summary>
        /// Course 3 holds exactly these mailings.
        /// </summary>
        private static void SetMailings(params MailingRecord[] mailings)
        {
            lock (AppHost.ServerState.Sync)
            {
                var state = AppHost.ServerState;
                // All of course 3's mailings are dropped first, so calling it with no arguments
                // leaves the course empty, as the empty-state tests need.
                state.Mailings.RemoveAll(m => m.CourseId == CourseId);
                foreach (var mailing in mailings)
                {
                    // Each mailing joins the list before the next id is taken, so every mailing in
                    // one call gets its id from a list that already holds the ones before it.
                    mailing.Id = ServerState.NextId(state.Mailings, m => m.Id);
                    mailing.CourseId = CourseId;
                    state.Mailings.Add(mailing);
                }
            }
        }

        private static List<MailingRecord> Mailings()
        {
            lock (AppHost.ServerState.Sync)
            {
                // Fields are copied into new records; Send and Read are not copied, so counters
                // are never checked through this method.
                return AppHost.ServerState.Mailings.Where(m => m.CourseId == CourseId)
                    .Select(m => new MailingRecord { Id = m.Id, Title = m.Title, Topic = m.Topic, Text = m.Text, Trigger = m.Trigger, Delay = m.Delay, Status = m.Status })
                    .ToList();
            }
        }

        private static MailingRecord Birthday(int status = 1)
        {
            // Trigger 2 and delay 24; the card must show 5 sent and 4 read. Status 1 is the
            // switched-on state, and tests pass 0 for a switched-off one.
            return new MailingRecord { Title = "Birthday", Topic = "Congratulations", Text = "Happy birthday", Trigger = 2, Delay = 24, Status = status, Send = 5, Read = 4 };
        }

        /// <summary>
        /// The teacher opens course 3's contents page, then Mailings from its control menu.
        /// </summary>
        private static void OpenMailingsFromCourseMenu()
        {
            AppHost.StartWithServer(("accessToken", AppHost.TokenOf(Teacher)));
            // Goes straight to course 3's details by route instead of tapping through the course
            // list.
            Shell.Current.GoToAsync($"{Routes.COURSE_DETAILS_PAGE}?course_id={CourseId}");
            AppHost.Pump();
            Screen.Tap("#control");
            AppHost.Pump();
            Screen.Tap("CourseDetails_Mailings".TryTranslate());
            AppHost.Pump();
            Assert.IsType<MailingPage>(Host.CurrentPage);
        }

        /// <summary>
        /// Catches the app's navigation requests (newest handler first) until disposed.
        /// </summary>
        private static IDisposable CatchNavigation(List<string> routes)
        {
            // The handler stores the requested route and completes the interaction with a null
            // output. Disposing the returned registration removes the handler, which the using
            // blocks do.
            return Interactions.Navigate.RegisterHandler(i =>
            {
                routes.Add(i.Input);
                i.SetOutput(null);
            });
        }

        /// <summary>
        /// The icon file and the colour of the one badge shown in the row of this title.
        /// </summary>
        private static (string Icon, Color Color) Badge(string title)
        {
            // The title label's parent is taken as the row grid. Badges are its visible child
            // grids that hold an image, and exactly one must be visible.
            var row = (Grid)Screen.Find(title).Parent;
            var badges = row.Children.OfType<Grid>().Where(g => g.IsVisible && g.Children.OfType<Image>().Any()).ToList();
            Assert.Single(badges);
            var icon = badges[0].Children.OfType<Image>().Single();
            var circle = badges[0].Children.OfType<Frame>().Single();
            // The icon's tint must equal the circle's background, so the single returned colour
            // stands for both.
            Assert.Equal(circle.BackgroundColor, Xamarin.CommunityToolkit.Effects.IconTintColorEffect.GetTintColor(icon));
            return (((FileImageSource)icon.Source).File, circle.BackgroundColor);
        }

        /// <summary>
        /// The sent and read counters of the mailing card of this title.
        /// </summary>
        private static (string Send, string Read) Counters(string title)
        {
            var card = (Layout<View>)Screen.Find(title).Parent;
            // The counters are the labels of font size 27 in the card's last grid; there must be
            // exactly two, sent and then read.
            var values = card.Children.OfType<Grid>().Last().Children.OfType<Label>().Where(l => l.FontSize == 27).ToList();
            Assert.Equal(2, values.Count);
            return (values[0].Text, values[1].Text);
        }

        private static Color Resource(string key)
        {
            // Looks up a colour in the app's resource dictionary by key; the cast throws if the
            // entry is not a Color.
            return (Color)Application.Current.Resources[key];
        }

        [Fact]
        public void NotificationsTabListsTheUsersNotifications()
        {
            OpenNotificationsTab(Teacher);

            Assert.True(Screen.Contains("New student"), Screen.Print());
            Assert.True(Screen.Contains("Ivan Student asks to join Drawing basics"));
            Assert.True(Screen.Contains("Course bought"));
            Assert.True(Screen.Contains("Lesson bought"));
            Assert.True(Screen.Contains("Mailing sent"));
            // The expected text is built in local time with the same pattern and the translated
            // "at" word, so it holds in any time zone.
            var date = DateTimeOffset.FromUnixTimeSeconds(1765526400).LocalDateTime;
            Assert.True(Screen.Contains($"{date:dd.MM.yyyy} {"Finance_At".TryTranslate()} {date:HH:mm}"), Screen.Print());
            Assert.False(Screen.Contains("Glad to see you in the course"));
            Assert.False(Screen.Contains("Notifications_Empty".TryTranslate()));
        }

        [Fact]
        public void BadgeAndIconFollowTheNotificationType()
        {
            OpenNotificationsTab(Teacher);

            // Each notification type has its own icon and colour; both purchase types use the
            // dollar icon but differ in colour.
            Assert.Equal(("users_icon.png", Resource("ThirdColor")), Badge("New student"));
            Assert.Equal(("dollar_large_icon.png", Resource("EighthColor")), Badge("Course bought"));
            Assert.Equal(("dollar_large_icon.png", Resource("SeventhColor")), Badge("Lesson bought"));
            Assert.Equal(("messenger_icon.png", Resource("SixthColor")), Badge("Mailing sent"));
        }

        [Fact]
        public void TappingANotificationOpensWhatItIsAbout()
        {
            OpenNotificationsTab(Teacher);
            var routes = new List<string>();
            using (CatchNavigation(routes))
            {
                Screen.Tap("New student");
                AppHost.Pump();
                Screen.Tap("Course bought");
                AppHost.Pump();
                Screen.Tap("Lesson bought");
                AppHost.Pump();
                Screen.Tap("Mailing sent");
                AppHost.Pump();
            }

            // In tap order: the join request opens the course's people page with ispush=1, the two
            // purchases open the finance page for their courses, and the mailing opens the
            // messenger tab.
            Assert.Equal(new[]
            {
                "CoursesPage?course_id=1&ispush=1",
                "FinancialInfoPageForPhone?course_id=1",
                "FinancialInfoPageForPhone?course_id=3",
                "//MessengerPage"
            }, routes);
        }

        [Fact]
        public void MailingNotificationOpensTheMessengerTab()
        {
            OpenNotificationsTab(Teacher);

            Screen.Tap("Mailing sent");
            AppHost.Pump();

            // No handler catches the request here, so Shell actually moves to the messenger tab.
            Assert.Equal("//MessengerPage", Shell.Current.CurrentState.Location.OriginalString);
        }

        [Fact]
        public void AJoinRequestShowsOnTheOwnersTabAndOpensTheRequests()
        {
            // The student asks to join the teacher's course 1, which admits by request, through
            // its invitation link.
            AppHost.StartWithServer(("accessToken", AppHost.TokenOf(Student)));
            // The invitation link reaches the app as an app link request, and the test waits until
            // the welcome page has loaded its course.
            Application.Current.SendOnAppLinkRequestReceived(new Uri("https://app.learnhub.example/join?course_id=1&password=draw2024"));
            AppHost.PumpUntil(() => Host.CurrentPage is CourseWelcomePassPage page && page.ViewModel.Course != null);
            Assert.True(Screen.Contains("CourseWelcome_RequestSent".TryTranslate()), Screen.Print());

            OpenNotificationsTab(Teacher);
            // The expected text comes from the server's template, filled with the student's name
            // and the course title.
            var text = string.Format(Messages.NewStudentText, "Ivan Student", "Drawing basics");
            Assert.True(Screen.Contains(text), Screen.Print());
            var newest = ((NotificationsPageViewModel)Host.CurrentPage.BindingContext).NotificationsCollection.First();
            // The request is the newest notification, points at course 1 and is flagged as a new
            // student.
            Assert.Equal((Messages.NewStudentTitle, text, 1, true), (newest.TitleNotification, newest.TextNotification, newest.CourseId, newest.IsNewStudent));
            Assert.Equal(("users_icon.png", Resource("ThirdColor")), Badge(Messages.NewStudentTitle));

            Screen.Tap(Messages.NewStudentTitle);
            // Waits for the requests list to hold both the new request and the seed one. The names
            // are sorted before comparing, so their order does not matter.
            AppHost.PumpUntil(() => Host.CurrentPage is CoursesPage page && page.ViewModel.Requests.Count == 2);

            var people = Assert.IsType<CoursesPage>(Host.CurrentPage).ViewModel;
            Assert.Equal(new[] { "Ivan Student", "Olga Learner" }, people.Requests.Select(r => r.Name).OrderBy(n => n));
            // The page opens on the requests category and lets the teacher manage them.
            Assert.Equal("requests", people.SelectedCategory.Alias);
            Assert.True(people.CanManage);
            Assert.True(Screen.Contains("Ivan Student"), Screen.Print());
        }

        [Fact]
        public void DeletingANotificationFromItsContextMenu()
        {
            // The finally block removes the record even if the delete through the screen fails.
            var notification = AddNotification(Teacher, "Delete me", date: 1765600000);
            try
            {
                OpenNotificationsTab(Teacher);
                Assert.True(Screen.Contains("Delete me"), Screen.Print());

                Screen.Swipe("left", "Delete me");
                Screen.Tap("close_large_icon");
                AppHost.Pump();

                Assert.False(Screen.Contains("Delete me"), Screen.Print());
                Assert.True(Screen.Contains("New student"));
                lock (AppHost.ServerState.Sync)
                {
                    // The server has lost the record too, not only the screen.
                    Assert.DoesNotContain(AppHost.ServerState.Notifications, n => n.Id == notification.Id);
                }
            }
            finally
            {
                RemoveNotifications(n => n.Id == notification.Id);
            }
        }

        [Fact]
        public void ScrollingToTheEndLoadsTheNextPageUntilTheLast()
        {
            // The student has one seed notification; 25 more make two pages of 20 and 6.
            var added = Enumerable.Range(1, 25).Select(i => AddNotification(Student, $"Page note {i:00}", date: 1765000000 - i)).ToList();
            try
            {
                OpenNotificationsTab(Student);
                var list = (CollectionView)Host.CurrentPage.FindByName("CoursesCollection");
                var items = (System.Collections.IList)list.ItemsSource;
                // The first page holds 20 items and ends before Page note 20; later note numbers
                // have older dates.
                Assert.Equal(20, items.Count);
                Assert.True(Screen.Contains("Page note 19"), Screen.Print());
                Assert.False(Screen.Contains("Page note 20"));

                Screen.ScrollToEnd();
                AppHost.Pump();

                // One scroll to the end brings the remaining six, the short last page, with the
                // seed Welcome.
                Assert.Equal(26, items.Count);
                Assert.True(Screen.Contains("Page note 25"));
                Assert.True(Screen.Contains("Welcome"));
                // All 26 items have distinct ids, so the second page repeats nothing from the
                // first.
                Assert.Equal(26, items.Cast<object>().Select(i => ((dynamic)i).NotificationId).Distinct().Count());
                // The short page was the last one: the list loads no more.
                Assert.Throws<ScreenException>(() => Screen.ScrollToEnd());
            }
            finally
            {
                var ids = added.Select(n => n.Id).ToList();
                RemoveNotifications(n => ids.Contains(n.Id));
            }
        }

        [Fact]
        public void PullingToRefreshShowsNewNotificationsEachTime()
        {
            OpenNotificationsTab(Teacher);
            var added = new List<NotificationRecord>();
            try
            {
                // Two rounds, each with a newer record, check that refresh works more than once.
                added.Add(AddNotification(Teacher, "Fresh one", date: 1765700000));
                Screen.Refresh();
                AppHost.Pump();
                Assert.True(Screen.Contains("Fresh one"), Screen.Print());

                added.Add(AddNotification(Teacher, "Fresher one", date: 1765800000));
                Screen.Refresh();
                AppHost.Pump();
                Assert.True(Screen.Contains("Fresher one"), Screen.Print());
            }
            finally
            {
                var ids = added.Select(n => n.Id).ToList();
                RemoveNotifications(n => ids.Contains(n.Id));
            }
        }

        [Fact]
        public void NoNotificationsShowsTheEmptyLabel()
        {
            // All of the student's notifications are taken out under the lock and saved, so the
            // tab has nothing to show.
            var seedStudent = AppHost.ServerState;
            List<NotificationRecord> saved;
            lock (seedStudent.Sync)
            {
                saved = seedStudent.Notifications.Where(n => n.UserId == AppHost.UserId(Student)).ToList();
                seedStudent.Notifications.RemoveAll(n => n.UserId == AppHost.UserId(Student));
            }
            try
            {
                OpenNotificationsTab(Student);

                Assert.True(Screen.Contains("Notifications_Empty".TryTranslate()), Screen.Print());
            }
            finally
            {
                lock (seedStudent.Sync)
                {
                    // The saved records are put back even if an assert failed, so later tests see
                    // the student's seed notifications.
                    seedStudent.Notifications.AddRange(saved);
                }
            }
        }

        [Fact]
        public void CourseMenuOpensTheMailingCardsWithTheirCounters()
        {
            // Birthday is switched on and Reminder off, so both tabs show; each card's counters
            // come from Send and Read.
            SetMailings(Birthday(), new MailingRecord { Title = "Reminder", Status = 0, Send = 7, Read = 0 });

            OpenMailingsFromCourseMenu();

            Assert.True(Screen.Contains("Birthday"), Screen.Print());
            Assert.True(Screen.Contains("Reminder"));
            Assert.True(Screen.Contains("Mailing_TurnedOnTab".TryTranslate()));
            Assert.True(Screen.Contains("Mailing_TurnedOffTab".TryTranslate()));
            Assert.Equal(("5", "4"), Counters("Birthday"));
            Assert.Equal(("7", "0"), Counters("Reminder"));
            Assert.False(Screen.Contains("Notifications_Empty".TryTranslate()));

            // After replacing the set, a refresh must drop Reminder and keep Birthday.
            SetMailings(Birthday());
            Screen.Refresh();
            AppHost.Pump();
            Assert.False(Screen.Contains("Reminder"), Screen.Print());
            Assert.True(Screen.Contains("Birthday"));
        }

        [Fact]
        public void HeaderLeadsToTheCourseContentsAndItsControlMenu()
        {
            // No mailings, so only the header's icons are on the page.
            SetMailings();
            OpenMailingsFromCourseMenu();
            var routes = new List<string>();
            using (CatchNavigation(routes))
            {
                Screen.Tap("list_icon");
                AppHost.Pump();
                Screen.Tap("more_vertical_large_icon");
                AppHost.Pump();
                Screen.Tap("CourseDetails_Structure".TryTranslate());
                AppHost.Pump();
            }

            // The list icon opens the course's details, and Structure in the more menu opens the
            // course's editor.
            Assert.Equal(new[] { $"CourseDetailsPage?course_id={CourseId}", $"EditCoursePage?course_id={CourseId}" }, routes);
        }

        [Fact]
        public void CreatingAMailingOnTheSettingsPage()
        {
            SetMailings();
            OpenMailingsFromCourseMenu();
            Assert.True(Screen.Contains("Notifications_Empty".TryTranslate()), Screen.Print());

            Screen.Tap("Mailing_Mailing".TryTranslate());
            AppHost.Pump();
            Assert.IsType<MailingSettingsPage>(Host.CurrentPage);
            Screen.Type("#title", "Welcome aboard");
            Screen.Type("#topic", "Hello");
            Screen.Type("#text", "Glad you joined");
            // Trigger and delay are typed as text and must reach the server as the numbers 1 and
            // 12.
            Screen.Type("#trigger", "1");
            Screen.Type("#delay", "12");
            Screen.Tap("#save");
            AppHost.Pump();

            Assert.IsType<MailingPage>(Host.CurrentPage);
            Assert.True(Screen.Contains("Welcome aboard"), Screen.Print());
            Assert.False(Screen.Contains("Notifications_Empty".TryTranslate()));
            var mailing = Assert.Single(Mailings());
            // A newly created mailing is saved with Status 1, switched on.
            Assert.Equal(("Welcome aboard", "Hello", "Glad you joined", 1, 12, 1), (mailing.Title, mailing.Topic, mailing.Text, mailing.Trigger, mailing.Delay, mailing.Status));
        }

        [Fact]
        public void SwitchingAMailingOffAndOnMovesStatusStateAndColourTogether()
        {
            SetMailings(Birthday());
            OpenMailingsFromCourseMenu();
            // The icon beside the title is tinted ThirdColor while the mailing is on and
            // FirstColor while it is off.
            var icon = ((Layout<View>)Screen.Find("Birthday").Parent).Children.OfType<Image>().Single();
            Assert.Equal(Resource("ThirdColor"), ImageTintEffectParameters.GetTintColor(icon));

            Screen.Tap("#mailingMenu");
            AppHost.Pump();
            Assert.IsType<MailingPopup>(Host.TopPopup);
            Screen.Tap("Mailing_TurnedOff".TryTranslate());
            AppHost.Pump();

            // Switching off changes only Status on the server; title, topic, text, trigger and
            // delay stay as they were.
            Assert.Equal(0, Assert.Single(Mailings()).Status);
            Assert.Equal(("Birthday", "Congratulations", "Happy birthday", 2, 24), (Mailings()[0].Title, Mailings()[0].Topic, Mailings()[0].Text, Mailings()[0].Trigger, Mailings()[0].Delay));
            // The popup stays open after a choice; Cancel closes it, and only then are the tab and
            // tint checked.
            Screen.Tap("CourseDetails_Cancel".TryTranslate());
            AppHost.Pump();
            Assert.Null(Host.TopPopup);
            Assert.True(Screen.Contains("Mailing_TurnedOffTab".TryTranslate()), Screen.Print());
            Assert.Equal(Resource("FirstColor"), ImageTintEffectParameters.GetTintColor(icon));

            Screen.Tap("#mailingMenu");
            AppHost.Pump();
            Screen.Tap("Mailing_TurnedOn".TryTranslate());
            AppHost.Pump();

            Assert.Equal(1, Mailings()[0].Status);
            Assert.Equal(Resource("ThirdColor"), ImageTintEffectParameters.GetTintColor(icon));
        }

        [Fact]
        public void EditingAMailingFromItsPopup()
        {
            // The mailing starts switched off, and editing must keep Status 0.
            SetMailings(Birthday(status: 0));
            OpenMailingsFromCourseMenu();

            Screen.Tap("#mailingMenu");
            AppHost.Pump();
            Screen.Tap("Mailing_Settings".TryTranslate());
            AppHost.Pump();

            // Opening the settings closes the popup, and the fields start with the mailing's
            // values, delay shown as "24".
            Assert.Null(Host.TopPopup);
            Assert.IsType<MailingSettingsPage>(Host.CurrentPage);
            Assert.Equal("Birthday", ((Entry)Screen.Find("#title")).Text);
            Assert.Equal("24", ((Entry)Screen.Find("#delay")).Text);
            Screen.Type("#title", "Birthday greetings");
            Screen.Type("#delay", "48");
            Screen.Tap("#save");
            AppHost.Pump();

            Assert.IsType<MailingPage>(Host.CurrentPage);
            Assert.True(Screen.Contains("Birthday greetings"), Screen.Print());
            var mailing = Assert.Single(Mailings());
            Assert.Equal(("Birthday greetings", "Congratulations", 48, 0), (mailing.Title, mailing.Topic, mailing.Delay, mailing.Status));
        }

        [Fact]
        public void DeletingAMailingAsksFirst()
        {
            SetMailings(Birthday());
            OpenMailingsFromCourseMenu();

            Screen.Tap("#mailingMenu");
            AppHost.Pump();
            Screen.Tap("Mailing_DeleteMailing".TryTranslate());
            AppHost.Pump();
            // The first delete opens a confirmation above the mailing popup; Cancel keeps the
            // mailing and returns to that popup.
            Assert.IsType<ConfirmPopup>(Host.TopPopup);
            Screen.Tap("CourseDetails_Cancel".TryTranslate());
            AppHost.Pump();
            Assert.Single(Mailings());
            Assert.IsType<MailingPopup>(Host.TopPopup);

            // The same caption is tapped twice: first in the mailing popup, then on the
            // confirmation's button.
            Screen.Tap("Mailing_DeleteMailing".TryTranslate());
            AppHost.Pump();
            Screen.Tap("Mailing_DeleteMailing".TryTranslate());
            AppHost.Pump();

            Assert.Empty(Mailings());
            // After the delete both popups are gone and the page shows the empty label.
            Assert.Null(Host.TopPopup);
            Assert.False(Screen.Contains("Birthday"), Screen.Print());
            Assert.True(Screen.Contains("Notifications_Empty".TryTranslate()));
        }

        [Fact]
        public void EmptyTitleIsRefusedWithTheServersError()
        {
            SetMailings();
            OpenMailingsFromCourseMenu();
            Screen.Tap("Mailing_Mailing".TryTranslate());
            AppHost.Pump();

            // Saving with nothing typed keeps the settings page open, shows the server's
            // EmptyTitle text and creates nothing.
            Screen.Tap("#save");
            AppHost.Pump();

            Assert.IsType<MailingSettingsPage>(Host.CurrentPage);
            Assert.True(Screen.Contains(Messages.EmptyTitle), Screen.Print());
            Assert.Empty(Mailings());
        }

        [Fact]
        public void DelayThatIsNotANumberIsRefusedBeforeAnyCall()
        {
            SetMailings();
            OpenMailingsFromCourseMenu();
            Screen.Tap("Mailing_Mailing".TryTranslate());
            AppHost.Pump();

            Screen.Type("#title", "Soon");
            // A delay that is not a number is refused with the app's own translated message, and
            // no mailing reaches the server's list.
            Screen.Type("#delay", "tomorrow");
            Screen.Tap("#save");
            AppHost.Pump();

            Assert.True(Screen.Contains("MailingSettings_WrongNumber".TryTranslate()), Screen.Print());
            Assert.Empty(Mailings());
        }

        [Fact]
        public void StudentCannotSeeACoursesMailings()
        {
            SetMailings(Birthday());
            AppHost.StartWithServer(("accessToken", AppHost.TokenOf(Student)));

            // The student opens the mailing page by route; the server's NoMailingAccess text
            // shows, with no cards and no more-menu icon.
            Shell.Current.GoToAsync($"{Routes.MAILING_PAGE}?course_id={CourseId}");
            AppHost.Pump();

            Assert.True(Screen.Contains(Messages.NoMailingAccess), Screen.Print());
            Assert.False(Screen.Contains("Birthday"));
            Assert.False(Screen.Contains("more_vertical_large_icon"));
        }
    }
}
