// Part of the app's own control library (UILibrary): the corners a RoundedCornerPainter rounds.
using System;

namespace Ascetic.UI
{
    /// <summary>
    /// Corners, clockwise from the top left; XAML combines them as "TopLeft,BottomLeft".
    /// </summary>
    [Flags]
    public enum CornersEnum
    {
        TopLeft = 1,
        TopRight = 2,
        BottomRight = 4,
        BottomLeft = 8
    }
}
