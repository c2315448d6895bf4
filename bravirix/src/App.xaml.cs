/*
 * Sets up the app's shared state and reacts to sign-in, sign-out, push notifications and app
 * links. The constructor builds the JSON options, localization and stored design settings, then
 * runs Bootstrap, then sets the Shell main page, and only then resolves UserManager and subscribes
 * to its authorization stream. That order lets the subscription navigate through Shell.Current.
 * Each authorization value either resets language and design to defaults and returns to the login
 * page, or applies the user's culture and opens the messenger or courses start page. OnStart
 * registers the push handlers, and the opened-notification and app-link handlers fill the static
 * push and deeplink data that the sign-in branch and UserManager read.
 */
using bravirix.Common;
using bravirix.Common.Helpers;
using bravirix.Common.Managers;
using bravirix.Models.RestResponse;
using bravirix.Resources;
using bravirix.Views;
using Microsoft.Extensions.Caching.Memory;
using Plugin.FirebasePushNotification;
using Polly;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;
using System;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Runtime.CompilerServices;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;

namespace bravirix
{
    public partial class App : Application
    {
        /// <summary>
        /// Resolved in the constructor and used later by the push and app-link handlers, so those
        /// handlers depend on the constructor having run.
        /// </summary>
        private UserManager userManager;
        /// <summary>
        /// Built once in the constructor and shared statically; it stays null until the first App
        /// is created.
        /// </summary>
        public static JsonSerializerOptions JsonSettings;

        public static string Model { get; set; }

        public static int ScreenHeight { get; set; }

        public static int ScreenWidth { get; set; }

        /// <summary>
        /// Set to true in OnStart; no shown code sets it back to false.
        /// </summary>
        public static bool IsAppStarted { get; set; }

        /// <summary>
        /// Holds "light" only until the constructor loads the stored value from Settings.
        /// </summary>
        public static string CurrentUserDesignTheme { get; set; } = "light";

        public static string CurrentUserCustomDesign { get; set; }

        public static string CurrentCourseDesign { get; set; }

        public static string CurrentMessengerDesign { get; set; }

        public static string CurrentCourseId { get; set; }

        public static int CourseBalance { get; set; }

        public static bool PriorityCourseDesign { get; set; } = true;

        [Reactive]
        public static CourseNavigation CourseNavigation { get; set; } = new CourseNavigation();

        /// <summary>
        /// Filled when a notification is opened, cleared on sign-out and by app links, and read by
        /// the sign-in branch to choose the messenger page.
        /// </summary>
        public static PushData CurrentPushData = new PushData();

        public static DeeplinkData CurrentDeeplinkData = new DeeplinkData();

        public static Course TimeCourseData { get; set; }

        public App()
        {
            InitializeComponent();

            // Font families are read as plain strings by the views built in code, so each
            // OnPlatform<string> resource is replaced by this platform's value.
            foreach (var key in new System.Collections.Generic.List<string>(Resources.Keys))
            {
                if (Resources[key] is OnPlatform<string> fontFamily)
                {
                    // The explicit cast takes the value that OnPlatform holds for the running
                    // platform.
                    Resources[key] = (string)fontFamily;
                }
            }

            DLToolkit.Forms.Controls.FlowListView.Init();

            // Null properties are left out when writing, names match regardless of case, and enums
            // are read and written as their names.
            JsonSettings = new JsonSerializerOptions() { IgnoreNullValues = true, PropertyNameCaseInsensitive = true };
            JsonSettings.Converters.Add(new JsonStringEnumConverter());

            // Attached before Init so AppResources.Culture follows every later culture change,
            // including those made by the authorization handler.
            LocalizationResourceManager.Current.PropertyChanged += (sender, e) => AppResources.Culture = LocalizationResourceManager.Current.CurrentCulture;
            LocalizationResourceManager.Current.Init(AppResources.ResourceManager);

            // Stored design choices become the static values before the shell is built.
            CurrentUserDesignTheme = Settings.CurrentUserDesignTheme;
            PriorityCourseDesign = Settings.PriorityCourseDesign;
            CurrentUserCustomDesign = Settings.CurrentUserCustomDesign;

            // Runs before the Locator lookup of UserManager below.
            Bootstrapper.Bootstrap();

            // Assigned before the subscription so that Shell.Current exists when the handler
            // navigates.
            MainPage = new AppShell();

            userManager = Locator.Current.GetService<UserManager>();

            // Runs for each authorization value; any exception is caught and dropped, so a failed
            // navigation leaves the current page in place.
            userManager.IsAuthorisedObservable.Subscribe(async (bool authorized) =>
            {
                try
                {
                    if (!authorized)
                    {
                        // If the UI culture is missing or matches the default language, the
                        // default is used, and any other culture falls back to English; for
                        // example, a device set to "de" with a default of "ru" gets "en".
                        if (System.Globalization.CultureInfo.CurrentUICulture == null
                            || System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == Settings.LanguageDefault)
                        {
                            Settings.Language = Settings.LanguageDefault;
                        }
                        else
                        {
                            Settings.Language = "en";
                        }

                        LocalizationResourceManager.Current.CurrentCulture = System.Globalization.CultureInfo.GetCultureInfo(Settings.Language);

                        // Defaults are written both to the static fields and to Settings, so the
                        // next session also starts from them.
                        CurrentUserDesignTheme = Settings.CurrentUserDesignThemeDefault;
                        PriorityCourseDesign = Settings.PriorityCourseDesignDefault;
                        CurrentUserCustomDesign = Settings.CurrentUserCustomDesignDefault;

                        Settings.CurrentUserDesignTheme = Settings.CurrentUserDesignThemeDefault;
                        Settings.PriorityCourseDesign = Settings.PriorityCourseDesignDefault;
                        Settings.CurrentUserCustomDesign = Settings.CurrentUserCustomDesignDefault;
                        
                        
                        Settings.PrioritySystemTheme = Settings.PrioritySystemThemeDefault;

                        Extensions.SetDefaultColor();

                        // A pending push route is the previous user's, as while signed out.
                        CurrentPushData.Clear();

                        await Shell.Current.GoToAsync(Routes.GetAbsoluteRoute("LoginPage"));

                        // Shell keeps each tab's stack, so every tab returns to its first page and
                        // the next user starts there.
                        foreach (var section in Shell.Current.Items.SelectMany(item => item.Items))
                        {
                            await section.Navigation.PopToRootAsync(false);
                        }
                    }
                    else
                    {
                        // Any stored language other than "ru" is shown as English; for example,
                        // "de" becomes "en".
                        LocalizationResourceManager.Current.CurrentCulture = System.Globalization.CultureInfo.GetCultureInfo(Settings.Language == "ru" ? "ru" : "en");

                        // The user's saved design colours the app for the session.
                        Extensions.SetDefaultColor();

                        // A route left by an opened notification sends the user to the messenger;
                        // otherwise they land on the courses start page.
                        if (!CurrentPushData.RouteAvailable)
                        {
                            await Shell.Current.GoToAsync(Routes.GetAbsoluteRoute("CoursesStartPage"));
                        }
                        else
                        {
                            await Shell.Current.GoToAsync(Routes.GetAbsoluteRoute("MessengerPage"));
                        }
                    }
                }
                catch (Exception)
                {

                }
            });
        }

        /// <summary>
        /// A null or empty course design gives the default colours; any other value is passed on as
        /// a custom design.
        /// </summary>
        public static void SetColorCourse()
        {
            if (string.IsNullOrEmpty(CurrentCourseDesign))
            {
                Extensions.SetDefaultColor();
            }
            else
            {
                Extensions.SetCustomColor(CurrentCourseDesign);
            }
        }

        /// <summary>
        /// The messenger design is passed on without any empty check.
        /// </summary>
        public static void SetColorMessenger()
        {
            Extensions.SetCustomColor(CurrentMessengerDesign);
        }

        /// <summary>
        /// The push handlers are added on each OnStart call, alongside the started flag.
        /// </summary>
        protected override void OnStart()
        {
            IsAppStarted = true;

            CrossFirebasePushNotification.Current.OnTokenRefresh += async (s, p) =>
            {
                userManager.UpdatePushToken(p.Token);
            };

            CrossFirebasePushNotification.Current.OnNotificationReceived += (s, p) =>
            {
                try
                {
                    foreach (var data in p.Data)
                    {
                    }

                    // A missing "badge" key leaves the count unchanged, and a value that does not
                    // parse as an int sets it to 0; for example, "5" sets 5 and "x" sets 0.
                    if (p.Data.ContainsKey("badge"))
                    {
                        if (int.TryParse((string)p.Data["badge"], out int count))
                        {
                            Extensions.SetAppBadgeCount(count);
                        }
                        else
                        {
                            Extensions.SetAppBadgeCount(0);
                        }
                    }
                }
                catch (Exception)
                {
                }
            };

            CrossFirebasePushNotification.Current.OnNotificationOpened += async (s, p) =>
            {
                try
                {
                    foreach (var data in p.Data)
                    {
                    }

                    // Without an access token, the notification's data is discarded instead of
                    // kept for a later sign-in.
                    if (string.IsNullOrEmpty(Settings.AccessToken))
                    {
                        CurrentPushData.Clear();
                        return;
                    }

                    CurrentPushData.Update(p.Data, Device.RuntimePlatform);

                    if (CurrentPushData.RouteAvailable)
                    {
                        CurrentPushData.IsRouted = true;

                        // Outside the messenger, a "to_user" or "to_course" push opens the
                        // messenger; any other type, or any push while already on the messenger,
                        // goes to the courses start page.
                        if (Shell.Current?.CurrentItem?.CurrentItem?.Route != "MessengerPage" && (CurrentPushData.Type == "to_user" || CurrentPushData.Type == "to_course"))
                        {
                            await Shell.Current.GoToAsync(Routes.GetAbsoluteRoute("MessengerPage"));
                        }
                        else
                        {
                            await Shell.Current.GoToAsync(Routes.GetAbsoluteRoute("CoursesStartPage"));
                        }

                        // UserManager receives the push data only after navigation has been
                        // attempted.
                        userManager.UpdatePushData(CurrentPushData);
                    }
                }
                catch (Exception)
                {
                }
            };

            CrossFirebasePushNotification.Current.OnNotificationDeleted += (s, p) =>
            {
            };

            CrossFirebasePushNotification.Current.OnNotificationAction += (s, p) =>
            {
            };
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }

        protected override void OnAppLinkRequestReceived(Uri uri)
        {
            // Without an access token, the link is dropped and the base handler is not called.
            if (string.IsNullOrEmpty(Settings.AccessToken))
            {
                CurrentPushData.Clear();
                return;
            }

            // Only links beginning with one of the two prefixes update the deeplink data, and they
            // replace any pending push route; every other link only reaches the base handler.
            if (uri.AbsoluteUri.StartsWith("https://app.learnhub.example/") || uri.AbsoluteUri.StartsWith("https://links.learnhub.example/"))
            {
                CurrentPushData.Clear();
                CurrentDeeplinkData.Update(uri.AbsoluteUri, Device.RuntimePlatform);

                userManager.UpdateDeeplinkData(CurrentDeeplinkData);
            }

            base.OnAppLinkRequestReceived(uri);
        }
    }
}
