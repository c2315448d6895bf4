// Stand-in for the Xamarin.Essentials package: only the members this app calls, plus host hooks.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>
    /// No browser here: the address is printed ("browser: ADDRESS"), recorded in Opened and
    /// raised through UriOpened.
    /// </summary>
    public static class Browser
    {
        private static readonly List<Uri> opened = new List<Uri>();

        /// <summary>
        /// Host hook: raised with each address opened.
        /// </summary>
        public static event EventHandler<Uri> UriOpened;

        /// <summary>
        /// Host hook: every address opened so far, oldest first (a copy).
        /// </summary>
        public static IReadOnlyList<Uri> Opened
        {
            get
            {
                lock (opened)
                {
                    return opened.ToArray();
                }
            }
        }

        public static Task OpenAsync(string uri)
        {
            if (uri == null)
            {
                throw new ArgumentNullException(nameof(uri));
            }

            return OpenAsync(new Uri(uri));
        }

        public static Task OpenAsync(Uri uri)
        {
            if (uri == null)
            {
                throw new ArgumentNullException(nameof(uri));
            }

            lock (opened)
            {
                opened.Add(uri);
            }

            Console.WriteLine($"browser: {uri.OriginalString}");
            UriOpened?.Invoke(null, uri);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Host hook: forgets the recorded addresses.
        /// </summary>
        public static void ClearOpened()
        {
            lock (opened)
            {
                opened.Clear();
            }
        }
    }
}
