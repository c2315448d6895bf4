/*
 * Draws its rule by copying LineColor into BoxView's Color on every change; no copy is made for
 * the default, so an unset LineColor leaves Color at BoxView's own default.
 */
using Xamarin.Forms;

namespace bravirix.Views.Cells.LessonWidget
{
    /// <summary>
    /// The rule under a table cell, drawn in LineColor.
    /// </summary>
    public class DashedLineView : BoxView
    {
        public static readonly BindableProperty LineColorProperty =
            BindableProperty.Create(nameof(LineColor), typeof(Color), typeof(DashedLineView), Color.Default, propertyChanged: (b, o, n) => ((DashedLineView)b).Color = (Color)n);

        public Color LineColor
        {
            get { return (Color)GetValue(LineColorProperty); }
            set { SetValue(LineColorProperty, value); }
        }
    }
}
