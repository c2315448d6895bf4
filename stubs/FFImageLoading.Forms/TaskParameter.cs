// Stand-in for the FFImageLoading package: only the members this app calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using SkiaSharp;

namespace FFImageLoading.Work
{
    /// <summary>
    /// One image job: where the bytes come from, the downsample size and the transformations.
    /// Nothing runs until an As...Async call; it decodes, turns the picture upright from its EXIF
    /// origin, downsamples keeping the ratio (never upscales), applies the transformations in the
    /// order they were added and encodes the result.
    /// </summary>
    public class TaskParameter
    {
        private readonly Func<CancellationToken, Task<Stream>> open;
        private readonly bool ownsStream;
        private readonly List<ITransformation> transformations = new List<ITransformation>();
        private int downSampleWidth;
        private int downSampleHeight;

        internal TaskParameter(Func<CancellationToken, Task<Stream>> open, bool ownsStream)
        {
            this.open = open;
            this.ownsStream = ownsStream;
        }

        /// <summary>
        /// Sizes in pixels; 0 leaves that side free, so DownSample(1500) makes the width 1500 and
        /// the height follows the ratio. With both sides the picture fits inside both.
        /// </summary>
        public TaskParameter DownSample(int width = 0, int height = 0)
        {
            if (width < 0 || height < 0)
            {
                throw new ArgumentOutOfRangeException(width < 0 ? nameof(width) : nameof(height));
            }

            downSampleWidth = width;
            downSampleHeight = height;
            return this;
        }

        public TaskParameter Transform(ITransformation transformation)
        {
            if (transformation == null)
            {
                throw new ArgumentNullException(nameof(transformation));
            }

            transformations.Add(transformation);
            return this;
        }

        public Task<Stream> AsJPGStreamAsync(int quality = 90)
        {
            var clamped = Math.Max(0, Math.Min(100, quality));
            // Each call reads, decodes and encodes the picture again with SkiaSharp on a
            // thread-pool task, because this stub keeps no memory or disk cache, unlike
            // FFImageLoading, whose loader caches images by default.
            return Task.Run(() => EncodeAsync(SKEncodedImageFormat.Jpeg, clamped));
        }

        private async Task<Stream> EncodeAsync(SKEncodedImageFormat format, int quality)
        {
            var bitmap = Decode(await ReadSourceAsync().ConfigureAwait(false));
            try
            {
                bitmap = Replace(bitmap, DownSampled(bitmap));
                foreach (var transformation in transformations)
                {
                    bitmap = Replace(bitmap, transformation.Transform(bitmap));
                }

                using (var data = bitmap.Encode(format, quality))
                {
                    if (data == null)
                    {
                        throw new InvalidOperationException("SkiaSharp could not encode the image as " + format + ".");
                    }

                    return new MemoryStream(data.ToArray(), false);
                }
            }
            finally
            {
                bitmap.Dispose();
            }
        }

        private async Task<byte[]> ReadSourceAsync()
        {
            var stream = await open(CancellationToken.None).ConfigureAwait(false);
            if (stream == null)
            {
                throw new InvalidOperationException("The image source gave no stream.");
            }

            try
            {
                using (var buffer = new MemoryStream())
                {
                    await stream.CopyToAsync(buffer).ConfigureAwait(false);
                    return buffer.ToArray();
                }
            }
            finally
            {
                if (ownsStream)
                {
                    stream.Dispose();
                }
            }
        }

        private static SKBitmap Decode(byte[] bytes)
        {
            using (var data = SKData.CreateCopy(bytes))
            using (var codec = SKCodec.Create(data))
            {
                var bitmap = codec == null ? null : SKBitmap.Decode(codec);
                if (bitmap == null)
                {
                    throw new InvalidDataException("The stream is not an image SkiaSharp can decode.");
                }

                return Replace(bitmap, Upright(bitmap, codec.EncodedOrigin));
            }
        }

        /// <summary>
        /// Maps each source point to where the EXIF origin says it is shown.
        /// </summary>
        private static SKBitmap Upright(SKBitmap source, SKEncodedOrigin origin)
        {
            float w = source.Width;
            float h = source.Height;
            SKMatrix m;
            switch (origin)
            {
                case SKEncodedOrigin.TopRight:
                    m = new SKMatrix(-1, 0, w, 0, 1, 0, 0, 0, 1);
                    break;
                case SKEncodedOrigin.BottomRight:
                    m = new SKMatrix(-1, 0, w, 0, -1, h, 0, 0, 1);
                    break;
                case SKEncodedOrigin.BottomLeft:
                    m = new SKMatrix(1, 0, 0, 0, -1, h, 0, 0, 1);
                    break;
                case SKEncodedOrigin.LeftTop:
                    m = new SKMatrix(0, 1, 0, 1, 0, 0, 0, 0, 1);
                    break;
                case SKEncodedOrigin.RightTop:
                    m = new SKMatrix(0, -1, h, 1, 0, 0, 0, 0, 1);
                    break;
                case SKEncodedOrigin.RightBottom:
                    m = new SKMatrix(0, -1, h, -1, 0, w, 0, 0, 1);
                    break;
                case SKEncodedOrigin.LeftBottom:
                    m = new SKMatrix(0, 1, 0, -1, 0, w, 0, 0, 1);
                    break;
                default:
                    return source;
            }

            var swap = origin >= SKEncodedOrigin.LeftTop;
            var result = new SKBitmap(new SKImageInfo(swap ? source.Height : source.Width, swap ? source.Width : source.Height, source.ColorType, source.AlphaType));
            using (var canvas = new SKCanvas(result))
            using (var image = SKImage.FromBitmap(source))
            {
                canvas.Clear(SKColors.Transparent);
                canvas.SetMatrix(m);
                canvas.DrawImage(image, 0, 0, new SKSamplingOptions(SKFilterMode.Nearest));
            }

            return result;
        }

        private SKBitmap DownSampled(SKBitmap source)
        {
            var scale = 1d;
            if (downSampleWidth > 0)
            {
                scale = Math.Min(scale, (double)downSampleWidth / source.Width);
            }

            if (downSampleHeight > 0)
            {
                scale = Math.Min(scale, (double)downSampleHeight / source.Height);
            }

            if (scale >= 1d)
            {
                return source;
            }

            var width = Math.Max(1, (int)Math.Round(source.Width * scale));
            var height = Math.Max(1, (int)Math.Round(source.Height * scale));
            var sampling = new SKSamplingOptions(SKFilterMode.Linear, SKMipmapMode.Linear);
            var result = source.Resize(new SKImageInfo(width, height, source.ColorType, source.AlphaType), sampling);
            if (result == null)
            {
                throw new InvalidOperationException("SkiaSharp could not resize the image.");
            }

            return result;
        }

        private static SKBitmap Replace(SKBitmap current, SKBitmap next)
        {
            if (next == null)
            {
                throw new InvalidOperationException("A transformation returned no bitmap.");
            }

            if (!ReferenceEquals(current, next))
            {
                current.Dispose();
            }

            return next;
        }
    }
}
