/*
 * LoadDataTemplate builds a new card grid on every call and binds each part to the item's Image,
 * Title, IsConfirmed, UnseenMessages and UnseenMessagesState. The tap is wired to the page held in
 * root, so root has to be assigned before the template loads. Colours are dynamic resources and
 * follow theme changes, while the font family and label style are read from
 * Application.Current.Resources once, at build time.
 */
using Xamarin.Forms;

namespace bravirix.Views
{
    /// <summary>
    /// Builds MessengerPage's course card: the cover, the title with the confirmed mark, and the
    /// unread badge, hidden at zero. A tap opens the course's dialogs or chat through the page's
    /// view model.
    /// </summary>
    internal class CoursesItemTemplateLoader
    {
        /// <summary>
        /// Source of the tap binding; its ViewModel must expose NavigateToListOfDialogsCommand, or
        /// the tap binds to nothing.
        /// </summary>
        public MessengerPage root;

        public object[] parentValues;

        public object LoadDataTemplate()
        {
            // The 60-unit column holds the cover, the star column holds the title and the 40-unit
            // column holds the badge. Row 0 is the 70-unit card and row 1 is the 1-unit separator,
            // so zero row spacing puts the line directly under the card.
            var cardGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = 60 },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = 40 },
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = 70 },
                    new RowDefinition { Height = 1 },
                },
                ColumnSpacing = 10,
                RowSpacing = 0,
            };

            var tap = new TapGestureRecognizer();
            // The command belongs to the page's view model rather than the item, so the binding is
            // given an explicit source.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ViewModel.NavigateToListOfDialogsCommand", source: root));
            // The "." path passes the whole bound item, which tells the command which course was
            // tapped.
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            cardGrid.GestureRecognizers.Add(tap);

            var image = new Image
            {
                Aspect = Aspect.AspectFill,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };
            image.SetBinding(Image.SourceProperty, new Binding("Image"));
            // The frame clips the AspectFill image to a 50×50 rounded square; FourthColor shows
            // wherever the image does not cover it.
            var imageFrame = new Frame
            {
                HeightRequest = 50,
                WidthRequest = 50,
                CornerRadius = 10,
                Padding = new Thickness(0),
                HasShadow = false,
                IsClippedToBounds = true,
                VerticalOptions = LayoutOptions.Center,
                Content = image,
            };
            imageFrame.SetDynamicResource(VisualElement.BackgroundColorProperty, "FourthColor");
            cardGrid.Children.Add(imageFrame);

            var titleSpan = new Span();
            titleSpan.SetBinding(Span.TextProperty, new Binding("Title"));
            // The leading space keeps the glyph apart from the title text. The font family is
            // looked up once here, so a later resource change does not reach it.
            var confirmedSpan = new Span { Text = " \uE001", FontFamily = (string)Application.Current.Resources["Icon-Font"] };
            confirmedSpan.SetDynamicResource(Span.TextColorProperty, "ThirdColor");
            var confirmedTitle = new FormattedString();
            confirmedTitle.Spans.Add(titleSpan);
            confirmedTitle.Spans.Add(confirmedSpan);

            var titleLabel = new Label
            {
                Style = (Style)Application.Current.Resources["Subheader"],
                VerticalOptions = LayoutOptions.Center,
                MaxLines = 2,
            };
            titleLabel.SetBinding(Label.TextProperty, new Binding("Title"));
            // This label and the next share column 1 and both bind to IsConfirmed: this one
            // through the IsNot resource converter, the other directly.
            titleLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsConfirmed", converter: (IValueConverter)Application.Current.Resources["IsNot"]));
            Grid.SetColumn(titleLabel, 1);
            cardGrid.Children.Add(titleLabel);

            // Its text comes from the spans, whose titleSpan is already bound to Title, so no Text
            // binding is set here.
            var confirmedTitleLabel = new Label
            {
                Style = (Style)Application.Current.Resources["Subheader"],
                VerticalOptions = LayoutOptions.Center,
                MaxLines = 2,
                FormattedText = confirmedTitle,
            };
            confirmedTitleLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsConfirmed"));
            Grid.SetColumn(confirmedTitleLabel, 1);
            cardGrid.Children.Add(confirmedTitleLabel);

            var unseenLabel = new Label
            {
                FontSize = 14,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
            };
            unseenLabel.SetBinding(Label.TextProperty, new Binding("UnseenMessages"));
            unseenLabel.SetDynamicResource(Label.TextColorProperty, "FourthColor");
            var unseenFrame = new Frame
            {
                HeightRequest = 16,
                WidthRequest = 36,
                CornerRadius = 8,
                Padding = new Thickness(0),
                HasShadow = false,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Content = unseenLabel,
            };
            unseenFrame.SetDynamicResource(VisualElement.BackgroundColorProperty, "SecondColor");
            // The badge's visibility follows UnseenMessagesState, not UnseenMessages, so the item
            // alone decides when it shows.
            unseenFrame.SetBinding(VisualElement.IsVisibleProperty, new Binding("UnseenMessagesState"));
            Grid.SetColumn(unseenFrame, 2);
            cardGrid.Children.Add(unseenFrame);

            var separator = new BoxView { HeightRequest = 1 };
            separator.SetDynamicResource(VisualElement.BackgroundColorProperty, "FirstColor");
            Grid.SetRow(separator, 1);
            // Spanning all three columns makes the separator run under the cover, title and badge
            // alike.
            Grid.SetColumnSpan(separator, 3);
            cardGrid.Children.Add(separator);

            return cardGrid;
        }
    }
}
