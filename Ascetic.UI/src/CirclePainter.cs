// Part of the app's own control library (UILibrary): draws a CustomControl as a circle.
using System;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;
using Rectangle = Xamarin.Forms.Rectangle;

namespace Ascetic.UI
{
    /// <summary>
    /// The largest circle centred in the bounds.
    /// </summary>
    public class CirclePainter : ShapePainter
    {
        public override Geometry CreateGeometry(Rectangle bounds)
        {
            var radius = Math.Min(bounds.Width, bounds.Height) / 2;
            return new EllipseGeometry(bounds.Center, radius, radius);
        }
    }
}
