using System;
using System.Globalization;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Text.Json;
using System.Threading.Tasks;
using bravirix.Common.Helpers;
using bravirix.Models.RestResponse;
using bravirix.Rest;
using bravirix.Rest.Api;
using ReactiveUI;
using Splat;
using Xamarin.CommunityToolkit.Helpers;

namespace bravirix.Common.Managers
{
    /// <summary>
    /// The signed-in session: the token in Settings, the user's profile, and the push and deep
    /// link data handed on to the pages.
    /// </summary>
    public class UserManager : IEnableLogger
    {
        private readonly IAccountApi accountApi;
        private readonly IApiService apiService;

        private readonly BehaviorSubject<bool> isAuthorised;
        private readonly BehaviorSubject<User> user = new BehaviorSubject<User>(null);
        private readonly BehaviorSubject<PushData> pushData = new BehaviorSubject<PushData>(null);
        private readonly BehaviorSubject<DeeplinkData> deeplinkData = new BehaviorSubject<DeeplinkData>(null);

        public UserManager(IAccountApi accountApi, IApiService apiService)
        {
            this.accountApi = accountApi;
            this.apiService = apiService;
            isAuthorised = new BehaviorSubject<bool>(!string.IsNullOrEmpty(Settings.AccessToken));
            isAuthorised.DistinctUntilChanged().Where(x => x).Subscribe(_ => LoadUser());
        }

        /// <summary>
        /// Replays the current state: true while a token is stored.
        /// </summary>
        public IObservable<bool> IsAuthorisedObservable => isAuthorised.DistinctUntilChanged();

        public IObservable<User> UserObservable => user.Where(x => x != null);

        public IObservable<PushData> PushDataObservable => pushData.Where(x => x != null);

        public IObservable<DeeplinkData> DeeplinkDataObservable => deeplinkData.Where(x => x != null);

        public User CurrentUser => user.Value;

        public void Login(string token)
        {
            Settings.AccessToken = token;
            isAuthorised.OnNext(true);
            if (Settings.NewPushTokenAvailable)
            {
                SendPushToken();
            }
        }

        public void Logout()
        {
            Settings.AccessToken = Settings.AccessTokenDefault;
            user.OnNext(null);
            isAuthorised.OnNext(false);
        }

        public void UpdateUser(User value)
        {
            user.OnNext(value);
        }

        /// <summary>
        /// Stores the new token; it reaches the server now when signed in, else after sign-in.
        /// </summary>
        public void UpdatePushToken(string token)
        {
            Settings.PushToken = token;
            Settings.NewPushTokenAvailable = true;
            if (!string.IsNullOrEmpty(Settings.AccessToken))
            {
                SendPushToken();
            }
        }

        public void UpdatePushData(PushData data)
        {
            pushData.OnNext(data);
        }

        public void UpdateDeeplinkData(DeeplinkData data)
        {
            deeplinkData.OnNext(data);
        }

        /// <summary>
        /// The signed-in user's profile, loaded once a session starts.
        /// </summary>
        private async void LoadUser()
        {
            try
            {
                var response = await apiService.RequestAsync<User>(() => accountApi.Profile());
                if (response.IsSuccess)
                {
                    ApplyUserSettings(response.Result);
                    user.OnNext(response.Result);
                }
            }
            catch (Exception ex)
            {
                this.Log().Error(ex);
            }
        }

        /// <summary>
        /// The profile's language and design become this device's, as the profile and design
        /// pages keep them when they save; then the app is recoloured.
        /// </summary>
        private static void ApplyUserSettings(User value)
        {
            if (!string.IsNullOrEmpty(value.Language))
            {
                Settings.Language = value.Language == "ru" ? "ru" : "en";
                LocalizationResourceManager.Current.CurrentCulture = CultureInfo.GetCultureInfo(Settings.Language);
            }

            if (value.Design != null)
            {
                KeepDesign(value.Design);
            }

            Extensions.SetDefaultColor();
        }

        /// <summary>
        /// The user's design, kept in Settings and in the App values that
        /// Extensions.SetDefaultColor() reads; custom colours only as all eight.
        /// </summary>
        public static void KeepDesign(UserDesignModel design)
        {
            var customDesign = design.CustomDesign != null && design.CustomDesign.Count == 8
                ? JsonSerializer.Serialize(design.CustomDesign)
                : Settings.CurrentUserCustomDesignDefault;
            Settings.CurrentUserDesignTheme = design.Theme ?? Settings.CurrentUserDesignThemeDefault;
            Settings.CurrentUserCustomDesign = customDesign;
            Settings.PriorityCourseDesign = design.PriorityCourseDesign;
            Settings.PrioritySystemTheme = design.PrioritySystemTheme;

            App.CurrentUserDesignTheme = Settings.CurrentUserDesignTheme;
            App.CurrentUserCustomDesign = customDesign;
            App.PriorityCourseDesign = design.PriorityCourseDesign;
        }

        private async void SendPushToken()
        {
            try
            {
                var response = await apiService.RequestAsync<object>(() => accountApi.SendPushToken($"{(Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.iOS ? "Apple" : "Android")}:{Settings.PushToken}"));
                if (response.IsSuccess)
                {
                    Settings.NewPushTokenAvailable = false;
                }
            }
            catch (Exception ex)
            {
                this.Log().Error(ex);
            }
        }
    }
}
