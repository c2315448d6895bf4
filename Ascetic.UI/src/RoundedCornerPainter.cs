// Part of the app's own control library (UILibrary): draws a CustomControl as a rectangle with some corners rounded.
using System;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;
using Rectangle = Xamarin.Forms.Rectangle;

namespace Ascetic.UI
{
    /// <summary>
    /// The bounds as a rectangle whose chosen Corners are rounded by CornerRadius (at most half
    /// the shorter side); the other corners stay square. Two halves rounding their outer corners
    /// make one pill.
    /// </summary>
    public class RoundedCornerPainter : ShapePainter
    {
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(
            propertyName: nameof(CornerRadius),
            returnType: typeof(double),
            declaringType: typeof(RoundedCornerPainter),
            defaultValue: 0d);

        public static readonly BindableProperty CornersProperty = BindableProperty.Create(
            propertyName: nameof(Corners),
            returnType: typeof(CornersEnum),
            declaringType: typeof(RoundedCornerPainter),
            defaultValue: CornersEnum.TopLeft | CornersEnum.TopRight | CornersEnum.BottomRight | CornersEnum.BottomLeft);

        public double CornerRadius
        {
            get => (double)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        public CornersEnum Corners
        {
            get => (CornersEnum)GetValue(CornersProperty);
            set => SetValue(CornersProperty, value);
        }

        public override Geometry CreateGeometry(Rectangle bounds)
        {
            var radius = Math.Max(0, Math.Min(CornerRadius, Math.Min(bounds.Width, bounds.Height) / 2));
            var topLeft = Corners.HasFlag(CornersEnum.TopLeft) ? radius : 0;
            var topRight = Corners.HasFlag(CornersEnum.TopRight) ? radius : 0;
            var bottomRight = Corners.HasFlag(CornersEnum.BottomRight) ? radius : 0;
            var bottomLeft = Corners.HasFlag(CornersEnum.BottomLeft) ? radius : 0;

            // Clockwise from the end of the top-left corner; each rounded corner is a quarter arc.
            var figure = new PathFigure
            {
                StartPoint = new Point(bounds.Left + topLeft, bounds.Top),
                IsClosed = true,
                IsFilled = true
            };
            figure.Segments.Add(new LineSegment(new Point(bounds.Right - topRight, bounds.Top)));
            AddCorner(figure, topRight, new Point(bounds.Right, bounds.Top + topRight));
            figure.Segments.Add(new LineSegment(new Point(bounds.Right, bounds.Bottom - bottomRight)));
            AddCorner(figure, bottomRight, new Point(bounds.Right - bottomRight, bounds.Bottom));
            figure.Segments.Add(new LineSegment(new Point(bounds.Left + bottomLeft, bounds.Bottom)));
            AddCorner(figure, bottomLeft, new Point(bounds.Left, bounds.Bottom - bottomLeft));
            figure.Segments.Add(new LineSegment(new Point(bounds.Left, bounds.Top + topLeft)));
            AddCorner(figure, topLeft, new Point(bounds.Left + topLeft, bounds.Top));

            var geometry = new PathGeometry();
            geometry.Figures.Add(figure);
            return geometry;
        }

        private static void AddCorner(PathFigure figure, double radius, Point end)
        {
            if (radius > 0)
            {
                figure.Segments.Add(new ArcSegment(end, new Size(radius, radius), 0, SweepDirection.Clockwise, false));
            }
        }
    }
}
