// Stand-in for the Xamarin.Essentials package: only the members this app calls, plus host hooks.
using System;
using System.Globalization;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Values kept across runs in a JSON file. Each is stored as invariant text, so a value the
    /// host wrote as "false" reads back as the bool false. A value that does not parse as the
    /// asked type gives the default, and setting a null string removes the key.
    /// </summary>
    public static class Preferences
    {
        private const string Values = "Preferences";

        /// <summary>
        /// Host hook: the JSON file (default ~/.local/share/Xamarin.Essentials/ENTRYASSEMBLY/
        /// preferences.json). Assigning it, even the same path, drops what was read and reads the
        /// file again on next use.
        /// </summary>
        public static string StorePath
        {
            get { return PreferenceStore.Path; }
            set { PreferenceStore.Path = value; }
        }

        public static bool ContainsKey(string key)
        {
            return PreferenceStore.TryGet(Values, key, out _);
        }

        public static void Remove(string key)
        {
            PreferenceStore.Set(Values, key, null);
        }

        public static void Clear()
        {
            PreferenceStore.Clear(Values);
        }

        public static string Get(string key, string defaultValue)
        {
            return PreferenceStore.TryGet(Values, key, out var text) ? text : defaultValue;
        }

        public static bool Get(string key, bool defaultValue)
        {
            return PreferenceStore.TryGet(Values, key, out var text) && bool.TryParse(text, out var value) ? value : defaultValue;
        }

        public static int Get(string key, int defaultValue)
        {
            return PreferenceStore.TryGet(Values, key, out var text) && int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) ? value : defaultValue;
        }

        public static long Get(string key, long defaultValue)
        {
            return PreferenceStore.TryGet(Values, key, out var text) && long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) ? value : defaultValue;
        }

        public static double Get(string key, double defaultValue)
        {
            return PreferenceStore.TryGet(Values, key, out var text) && double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var value) ? value : defaultValue;
        }

        public static DateTime Get(string key, DateTime defaultValue)
        {
            return PreferenceStore.TryGet(Values, key, out var text) && DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var value) ? value : defaultValue;
        }

        public static void Set(string key, string value)
        {
            PreferenceStore.Set(Values, key, value);
        }

        public static void Set(string key, bool value)
        {
            PreferenceStore.Set(Values, key, value ? "true" : "false");
        }

        public static void Set(string key, int value)
        {
            PreferenceStore.Set(Values, key, value.ToString(CultureInfo.InvariantCulture));
        }

        public static void Set(string key, long value)
        {
            PreferenceStore.Set(Values, key, value.ToString(CultureInfo.InvariantCulture));
        }

        public static void Set(string key, double value)
        {
            PreferenceStore.Set(Values, key, value.ToString("R", CultureInfo.InvariantCulture));
        }

        public static void Set(string key, DateTime value)
        {
            PreferenceStore.Set(Values, key, value.ToString("O", CultureInfo.InvariantCulture));
        }
    }
}
