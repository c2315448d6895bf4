// Part of the app's own control library (UILibrary): the base of the shapes a CustomControl is drawn as.
using Xamarin.Forms;
using Xamarin.Forms.Shapes;
using Rectangle = Xamarin.Forms.Rectangle;

namespace Ascetic.UI
{
    /// <summary>
    /// Gives the outline of a CustomControl. A painter's bindable properties may change at any
    /// time; the control redraws on each change.
    /// </summary>
    public abstract class ShapePainter : BindableObject
    {
        /// <summary>
        /// The outline that fills the given bounds, in the control's own coordinates.
        /// </summary>
        public abstract Geometry CreateGeometry(Rectangle bounds);
    }
}
