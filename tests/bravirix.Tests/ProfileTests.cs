/*
 * Drives the profile and design screens end to end. Most tests add a user record under the server
 * state's lock, have the server issue it a token, start the app with that token and open the
 * profile tab, then tap and type through screens while pumping the UI loop. Results are checked on
 * screen, in Settings, and on the user record, which is read through Read so each access holds the
 * server state's lock. Restart boots the app again to check what persists across launches.
 * PickablePhoto writes a temporary PNG that the media picker is queued to return.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reactive.Linq;
using System.Threading.Tasks;
using bravirix.Common.Helpers;
using bravirix.Droid;
using bravirix.Models.RestResponse;
using bravirix.ViewModels.PagesViewModels;
using bravirix.Views;
using Server;
using SkiaSharp;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace bravirix.Tests
{
    /// <summary>
    /// Jobs P1 (profile) and P2 (design). Each test signs in a user of its own, added to the
    /// server stand-in's state, so the seed's users stay as they are for the other tests.
    /// </summary>
    public class ProfileTests
    {
        private static UserRecord AddUser()
        {
            lock (AppHost.ServerState.Sync)
            {
                var users = AppHost.ServerState.Users;
                // The id is ServerState.NextId over the existing users, plus 100. Phone and email
                // are derived from it so each user gets its own; for the phone, the D7 format pads
                // the id to seven digits, so 105 becomes 0000105 after the fixed prefix. Holding
                // the lock keeps the id choice and the Add together.
                var id = ServerState.NextId(users, u => u.Id) + 100;
                var user = new UserRecord
                {
                    Id = id,
                    Name = "Olga Student",
                    Phone = $"+7926{id:D7}",
                    Email = $"olga{id}@example.com",
                    Password = "olga123",
                    Sex = 2,
                    Language = "ru"
                };
                users.Add(user);
                return user;
            }
        }

        /// <summary>
        /// Starts the app signed in with a token the server issued, and opens the profile tab.
        /// </summary>
        private static UserRecord OpenProfile(UserRecord user = null)
        {
            // Without an argument, a new user is added first. The token is issued under the lock,
            // and the profile tab is then tapped by its label in the user's ru language.
            user = user ?? AddUser();
            string token;
            lock (AppHost.ServerState.Sync)
            {
                token = AppHost.ServerState.IssueToken(user);
            }

            AppHost.StartWithServer(("accessToken", token));
            Screen.Tap("Ваш профиль");
            AppHost.Pump();
            return user;
        }

        /// <summary>
        /// The app's start again, on the same device (its preferences kept).
        /// </summary>
        private static void Restart()
        {
            // Calls PerformCreate with no saved state on a new MainActivity, so the app boots
            // again. Nothing here resets Settings.
            new MainActivity().PerformCreate(null);
            AppHost.Pump();
        }

        /// <summary>
        /// Runs read under ServerState.Sync, so reads of server-held records take the same lock as
        /// the writes in these tests.
        /// </summary>
        private static T Read<T>(Func<T> read)
        {
            lock (AppHost.ServerState.Sync)
            {
                return read();
            }
        }

        /// <summary>
        /// Writes a 120×80 single-colour PNG, encoded at quality 100, to a unique temp path.
        /// Because the image is wider than it is tall, the upload test can check that the editor
        /// produced a square.
        /// </summary>
        private static string PickablePhoto()
        {
            var path = Path.Combine(Path.GetTempPath(), $"profile-photo-{Guid.NewGuid():N}.png");
            using (var bitmap = new SKBitmap(120, 80))
            {
                bitmap.Erase(SKColors.CornflowerBlue);
                using (var data = bitmap.Encode(SKEncodedImageFormat.Png, 100))
                using (var file = File.OpenWrite(path))
                {
                    data.SaveTo(file);
                }
            }
            return path;
        }

        [Fact]
        public void EditedNameIsSavedAndShownAfterRestart()
        {
            var user = OpenProfile();

            // After saving, the new name must be on the server record. After a restart and
            // reopening the tab, it must also be in the view model.
            Screen.Type("Имя", "Olga Petrova");
            Screen.Tap("Сохранить");
            AppHost.Pump();

            Assert.True(Screen.Contains("Успешно сохранено"), Screen.Print());
            Assert.Equal("Olga Petrova", Read(() => user.Name));

            Restart();
            Screen.Tap("Ваш профиль");
            AppHost.Pump();
            Assert.Equal("Olga Petrova", ((ProfilePageViewModel)Host.CurrentPage.BindingContext).Name.Value);
        }

        [Fact]
        public void EmptyNameIsRefusedBeforeAnyCall()
        {
            var user = OpenProfile();
            var viewModel = (ProfilePageViewModel)Host.CurrentPage.BindingContext;

            // The empty name only marks Name invalid. No server error appears and the record keeps
            // its original name.
            Screen.Type("Имя", "");
            Screen.Tap("Сохранить");
            AppHost.Pump();

            Assert.False(viewModel.Name.IsValid);
            Assert.Empty(viewModel.Errors);
            Assert.Equal("Olga Student", Read(() => user.Name));
        }

        [Fact]
        public void BirthDateSexAndPasswordAreSaved()
        {
            var user = OpenProfile();

            // The date field opens a date dialog. Picking a date closes it and shows the date as
            // dd.MM.yyyy.
            Screen.Tap("Дата рождения");
            AppHost.Pump();
            Assert.Equal("date", Screen.Dialog?.Kind);
            Screen.PickDate(new DateTime(1990, 5, 17));
            AppHost.Pump();
            Assert.Null(Screen.Dialog);
            Assert.True(Screen.Contains("17.05.1990"), Screen.Print());

            Screen.Tap("Пол");
            AppHost.Pump();
            Screen.Tap("Мужской");
            AppHost.Pump();

            Screen.Type("Пароль", "secret77");
            Screen.Tap("Сохранить");
            AppHost.Pump();

            // The server stores the birth date as Unix seconds for midnight UTC of that day. Sex
            // becomes 1, the option tapped here, in place of the 2 set by AddUser.
            Assert.Equal(new DateTimeOffset(1990, 5, 17, 0, 0, 0, TimeSpan.Zero).ToUnixTimeSeconds(), Read(() => user.BirthDate));
            Assert.Equal(1, Read(() => user.Sex));
            Assert.Equal("secret77", Read(() => user.Password));
        }

        [Fact]
        public void ShortPasswordShowsTheServersError()
        {
            var user = OpenProfile();

            // A 3-character password is rejected by the server, and its message is shown. The
            // stored password stays the one AddUser set.
            Screen.Type("Пароль", "123");
            Screen.Tap("Сохранить");
            AppHost.Pump();

            Assert.True(Screen.Contains("Пароль должен быть не короче 6 символов"), Screen.Print());
            Assert.Equal("olga123", Read(() => user.Password));
        }

        [Fact]
        public void PasswordIsShownAndHidden()
        {
            OpenProfile();
            // The password Entry is found as the only Entry among the label's siblings. Each icon
            // tap flips IsPassword, and the icon's name changes with the state.
            var entry = (Entry)Screen.Find("Пароль").Parent.LogicalChildren.OfType<Entry>().Single();
            Assert.True(entry.IsPassword);

            Screen.Tap("password_hide_icon.png");
            AppHost.Pump();
            Assert.False(entry.IsPassword);

            Screen.Tap("password_show_icon.png");
            AppHost.Pump();
            Assert.True(entry.IsPassword);
        }

        [Fact]
        public void EmailChangesWithTheCodeSent()
        {
            var user = OpenProfile();

            // Changing the email takes two steps in the same EntryPopup: first the new address,
            // then the code the server keeps for this user in LoginChanges, read here straight
            // from its state.
            Screen.Tap("Эл. почта");
            AppHost.Pump();
            Assert.IsType<EntryPopup>(Host.TopPopup);
            Screen.Type("#popupentry", "olga.new@example.com");
            Screen.Tap("#popupok");
            AppHost.Pump();

            var code = Read(() => AppHost.ServerState.LoginChanges[user.Id].Code);
            Assert.True(Screen.Contains("Введите отправленный вам код"), Screen.Print());
            Screen.Type("#popupentry", code);
            Screen.Tap("#popupok");
            AppHost.Pump();

            Assert.Equal("olga.new@example.com", Read(() => user.Email));
            Assert.True(Screen.Contains("olga.new@example.com"), Screen.Print());
        }

        [Fact]
        public void PhoneChangeRefusesAWrongCode()
        {
            var user = OpenProfile();
            var phone = user.Phone;

            Screen.Tap("Телефон");
            AppHost.Pump();
            Screen.Type("#popupentry", "89250001122");
            Screen.Tap("#popupok");
            AppHost.Pump();

            var code = Read(() => AppHost.ServerState.LoginChanges[user.Id].Code);
            // Enters a code that is sure to differ from the real one, so the change is refused and
            // the phone number stays the same.
            Screen.Type("#popupentry", code == "1111" ? "2222" : "1111");
            Screen.Tap("#popupok");
            AppHost.Pump();

            Assert.True(Screen.Contains("Неверный код"), Screen.Print());
            Assert.Equal(phone, Read(() => user.Phone));
        }

        [Fact]
        public void PhotoIsPickedCroppedUploadedAndDeleted()
        {
            var user = OpenProfile();
            // Queues the temp PNG as the next picked file. Saving in the photo editor uploads it,
            // and the test waits until the profile view model has a Photo.
            EssentialsHost.Queue(PickablePhoto());

            Screen.Tap("Загрузить фото");
            AppHost.PumpUntil(() => Host.CurrentPage is PhotoEditorCoursesPage);
            Assert.IsType<PhotoEditorCoursesPage>(Host.CurrentPage);
            Screen.Tap("Сохранить");
            AppHost.PumpUntil(() => (Host.CurrentPage.BindingContext as ProfilePageViewModel)?.Photo != null);

            var photo = Read(() => user.Photo);
            Assert.NotNull(photo);
            Assert.IsType<ProfilePage>(Host.CurrentPage);
            Assert.True(Screen.Contains("Изменить фото"), Screen.Print());
            // Downloads the uploaded photo from its URL and checks that it is square, although the
            // source image was 120×80.
            using (var client = new HttpClient())
            {
                var bytes = client.GetByteArrayAsync(photo).GetAwaiter().GetResult();
                using (var bitmap = SKBitmap.Decode(bytes))
                {
                    Assert.Equal(bitmap.Width, bitmap.Height);
                }
            }

            // Deleting goes through the change-photo menu. Afterwards the record's Photo is null
            // and the upload label shows again.
            Screen.Tap("Изменить фото");
            AppHost.Pump();
            Screen.Tap("Удалить фото");
            AppHost.PumpUntil(() => ((ProfilePageViewModel)Host.CurrentPage.BindingContext).Photo == null);

            Assert.Null(Read(() => user.Photo));
            Assert.True(Screen.Contains("Загрузить фото"), Screen.Print());
        }

        [Fact]
        public void LanguageSwitchesToEnglish()
        {
            var user = OpenProfile();

            // Switching to EN updates the local Settings, the user's record on the server, and the
            // visible texts.
            Screen.Tap("EN");
            AppHost.Pump();

            Assert.Equal("en", Settings.Language);
            Assert.Equal("en", Read(() => user.Language));
            Assert.True(Screen.Contains("Your profile"), Screen.Print());
        }

        [Fact]
        public void LogoutEndsTheSessionAndShowsTheLoginPage()
        {
            OpenProfile();
            // The token is kept so the test can check that logout removed it from the server's
            // token table, not only from Settings.
            var token = Settings.AccessToken;

            Screen.Tap("Выйти");
            AppHost.Pump();
            Screen.Tap("Да");
            AppHost.Pump();

            Assert.Equal("", Settings.AccessToken);
            Assert.Equal("//LoginPage", Shell.Current.CurrentState.Location.OriginalString);
            Assert.False(Read(() => AppHost.ServerState.Tokens.ContainsKey(token)));
        }

        [Fact]
        public void DeletedAccountIsGoneAndSignedOut()
        {
            var user = OpenProfile();

            // After confirmation, the account's record is removed from the server's users, and the
            // app signs out to the login route.
            Screen.Tap("Удалить аккаунт");
            AppHost.Pump();
            Screen.Tap("Да");
            AppHost.Pump();

            Assert.Equal("", Settings.AccessToken);
            Assert.Equal("//LoginPage", Shell.Current.CurrentState.Location.OriginalString);
            Assert.DoesNotContain(user, Read(() => AppHost.ServerState.Users.ToList()));
        }

        [Fact]
        public void LogoLeadsToTheCourseStartPage()
        {
            OpenProfile();

            Screen.Tap("#logo");
            AppHost.Pump();

            Assert.Equal("//CoursesStartPage", Shell.Current.CurrentState.Location.OriginalString);
        }

        [Fact]
        public void DarkThemeIsSavedAndSurvivesARestart()
        {
            var user = OpenProfile();
            var resources = Application.Current.Resources;

            Screen.Tap("Настройки оформления");
            AppHost.Pump();
            Assert.IsType<ProfileDesignPage>(Host.CurrentPage);
            // Saving the dark theme writes dark to Settings and to the user's Design. Each of the
            // eight colour slot resources then equals its DefaultDark counterpart.
            Screen.Tap("Тёмная");
            Screen.Tap("Сохранить");
            AppHost.Pump();

            Assert.Equal("dark", Settings.CurrentUserDesignTheme);
            Assert.Equal("dark", Read(() => (string)user.Design["Theme"]));
            foreach (var slot in new[] { "First", "Second", "Third", "Fourth", "Fifth", "Sixth", "Seventh", "Eighth" })
            {
                Assert.Equal(resources[$"DefaultDark{slot}Color"], resources[$"{slot}Color"]);
            }

            Restart();
            // Resources are read again after the restart, and the first and eighth slots still
            // hold the dark values.
            resources = Application.Current.Resources;
            Assert.Equal(resources["DefaultDarkFirstColor"], resources["FirstColor"]);
            Assert.Equal(resources["DefaultDarkEighthColor"], resources["EighthColor"]);
        }

        [Fact]
        public void CustomColoursArePickedSavedAndApplied()
        {
            OpenProfile();
            Screen.Tap("Настройки оформления");
            AppHost.Pump();

            Screen.Tap("Своя");
            AppHost.Pump();
            Assert.IsType<ProfileCustomDesignPage>(Host.CurrentPage);
            // Tapping a colour by its hex code opens SetColorPage, and saving replaces that entry
            // in the list. #savecolors returns to the design page, marked custom. The final save
            // applies the new first colour, and the untouched eighth colour is #FFC632.
            Screen.Tap("D9E3E3");
            AppHost.Pump();
            Assert.IsType<SetColorPage>(Host.TopPopup);
            Screen.Type("#colorhex", "#123456");
            Screen.Tap("#colorsave");
            AppHost.Pump();
            Assert.True(Screen.Contains("123456"), Screen.Print());

            Screen.Tap("#savecolors");
            AppHost.Pump();
            Assert.IsType<ProfileDesignPage>(Host.CurrentPage);
            Assert.True(((ProfileDesignPageViewModel)Host.CurrentPage.BindingContext).IsCustomUserDesignTheme);
            Screen.Tap("Сохранить");
            AppHost.Pump();

            Assert.Equal("custom", Settings.CurrentUserDesignTheme);
            Assert.Equal(Color.FromHex("#123456"), Application.Current.Resources["FirstColor"]);
            Assert.Equal(Color.FromHex("#FFC632"), Application.Current.Resources["EighthColor"]);
        }

        [Fact]
        public void ResetBringsBackTheDefaultColours()
        {
            OpenProfile();
            Screen.Tap("Настройки оформления");
            AppHost.Pump();
            Screen.Tap("Своя");
            AppHost.Pump();
            // Changes the fifth colour (index 4, A9A9A8 before the change). Resetting and
            // confirming brings that value back and removes the changed one from the screen.
            Screen.Tap("A9A9A8");
            AppHost.Pump();
            Screen.Type("#colorhex", "#ABCDEF");
            Screen.Tap("#colorsave");
            AppHost.Pump();

            Screen.Tap("#resetcolors");
            AppHost.Pump();
            Screen.Tap("Да");
            AppHost.Pump();

            var viewModel = (ProfileCustomDesignPageViewModel)Host.CurrentPage.BindingContext;
            Assert.Equal("#A9A9A8", viewModel.ColorCodeList[4].ColorCode);
            Assert.False(Screen.Contains("ABCDEF"), Screen.Print());
        }

        [Fact]
        public void CustomDesignNeedsExactlyEightColours()
        {
            // No page is shown here. A design with only seven colours does not replace the list,
            // so the first colour stays #D9E3E3.
            AppHost.Start();
            var saved = false;
            var design = new UserDesignModel { CustomDesign = Enumerable.Range(1, 7).ToDictionary(i => $"color{i}", i => "#111111") };
            var viewModel = new ProfileCustomDesignPageViewModel { ActionOnSave = () => saved = true };

            viewModel.UserDesign = design;
            Assert.Equal("#D9E3E3", viewModel.ColorCodeList[0].ColorCode);

            // With the list trimmed to seven entries, saving never calls ActionOnSave and leaves
            // the design's seven entries as they were.
            viewModel.ColorCodeList = viewModel.ColorCodeList.Take(7).ToList();
            viewModel.SaveCommand.Execute().Subscribe();
            AppHost.Pump();

            Assert.False(saved);
            Assert.Equal(7, design.CustomDesign.Count);
        }
    }
}
