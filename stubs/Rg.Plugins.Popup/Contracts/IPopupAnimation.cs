// Stand-in for the Rg.Plugins.Popup package: only the members this app calls.
using Rg.Plugins.Popup.Enums;

namespace Rg.Plugins.Popup.Contracts
{
    /// <summary>
    /// How a popup comes in and goes out. Nothing draws here, so the values are only described.
    /// </summary>
    public interface IPopupAnimation
    {
        uint DurationIn { get; }

        uint DurationOut { get; }

        EasingType EasingIn { get; }

        EasingType EasingOut { get; }
    }
}
