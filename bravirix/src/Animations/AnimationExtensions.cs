using System.Threading.Tasks;
using Xamarin.Forms;

namespace bravirix.Animations
{
    /// <summary>
    /// Small animations of the app's cards.
    /// </summary>
    public static class AnimationExtensions
    {
        /// <summary>
        /// A tap grows the view to scale and brings it back.
        /// </summary>
        public static void OnPress(this View view, float scale)
        {
            var press = new TapGestureRecognizer();
            press.Tapped += async (sender, e) =>
            {
                await view.ScaleTo(scale, 100);
                await view.ScaleTo(1, 100);
            };
            view.GestureRecognizers.Add(press);
        }

        /// <summary>
        /// Turns the view by degrees and leaves it upright again.
        /// </summary>
        public static async Task Rotate(this View view, double degrees)
        {
            await view.RotateTo(view.Rotation + degrees, 700, Easing.CubicInOut);
            view.Rotation = 0;
        }

        /// <summary>
        /// One soft beat: the view grows by 5% and shrinks back.
        /// </summary>
        public static async Task Pulsate(this View view)
        {
            await view.ScaleTo(1.05, 300, Easing.SinInOut);
            await view.ScaleTo(1, 300, Easing.SinInOut);
        }

        /// <summary>
        /// Places the view in its AbsoluteLayout.
        /// </summary>
        public static void LayOut(this View view, Rectangle input, AbsoluteLayoutFlags flags)
        {
            AbsoluteLayout.SetLayoutBounds(view, input);
            AbsoluteLayout.SetLayoutFlags(view, flags);
        }
    }
}
