// Stand-in for the Xamarin.Essentials package: only the members this app calls.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Kept in its own set of the Preferences file (nothing is encrypted off-device).
    /// </summary>
    public static class SecureStorage
    {
        private const string Values = "SecureStorage";

        public static Task<string> GetAsync(string key)
        {
            return Task.FromResult(PreferenceStore.TryGet(Values, key, out var value) ? value : null);
        }

        public static Task SetAsync(string key, string value)
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            PreferenceStore.Set(Values, key, value);
            return Task.CompletedTask;
        }

        public static bool Remove(string key)
        {
            var had = PreferenceStore.TryGet(Values, key, out _);
            PreferenceStore.Set(Values, key, null);
            return had;
        }

        public static void RemoveAll()
        {
            PreferenceStore.Clear(Values);
        }
    }
}
