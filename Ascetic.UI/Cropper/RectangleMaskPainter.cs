// Part of the app's own photo cropper (Ascetic.Plugins.Cropper): a rectangular crop mask.
using Xamarin.Forms.Shapes;
using Rectangle = Xamarin.Forms.Rectangle;

namespace Ascetic.UI
{
    /// <summary>
    /// A plain rectangular mask of the MaskWidth:MaskHeight ratio.
    /// </summary>
    public class RectangleMaskPainter : MaskPainter
    {
        public override Geometry CreateMaskGeometry(Rectangle bounds)
        {
            return new RectangleGeometry(bounds);
        }
    }
}
