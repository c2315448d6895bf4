using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Server;
using bravirix.Droid;
using Xamarin.Essentials;
using Xamarin.Forms.Platform.Android;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
[assembly: bravirix.Tests.FreshServer]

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

        private static WebApplication server;

        /// <summary>
        /// The server stand-in on a free loopback port, started from the seed for each test.
        /// </summary>
        public static WebApplication Server => server ??= ServerHost.StartAsync(Path.Combine(AppContext.BaseDirectory, "seed.json")).GetAwaiter().GetResult();

        public static void StopServer()
        {
            server?.DisposeAsync().AsTask().GetAwaiter().GetResult();
            server = null;
        }

        public static ServerState ServerState => Server.Services.GetRequiredService<ServerState>();

        /// <summary>
        /// A sign-in token the server stand-in issues for the seed's user with this e-mail.
        /// </summary>
        public static string TokenOf(string email)
        {
            lock (ServerState.Sync)
            {
                var state = ServerState;
                return state.IssueToken(state.Users.Single(u => u.Email == email));
            }
        }

        public static int UserId(string email)
        {
            lock (ServerState.Sync)
            {
                return ServerState.Users.Single(u => u.Email == email).Id;
            }
        }

        /// <summary>
        /// Starts the app pointed at the server stand-in.
        /// </summary>
        public static MainActivity StartWithServer(params (string Key, string Value)[] preferences)
        {
            var all = new List<(string, string)> { ("apibaseaddress", Server.BaseAddress()) };
            all.AddRange(preferences);
            return Start(all.ToArray());
        }

        public static void Pump()
        {
            MainLooper.RunUntilIdle(TimeSpan.FromMilliseconds(100), TimeSpan.FromSeconds(10));
        }

        /// <summary>
        /// Pumps the main thread until the condition holds (a server call may still be in flight,
        /// or work off the main thread leave the looper idle for a while).
        /// </summary>
        public static void PumpUntil(Func<bool> condition)
        {
            var until = DateTime.UtcNow.AddSeconds(10);
            Pump();
            while (!condition() && DateTime.UtcNow < until)
            {
                System.Threading.Thread.Sleep(50);
                Pump();
            }
        }
    }

    /// <summary>
    /// Each test starts with the server's seed data.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public class FreshServerAttribute : Xunit.Sdk.BeforeAfterTestAttribute
    {
        public override void Before(System.Reflection.MethodInfo methodUnderTest)
        {
            AppHost.StopServer();
        }
    }
}
