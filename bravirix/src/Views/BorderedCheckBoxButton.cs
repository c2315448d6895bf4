/*
 * Draws a check box as a 20-square bordered frame with a 10-square rounded box centred in it; only
 * that inner box ever changes. Changing either IsChecked or CheckedBackgroundColor calls Paint,
 * which recomputes the fill from both, so the order they are set in does not matter.
 */
using Xamarin.Forms;

namespace bravirix.Views
{
    /// <summary>
    /// A square check box: a bordered frame whose inner box takes CheckedBackgroundColor when
    /// checked.
    /// </summary>
    public class BorderedCheckBoxButton : ContentView
    {
        /// <summary>
        /// Binds two-way by default, so a value set on the control is written back to a bound
        /// source.
        /// </summary>
        public static readonly BindableProperty IsCheckedProperty =
            BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(BorderedCheckBoxButton), false, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((BorderedCheckBoxButton)b).Paint());

        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        public static readonly BindableProperty CheckedBackgroundColorProperty =
            BindableProperty.Create(nameof(CheckedBackgroundColor), typeof(Color), typeof(BorderedCheckBoxButton), Color.Default, propertyChanged: (b, o, n) => ((BorderedCheckBoxButton)b).Paint());

        public Color CheckedBackgroundColor
        {
            get { return (Color)GetValue(CheckedBackgroundColorProperty); }
            set { SetValue(CheckedBackgroundColorProperty, value); }
        }

        /// <summary>
        /// The inner box; Paint alone changes its colour after construction.
        /// </summary>
        private readonly BoxView box;

        public BorderedCheckBoxButton()
        {
            // It starts transparent to match the unchecked default, because Paint runs only on a
            // property change and never in the constructor.
            box = new BoxView { WidthRequest = 10, HeightRequest = 10, CornerRadius = 2, BackgroundColor = Color.Transparent, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
            var frame = new Frame { WidthRequest = 20, HeightRequest = 20, CornerRadius = 4, HasShadow = false, Padding = 0, BackgroundColor = Color.Transparent, HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Start, Content = box };
            frame.SetDynamicResource(Frame.BorderColorProperty, "SecondColor");
            Content = frame;
        }

        private void Paint()
        {
            box.BackgroundColor = IsChecked ? CheckedBackgroundColor : Color.Transparent;
        }
    }
}
