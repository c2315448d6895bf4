/*
 * Keeps an editable copy of the design saved on this device, built from Settings, and mirrors its
 * theme string into three flags that the theme choices set. Theme choices and the priority toggles
 * change only UserDesign and this page until Save, which copies the priorities in, posts the
 * serialized design and, only on success, keeps it through UserManager and recolours the app. The
 * custom colours are edited on their own page, which is handed this same UserDesign object. The
 * app icon is separate: it takes effect and is stored in Settings at once, with no Save.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using bravirix.Common.Helpers;
using bravirix.Common.Interfaces;
using bravirix.Common.Managers;
using bravirix.Models.RestResponse;
using bravirix.Rest.Api;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;
using Xamarin.Forms;

namespace bravirix.ViewModels.PagesViewModels
{
    /// <summary>
    /// The user's design: the theme (light, dark or custom colours), the app icon (not on
    /// Android) and the two priorities. Save sends the design to the server, keeps it in Settings
    /// and recolours the app.
    /// </summary>
    public class ProfileDesignPageViewModel : BasePageViewModel
    {
        private readonly IAccountApi accountApi;

        [Reactive] public bool IsLightUserDesignTheme { get; set; }

        [Reactive] public bool IsDarkUserDesignTheme { get; set; }

        [Reactive] public bool IsCustomUserDesignTheme { get; set; }

        [Reactive] public bool PriorityCourseDesign { get; set; }

        [Reactive] public bool PrioritySystemTheme { get; set; }

        [Reactive] public UserDesignModel UserDesign { get; set; }

        /// <summary>
        /// ReloadContent marks the one whose Name equals Settings.CurrentUserAppIcon.
        /// </summary>
        public ObservableCollection<AppIconModel> AppIcons { get; } = new ObservableCollection<AppIconModel>
        {
            new AppIconModel { Name = "appicon_light", Resource = "appicon_light.png" },
            new AppIconModel { Name = "appicon_dark", Resource = "appicon_dark.png" }
        };

        public Interaction<string, Unit> SuccessInteraction { get; } = new Interaction<string, Unit>();

        public ReactiveCommand<Unit, Unit> NavigateToMainPageCommand { get; }

        public ReactiveCommand<string, Unit> ChooseThemeCommand { get; }

        public ReactiveCommand<AppIconModel, Unit> SelectAppIconCommand { get; }

        public ReactiveCommand<Unit, Unit> SaveCommand { get; }

        public ProfileDesignPageViewModel()
        {
            accountApi = Locator.Current.GetService<IAccountApi>();

            ReloadContentCommand = ReactiveCommand.Create<bool>(ReloadContent);
            NavigateToMainPageCommand = ReactiveCommand.Create(GoToCourseStartPage);
            ChooseThemeCommand = ReactiveCommand.CreateFromTask<string>(ChooseTheme);
            SelectAppIconCommand = ReactiveCommand.CreateFromTask<AppIconModel>(SelectAppIcon);
            SaveCommand = ReactiveCommand.CreateFromTask(Save);
            // IsBusy follows Save only; theme and icon commands leave it alone.
            SaveCommand.IsExecuting.BindTo(this, vm => vm.IsBusy).DisposeWith(SubscriptionDisposables);

            // forceUpdate is ignored: the design always comes from Settings.
            ReloadContent(false);
            SetupErrors();
        }

        /// <summary>
        /// The design saved on this device.
        /// </summary>
        private void ReloadContent(bool forceUpdate)
        {
            // An empty stored value gives an empty colour map, so CustomDesign is not null after
            // this.
            var customDesign = string.IsNullOrEmpty(Settings.CurrentUserCustomDesign)
                ? new Dictionary<string, string>()
                : JsonSerializer.Deserialize<Dictionary<string, string>>(Settings.CurrentUserCustomDesign);
            // A new object on each reload, which drops theme and priority changes not yet saved.
            UserDesign = new UserDesignModel
            {
                Theme = Settings.CurrentUserDesignTheme,
                CustomDesign = customDesign,
                PriorityCourseDesign = Settings.PriorityCourseDesign,
                PrioritySystemTheme = Settings.PrioritySystemTheme
            };
            SetTheme(UserDesign.Theme);
            PriorityCourseDesign = UserDesign.PriorityCourseDesign;
            PrioritySystemTheme = UserDesign.PrioritySystemTheme;

            foreach (var icon in AppIcons)
            {
                icon.IsSelected = icon.Name == Settings.CurrentUserAppIcon;
            }
        }

        private void SetTheme(string theme)
        {
            UserDesign.Theme = theme;
            // Any theme other than dark and custom, null and empty included, counts as light, so
            // exactly one of the three flags is true.
            IsLightUserDesignTheme = theme != "dark" && theme != "custom";
            IsDarkUserDesignTheme = theme == "dark";
            IsCustomUserDesignTheme = theme == "custom";
        }

        /// <summary>
        /// Custom opens the colours page on this design; it becomes the theme once its colours
        /// are saved there.
        /// </summary>
        private async Task ChooseTheme(string theme)
        {
            // Light and dark apply at once, to this page only, until Save.
            if (theme != "custom")
            {
                SetTheme(theme);
                return;
            }

            // Navigate answers with the opened page's view model; if it is not the custom design
            // page, nothing is wired and the theme stays as it was.
            if (await Interactions.Navigate.Handle(Routes.PROFILE_CUSTOM_DESIGN_PAGE) is ProfileCustomDesignPageViewModel customDesign)
            {
                // The theme turns custom only once that page saves, so leaving it without saving
                // keeps the previous theme.
                customDesign.ActionOnSave = () => SetTheme("custom");
                // Handed over again on each appearing, and read at that moment, so the colours
                // page edits this page's current UserDesign even after ReloadContent replaced it.
                customDesign.ActionOnAppearing = () => customDesign.UserDesign = UserDesign;
                customDesign.UserDesign = UserDesign;
            }
        }

        /// <summary>
        /// Only iOS shows the icons; the icon changes when the platform's service says it did.
        /// </summary>
        private async Task SelectAppIcon(AppIconModel icon)
        {
            var service = DependencyService.Get<IAppIconSwitchService>();
            // A null icon, no platform service or a failed switch ends here with Settings and the
            // selection unchanged.
            if (icon == null || service == null || !await service.SwitchAppIcon(icon.Name))
            {
                return;
            }

            // Stored at once, without Save; the selection is matched by reference, so only the
            // tapped icon is marked.
            Settings.CurrentUserAppIcon = icon.Name;
            foreach (var item in AppIcons)
            {
                item.IsSelected = item == icon;
            }
        }

        private async Task Save()
        {
            // The priorities live in their own properties bound to the toggles and reach
            // UserDesign only here.
            UserDesign.PriorityCourseDesign = PriorityCourseDesign;
            UserDesign.PrioritySystemTheme = PrioritySystemTheme;
            // On failure nothing is kept, so Settings still hold the last saved design.
            var response = await RequestApi<object>(() => accountApi.UpdateDesign(JsonSerializer.Serialize(UserDesign, App.JsonSettings)));
            if (!response.IsSuccess)
            {
                return;
            }

            // Kept on this device first, then the app's colours are set again.
            UserManager.KeepDesign(UserDesign);
            Extensions.SetDefaultColor();
            // Subscribed without waiting, so Save finishes while the message is still shown.
            SuccessInteraction.Handle("Profile_SavedSuccessfully".TryTranslate()).Subscribe();
        }
    }
}
