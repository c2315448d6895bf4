/*
 * A banner that starts hidden: a rounded frame whose label shows LabelText, coloured from the
 * dynamic resources PrimaryAltTextColor and ThirdColor.
 */
using Xamarin.Forms;

namespace bravirix.Views
{
    /// <summary>
    /// A banner with a success text; its page shows and hides it.
    /// </summary>
    public class SuccessFrame : ContentView
    {
        public static readonly BindableProperty LabelTextProperty = BindableProperty.Create(
            nameof(LabelText), typeof(string), typeof(SuccessFrame), null);

        public SuccessFrame()
        {
            // The banner stays hidden until its owner sets IsVisible.
            IsVisible = false;
            VerticalOptions = LayoutOptions.Start;
            Margin = new Thickness(20);
            var label = new Label();
            // The label binds to this view, not to the inherited binding context, so LabelText set
            // on the banner reaches it whatever context the page gives.
            label.SetBinding(Label.TextProperty, new Binding(nameof(LabelText), source: this));
            label.SetDynamicResource(Label.TextColorProperty, "PrimaryAltTextColor");
            var frame = new Frame { CornerRadius = 7, HasShadow = false, Content = label };
            frame.SetDynamicResource(BackgroundColorProperty, "ThirdColor");
            Content = frame;
        }

        public string LabelText
        {
            get => (string)GetValue(LabelTextProperty);
            set => SetValue(LabelTextProperty, value);
        }
    }
}
