// Part of the app's own photo cropper (Ascetic.Plugins.Cropper): the SkiaSharp work behind ImageCropperView.
using System;
using System.IO;
using SkiaSharp;
using Xamarin.Forms;

namespace Ascetic.UI
{
    /// <summary>
    /// Decodes a photo upright (EXIF rotations applied), crops the centre of it to a ratio,
    /// scales it down to fit the given limits and encodes it as JPEG.
    /// </summary>
    internal static class PhotoCropper
    {
        /// <summary>
        /// The photo's size as it is shown, i.e. after its EXIF rotation.
        /// </summary>
        public static Size GetUprightSize(byte[] photo)
        {
            using (var codec = CreateCodec(photo))
            {
                var info = codec.Info;
                return RotationOf(codec.EncodedOrigin) % 180 == 0
                    ? new Size(info.Width, info.Height)
                    : new Size(info.Height, info.Width);
            }
        }

        /// <summary>
        /// maxWidth and maxHeight of zero or less set no limit on that side.
        /// </summary>
        public static byte[] CropToJpeg(byte[] photo, double ratioWidth, double ratioHeight, int quality, int maxWidth, int maxHeight)
        {
            using (var bitmap = DecodeUpright(photo))
            {
                // The crop is centred, so its size is rounded first and the offsets follow from it.
                var crop = MaskPainter.Fit(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ratioWidth, ratioHeight);
                var cropWidth = Math.Max(1, Math.Min(bitmap.Width, (int)Math.Round(crop.Width)));
                var cropHeight = Math.Max(1, Math.Min(bitmap.Height, (int)Math.Round(crop.Height)));
                var source = SKRectI.Create(
                    (bitmap.Width - cropWidth) / 2,
                    (bitmap.Height - cropHeight) / 2,
                    cropWidth,
                    cropHeight);

                var scale = 1d;
                if (maxWidth > 0 && source.Width > maxWidth)
                {
                    scale = Math.Min(scale, (double)maxWidth / source.Width);
                }
                if (maxHeight > 0 && source.Height > maxHeight)
                {
                    scale = Math.Min(scale, (double)maxHeight / source.Height);
                }
                var width = Math.Max(1, (int)Math.Round(source.Width * scale));
                var height = Math.Max(1, (int)Math.Round(source.Height * scale));

                using (var result = new SKBitmap(width, height))
                using (var canvas = new SKCanvas(result))
                using (var image = SKImage.FromBitmap(bitmap))
                {
                    // JPEG has no alpha: transparent parts of the photo become white, not black.
                    canvas.Clear(SKColors.White);
                    canvas.DrawImage(
                        image,
                        SKRect.Create(source.Left, source.Top, source.Width, source.Height),
                        SKRect.Create(0, 0, width, height),
                        new SKSamplingOptions(SKFilterMode.Linear, SKMipmapMode.Linear),
                        null);
                    canvas.Flush();
                    using (var data = result.Encode(SKEncodedImageFormat.Jpeg, Math.Max(0, Math.Min(100, quality))))
                    {
                        return data.ToArray();
                    }
                }
            }
        }

        private static SKBitmap DecodeUpright(byte[] photo)
        {
            using (var codec = CreateCodec(photo))
            {
                var decoded = SKBitmap.Decode(codec);
                if (decoded == null)
                {
                    throw new InvalidDataException("The photo cannot be decoded.");
                }

                var degrees = RotationOf(codec.EncodedOrigin);
                if (degrees == 0)
                {
                    return decoded;
                }

                using (decoded)
                {
                    var swap = degrees % 180 != 0;
                    var rotated = new SKBitmap(swap ? decoded.Height : decoded.Width, swap ? decoded.Width : decoded.Height);
                    using (var canvas = new SKCanvas(rotated))
                    {
                        canvas.Translate(rotated.Width / 2f, rotated.Height / 2f);
                        canvas.RotateDegrees(degrees);
                        canvas.Translate(-decoded.Width / 2f, -decoded.Height / 2f);
                        canvas.DrawBitmap(decoded, 0, 0);
                    }
                    return rotated;
                }
            }
        }

        private static SKCodec CreateCodec(byte[] photo)
        {
            var codec = SKCodec.Create(new SKMemoryStream(photo));
            if (codec == null)
            {
                throw new InvalidDataException("The photo is not an image SkiaSharp can read.");
            }
            return codec;
        }

        /// <summary>
        /// The clockwise turn that shows a photo upright; mirrored EXIF origins, which cameras do
        /// not write, are taken as they are.
        /// </summary>
        private static int RotationOf(SKEncodedOrigin origin)
        {
            switch (origin)
            {
                case SKEncodedOrigin.BottomRight:
                    return 180;
                case SKEncodedOrigin.RightTop:
                    return 90;
                case SKEncodedOrigin.LeftBottom:
                    return 270;
                default:
                    return 0;
            }
        }
    }
}
