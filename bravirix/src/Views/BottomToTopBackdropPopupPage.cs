using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace bravirix.Views
{
    /// <summary>
    /// A popup that slides up from the bottom of the screen as a sheet.
    /// </summary>
    public class BottomToTopBackdropPopupPage : PopupPage
    {
        public BottomToTopBackdropPopupPage()
        {
            Animation = new MoveAnimation
            {
                PositionIn = MoveAnimationOptions.Bottom,
                PositionOut = MoveAnimationOptions.Bottom,
                DurationIn = 250,
                DurationOut = 200,
                EasingIn = EasingType.SinOut,
                EasingOut = EasingType.SinIn,
                HasBackgroundAnimation = true
            };
        }
    }
}
