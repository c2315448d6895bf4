// The stand-in device: it does the host's part and no more. It lays out the device (preferences,
// phone or tablet), starts the app's MainActivity as Android would, pumps the main thread, prints
// what the app shows (navigations, popups, alerts, prompts, toasts, scrolls, the icon's badge) and
// feeds it the user's and the OS's input read from stdin, one command a line.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using bravirix.Droid;
using Plugin.Badge;
using Plugin.FirebasePushNotification;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Launcher
{
    public static class Program
    {
        private const string Usage =
            "commands:\n" +
            "  screen                      print the screen\n" +
            "  colours                     print the app's colours (FirstColor ... EighthColor, BackgroundColor)\n" +
            "  tap TEXT|#id                tap a button, label, item, tab, toolbar item or dialog button\n" +
            "  type TEXT|#id VALUE         type VALUE into an entry (found by id, placeholder or label)\n" +
            "  swipe left|right|up|down TEXT|#id\n" +
            "  drag TEXT|#id TEXT|#id      drag the first onto the second\n" +
            "                              (TEXT@N or #id@N: the Nth of several matches, from 1;\n" +
            "                              a view printed with no text or id by its name: BoxView)\n" +
            "  date YYYY-MM-DD             answer the open date prompt (tap its cancel button to cancel)\n" +
            "  time HH:MM                  answer the open time prompt\n" +
            "  refresh                     pull to refresh\n" +
            "  end                         scroll the list to its end\n" +
            "  back                        the back key\n" +
            "  link URL                    open an app link\n" +
            "  push key=value ...          a push notification arrives and is opened\n" +
            "  token T                     Firebase gives a new push token\n" +
            "  pick PATH                   the next file the user picks\n" +
            "  wait N                      let N milliseconds pass\n" +
            "  quit";

        private const string Options =
            "usage: Launcher [--pref key=value]... [--prefs-file PATH] [--tablet]";

        private static readonly TimeSpan Quiet = TimeSpan.FromMilliseconds(300);
        private static readonly TimeSpan MaxPump = TimeSpan.FromSeconds(15);

        public static int Main(string[] args)
        {
            Console.OutputEncoding = Encoding.UTF8;
            var preferences = new List<KeyValuePair<string, string>>();
            string preferencesFile = null;
            var tablet = false;
            for (var i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--pref" when i + 1 < args.Length && args[i + 1].Contains('='):
                        var pair = args[++i];
                        var equals = pair.IndexOf('=');
                        preferences.Add(new KeyValuePair<string, string>(pair.Substring(0, equals), pair.Substring(equals + 1)));
                        break;
                    case "--prefs-file" when i + 1 < args.Length:
                        preferencesFile = args[++i];
                        break;
                    case "--tablet":
                        tablet = true;
                        break;
                    case "--help":
                    case "-h":
                        Console.WriteLine(Options);
                        Console.WriteLine(Usage);
                        return 0;
                    default:
                        Console.Error.WriteLine($"unknown option: {args[i]}");
                        Console.Error.WriteLine(Options);
                        return 2;
                }
            }

            // In this stub, preferences are kept in a JSON file at StorePath. By default that is a
            // new temporary folder per run, so a run starts empty unless --prefs-file names an
            // existing file. Xamarin.Essentials on Android keeps them in the app's shared
            // preferences and has no such path.
            Preferences.StorePath = preferencesFile ?? Path.Combine(Path.GetTempPath(), "bravirix-launcher", Guid.NewGuid().ToString("N"), "preferences.json");
            foreach (var preference in preferences)
            {
                Preferences.Set(preference.Key, preference.Value);
            }

            if (tablet)
            {
                Forms.HostIdiom = TargetIdiom.Tablet;
                // In this stub the host sets Idiom and Model. In Xamarin.Essentials, DeviceInfo
                // reads them from the device and they cannot be set.
                DeviceInfo.Idiom = DeviceIdiom.Tablet;
                DeviceInfo.Model = "Android tablet";
            }
            else
            {
                Forms.HostIdiom = TargetIdiom.Phone;
                DeviceInfo.Idiom = DeviceIdiom.Phone;
            }

            Host.Output += line => Console.WriteLine(line);
            CrossBadge.Current.CountChanged += (sender, e) => Host.Write($"badge: {CrossBadge.Current.Count}");

            try
            {
                var activity = new MainActivity();
                activity.PerformCreate(null);
            }
            catch (Exception e)
            {
                Console.WriteLine($"error: the app did not start: {e}");
                return 1;
            }

            Pump();

            var lines = new BlockingCollection<string>();
            var reader = new Thread(() =>
            {
                try
                {
                    string line;
                    while ((line = Console.In.ReadLine()) != null)
                    {
                        lines.Add(line);
                    }
                }
                finally
                {
                    lines.CompleteAdding();
                }
            })
            {
                IsBackground = true,
                Name = "stdin"
            };
            reader.Start();

            var echo = Console.IsInputRedirected;
            while (true)
            {
                // The app keeps running (timers, server answers) while the user thinks.
                MainLooper.RunUntil(() => lines.Count > 0 || lines.IsCompleted, TimeSpan.FromMilliseconds(250));
                if (lines.TryTake(out var command))
                {
                    if (string.IsNullOrWhiteSpace(command) || command.TrimStart().StartsWith("//", StringComparison.Ordinal))
                    {
                        continue;
                    }

                    if (echo)
                    {
                        Console.WriteLine($"> {command.Trim()}");
                    }

                    bool goOn;
                    try
                    {
                        goOn = Run(command);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine($"error: {Message(e)}");
                        goOn = true;
                    }

                    if (!goOn)
                    {
                        break;
                    }

                    Pump();
                }
                else if (lines.IsCompleted)
                {
                    break;
                }
            }

            Console.Out.Flush();
            return 0;
        }

        private static void Pump()
        {
            MainLooper.RunUntilIdle(Quiet, MaxPump);
        }

        private static string Message(Exception e)
        {
            if (e is System.Reflection.TargetInvocationException && e.InnerException != null)
            {
                e = e.InnerException;
            }

            if (e is FileNotFoundException missing)
            {
                return $"{missing.Message} ({missing.FileName})";
            }

            return e is ScreenException || e is ArgumentException || e is FormatException || e is UriFormatException
                ? e.Message
                : $"{e.GetType().Name}: {e.Message}";
        }

        /// <summary>
        /// Runs one command on the main thread; false ends the session.
        /// </summary>
        private static bool Run(string line)
        {
            var position = 0;
            var verb = NextToken(line, ref position)?.ToLowerInvariant();
            switch (verb)
            {
                case "screen":
                    Console.WriteLine(Screen.Print());
                    return true;

                case "colours":
                    // The design in force: the colour resources that the pages read.
                    var resources = Xamarin.Forms.Application.Current?.Resources ?? throw new InvalidOperationException("The app has not started.");
                    var colours = new List<string>();
                    foreach (var slot in new[] { "First", "Second", "Third", "Fourth", "Fifth", "Sixth", "Seventh", "Eighth", "Background" })
                    {
                        colours.Add($"{slot}Color {((Color)resources[slot + "Color"]).ToHex()}");
                    }

                    Console.WriteLine("colours: " + string.Join(", ", colours));
                    return true;

                case "tap":
                    Screen.Tap(Required(Rest(line, position), "tap TEXT|#id"));
                    return true;

                case "type":
                    var target = Required(NextToken(line, ref position), "type TEXT|#id VALUE");
                    Screen.Type(target, Rest(line, position) ?? string.Empty);
                    return true;

                case "swipe":
                    var direction = Required(NextToken(line, ref position), "swipe left|right|up|down TEXT|#id");
                    Screen.Swipe(direction, Rest(line, position));
                    return true;

                case "drag":
                    var from = Required(NextToken(line, ref position), "drag TEXT|#id TEXT|#id");
                    Screen.Drag(from, Required(Rest(line, position), "drag TEXT|#id TEXT|#id"));
                    return true;

                case "date":
                    var day = Required(Rest(line, position), "date YYYY-MM-DD");
                    if (!DateTime.TryParseExact(day, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
                    {
                        throw new ArgumentException($"date takes YYYY-MM-DD, not \"{day}\".");
                    }

                    Screen.PickDate(date);
                    return true;

                case "time":
                    var clock = Required(Rest(line, position), "time HH:MM");
                    if (!TimeSpan.TryParseExact(clock, new[] { "h\\:mm", "hh\\:mm" }, CultureInfo.InvariantCulture, out var time))
                    {
                        throw new ArgumentException($"time takes HH:MM, not \"{clock}\".");
                    }

                    Screen.PickTime(time);
                    return true;

                case "refresh":
                    Screen.Refresh();
                    return true;

                case "end":
                    Screen.ScrollToEnd();
                    return true;

                case "back":
                    Screen.Back();
                    return true;

                case "link":
                    var url = Required(Rest(line, position), "link URL");
                    var application = Xamarin.Forms.Application.Current ?? throw new InvalidOperationException("The app has not started.");
                    application.SendOnAppLinkRequestReceived(new Uri(url));
                    return true;

                case "push":
                    var data = new Dictionary<string, object>();
                    string pair;
                    while ((pair = NextToken(line, ref position)) != null)
                    {
                        var equals = pair.IndexOf('=');
                        if (equals <= 0)
                        {
                            throw new ArgumentException($"push takes key=value pairs, not \"{pair}\".");
                        }

                        data[pair.Substring(0, equals)] = pair.Substring(equals + 1);
                    }

                    CrossFirebasePushNotification.Current.RaiseNotificationReceived(data);
                    Pump();
                    CrossFirebasePushNotification.Current.RaiseNotificationOpened(data, string.Empty);
                    return true;

                case "token":
                    CrossFirebasePushNotification.Current.RaiseTokenRefresh(Required(Rest(line, position), "token T"));
                    return true;

                case "pick":
                    EssentialsHost.Queue(Required(Rest(line, position), "pick PATH"));
                    return true;

                case "wait":
                    var text = Required(Rest(line, position), "wait N");
                    if (!int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var milliseconds) || milliseconds < 0)
                    {
                        throw new ArgumentException($"wait takes milliseconds, not \"{text}\".");
                    }

                    MainLooper.RunFor(TimeSpan.FromMilliseconds(milliseconds));
                    return true;

                case "quit":
                case "exit":
                    return false;

                default:
                    Console.WriteLine(verb == "help" ? Usage : $"unknown command: {line.Trim()}\n{Usage}");
                    return true;
            }
        }

        private static string Required(string value, string usage)
        {
            if (string.IsNullOrEmpty(value))
            {
                throw new ArgumentException($"usage: {usage}");
            }

            return value;
        }

        /// <summary>
        /// The next word, or the next "quoted text" (with \" for a quote), or null at the end.
        /// </summary>
        private static string NextToken(string line, ref int position)
        {
            while (position < line.Length && char.IsWhiteSpace(line[position]))
            {
                position++;
            }

            if (position >= line.Length)
            {
                return null;
            }

            var token = new StringBuilder();
            if (line[position] == '"')
            {
                position++;
                while (position < line.Length && line[position] != '"')
                {
                    if (line[position] == '\\' && position + 1 < line.Length)
                    {
                        position++;
                    }

                    token.Append(line[position++]);
                }

                position++;
                return token.ToString();
            }

            while (position < line.Length && !char.IsWhiteSpace(line[position]))
            {
                token.Append(line[position++]);
            }

            return token.ToString();
        }

        /// <summary>
        /// The rest of the line, trimmed, without the quotes around it if it is one quoted text.
        /// </summary>
        private static string Rest(string line, int position)
        {
            if (position >= line.Length)
            {
                return null;
            }

            var rest = line.Substring(position).Trim();
            if (rest.Length >= 2 && rest[0] == '"' && rest[rest.Length - 1] == '"' && rest.IndexOf('"', 1) == rest.Length - 1)
            {
                rest = rest.Substring(1, rest.Length - 2);
            }

            return rest.Length == 0 ? null : rest;
        }
    }
}
