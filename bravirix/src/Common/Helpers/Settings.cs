/*
 * Exposes the app's persisted settings as static properties over Xamarin.Essentials Preferences.
 * Each getter reads its key and falls back to the matching default when nothing was stored, and
 * each setter writes straight through. Nothing is cached in memory, so a value set anywhere is
 * seen by the next read anywhere.
 */
using Xamarin.Essentials;

namespace bravirix.Common.Helpers
{
    public static class Settings
    {
        #region Constant Fields
        /// <summary>
        /// Defaults are returned, not stored: reading a missing key yields them without writing
        /// anything to Preferences.
        /// </summary>
        public static readonly string AccessTokenDefault = "";
        public static readonly string LanguageDefault = "ru";
        public static readonly string PushTokenDefault = "";
        public static readonly bool NewPushTokenAvailableDefault = false;
        public static readonly string CurrentUserDesignThemeDefault = "light";
        public static readonly bool PriorityCourseDesignDefault = true;
        public static readonly string CurrentUserCustomDesignDefault = "";
        public static readonly bool PrioritySystemThemeDefault = false;
        public static readonly string CurrentUserAppIconDefault = "appicon_light";
        public static readonly string ApiBaseAddressDefault = "https://api.learnhub.example";
        public static readonly string OEmbedBaseAddressDefault = "https://soundcloud.com";
        #endregion


        #region Setting Constants

        /// <summary>
        /// These key strings are the stored names. Renaming one makes earlier saved values
        /// unreachable, and its getter then falls back to the default.
        /// </summary>
        private const string AccessTokenKey = "accessToken";

        private const string LanguageKey = "language";

        private const string PushTokenKey = "pushtoken";

        private const string NewPushTokenAvailableKey = "newpushtokenavailable";

        private const string CurrentUserDesignThemeKey = "currentuserdesigntheme";

        private const string PriorityCourseDesignKey = "prioritycoursedesign";

        private const string CurrentUserCustomDesignKey = "currentusercustomdesign";

        private const string PrioritySystemThemeKey = "prioritysystemtheme";

        private const string CurrentUserAppIconKey = "currentuserappiconkey";

        private const string ApiBaseAddressKey = "apibaseaddress";

        private const string OEmbedBaseAddressKey = "oembedbaseaddress";

        #endregion

        /// <summary>
        /// Has no body; calling it does nothing, since every property reads Preferences on demand.
        /// </summary>
        public static void Init()
        {
        }

        #region Properties
        public static string AccessToken
        {
            get => Preferences.Get(AccessTokenKey, AccessTokenDefault);
            set => Preferences.Set(AccessTokenKey, value);
        }

        public static string Language
        {
            get => Preferences.Get(LanguageKey, LanguageDefault);
            set => Preferences.Set(LanguageKey, value);
        }

        public static string PushToken
        {
            get => Preferences.Get(PushTokenKey, PushTokenDefault);
            set => Preferences.Set(PushTokenKey, value);
        }

        public static bool NewPushTokenAvailable
        {
            get => Preferences.Get(NewPushTokenAvailableKey, NewPushTokenAvailableDefault);
            set => Preferences.Set(NewPushTokenAvailableKey, value);
        }

        public static string CurrentUserDesignTheme
        {
            get => Preferences.Get(CurrentUserDesignThemeKey, CurrentUserDesignThemeDefault);
            set => Preferences.Set(CurrentUserDesignThemeKey, value);
        }

        public static bool PriorityCourseDesign
        {
            get => Preferences.Get(PriorityCourseDesignKey, PriorityCourseDesignDefault);
            set => Preferences.Set(PriorityCourseDesignKey, value);
        }

        public static string CurrentUserCustomDesign
        {
            get => Preferences.Get(CurrentUserCustomDesignKey, CurrentUserCustomDesignDefault);
            set => Preferences.Set(CurrentUserCustomDesignKey, value);
        }

        public static bool PrioritySystemTheme
        {
            get => Preferences.Get(PrioritySystemThemeKey, PrioritySystemThemeDefault);
            set => Preferences.Set(PrioritySystemThemeKey, value);
        }

        public static string CurrentUserAppIcon
        {
            get => Preferences.Get(CurrentUserAppIconKey, CurrentUserAppIconDefault);
            set => Preferences.Set(CurrentUserAppIconKey, value);
        }

        public static string ApiBaseAddress
        {
            get => Preferences.Get(ApiBaseAddressKey, ApiBaseAddressDefault);
            set => Preferences.Set(ApiBaseAddressKey, value);
        }

        /// <summary>
        /// Where the audio widgets' oEmbed snippets are asked for.
        /// </summary>
        public static string OEmbedBaseAddress
        {
            get => Preferences.Get(OEmbedBaseAddressKey, OEmbedBaseAddressDefault);
            set => Preferences.Set(OEmbedBaseAddressKey, value);
        }
        #endregion

    }
}
