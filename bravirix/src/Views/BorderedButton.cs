/*
 * Lays out a 60-high grid with two equal rows and a star and an auto column. A rounded frame
 * spanning all four cells draws the border. The placeholder sits at the bottom of the first row
 * and the value label at the top of the second, so the two texts meet at the middle line. The
 * image sits in the auto column across both rows. Every child is input-transparent, so a tap falls
 * through them to the button itself.
 */
using Ascetic.UI;
using Xamarin.Forms;

namespace bravirix.Views
{
    /// <summary>
    /// A bordered field that is tapped rather than typed into: the placeholder above the value,
    /// and an optional image on the right. The tap runs Command.
    /// </summary>
    public class BorderedButton : BaseCustomButton
    {
        /// <summary>
        /// All three properties default to null and are read only through the bindings made in the
        /// constructor.
        /// </summary>
        public static readonly BindableProperty PlaceholderTextProperty = BindableProperty.Create(
            nameof(PlaceholderText), typeof(string), typeof(BorderedButton), null);

        public static readonly BindableProperty LabelTextProperty = BindableProperty.Create(
            nameof(LabelText), typeof(string), typeof(BorderedButton), null);

        public static readonly BindableProperty ImageSourceProperty = BindableProperty.Create(
            nameof(ImageSource), typeof(ImageSource), typeof(BorderedButton), null);

        public BorderedButton()
        {
            // Split over two star rows, this gives each text row 30 units.
            HeightRequest = 60;
            RowSpacing = 0;
            ColumnSpacing = 0;
            HorizontalOptions = LayoutOptions.Fill;
            VerticalOptions = LayoutOptions.Center;
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            // The auto column is as wide as the image needs: 16 for the image plus its 16 right
            // margin, 32 in all.
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            // InputTransparent keeps the frame from taking the taps meant for the button
            // underneath.
            var frame = new Frame
            {
                BackgroundColor = Color.Transparent,
                CornerRadius = 7,
                HasShadow = false,
                InputTransparent = true
            };
            // A dynamic resource, so the border follows the app's theme if the resource is
            // replaced later.
            frame.SetDynamicResource(Frame.BorderColorProperty, "SecondColor");
            Grid.SetRowSpan(frame, 2);
            Grid.SetColumnSpan(frame, 2);
            Children.Add(frame);

            var placeholder = new Label
            {
                VerticalTextAlignment = TextAlignment.End,
                Margin = new Thickness(16, 0),
                MaxLines = 1,
                LineBreakMode = LineBreakMode.TailTruncation,
                InputTransparent = true
            };
            // The source is the control itself, so the label shows the control's PlaceholderText
            // and not a value from the BindingContext.
            placeholder.SetBinding(Label.TextProperty, new Binding(nameof(PlaceholderText), source: this));
            placeholder.SetDynamicResource(Label.TextColorProperty, "SecondaryTextColor");
            Children.Add(placeholder);

            var label = new Label
            {
                VerticalTextAlignment = TextAlignment.Start,
                Margin = new Thickness(16, 0),
                MaxLines = 1,
                LineBreakMode = LineBreakMode.TailTruncation,
                InputTransparent = true
            };
            label.SetBinding(Label.TextProperty, new Binding(nameof(LabelText), source: this));
            label.SetDynamicResource(Label.TextColorProperty, "PrimaryTextColor");
            Grid.SetRow(label, 1);
            Children.Add(label);

            var image = new Image
            {
                WidthRequest = 16,
                HeightRequest = 16,
                Margin = new Thickness(0, 0, 16, 0),
                VerticalOptions = LayoutOptions.Center,
                InputTransparent = true
            };
            image.SetBinding(Image.SourceProperty, new Binding(nameof(ImageSource), source: this));
            // The converter is looked up once, in the constructor, so the application resources
            // must already hold an "IsNotNull" entry when the button is built; the image hides
            // while ImageSource is null.
            image.SetBinding(IsVisibleProperty, new Binding(nameof(ImageSource), source: this, converter: (IValueConverter)Application.Current.Resources["IsNotNull"]));
            Grid.SetColumn(image, 1);
            Grid.SetRowSpan(image, 2);
            Children.Add(image);
        }

        public string PlaceholderText
        {
            get => (string)GetValue(PlaceholderTextProperty);
            set => SetValue(PlaceholderTextProperty, value);
        }

        public string LabelText
        {
            get => (string)GetValue(LabelTextProperty);
            set => SetValue(LabelTextProperty, value);
        }

        public ImageSource ImageSource
        {
            get => (ImageSource)GetValue(ImageSourceProperty);
            set => SetValue(ImageSourceProperty, value);
        }
    }
}
