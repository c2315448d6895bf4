// Stand-in for the FFImageLoading package: only the members this app calls.
using SkiaSharp;

namespace FFImageLoading.Work
{
    /// <summary>
    /// One step of the image pipeline. Transform returns the new bitmap, or the source itself
    /// when nothing changes; the pipeline disposes a source that was replaced.
    /// </summary>
    public interface ITransformation
    {
        SKBitmap Transform(SKBitmap source);
    }
}
