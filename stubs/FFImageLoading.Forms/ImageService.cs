// Stand-in for the FFImageLoading package: only the members this app calls.
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using FFImageLoading.Work;

namespace FFImageLoading
{
    /// <summary>
    /// Entry point of the loader: each Load call starts a TaskParameter that is run by one of
    /// its As...Async calls.
    /// </summary>
    public class ImageService
    {
        private static readonly ImageService instance = new ImageService();
        private HttpClient httpClient;

        public static ImageService Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Host hook: the client LoadUrl downloads with (a shared one when not set).
        /// </summary>
        public HttpClient HttpClient
        {
            get { return httpClient ?? (httpClient = new HttpClient()); }
            set { httpClient = value; }
        }

        public TaskParameter LoadStream(Func<CancellationToken, Task<Stream>> stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException(nameof(stream));
            }

            return new TaskParameter(token => stream(token), false);
        }

        /// <summary>
        /// http(s) addresses are downloaded; file:// addresses and plain paths are read from disk.
        /// </summary>
        public TaskParameter LoadUrl(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                throw new ArgumentException("The image address is empty.", nameof(url));
            }

            return new TaskParameter(token => OpenUrlAsync(url, token), true);
        }

        private async Task<Stream> OpenUrlAsync(string url, CancellationToken token)
        {
            if (Uri.TryCreate(url, UriKind.Absolute, out var uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                using (var response = await HttpClient.GetAsync(uri, token).ConfigureAwait(false))
                {
                    response.EnsureSuccessStatusCode();
                    var bytes = await response.Content.ReadAsByteArrayAsync(token).ConfigureAwait(false);
                    return new MemoryStream(bytes);
                }
            }

            var path = uri != null && uri.IsFile ? uri.LocalPath : url;
            return File.OpenRead(path);
        }
    }
}
