/*
 * Shows the session user's fields, fed by UserManager's UserObservable, and asks the server for
 * the profile each time the page appears unless a command is running. The language, login, photo
 * and profile changes each pass the User the server returns to UserManager.UpdateUser rather than
 * setting the fields themselves. Name, birthdate, sex and password are edited on the page and only
 * sent together by SaveProfile. Every command that calls the server feeds the one IsBusy flag. A
 * new photo goes through the photo editor page and comes back as a MessagingCenter message that
 * starts the upload.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using Ascetic.Validations;
using bravirix.Common.Helpers;
using bravirix.Models.RestResponse;
using bravirix.Rest.Api;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Refit;
using Splat;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace bravirix.ViewModels.PagesViewModels
{
    /// <summary>
    /// The signed-in user's profile: shown from the session's user, edited and saved, the phone or
    /// e-mail changed in two steps, the photo, the language, logout and account deletion.
    /// </summary>
    public class ProfilePageViewModel : BasePageViewModel
    {
        private readonly IAccountApi accountApi;

        [Reactive] public string Language { get; set; }

        public ValidatableObject<string> Name { get; } = new ValidatableObject<string>();

        public ValidatableObject<string> Password { get; } = new ValidatableObject<string>();

        [Reactive] public string Phone { get; set; }

        [Reactive] public string Email { get; set; }

        [Reactive] public string Photo { get; set; }

        [Reactive] public DateTime? Birthdate { get; set; }

        [Reactive] public int Sex { get; set; }

        [Reactive] public bool IsPasswordShow { get; set; }

        public Interaction<string, Unit> SuccessInteraction { get; } = new Interaction<string, Unit>();

        public ReactiveCommand<Unit, Unit> SelectLanguageCommand { get; }

        public ReactiveCommand<Unit, Unit> NavigateToMainPageCommand { get; }

        public ReactiveCommand<string, Unit> ChangeLoginCommand { get; }

        public ReactiveCommand<Unit, Unit> ShowPasswordCommand { get; }

        public ReactiveCommand<Unit, Unit> SelectBirthdateCommand { get; }

        public ReactiveCommand<Unit, Unit> SelectSexCommand { get; }

        public ReactiveCommand<Unit, Unit> ChangeImageCommand { get; }

        public ReactiveCommand<byte[], Unit> UploadPhotoCommand { get; }

        public ReactiveCommand<Unit, Unit> SaveProfileCommand { get; }

        public ReactiveCommand<Unit, Unit> NavigateToProfileDesignSettingsPageCommand { get; }

        public ReactiveCommand<Unit, Unit> LogoutCommand { get; }

        public ReactiveCommand<Unit, Unit> DeleteProfileCommand { get; }

        public ProfilePageViewModel()
        {
            accountApi = Locator.Current.GetService<IAccountApi>();
            // SaveProfile checks this rule; the password has none, so it may stay empty.
            Name.Validations.Add(new IsNotNullOrEmptyRule<string>());

            ReloadContentCommand = ReactiveCommand.CreateFromTask<bool>(ReloadContent);
            SelectLanguageCommand = ReactiveCommand.CreateFromTask(SelectLanguage);
            NavigateToMainPageCommand = ReactiveCommand.Create(GoToCourseStartPage);
            ChangeLoginCommand = ReactiveCommand.CreateFromTask<string>(ChangeLogin);
            ShowPasswordCommand = ReactiveCommand.Create(() => { IsPasswordShow = !IsPasswordShow; });
            SelectBirthdateCommand = ReactiveCommand.CreateFromTask(SelectBirthdate);
            SelectSexCommand = ReactiveCommand.CreateFromTask(SelectSex);
            ChangeImageCommand = ReactiveCommand.CreateFromTask(ChangeImage);
            UploadPhotoCommand = ReactiveCommand.CreateFromTask<byte[]>(UploadPhoto);
            SaveProfileCommand = ReactiveCommand.CreateFromTask(SaveProfile);
            NavigateToProfileDesignSettingsPageCommand = ReactiveCommand.CreateFromTask(async () => { await Interactions.Navigate.Handle(Routes.PROFILE_DESIGN_PAGE); });
            LogoutCommand = ReactiveCommand.CreateFromTask(Logout);
            DeleteProfileCommand = ReactiveCommand.CreateFromTask(DeleteProfile);

            // Covers each command that calls the server; the date and sex pickers and the password
            // toggle are left out.
            Observable.Merge(
                    ReloadContentCommand.IsExecuting,
                    SelectLanguageCommand.IsExecuting,
                    ChangeLoginCommand.IsExecuting,
                    ChangeImageCommand.IsExecuting,
                    UploadPhotoCommand.IsExecuting,
                    SaveProfileCommand.IsExecuting,
                    LogoutCommand.IsExecuting,
                    DeleteProfileCommand.IsExecuting)
                .BindTo(this, vm => vm.IsBusy)
                .DisposeWith(SubscriptionDisposables);

            // The fields show the session's user: loaded at sign-in, and again after each change
            // the server confirms.
            _userManager.UserObservable
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(SetUser)
                .DisposeWith(SubscriptionDisposables);

            // Not while a change is on its way (back from the photo editor the upload runs): its
            // answer brings the fresh profile.
            IsAppearingObservable
                .Where(appearing => appearing && !IsBusy)
                .Select(_ => false)
                .InvokeCommand(ReloadContentCommand)
                .DisposeWith(SubscriptionDisposables);

            SetupErrors();
        }

        private void SetUser(User user)
        {
            // Overwrites every field, an unsaved name, birthdate or sex included, whenever the
            // session user changes.
            Name.Value = user.Name;
            Phone = user.Phone;
            Email = user.Email;
            Photo = user.Photo;
            Sex = user.Sex;
            // BirthDate comes as a Unix timestamp; the time of day is dropped so the picker and
            // SaveProfile work on whole days.
            Birthdate = user.BirthDate.HasValue ? user.BirthDate.Value.UnixTimestampToDateTime().Date : (DateTime?)null;
            // The RU/EN switch shows the language the app speaks.
            Language = Settings.Language == "ru" ? "ru" : "en";
        }

        /// <summary>
        /// forceUpdate is unused; on failure the fields keep their last values.
        /// </summary>
        private async Task ReloadContent(bool forceUpdate)
        {
            var response = await RequestApi<User>(() => accountApi.Profile());
            if (response.IsSuccess)
            {
                _userManager.UpdateUser(response.Result);
            }
        }

        private void ShowSuccess()
        {
            SuccessInteraction.Handle("Profile_SavedSuccessfully".TryTranslate()).Subscribe();
        }

        /// <summary>
        /// RU and EN only: each tap switches to the other one.
        /// </summary>
        private async Task SelectLanguage()
        {
            // From ru it goes to en, and from anything else to ru.
            var language = Language == "ru" ? "en" : "ru";
            var response = await RequestApi<User>(() => accountApi.UpdateLanguage(language));
            if (response.IsSuccess)
            {
                // Only after the server accepts: the setting, the UI culture and the switch change
                // together, so a failed call leaves the old language everywhere.
                Settings.Language = language;
                LocalizationResourceManager.Current.CurrentCulture = CultureInfo.GetCultureInfo(language);
                Language = language;
                _userManager.UpdateUser(response.Result);
            }
        }

        /// <summary>
        /// Asks for one line of text in the entry popup; null when cancelled.
        /// </summary>
        private async Task<string> AskText(string titleKey, string value)
        {
            // The popup's view model is only reachable inside the setup callback, so its first
            // close result is captured there as a task and awaited below.
            Task<object> closed = null;
            await Interactions.Popup<EntryPopupViewModel>.Interaction.Handle(vm =>
            {
                vm.Title = titleKey.TryTranslate();
                vm.Value = value;
                vm.Ok = "Common_Ok".TryTranslate();
                vm.Cancel = "Common_Cancel2".TryTranslate();
                closed = vm.CloseCommand.Take(1).ToTask();
            });
            // A result that is not a string, or text that is blank once trimmed, gives null.
            var text = (await closed as string)?.Trim();
            return string.IsNullOrEmpty(text) ? null : text;
        }

        /// <summary>
        /// The new phone or e-mail gets a code from the server; the login changes once that code
        /// comes back.
        /// </summary>
        private async Task ChangeLogin(string kind)
        {
            // Any kind other than phone is taken as e-mail.
            var isPhone = kind == "phone";
            // The entry starts with the current phone or e-mail.
            var login = await AskText(isPhone ? "Profile_NewPhone" : "Profile_NewEmail", isPhone ? Phone : Email);
            if (login == null)
            {
                return;
            }

            // The first pass only asks the server for a code; nothing has changed yet, and a
            // failure ends before the code is asked for.
            var codeSent = await RequestApi<object>(() => accountApi.ChangeLoginPass1(login));
            if (!codeSent.IsSuccess)
            {
                return;
            }

            // Cancelling here abandons the change; the login stays as it was.
            var code = await AskText("Profile_EnterCode", null);
            if (code == null)
            {
                return;
            }

            // The second pass sends the same login with the code; only its answer updates the
            // session user.
            var response = await RequestApi<User>(() => accountApi.ChangeLoginPass2(login, code));
            if (response.IsSuccess)
            {
                _userManager.UpdateUser(response.Result);
                ShowSuccess();
            }
        }

        private async Task SelectBirthdate()
        {
            // Starts at the current birthdate, or today when there is none.
            var result = await Interactions.DatePicker.Handle(new DatePickerArgs(
                "Profile_BirthDate".TryTranslate(),
                Birthdate ?? DateTime.Today,
                "Common_Ok".TryTranslate(),
                "Common_Cancel2".TryTranslate()));
            if (result.Ok)
            {
                // Only kept on the page; SaveProfile sends it.
                Birthdate = result.SelectedDate.Date;
            }
        }

        private async Task SelectSex()
        {
            var male = "Profile_Male".TryTranslate();
            var female = "Profile_Female".TryTranslate();
            var choice = await Interactions.Actions.Handle(new ActionSheetArgs(
                "Profile_YourSex".TryTranslate(),
                new[] { male, female },
                "Common_Cancel2".TryTranslate()));
            // Matched by the translated text: 1 for male, 2 for female, and cancel or any other
            // answer leaves Sex as it was.
            if (choice == male)
            {
                Sex = 1;
            }
            else if (choice == female)
            {
                Sex = 2;
            }
        }

        /// <summary>
        /// With a photo set, the user first chooses between a new one and deleting it. A new photo
        /// is picked, made smaller as JPEG and cut square on the photo editor, which hands it to
        /// UploadPhotoCommand.
        /// </summary>
        private async Task ChangeImage()
        {
            // Without a photo the picker opens directly, with no menu.
            if (!string.IsNullOrEmpty(Photo))
            {
                var upload = "Profile_UploadPhoto".TryTranslate();
                var delete = "Profile_DeletePhoto".TryTranslate();
                var choice = await Interactions.Actions.Handle(new ActionSheetArgs(
                    "Profile_EditPhoto".TryTranslate(),
                    new[] { upload, delete },
                    "Common_Cancel2".TryTranslate()));
                // Deleting takes effect on the server at once, without the editor or SaveProfile.
                if (choice == delete)
                {
                    var deleted = await RequestApi<User>(() => accountApi.DeletePhoto());
                    if (deleted.IsSuccess)
                    {
                        _userManager.UpdateUser(deleted.Result);
                    }
                    return;
                }
                // Cancel or any other answer ends here.
                if (choice != upload)
                {
                    return;
                }
            }

            // Null when the user leaves the picker without a photo.
            var file = await MediaPicker.PickPhotoAsync();
            if (file == null)
            {
                return;
            }

            // The path it returns travels in the editor's route, hence escaped below.
            var path = await Extensions.ImageTransform(file);

            // The photo editor hands the square-cut JPEG back to the page it was opened for; only
            // this request's answer is taken.
            MessagingCenter.Unsubscribe<PhotoEditorPageViewModel, byte[]>(this, Routes.PROFILE_PAGE);
            // Unsubscribing first keeps a single handler when the photo is changed again before
            // the editor answered.
            MessagingCenter.Subscribe<PhotoEditorPageViewModel, byte[]>(this, Routes.PROFILE_PAGE, (sender, image) =>
            {
                // The handler removes itself on its first message, so one pick uploads at most
                // once.
                MessagingCenter.Unsubscribe<PhotoEditorPageViewModel, byte[]>(this, Routes.PROFILE_PAGE);
                UploadPhotoCommand.Execute(image).Subscribe();
            });
            // Routes.PROFILE_PAGE is the message name subscribed to above, so it must reach the
            // editor as its Target for the upload to start.
            await Interactions.Navigate.Handle(Routes.GetPhotoeditorRouteRect(Uri.EscapeDataString(path), 1, 1, Routes.PROFILE_PAGE));
        }

        private async Task UploadPhoto(byte[] jpeg)
        {
            // Sent as a multipart file with a fixed name and JPEG type, wrapping the editor's
            // bytes.
            var response = await RequestApi<User>(() => accountApi.UpdatePhotoRaw(new StreamPart(new MemoryStream(jpeg), "photo.jpg", "image/jpeg")));
            if (response.IsSuccess)
            {
                _userManager.UpdateUser(response.Result);
            }
        }

        /// <summary>
        /// An empty name is refused before any call; an empty password leaves it unchanged.
        /// </summary>
        private async Task SaveProfile()
        {
            // A failing name stops the save before any call.
            if (!Name.Validate())
            {
                return;
            }

            // Always sent as day.month.year, whatever the device culture; no birthdate sends an
            // empty string.
            var birthDate = Birthdate.HasValue ? Birthdate.Value.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture) : string.Empty;
            // The name is trimmed; a null password is sent as an empty string.
            var response = await RequestApi<User>(() => accountApi.UpdateProfile(Name.Value.Trim(), birthDate, Sex, Password.Value ?? string.Empty));
            if (response.IsSuccess)
            {
                // Cleared only on success, so a failed save keeps the typed password.
                Password.Value = null;
                _userManager.UpdateUser(response.Result);
                ShowSuccess();
            }
        }

        /// <summary>
        /// The session ends on this device even when the server could not be told.
        /// </summary>
        private async Task Logout()
        {
            var confirmed = await Interactions.Confirms.Handle(new ConfirmArgs(
                "Profile_Logout".TryTranslate(),
                "Profile_LogoutQuestion".TryTranslate(),
                "Profile_Yes".TryTranslate(),
                "Edits_No".TryTranslate()));
            if (!confirmed)
            {
                return;
            }

            await RequestApi<object>(() => accountApi.Logout());
            _userManager.Logout();
        }

        private async Task DeleteProfile()
        {
            var confirmed = await Interactions.Confirms.Handle(new ConfirmArgs(
                "Profile_Delete".TryTranslate(),
                "Profile_DeleteQuestion".TryTranslate(),
                "Profile_Yes".TryTranslate(),
                "Edits_No".TryTranslate()));
            if (!confirmed)
            {
                return;
            }

            // Unlike Logout, the session here ends only once the server confirms the deletion.
            var response = await RequestApi<object>(() => accountApi.DeleteUser());
            if (response.IsSuccess)
            {
                _userManager.Logout();
            }
        }
    }
}
