using System;
using System.IO;
using bravirix.Droid;
using Xamarin.Essentials;
using Xamarin.Forms.Platform.Android;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace bravirix.Tests
{
    /// <summary>
    /// Starts the app as the device does: a fresh preferences file, then MainActivity.
    /// </summary>
    public static class AppHost
    {
        public static MainActivity Start(params (string Key, string Value)[] preferences)
        {
            Preferences.StorePath = Path.Combine(Path.GetTempPath(), "bravirix-tests", Guid.NewGuid().ToString("N"), "preferences.json");
            foreach (var (key, value) in preferences)
            {
                Preferences.Set(key, value);
            }

            var activity = new MainActivity();
            activity.PerformCreate(null);
            Pump();
            return activity;
        }

        public static void Pump()
        {
            MainLooper.RunUntilIdle(TimeSpan.FromMilliseconds(100), TimeSpan.FromSeconds(10));
        }
    }
}
