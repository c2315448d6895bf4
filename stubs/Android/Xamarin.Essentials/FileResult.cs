// Stand-in for the Xamarin.Essentials package: only the members this app calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>
    /// A file on disk; ContentType follows the extension unless given.
    /// </summary>
    public class FileBase
    {
        /// <summary>
        /// This stub finds a content type only by the file's extension in this fixed table, and any
        /// other extension gives application/octet-stream. Xamarin.Essentials on Android asks the
        /// platform's MIME type map instead.
        /// </summary>
        private static readonly Dictionary<string, string> ContentTypes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { ".png", "image/png" },
            { ".jpg", "image/jpeg" },
            { ".jpeg", "image/jpeg" },
            { ".gif", "image/gif" },
            { ".bmp", "image/bmp" },
            { ".webp", "image/webp" },
            { ".heic", "image/heic" },
            { ".pdf", "application/pdf" },
            { ".doc", "application/msword" },
            { ".xls", "application/vnd.ms-excel" },
            { ".ppt", "application/vnd.ms-powerpoint" },
            { ".docx", "application/vnd.openxmlformats-officedocument.wordprocessingml.document" },
            { ".xlsx", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet" },
            { ".pptx", "application/vnd.openxmlformats-officedocument.presentationml.presentation" },
            { ".txt", "text/plain" },
            { ".mp3", "audio/mpeg" },
            { ".mp4", "video/mp4" },
            { ".zip", "application/zip" }
        };

        private string contentType;

        public FileBase(string fullPath)
        {
            if (string.IsNullOrEmpty(fullPath))
            {
                throw new ArgumentNullException(nameof(fullPath));
            }

            FullPath = fullPath;
            FileName = Path.GetFileName(fullPath);
        }

        public FileBase(string fullPath, string contentType)
            : this(fullPath)
        {
            this.contentType = contentType;
        }

        public string FullPath { get; }

        public string FileName { get; set; }

        public string ContentType
        {
            get
            {
                if (contentType == null)
                {
                    contentType = ContentTypes.TryGetValue(Path.GetExtension(FullPath), out var known) ? known : "application/octet-stream";
                }

                return contentType;
            }

            set
            {
                contentType = value;
            }
        }

        public Task<Stream> OpenReadAsync()
        {
            return Task.FromResult<Stream>(File.OpenRead(FullPath));
        }
    }

    public class FileResult : FileBase
    {
        public FileResult(string fullPath)
            : base(fullPath)
        {
        }

        public FileResult(string fullPath, string contentType)
            : base(fullPath, contentType)
        {
        }
    }
}
