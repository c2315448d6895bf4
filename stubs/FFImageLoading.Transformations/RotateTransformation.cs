// Stand-in for the FFImageLoading.Transformations package: only the members this app calls.
using System;
using FFImageLoading.Work;
using SkiaSharp;

namespace FFImageLoading.Transformations
{
    /// <summary>
    /// Turns the picture about its centre, clockwise unless ccw is set. With resize the canvas
    /// grows to the turned picture's bounds (90° swaps width and height); without it the size is
    /// kept and what falls outside is cut. Uncovered corners are left transparent.
    /// </summary>
    public class RotateTransformation : ITransformation
    {
        public RotateTransformation(double degrees, bool ccw, bool resize)
        {
            Degrees = degrees;
            CCW = ccw;
            Resize = resize;
        }

        public double Degrees { get; set; }

        public bool CCW { get; set; }

        public bool Resize { get; set; }

        public SKBitmap Transform(SKBitmap source)
        {
            var degrees = (CCW ? -Degrees : Degrees) % 360d;
            if (degrees == 0d)
            {
                return source;
            }

            var radians = degrees * Math.PI / 180d;
            var cos = Math.Abs(Math.Cos(radians));
            var sin = Math.Abs(Math.Sin(radians));
            var width = source.Width;
            var height = source.Height;
            if (Resize)
            {
                // Rounding first keeps multiples of 90° exact despite cos(90°) not being 0.
                width = (int)Math.Ceiling(Math.Round(source.Width * cos + source.Height * sin, 6));
                height = (int)Math.Ceiling(Math.Round(source.Width * sin + source.Height * cos, 6));
            }

            var result = new SKBitmap(new SKImageInfo(width, height, SKImageInfo.PlatformColorType, SKAlphaType.Premul));
            using (var canvas = new SKCanvas(result))
            using (var image = SKImage.FromBitmap(source))
            {
                canvas.Clear(SKColors.Transparent);
                canvas.Translate(width / 2f, height / 2f);
                canvas.RotateDegrees((float)degrees);
                canvas.Translate(-source.Width / 2f, -source.Height / 2f);
                canvas.DrawImage(image, 0, 0, new SKSamplingOptions(SKFilterMode.Linear));
            }

            return result;
        }
    }
}
