// Stand-in for the Xamarin.Essentials package: the file behind Preferences and SecureStorage.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Named sets of string values kept in one JSON file, {"set": {"key": "value"}}. The file is
    /// read once per path and written whole (through a temporary file) after each change.
    /// </summary>
    internal static class PreferenceStore
    {
        private static readonly object Gate = new object();
        private static string path;
        /// <summary>
        /// In this stub, every value, SecureStorage's included, is held as plain text and saved to
        /// one JSON file. On Android, Xamarin.Essentials keeps Preferences in SharedPreferences and
        /// encrypts SecureStorage values with the Android Keystore.
        /// </summary>
        private static Dictionary<string, Dictionary<string, string>> sets;

        public static string Path
        {
            get
            {
                lock (Gate)
                {
                    return path ?? (path = DefaultPath());
                }
            }

            set
            {
                lock (Gate)
                {
                    path = string.IsNullOrEmpty(value) ? null : System.IO.Path.GetFullPath(value);
                    sets = null;
                }
            }
        }

        public static bool TryGet(string set, string key, out string value)
        {
            CheckKey(key);
            lock (Gate)
            {
                value = null;
                return Load().TryGetValue(set, out var values) && values.TryGetValue(key, out value);
            }
        }

        public static void Set(string set, string key, string value)
        {
            CheckKey(key);
            lock (Gate)
            {
                var all = Load();
                if (!all.TryGetValue(set, out var values))
                {
                    values = new Dictionary<string, string>();
                    all[set] = values;
                }

                if (value == null)
                {
                    if (!values.Remove(key))
                    {
                        return;
                    }
                }
                else
                {
                    values[key] = value;
                }

                Save(all);
            }
        }

        public static void Clear(string set)
        {
            lock (Gate)
            {
                var all = Load();
                if (all.Remove(set))
                {
                    Save(all);
                }
            }
        }

        private static Dictionary<string, Dictionary<string, string>> Load()
        {
            if (sets != null)
            {
                return sets;
            }

            var file = path ?? (path = DefaultPath());
            if (!File.Exists(file))
            {
                return sets = new Dictionary<string, Dictionary<string, string>>();
            }

            try
            {
                sets = JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, string>>>(File.ReadAllText(file));
            }
            catch (JsonException e)
            {
                throw new InvalidDataException("The preferences file " + file + " is not valid JSON.", e);
            }

            return sets ?? (sets = new Dictionary<string, Dictionary<string, string>>());
        }

        private static void Save(Dictionary<string, Dictionary<string, string>> all)
        {
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
            var temporary = path + ".tmp";
            File.WriteAllText(temporary, JsonSerializer.Serialize(all, new JsonSerializerOptions { WriteIndented = true }));
            File.Move(temporary, path, true);
        }

        private static string DefaultPath()
        {
            var root = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            if (string.IsNullOrEmpty(root))
            {
                root = System.IO.Path.GetTempPath();
            }

            var app = Assembly.GetEntryAssembly()?.GetName().Name ?? "app";
            return System.IO.Path.Combine(root, "Xamarin.Essentials", app, "preferences.json");
        }

        private static void CheckKey(string key)
        {
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }
        }
    }
}
