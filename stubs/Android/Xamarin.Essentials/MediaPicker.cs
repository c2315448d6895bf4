// Stand-in for the Xamarin.Essentials package: only the members this app calls.
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class MediaPickerOptions
    {
        public string Title { get; set; }
    }

    /// <summary>
    /// The photo taken or chosen is the next file the host queued (EssentialsHost.Queue); it must
    /// be an image. Nothing queued is a cancel (null).
    /// </summary>
    public static class MediaPicker
    {
        public static bool IsCaptureSupported
        {
            get { return true; }
        }

        public static Task<FileResult> PickPhotoAsync(MediaPickerOptions options = null)
        {
            return Task.FromResult(TakePhoto());
        }

        public static Task<FileResult> CapturePhotoAsync(MediaPickerOptions options = null)
        {
            return Task.FromResult(TakePhoto());
        }

        private static FileResult TakePhoto()
        {
            return EssentialsHost.Take(false, file => FilePickerFileType.Matches("image/*", file.ContentType)).FirstOrDefault();
        }
    }
}
