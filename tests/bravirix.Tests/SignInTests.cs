/*
 * Signs users in through the login screen of an app started with AppHost.StartWithServer, then
 * checks the results in Settings, in the UserManager stream, on screen and in the server state.
 * The SignIn and SignOut helpers drive the UI by field id or translated label and call
 * AppHost.Pump after taps. Some tests chain two sessions, so the second sign-in shows what the
 * first one leaves behind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using bravirix.Common.Helpers;
using bravirix.Common.Managers;
using bravirix.Models.RestResponse;
using Splat;
using bravirix.ViewModels.PagesViewModels;
using bravirix.Views;
using Xamarin.Forms;
using Plugin.FirebasePushNotification;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace bravirix.Tests
{
    public class SignInTests
    {
        /// <summary>
        /// Fills both fields by id and taps sign-in, with a single Pump at the end, after all three
        /// inputs are in place.
        /// </summary>
        private static void SignIn(string login, string password)
        {
            Screen.Type("#login", login);
            Screen.Type("#password", password);
            Screen.Tap("#signin");
            AppHost.Pump();
        }

        [Fact]
        public void SignInWithPhoneStoresTheToken()
        {
            AppHost.StartWithServer();
            User user = null;
            Locator.Current.GetService<UserManager>().UserObservable.Subscribe(u => user = u);

            SignIn("89161234567", "teacher123");

            Assert.False(string.IsNullOrEmpty(Settings.AccessToken));
            Assert.Equal("ru", user?.Language);
            // The issued token must be one the server holds in Tokens, and that collection is read
            // only while holding ServerState.Sync.
            lock (AppHost.ServerState.Sync)
            {
                Assert.Contains(Settings.AccessToken, AppHost.ServerState.Tokens.Keys);
            }
        }

        /// <summary>
        /// Labels come from TryTranslate, so the taps match the UI in its current language; the
        /// third tap confirms the logout.
        /// </summary>
        private static void SignOut()
        {
            Screen.Tap("Profile_YourProfile".TryTranslate());
            AppHost.Pump();
            Screen.Tap("Profile_Logout".TryTranslate());
            AppHost.Pump();
            Screen.Tap("Profile_Yes".TryTranslate());
            AppHost.Pump();
        }

        [Fact]
        public void TheNextUserStartsOnTheFirstPageWithNoPushRouteLeft()
        {
            AppHost.StartWithServer();
            SignIn("89161234567", "teacher123");
            // A "mailing" push for course_id 3 opens a route that the teacher follows into the
            // dialog list of "Free sketching".
            CrossFirebasePushNotification.Current.RaiseNotificationOpened(new Dictionary<string, object> { ["type"] = "mailing", ["course_id"] = "3" });
            AppHost.Pump();
            Screen.Tap("Free sketching");
            AppHost.Pump();
            Assert.IsType<ListOfDialogsPage>(Host.CurrentPage);

            SignOut();
            // The teacher's phone starts with 8 and the student's with +7, and both formats sign
            // in.
            SignIn("+79167654321", "student123");

            // The student must land on CoursesStartPage with RouteAvailable false, so the
            // teacher's push route is not replayed for the next user.
            Assert.Equal("//CoursesStartPage", Shell.Current.CurrentState.Location.OriginalString);
            Assert.IsType<CoursesStartPage>(Host.CurrentPage);
            Assert.False(App.CurrentPushData.RouteAvailable);
        }

        [Fact]
        public void TheSavedDesignAndLanguageComeBackAtTheNextSignIn()
        {
            AppHost.StartWithServer();
            SignIn("89161234567", "teacher123");
            Screen.Tap("Profile_YourProfile".TryTranslate());
            AppHost.Pump();
            Screen.Tap("Profile_DesignSettings".TryTranslate());
            AppHost.Pump();
            Screen.Tap("ProfileDesign_Dark".TryTranslate());
            Screen.Tap("Common_Save".TryTranslate());
            AppHost.Pump();
            Screen.Back();
            AppHost.Pump();

            SignOut();
            var resources = Xamarin.Forms.Application.Current.Resources;
            // Right after sign-out the stored theme reads "light"; the dark choice comes back only
            // with the next sign-in, together with the dark colours and the ru language.
            Assert.Equal("light", Settings.CurrentUserDesignTheme);
            SignIn("89161234567", "teacher123");

            Assert.Equal("dark", Settings.CurrentUserDesignTheme);
            Assert.Equal(resources["DefaultDarkFirstColor"], resources["FirstColor"]);
            Assert.Equal("ru", Settings.Language);
            // Screen.Print is the failure message, so a failed check shows the text on screen.
            Assert.True(Screen.Contains("Ваш профиль"), Screen.Print());
        }

        [Fact]
        public void WrongPasswordShowsTheServersError()
        {
            AppHost.StartWithServer();

            SignIn("teacher@example.com", "wrong");

            // A failed sign-in leaves the token as an empty string, and the message shown is the
            // one the server returned.
            Assert.Equal("", Settings.AccessToken);
            Assert.True(Screen.Contains("Неверный логин или пароль"), Screen.Print());
        }

        [Fact]
        public void EmptyFieldIsRefusedBeforeAnyCall()
        {
            AppHost.StartWithServer();
            var viewModel = (LoginPageViewModel)Host.CurrentPage.BindingContext;

            // Only the password is filled, so the login field stays empty.
            Screen.Type("#password", "teacher123");
            Screen.Tap("#signin");
            AppHost.Pump();

            Assert.Equal("", Settings.AccessToken);
            // The login is marked invalid while Errors stays empty, which shows the request was
            // refused in the view model with no server error to show.
            Assert.False(viewModel.PhoneOrEmail.IsValid);
            Assert.Empty(viewModel.Errors);
        }

        [Fact]
        public void NewPushTokenReachesTheServer()
        {
            AppHost.StartWithServer();
            SignIn("+79167654321", "student123");

            // The refreshed token is stored on the server with an "Android:" prefix, on the record
            // found by email, even though the student signed in by phone.
            CrossFirebasePushNotification.Current.RaiseTokenRefresh("push-7");
            AppHost.Pump();

            lock (AppHost.ServerState.Sync)
            {
                Assert.Equal("Android:push-7", AppHost.ServerState.Users.Single(u => u.Email == "student@example.com").PushToken);
            }
        }
    }
}
