// Part of the app's own control library (UILibrary): a content view drawn as a shape with a fill and a border.
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;
using Rectangle = Xamarin.Forms.Rectangle;

namespace Ascetic.UI
{
    /// <summary>
    /// A content view drawn as the outline its CustomPainter gives (a plain rectangle without
    /// one), filled with BackgroundColor and stroked BorderWidth wide in BorderColor, with its
    /// Content on top. BackgroundColor here is the shape's fill and hides the view's own
    /// rectangular background, which stays transparent.
    /// </summary>
    public class CustomControl : ContentView
    {
        /// <summary>
        /// A width of zero or less draws no border; UpdateShape clamps negative values to 0.
        /// </summary>
        public static readonly BindableProperty BorderWidthProperty = BindableProperty.Create(
            propertyName: nameof(BorderWidth),
            returnType: typeof(double),
            declaringType: typeof(CustomControl),
            defaultValue: 0d,
            propertyChanged: OnShapePropertyChanged);

        /// <summary>
        /// Hides the inherited property: code and XAML that see a CustomControl set this one, which
        /// only fills the shape, while code that sets BackgroundColor through a base-class
        /// reference sets the view's own rectangular background instead.
        /// </summary>
        public static new readonly BindableProperty BackgroundColorProperty = BindableProperty.Create(
            propertyName: nameof(BackgroundColor),
            returnType: typeof(Color),
            declaringType: typeof(CustomControl),
            defaultValue: Color.Default,
            propertyChanged: OnShapePropertyChanged);

        /// <summary>
        /// Left at Color.Default, no stroke is drawn even when BorderWidth is above zero.
        /// </summary>
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(
            propertyName: nameof(BorderColor),
            returnType: typeof(Color),
            declaringType: typeof(CustomControl),
            defaultValue: Color.Default,
            propertyChanged: OnShapePropertyChanged);

        public static readonly BindableProperty CustomPainterProperty = BindableProperty.Create(
            propertyName: nameof(CustomPainter),
            returnType: typeof(ShapePainter),
            declaringType: typeof(CustomControl),
            defaultValue: null,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                var control = (CustomControl)bindable;
                // Unhooks the replaced painter so its later property changes no longer redraw this
                // control.
                if (oldValue is ShapePainter oldPainter)
                {
                    oldPainter.PropertyChanged -= control.OnPainterPropertyChanged;
                }
                if (newValue is ShapePainter newPainter)
                {
                    // Gives the painter the control's binding context so the painter's own
                    // bindings resolve against the same view model.
                    SetInheritedBindingContext(newPainter, control.BindingContext);
                    newPainter.PropertyChanged += control.OnPainterPropertyChanged;
                }
                control.UpdateShape();
            });

        /// <summary>
        /// Created only when the control template is built, so it is null until then and
        /// UpdateShape does nothing.
        /// </summary>
        private Path shape;

        public CustomControl()
        {
            ControlTemplate = new ControlTemplate(() =>
            {
                // InputTransparent lets taps pass the shape; it is placed before the
                // ContentPresenter so Content is drawn over it.
                shape = new Path { InputTransparent = true };
                // Property changes made before the template was built were skipped while shape was
                // null; this call applies them.
                UpdateShape();
                return new Grid
                {
                    Padding = 0,
                    RowSpacing = 0,
                    ColumnSpacing = 0,
                    Children = { shape, new ContentPresenter() }
                };
            });
            // The outline depends on Width and Height, so each resize rebuilds it.
            SizeChanged += (sender, e) => UpdateShape();
        }

        public double BorderWidth
        {
            get => (double)GetValue(BorderWidthProperty);
            set => SetValue(BorderWidthProperty, value);
        }

        public new Color BackgroundColor
        {
            get => (Color)GetValue(BackgroundColorProperty);
            set => SetValue(BackgroundColorProperty, value);
        }

        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }

        public ShapePainter CustomPainter
        {
            get => (ShapePainter)GetValue(CustomPainterProperty);
            set => SetValue(CustomPainterProperty, value);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Keeps the painter's bindings following the control's new binding context.
            if (CustomPainter != null)
            {
                SetInheritedBindingContext(CustomPainter, BindingContext);
            }
        }

        private static void OnShapePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((CustomControl)bindable).UpdateShape();
        }

        private void OnPainterPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateShape();
        }

        private void UpdateShape()
        {
            if (shape == null)
            {
                return;
            }

            var borderWidth = Math.Max(0, BorderWidth);
            // Color.Default leaves the shape unfilled, so the view shows through as transparent.
            shape.Fill = BackgroundColor.IsDefault ? null : new SolidColorBrush(BackgroundColor);
            shape.Stroke = borderWidth > 0 && !BorderColor.IsDefault ? new SolidColorBrush(BorderColor) : null;
            shape.StrokeThickness = borderWidth;

            // Before the first layout the size is not positive, so no outline is drawn.
            if (Width <= 0 || Height <= 0)
            {
                shape.Data = null;
                return;
            }

            // The stroke is centred on the outline, so the outline is inset by half the border to
            // keep the whole border inside the control.
            var bounds = new Rectangle(
                borderWidth / 2,
                borderWidth / 2,
                Math.Max(0, Width - borderWidth),
                Math.Max(0, Height - borderWidth));
            // With Width 100, Height 40 and BorderWidth 2 the bounds are (1, 1, 98, 38); the
            // 2-wide stroke centred on them then spans 0 to 100 by 0 to 40. A border wider than
            // the control gives bounds of zero size.
            shape.Data = CustomPainter != null
                ? CustomPainter.CreateGeometry(bounds)
                : new RectangleGeometry(bounds);
        }
    }
}
