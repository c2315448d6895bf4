using System;
using System.Linq;
using bravirix.Common.Helpers;
using bravirix.Common.Managers;
using bravirix.Models.RestResponse;
using Splat;
using bravirix.ViewModels.PagesViewModels;
using Plugin.FirebasePushNotification;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace bravirix.Tests
{
    public class SignInTests
    {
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
            lock (AppHost.ServerState.Sync)
            {
                Assert.Contains(Settings.AccessToken, AppHost.ServerState.Tokens.Keys);
            }
        }

        [Fact]
        public void WrongPasswordShowsTheServersError()
        {
            AppHost.StartWithServer();

            SignIn("teacher@example.com", "wrong");

            Assert.Equal("", Settings.AccessToken);
            Assert.True(Screen.Contains("Неверный логин или пароль"), Screen.Print());
        }

        [Fact]
        public void EmptyFieldIsRefusedBeforeAnyCall()
        {
            AppHost.StartWithServer();
            var viewModel = (LoginPageViewModel)Host.CurrentPage.BindingContext;

            Screen.Type("#password", "teacher123");
            Screen.Tap("#signin");
            AppHost.Pump();

            Assert.Equal("", Settings.AccessToken);
            Assert.False(viewModel.PhoneOrEmail.IsValid);
            Assert.Empty(viewModel.Errors);
        }

        [Fact]
        public void NewPushTokenReachesTheServer()
        {
            AppHost.StartWithServer();
            SignIn("+79167654321", "student123");

            CrossFirebasePushNotification.Current.RaiseTokenRefresh("push-7");
            AppHost.Pump();

            lock (AppHost.ServerState.Sync)
            {
                Assert.Equal("Android:push-7", AppHost.ServerState.Users.Single(u => u.Email == "student@example.com").PushToken);
            }
        }
    }
}
