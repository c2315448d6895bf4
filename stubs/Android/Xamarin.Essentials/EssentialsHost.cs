// Stand-in for the Xamarin.Essentials package: the host's side of the pickers.
using System;
using System.Collections.Generic;
using System.IO;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Host hook: the files the "user" will choose in the next MediaPicker or FilePicker call,
    /// first queued first. Each pick is printed ("picker: PATH", "picker: cancelled",
    /// "picker: refused PATH (TYPE)").
    /// </summary>
    public static class EssentialsHost
    {
        private static readonly Queue<FileResult> queued = new Queue<FileResult>();

        public static int QueuedCount
        {
            get
            {
                lock (queued)
                {
                    return queued.Count;
                }
            }
        }

        public static void Queue(string path)
        {
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("No file to queue for the picker.", path);
            }

            lock (queued)
            {
                queued.Enqueue(new FileResult(Path.GetFullPath(path)));
            }
        }

        public static void ClearQueue()
        {
            lock (queued)
            {
                queued.Clear();
            }
        }

        /// <summary>
        /// Takes the next queued file (or all of them); those the filter refuses are dropped.
        /// </summary>
        internal static List<FileResult> Take(bool all, Func<FileResult, bool> allowed)
        {
            var picked = new List<FileResult>();
            lock (queued)
            {
                if (queued.Count == 0)
                {
                    Console.WriteLine("picker: cancelled");
                    return picked;
                }

                do
                {
                    var file = queued.Dequeue();
                    if (allowed(file))
                    {
                        Console.WriteLine($"picker: {file.FullPath}");
                        picked.Add(file);
                    }
                    else
                    {
                        Console.WriteLine($"picker: refused {file.FullPath} ({file.ContentType})");
                    }
                }
                while (all && queued.Count > 0);
            }

            return picked;
        }
    }
}
