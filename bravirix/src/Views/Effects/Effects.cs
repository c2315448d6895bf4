/*
 * Routing effects and the attached properties that carry their settings. ImageTintEffect and
 * ImageButtonTintEffect each pair with a static class holding a TintColor attached property.
 * ViewShadowEffect keeps its settings as plain properties on the effect itself. BorderEffect and
 * JustifyEffect have attached properties only, with no RoutingEffect class here. Each
 * RoutingEffect is found by the id passed to base, so that string must match a platform export for
 * the effect to do anything.
 */
using Xamarin.Forms;

namespace bravirix.Views.Effects
{
    /// <summary>
    /// Routing effects of the app; each platform effect is exported as "bravirix.{Name}".
    /// </summary>
    public class ImageTintEffect : RoutingEffect
    {
        /// <summary>
        /// The id is the "bravirix" resolution group followed by the effect name; if no platform
        /// exports it, adding the effect has no visible result.
        /// </summary>
        public ImageTintEffect() : base("bravirix.ImageTintEffect")
        {
        }
    }

    public static class ImageTintEffectParameters
    {
        /// <summary>
        /// The property is attached to the view rather than the effect, so it can be set, bound or
        /// styled per view; it is Color.Default when never set.
        /// </summary>
        public static readonly BindableProperty TintColorProperty =
            BindableProperty.CreateAttached("TintColor", typeof(Color), typeof(ImageTintEffectParameters), Color.Default);

        public static Color GetTintColor(BindableObject view) => (Color)view.GetValue(TintColorProperty);

        public static void SetTintColor(BindableObject view, Color value) => view.SetValue(TintColorProperty, value);
    }

    public class ImageButtonTintEffect : RoutingEffect
    {
        public ImageButtonTintEffect() : base("bravirix.ImageButtonTintEffect")
        {
        }
    }

    public static class ImageButtonTintEffectParameters
    {
        /// <summary>
        /// Having its own owner type makes this TintColor a property distinct from the image tint,
        /// even though both share the name.
        /// </summary>
        public static readonly BindableProperty TintColorProperty =
            BindableProperty.CreateAttached("TintColor", typeof(Color), typeof(ImageButtonTintEffectParameters), Color.Default);

        public static Color GetTintColor(BindableObject view) => (Color)view.GetValue(TintColorProperty);

        public static void SetTintColor(BindableObject view, Color value) => view.SetValue(TintColorProperty, value);
    }

    public class ViewShadowEffect : RoutingEffect
    {
        public ViewShadowEffect() : base("bravirix.ViewShadowEffect")
        {
        }

        /// <summary>
        /// These are plain properties, not bindable ones, so they can be set on the effect in XAML
        /// but cannot be bound or set by a style.
        /// </summary>
        public float Radius { get; set; }

        public float DistanceX { get; set; }

        public float DistanceY { get; set; }

        public Color Color { get; set; }
    }

    /// <summary>
    /// Rounded, coloured border of a view.
    /// </summary>
    public static class BorderEffect
    {
        /// <summary>
        /// Both colours default to Color.Default.
        /// </summary>
        public static readonly BindableProperty ColorProperty =
            BindableProperty.CreateAttached("Color", typeof(Color), typeof(BorderEffect), Color.Default);

        public static readonly BindableProperty BackgroundContentColorProperty =
            BindableProperty.CreateAttached("BackgroundContentColor", typeof(Color), typeof(BorderEffect), Color.Default);

        /// <summary>
        /// The default is written 0.0 because a BindableProperty's default must match its double
        /// type; an int 0 would fail when the property is created.
        /// </summary>
        public static readonly BindableProperty RadiusProperty =
            BindableProperty.CreateAttached("Radius", typeof(double), typeof(BorderEffect), 0.0);

        public static readonly BindableProperty WidthProperty =
            BindableProperty.CreateAttached("Width", typeof(double), typeof(BorderEffect), 0.0);

        public static Color GetColor(BindableObject view) => (Color)view.GetValue(ColorProperty);

        public static void SetColor(BindableObject view, Color value) => view.SetValue(ColorProperty, value);

        public static Color GetBackgroundContentColor(BindableObject view) => (Color)view.GetValue(BackgroundContentColorProperty);

        public static void SetBackgroundContentColor(BindableObject view, Color value) => view.SetValue(BackgroundContentColorProperty, value);

        public static double GetRadius(BindableObject view) => (double)view.GetValue(RadiusProperty);

        public static void SetRadius(BindableObject view, double value) => view.SetValue(RadiusProperty, value);

        public static double GetWidth(BindableObject view) => (double)view.GetValue(WidthProperty);

        public static void SetWidth(BindableObject view, double value) => view.SetValue(WidthProperty, value);
    }

    /// <summary>
    /// Justified text of a label.
    /// </summary>
    public static class JustifyEffect
    {
        /// <summary>
        /// Justification is off unless IsJustify is set to true.
        /// </summary>
        public static readonly BindableProperty IsJustifyProperty =
            BindableProperty.CreateAttached("IsJustify", typeof(bool), typeof(JustifyEffect), false);

        public static bool GetIsJustify(BindableObject view) => (bool)view.GetValue(IsJustifyProperty);

        public static void SetIsJustify(BindableObject view, bool value) => view.SetValue(IsJustifyProperty, value);
    }
}
