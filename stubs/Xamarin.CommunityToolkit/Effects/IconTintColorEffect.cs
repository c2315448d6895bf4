// Stand-in for the Xamarin.CommunityToolkit package: only the members this app calls.
using System.Linq;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Effects
{
    /// <summary>
    /// The attached TintColor of an icon. No platform effect exists here, so the colour is only
    /// kept: setting it adds this effect to the element's Effects, resetting it removes the effect.
    /// </summary>
    public class IconTintColorEffect : RoutingEffect
    {
        public static readonly BindableProperty TintColorProperty = BindableProperty.CreateAttached(
            "TintColor",
            typeof(Color),
            typeof(IconTintColorEffect),
            Color.Default,
            propertyChanged: OnTintColorChanged);

        public IconTintColorEffect()
            : base("xct.IconTintColorEffect")
        {
        }

        public static Color GetTintColor(BindableObject bindable)
        {
            return (Color)bindable.GetValue(TintColorProperty);
        }

        public static void SetTintColor(BindableObject bindable, Color value)
        {
            bindable.SetValue(TintColorProperty, value);
        }

        private static void OnTintColorChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is Element element))
            {
                return;
            }

            var effect = element.Effects.OfType<IconTintColorEffect>().FirstOrDefault();
            if ((Color)newValue == Color.Default)
            {
                if (effect != null)
                {
                    element.Effects.Remove(effect);
                }
            }
            else if (effect == null)
            {
                element.Effects.Add(new IconTintColorEffect());
            }
        }
    }
}
