// Part of the app's own photo cropper (Ascetic.Plugins.Cropper): the base of the crop masks.
using System;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;
using Rectangle = Xamarin.Forms.Rectangle;

namespace Ascetic.UI
{
    /// <summary>
    /// The crop mask of an ImageCropperView: its aspect ratio is MaskWidth:MaskHeight (4 and 3
    /// give a 4:3 mask), and a subclass gives its outline. A ratio with a side of zero or less
    /// takes the whole photo.
    /// </summary>
    public abstract class MaskPainter : BindableObject
    {
        public static readonly BindableProperty MaskWidthProperty = BindableProperty.Create(
            propertyName: nameof(MaskWidth),
            returnType: typeof(double),
            declaringType: typeof(MaskPainter),
            defaultValue: 1d);

        public static readonly BindableProperty MaskHeightProperty = BindableProperty.Create(
            propertyName: nameof(MaskHeight),
            returnType: typeof(double),
            declaringType: typeof(MaskPainter),
            defaultValue: 1d);

        public double MaskWidth
        {
            get => (double)GetValue(MaskWidthProperty);
            set => SetValue(MaskWidthProperty, value);
        }

        public double MaskHeight
        {
            get => (double)GetValue(MaskHeightProperty);
            set => SetValue(MaskHeightProperty, value);
        }

        /// <summary>
        /// The outline of the mask that fills the given bounds.
        /// </summary>
        public abstract Geometry CreateMaskGeometry(Rectangle bounds);

        /// <summary>
        /// The largest rectangle of the mask's ratio centred in the area.
        /// </summary>
        public Rectangle GetMaskBounds(Rectangle area)
        {
            return Fit(area, MaskWidth, MaskHeight);
        }

        internal static Rectangle Fit(Rectangle area, double ratioWidth, double ratioHeight)
        {
            if (ratioWidth <= 0 || ratioHeight <= 0 || area.Width <= 0 || area.Height <= 0)
            {
                return area;
            }

            var width = area.Width;
            var height = width * ratioHeight / ratioWidth;
            if (height > area.Height)
            {
                height = area.Height;
                width = height * ratioWidth / ratioHeight;
            }
            return new Rectangle(
                area.X + (area.Width - width) / 2,
                area.Y + (area.Height - height) / 2,
                width,
                height);
        }
    }
}
