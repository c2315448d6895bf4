// Stand-in for the Xamarin.Essentials package: only the members this app calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>
    /// The types a picker lets the user choose, per platform; on Android they are MIME types
    /// ("image/*" allowed).
    /// </summary>
    public class FilePickerFileType
    {
        private readonly IDictionary<DevicePlatform, IEnumerable<string>> fileTypes;

        public FilePickerFileType(IDictionary<DevicePlatform, IEnumerable<string>> fileTypes)
        {
            this.fileTypes = fileTypes ?? throw new ArgumentNullException(nameof(fileTypes));
        }

        public IEnumerable<string> Value
        {
            get
            {
                if (!fileTypes.TryGetValue(DeviceInfo.Platform, out var types))
                {
                    throw new PlatformNotSupportedException("This file type has no entry for " + DeviceInfo.Platform + ".");
                }

                return types;
            }
        }

        internal bool Allows(string contentType)
        {
            return Value.Any(type => Matches(type, contentType));
        }

        internal static bool Matches(string pattern, string contentType)
        {
            if (pattern == "*/*" || string.Equals(pattern, contentType, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            return pattern.EndsWith("/*", StringComparison.Ordinal)
                && contentType.StartsWith(pattern.Substring(0, pattern.Length - 1), StringComparison.OrdinalIgnoreCase);
        }
    }

    public class PickOptions
    {
        public static PickOptions Default
        {
            get { return new PickOptions(); }
        }

        public string PickerTitle { get; set; }

        public FilePickerFileType FileTypes { get; set; }
    }

    /// <summary>
    /// Returns the files the host queued (EssentialsHost.Queue); nothing queued is a cancel
    /// (null). A queued file whose type the options do not allow could not be chosen on a device,
    /// so it is refused and taken off the queue.
    /// </summary>
    public static class FilePicker
    {
        public static Task<FileResult> PickAsync(PickOptions options = null)
        {
            return Task.FromResult(EssentialsHost.Take(false, file => options?.FileTypes == null || options.FileTypes.Allows(file.ContentType)).FirstOrDefault());
        }

        public static Task<IEnumerable<FileResult>> PickMultipleAsync(PickOptions options = null)
        {
            var files = EssentialsHost.Take(true, file => options?.FileTypes == null || options.FileTypes.Allows(file.ContentType));
            return Task.FromResult(files.Count == 0 ? null : (IEnumerable<FileResult>)files);
        }
    }
}
