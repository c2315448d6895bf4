// Stand-in for Mono.Android's Android.Graphics: colours, fonts, bitmaps and the drawables the
// native cells set (a rounded tinted shape, a bitmap with the address or resource it shows).
using System;
using System.Globalization;

namespace Android.Graphics
{
    public struct Color
    {
        public Color(int argb)
        {
            ToArgb = argb;
        }

        public int ToArgb { get; }

        public byte A => (byte)(ToArgb >> 24);

        public byte R => (byte)(ToArgb >> 16);

        public byte G => (byte)(ToArgb >> 8);

        public byte B => (byte)ToArgb;

        public static Color Wheat => new Color(unchecked((int)0xFFF5DEB3));

        /// <summary>
        /// "#RRGGBB" or "#AARRGGBB"; anything else throws, as on Android.
        /// </summary>
        public static Color ParseColor(string colorString)
        {
            if (colorString == null || !colorString.StartsWith("#") || (colorString.Length != 7 && colorString.Length != 9)
                || !uint.TryParse(colorString.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var value))
            {
                throw new ArgumentException("Unknown color");
            }

            return new Color(unchecked((int)(colorString.Length == 7 ? 0xFF000000 | value : value)));
        }

        public override string ToString()
        {
            return $"#{(uint)ToArgb:X8}";
        }
    }

    public enum TypefaceStyle
    {
        Normal = 0,
        Bold = 1,
        Italic = 2,
        BoldItalic = 3
    }

    public class Typeface
    {
        private Typeface(string family, TypefaceStyle style)
        {
            Family = family;
            Style = style;
        }

        public string Family { get; }

        public TypefaceStyle Style { get; }

        public static Typeface Create(string familyName, TypefaceStyle style)
        {
            return new Typeface(familyName, style);
        }
    }

    public class Bitmap
    {
        public Bitmap(string source)
        {
            Source = source;
        }

        public string Source { get; }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable
    {
    }

    /// <summary>
    /// A bitmap and where it comes from (an address, or the name of a packed resource).
    /// </summary>
    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable(string source)
        {
            Source = source;
        }

        public string Source { get; }
    }

    public class GradientDrawable : Drawable
    {
        public float CornerRadius { get; private set; }

        public Color Color { get; private set; }

        public void SetCornerRadius(float radius)
        {
            CornerRadius = radius;
        }

        public void SetColor(Color color)
        {
            Color = color;
        }
    }
}
