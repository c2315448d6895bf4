// Stand-in for the Rg.Plugins.Popup package: only the members this app calls.
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Enums;

namespace Rg.Plugins.Popup.Animations
{
    /// <summary>
    /// A popup moving in from PositionIn and out to PositionOut (Center: no move), with the
    /// background fading when HasBackgroundAnimation. Described only: nothing draws here.
    /// </summary>
    public class MoveAnimation : IPopupAnimation
    {
        public MoveAnimationOptions PositionIn { get; set; } = MoveAnimationOptions.Bottom;

        public MoveAnimationOptions PositionOut { get; set; } = MoveAnimationOptions.Bottom;

        public uint DurationIn { get; set; } = 300;

        public uint DurationOut { get; set; } = 300;

        public EasingType EasingIn { get; set; } = EasingType.Linear;

        public EasingType EasingOut { get; set; } = EasingType.Linear;

        public bool HasBackgroundAnimation { get; set; } = true;
    }
}
