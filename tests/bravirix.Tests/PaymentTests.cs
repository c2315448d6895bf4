/*
 * Drives the app end to end through course and lesson payment and through a course's finance page.
 * Most tests start the app with a token for the teacher or student account, tap through screens
 * with Screen, and pump the UI loop until the expected page, popup or view-model state appears.
 * Assertions check both the UI (popup or page, texts shown) and the server's state, which is read
 * inside a lock on its Sync object. Payment links are fetched over HTTP to check that the billing
 * page still reports the unpaid state. Tests that switch to the tablet idiom restore the phone
 * idiom in finally, so later tests see the phone layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using bravirix.Common.Enums;
using bravirix.Common.Helpers;
using bravirix.Models.RestResponse;
using bravirix.ViewModels;
using bravirix.ViewModels.ItemsViewModels.FinancialInfo;
using bravirix.ViewModels.PagesViewModels;
using bravirix.Views;
using Plugin.FirebasePushNotification;
using Server;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace bravirix.Tests
{
    /// <summary>
    /// Paying for a course or a lesson (F1) and a course's finances (F2).
    /// </summary>
    public class PaymentTests
    {
        /// <summary>
        /// Accounts the tests sign in as. AppHost.TokenOf turns each one into an access token, and
        /// AppHost.UserId turns it into its server id.
        /// </summary>
        private const string Teacher = "teacher@example.com";
        private const string Student = "student@example.com";

        /// <summary>
        /// Starts the app signed in as the given account, then navigates the shell to route, which
        /// may carry query parameters such as course_id. The Pump lets the navigation task run, so
        /// a faulted navigation fails here rather than as a later wrong-page assertion.
        /// </summary>
        private static void StartAndOpen(string email, string route)
        {
            AppHost.StartWithServer(("accessToken", AppHost.TokenOf(email)));
            var navigation = Shell.Current.GoToAsync(route);
            AppHost.Pump();
            Assert.Null(navigation.Exception);
        }

        /// <summary>
        /// Pumps once after the tap so its handlers run before the next step. Steps that wait on a
        /// server reply use PumpUntil instead.
        /// </summary>
        private static void Tap(string textOrId)
        {
            Screen.Tap(textOrId);
            AppHost.Pump();
        }

        /// <summary>
        /// Blocks on the download so a test can read, synchronously, what a payment link serves.
        /// </summary>
        private static string Fetch(string url)
        {
            using (var client = new HttpClient())
            {
                return client.GetStringAsync(url).GetAwaiter().GetResult();
            }
        }

        [Fact]
        public void PayingForACourseOpensThePaymentPageAndTheCourseStaysUnpaid()
        {
            AppHost.StartWithServer(("accessToken", AppHost.TokenOf(Student)));

            // Tapping an unpaid course card opens the payment popup, which shows the price 500.
            Tap("Watercolour course");
            var popup = Assert.IsType<CoursePaymentPopup>(Host.TopPopup);
            Assert.True(Screen.Contains("500"), Screen.Print());

            // Pay closes the popup and shows the web page. Its Source must lie under the server's
            // /billing/ path, and fetching it still shows the unpaid marker because nothing
            // completes the payment.
            Tap("#pay");
            AppHost.PumpUntil(() => Host.CurrentPage is WebViewForPayment);
            Assert.Null(Host.TopPopup);
            var web = Assert.IsType<WebViewForPayment>(Host.CurrentPage);
            var link = web.ViewModel.Source;
            Assert.StartsWith(AppHost.Server.BaseAddress() + "/billing/", link);
            Assert.Contains(PaymentEndpoints.Unpaid, Fetch(link));

            // After going back, the test waits for the start page to reload. CoursesCollection
            // holds groups, and the course is looked up in the first one. It is still not Paid, so
            // tapping it reopens the popup.
            Tap("#back");
            AppHost.PumpUntil(() => Host.CurrentPage is CoursesStartPage);
            var start = (CoursesStartPageViewModel)Host.CurrentPage.BindingContext;
            AppHost.PumpUntil(() => start.CoursesCollection.Count > 0);
            Assert.False(start.CoursesCollection[0].Single(c => c.Title == "Watercolour course").Paid);
            Tap("Watercolour course");
            Assert.IsType<CoursePaymentPopup>(Host.TopPopup);
        }

        [Fact]
        public void APaidCourseOpensTheChatFromItsCard()
        {
            // Course 2 is marked paid for the student before the app starts. Its card then opens
            // the chat page directly, with no payment popup.
            PaymentEndpoints.MarkCoursePaid(AppHost.ServerState, 2, AppHost.UserId(Student));
            AppHost.StartWithServer(("accessToken", AppHost.TokenOf(Student)));

            Tap("Watercolour course");

            Assert.Null(Host.TopPopup);
            Assert.IsType<ListOfMessagesPage>(Host.CurrentPage);
        }

        [Fact]
        public void AnUnpaidCourseInTheMessengerOpensItsPayment()
        {
            AppHost.StartWithServer(("accessToken", AppHost.TokenOf(Student)));
            // The messenger tab is found by its translated title, so the tap follows the current
            // language.
            Tap("Messenger_Title".TryTranslate());
            AppHost.PumpUntil(() => Screen.Contains("Watercolour course"));

            Tap("Watercolour course");

            // A course tapped in the messenger opens the same popup, carrying course id "2" and
            // the single-period price 500.
            var popup = Assert.IsType<CoursePaymentPopup>(Host.TopPopup);
            Assert.Equal("2", popup.ViewModel.CourseId);
            Assert.Equal(500, popup.ViewModel.Price);
        }

        [Fact]
        public void ABuyPushOpensTheCourseFinances()
        {
            AppHost.StartWithServer(("accessToken", AppHost.TokenOf(Teacher)));

            // Simulates opening a push of type buy for course 2. The app must route to the phone
            // finance page, flag it IsPush and load its payment rows, one of which shows the
            // buyer's name.
            CrossFirebasePushNotification.Current.RaiseNotificationOpened(new Dictionary<string, object> { ["type"] = "buy", ["course_id"] = "2" });
            AppHost.PumpUntil(() => Host.CurrentPage is FinancialInfoPageForPhone page0 && page0.ViewModel.PaymentsCollection.Count > 0);

            var page = Assert.IsType<FinancialInfoPageForPhone>(Host.CurrentPage);
            Assert.True(page.ViewModel.IsPush);
            Assert.True(Screen.Contains("Olga"), Screen.Print());
        }

        [Fact]
        public void AnUnavailableLessonOpensTheLessonPayment()
        {
            // Opens course 3 by route, then its Objects section, then a lesson the student cannot
            // open yet.
            StartAndOpen(Student, "CourseDetailsPage?course_id=3");
            Tap("Objects");
            Tap("A cup");

            // A lesson payment fills PageId rather than CourseId, shows the lesson price 100, and
            // hides both the period text and the auto-renewal control.
            var popup = Assert.IsType<CoursePaymentPopup>(Host.TopPopup);
            Assert.Equal("10", popup.ViewModel.PageId);
            Assert.Equal("100", ((Label)Screen.Find("#price")).Text);
            Assert.False(Screen.Contains("Payment_Period".TryTranslate()), Screen.Print());
            Assert.False(Screen.Contains("#autorenewal"), Screen.Print());
            Tap("#pay");
            AppHost.PumpUntil(() => Host.CurrentPage is WebViewForPayment);

            // The web page carries the lesson id. After its unpaid link is fetched, lesson 10 on
            // the server still has no payers; this is read under the state's lock.
            var web = Assert.IsType<WebViewForPayment>(Host.CurrentPage);
            Assert.Equal("10", web.ViewModel.LessonId);
            Assert.Contains(PaymentEndpoints.Unpaid, Fetch(web.ViewModel.Source));
            lock (AppHost.ServerState.Sync)
            {
                Assert.Empty(AppHost.ServerState.Lessons.Single(l => l.Id == 10).PaidBy);
            }
        }

        [Fact]
        public void OnATabletTheCoursePaymentIsAPage()
        {
            // Under the tablet idiom, the course card opens a full CoursePaymentPage instead of a
            // popup. The finally block puts the phone idiom back even if an assertion fails.
            Forms.HostIdiom = TargetIdiom.Tablet;
            try
            {
                AppHost.StartWithServer(("accessToken", AppHost.TokenOf(Student)));
                Tap("Watercolour course");

                var page = Assert.IsType<CoursePaymentPage>(Host.CurrentPage);
                Assert.Null(Host.TopPopup);
                // The first option (Number 1) is selected by default, and the monthly label is
                // shown.
                Assert.Equal(1, page.ViewModel.SelectionOption.Number);
                Assert.True(Screen.Contains("CreateCourse_Payment_Monthly".TryTranslate()), Screen.Print());

                // Turning auto-renewal on is saved on the server, and a toast entry in Host.Log
                // marks the reply. After it, the student's membership in course 2 has
                // SubscriptionState 1.
                Tap("#autorenewal");
                AppHost.PumpUntil(() => Host.Log.Any(l => l.StartsWith("toast:")));
                lock (AppHost.ServerState.Sync)
                {
                    Assert.Equal(1, AppHost.ServerState.Members.Single(m => m.CourseId == 2 && m.UserId == AppHost.UserId(Student)).SubscriptionState);
                }

                Tap("#pay");
                AppHost.PumpUntil(() => Host.CurrentPage is WebViewForPayment);
                Assert.IsType<WebViewForPayment>(Host.CurrentPage);
            }
            finally
            {
                Forms.HostIdiom = TargetIdiom.Phone;
            }
        }

        [Fact]
        public void AutoRenewalIsSavedAndFlippedBackOnFailure()
        {
            AppHost.StartWithServer(("accessToken", AppHost.TokenOf(Student)));
            Tap("Watercolour course");
            var popup = Assert.IsType<CoursePaymentPopup>(Host.TopPopup);

            // The first toggle succeeds: the toast appears and the view model's SubscriptionState
            // becomes true.
            Tap("#autorenewal");
            AppHost.PumpUntil(() => Host.Log.Any(l => l.StartsWith("toast:")));
            Assert.True(popup.ViewModel.SubscriptionState);

            // The student leaves the course: the server refuses, and the switch goes back.
            lock (AppHost.ServerState.Sync)
            {
                AppHost.ServerState.Members.RemoveAll(m => m.CourseId == 2 && m.UserId == AppHost.UserId(Student));
            }
            // This toggle would switch auto-renewal off. The server rejects it with NotMember, so
            // SubscriptionState returns to true instead of staying false.
            Tap("#autorenewal");
            AppHost.PumpUntil(() => popup.ViewModel.Errors.Count > 0);
            Assert.True(popup.ViewModel.SubscriptionState);
            Assert.Contains(PaymentEndpoints.NotMember, popup.ViewModel.Errors);
        }

        [Fact]
        public void ThePopupPriceIsThePeriodPriceTimesTheChosenMultiple()
        {
            AppHost.StartWithServer(("accessToken", AppHost.TokenOf(Student)));
            Tap("Watercolour course");
            var popup = Assert.IsType<CoursePaymentPopup>(Host.TopPopup);
            Assert.Equal(500, popup.ViewModel.Price);

            // Selecting the option numbered 3 multiplies the period price: 500 × 3 = 1500, which
            // appears on screen after a pump.
            popup.ViewModel.SelectionOption = popup.ViewModel.OptionsCollection.Single(o => o.Number == 3);
            AppHost.Pump();
            Assert.Equal(1500, popup.ViewModel.Price);
            Assert.True(Screen.Contains("1500"), Screen.Print());

            Tap("#close");
            Assert.Null(Host.TopPopup);
            // Closing puts the single-period price back, so opening again starts from it.
            Assert.Equal(500, popup.ViewModel.Price);
        }

        [Fact]
        public void TheFinancesShowTheHistoryBalanceAndCard()
        {
            // Because the student's purchase of course 2 exists, the teacher's finance page starts
            // with Balance 500.
            PaymentEndpoints.MarkCoursePaid(AppHost.ServerState, 2, AppHost.UserId(Student));
            StartAndOpen(Teacher, "CourseDetailsPage?course_id=2");

            // #control opens a dialog; answering it with the translated Finances entry leads to
            // the phone finance page.
            Tap("#control");
            Host.Dialog.Answer("CourseDetails_Finances".TryTranslate());
            AppHost.PumpUntil(() => Host.CurrentPage is FinancialInfoPageForPhone page0 && page0.ViewModel.PaymentsCollection.Count > 0);

            var page = Assert.IsType<FinancialInfoPageForPhone>(Host.CurrentPage);
            Assert.Equal(500, page.ViewModel.Balance);
            Assert.True(Screen.Contains("Olga"), Screen.Print());
            Assert.True(Screen.Contains("Finance_Buying_the_course".TryTranslate()), Screen.Print());
            Assert.True(Screen.Contains("Finance_Request_to_withdraw_funds_from_the_course".TryTranslate()), Screen.Print());

            // A withdrawal needs a payout card first.
            Screen.Type("#sum", "200");
            // The course has no payout card yet, so the 200 withdrawal comes back as the NoCard
            // error.
            Tap("#payout");
            AppHost.PumpUntil(() => page.ViewModel.Errors.Count > 0);
            Assert.Contains(PaymentEndpoints.NoCard, page.ViewModel.Errors);

            // Setting a full 16-digit number saves it to course 2 without any button. The test
            // waits until the server's Card field is filled.
            page.ViewModel.CardNumber = "4276123412341234";
            AppHost.PumpUntil(() => AppHost.ServerState.Courses.Single(c => c.Id == 2).Card != null);
            Assert.Equal("4276123412341234", AppHost.ServerState.Courses.Single(c => c.Id == 2).Card);

            // Retrying the 200 payout leaves a balance of 500 − 200 = 300. The newest row, at
            // index 0, is the withdrawal, with Price −200 and Negative set.
            Screen.Type("#sum", "200");
            Tap("#payout");
            AppHost.PumpUntil(() => page.ViewModel.Balance == 300);
            Assert.Equal(300, page.ViewModel.Balance);
            Assert.Equal(-200, page.ViewModel.PaymentsCollection[0].Price);
            Assert.True(page.ViewModel.PaymentsCollection[0].Negative);
        }

        [Fact]
        public void OnATabletTheFinancesOpenTheirTabletPage()
        {
            Forms.HostIdiom = TargetIdiom.Tablet;
            try
            {
                // The same navigation under the tablet idiom lands on FinancialInfoPageForTablet,
                // which shows the same rows and the payout control.
                StartAndOpen(Teacher, "CourseDetailsPage?course_id=2");
                Tap("#control");
                Host.Dialog.Answer("CourseDetails_Finances".TryTranslate());
                AppHost.PumpUntil(() => Host.CurrentPage is FinancialInfoPageForTablet page0 && page0.ViewModel.PaymentsCollection.Count > 0);

                Assert.IsType<FinancialInfoPageForTablet>(Host.CurrentPage);
                Assert.True(Screen.Contains("Olga"), Screen.Print());
                Assert.True(Screen.Contains("Finance_Buying_the_course".TryTranslate()), Screen.Print());
                Assert.True(Screen.Contains("#payout"), Screen.Print());
            }
            finally
            {
                Forms.HostIdiom = TargetIdiom.Phone;
            }
        }

        [Fact]
        public void TopUpLeadsToThePaymentPageAndLeavesTheBalance()
        {
            // The ispush=1 query parameter in the route surfaces on the view model as IsPush.
            StartAndOpen(Teacher, "FinancialInfoPageForPhone?course_id=2&ispush=1");
            var page = Assert.IsType<FinancialInfoPageForPhone>(Host.CurrentPage);
            AppHost.PumpUntil(() => page.ViewModel.PaymentsCollection.Count > 0);
            Assert.True(page.ViewModel.IsPush);

            // A top-up of 300 goes through the payment page. Its link stays unpaid, so after going
            // back the balance is still 0.
            Screen.Type("#sum", "300");
            Tap("#topup");
            AppHost.PumpUntil(() => Host.CurrentPage is WebViewForPayment);

            var web = Assert.IsType<WebViewForPayment>(Host.CurrentPage);
            Assert.Contains(PaymentEndpoints.Unpaid, Fetch(web.ViewModel.Source));
            Tap("#back");
            AppHost.PumpUntil(() => Host.CurrentPage is FinancialInfoPageForPhone);
            Assert.Equal(0, page.ViewModel.Balance);
        }

        [Fact]
        public void AStudentCannotSeeACoursesFinances()
        {
            // A student opening the finance route gets the NotFinanceManager error and no rows.
            StartAndOpen(Student, "FinancialInfoPageForPhone?course_id=2");
            var page = Assert.IsType<FinancialInfoPageForPhone>(Host.CurrentPage);
            AppHost.PumpUntil(() => page.ViewModel.Errors.Count > 0);

            Assert.Contains(PaymentEndpoints.NotFinanceManager, page.ViewModel.Errors);
            Assert.Empty(page.ViewModel.PaymentsCollection);
        }

        [Fact]
        public void FinanceRowsAreLabelledByTheirType()
        {
            // The app starts with no signed-in user. The rows are built directly from Payment
            // models, with no server call.
            AppHost.StartWithServer();
            // Label maps a FinanceModel value to the TypeName of a one-row view model. An unknown
            // type such as 99 gives null. Negative is set only for a price below zero, so 0 is not
            // negative.
            string Label(FinanceModel type) => new PaymentItemViewModel(new Payment { TypeOfPayment = (int)type, Price = 1 }).TypeName;

            Assert.Equal("Finance_Buying_the_course".TryTranslate(), Label(FinanceModel.BuyCourse));
            Assert.Equal("Finance_Buying_a_lesson".TryTranslate(), Label(FinanceModel.BuyLesson));
            Assert.Equal("Finance_Top_up_of_the_course_balance".TryTranslate(), Label(FinanceModel.AddSum));
            Assert.Equal("Finance_Withdrawal_of_funds_from_the_course".TryTranslate(), Label(FinanceModel.SubtractSum));
            Assert.Equal("Finance_Request_rejected".TryTranslate(), Label(FinanceModel.SubtractSumRequestCanceled));
            Assert.Null(new PaymentItemViewModel(new Payment { TypeOfPayment = 99 }).TypeName);
            Assert.True(new PaymentItemViewModel(new Payment { Price = -5 }).Negative);
            Assert.False(new PaymentItemViewModel(new Payment { Price = 0 }).Negative);
        }

        [Fact]
        public void TheCardNumberIsTakenOnlyAtSixteenDigits()
        {
            StartAndOpen(Teacher, "FinancialInfoPageForPhone?course_id=2");
            var page = Assert.IsType<FinancialInfoPageForPhone>(Host.CurrentPage);
            AppHost.PumpUntil(() => page.ViewModel.PaymentsCollection.Count > 0);

            // A 15-digit number is not saved: after a pump, course 2 still has no card. The
            // 16-digit number is saved, and its first four digits appear on screen.
            page.ViewModel.CardNumber = "427612341234123";
            AppHost.Pump();
            Assert.Null(AppHost.ServerState.Courses.Single(c => c.Id == 2).Card);

            page.ViewModel.CardNumber = "4276123412341234";
            AppHost.PumpUntil(() => AppHost.ServerState.Courses.Single(c => c.Id == 2).Card != null);
            Assert.Equal("4276123412341234", AppHost.ServerState.Courses.Single(c => c.Id == 2).Card);
            Assert.True(Screen.Contains("4276"), Screen.Print());

            // Tapping the card asks before clearing it for a new number.
            Tap("4276");
            // Tapping the card opens a ConfirmPopup. Confirming with the translated Yes sets
            // CardNumber to empty and removes the digits from the screen.
            Assert.IsType<ConfirmPopup>(Host.TopPopup);
            Tap("Profile_Yes".TryTranslate());
            AppHost.PumpUntil(() => page.ViewModel.CardNumber == string.Empty);
            Assert.Equal(string.Empty, page.ViewModel.CardNumber);
            Assert.False(Screen.Contains("4276"), Screen.Print());

            // A number set by the page's model in place of another shows only its own digits.
            page.ViewModel.CardNumber = "5555666677778888";
            AppHost.Pump();
            page.ViewModel.CardNumber = "6666777788889999";
            AppHost.Pump();
            // After one number replaces another, the printed screen holds the quoted 6666 group
            // and none of the earlier 5555 digits.
            Assert.Contains("\"6666\"", Screen.Print());
            Assert.False(Screen.Contains("5555"), Screen.Print());
        }
    }
}
