// Stand-in for the Xamarin.Essentials package: only the members this app calls, plus host hooks.
using System.IO;
using System.Reflection;

namespace Xamarin.Essentials
{
    /// <summary>
    /// The app's folders; each is created when read. Defaults are under the system temp folder
    /// (Xamarin.Essentials/ENTRYASSEMBLY/cache and .../files); the host may set others.
    /// </summary>
    public static class FileSystem
    {
        private static string cacheDirectory;
        private static string appDataDirectory;

        public static string CacheDirectory
        {
            get { return Created(cacheDirectory ?? DefaultFolder("cache")); }
            set { cacheDirectory = value; }
        }

        public static string AppDataDirectory
        {
            get { return Created(appDataDirectory ?? DefaultFolder("files")); }
            set { appDataDirectory = value; }
        }

        private static string DefaultFolder(string name)
        {
            var app = Assembly.GetEntryAssembly()?.GetName().Name ?? "app";
            return Path.Combine(Path.GetTempPath(), "Xamarin.Essentials", app, name);
        }

        private static string Created(string folder)
        {
            Directory.CreateDirectory(folder);
            return folder;
        }
    }
}
