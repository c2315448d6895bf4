/*
 * Builds the view for each course card on this page in code and hands it out as a DataTemplate.
 * The card is a rounded frame holding a cover image or a tinted placeholder, a dark top gradient,
 * a title that can carry an icon, and a pill-shaped badge with lesson and test counts. Item values
 * (Image, Title, IsConfirmed, NumberOfLessons, NumberOfTests) bind to each card's own binding
 * context. Card height and the commands bind through PageBinding to the enclosing ContentPage, so
 * every card shares them. FindResource supplies styles, converters, fonts and colors once, while
 * SetDynamicResource calls keep colors following resource changes.
 */
using System;
using bravirix.ViewModels.PagesViewModels;
using bravirix.Views.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace bravirix.Views
{
    public partial class CoursesStartPage : BaseContentPage<CoursesStartPageViewModel>
    {
        /// <summary>
        /// Checks the page's own ResourceDictionary first, then falls back to the application
        /// dictionary, so a page-level key overrides an app-level one. The fallback uses the
        /// indexer, which throws KeyNotFoundException when neither dictionary has the key. The
        /// value is read once when the card is built; later changes to that resource are not picked
        /// up.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }

        /// <summary>
        /// Binds against the nearest ancestor ContentPage rather than the card's binding context,
        /// which is the course item. A path like "ViewModel.CourseFrameHeight" therefore resolves
        /// on the page. The binding only gets a source once the card sits in the visual tree under
        /// that page.
        /// </summary>
        private static Binding PageBinding(string path)
        {
            return new Binding(path, source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ContentPage)));
        }

        private DataTemplate CreateCourseTemplate()
        {
            // The Func overload calls CreateCourseView each time the template is instantiated, so
            // every card gets its own element tree, name scope and gesture recognizers.
            return new DataTemplate(CreateCourseView);
        }

        private object CreateCourseView()
        {
            var root = new Grid();
            // Each card gets its own name scope so that registering "CourseFrame" in every card
            // does not collide. Registering the same name twice in one scope throws.
            INameScope nameScope = new NameScope();
            NameScope.SetNameScope(root, nameScope);

            var courseFrame = new Frame
            {
                StyleId = "CourseFrame",
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0),
                Margin = new Thickness(0, 20, 2, 0),
                HasShadow = false,
                CornerRadius = 10f,
                BackgroundColor = (Color)FindResource("FourthColor"),
                IsClippedToBounds = true
            };
            nameScope.RegisterName("CourseFrame", courseFrame);
            // All cards read the same height value from the page, so changing it resizes every
            // card at once.
            courseFrame.SetBinding(VisualElement.HeightRequestProperty, PageBinding("ViewModel.CourseFrameHeight"));

            var frameTap = new TapGestureRecognizer();
            frameTap.SetBinding(TapGestureRecognizer.CommandProperty, PageBinding("ViewModel.NavigateToListOfDialogsCommand"));
            // Binding "." passes the course item itself to the navigation command, so the page
            // knows which course was tapped.
            frameTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            courseFrame.GestureRecognizers.Add(frameTap);

            // Star rows split the height 2:1 with no spacing; for a card height of 150, row 0 gets
            // 100 and row 1 gets 50. The image layers span both rows, and the badge sits in row 1.
            // Children added later draw above earlier ones.
            var contentGrid = new LightGrid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(2, GridUnitType.Star) },
                    new RowDefinition { Height = GridLength.Star }
                },
                RowSpacing = 0
            };

            var courseImage = new Image
            {
                Aspect = Aspect.AspectFill,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRowSpan(courseImage, 2);
            courseImage.SetBinding(Image.SourceProperty, new Binding("Image"));
            courseImage.SetBinding(VisualElement.HeightRequestProperty, PageBinding("ViewModel.CourseFrameHeight"));
            // The cover and the placeholder grid bind to the same Image value through different
            // converters from resources. Those converters decide which of the two is visible.
            courseImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("Image", converter: (IValueConverter)FindResource("IsNotNullOrEmptyString")));
            contentGrid.Children.Add(courseImage);

            var emptyGrid = new LightGrid();
            Grid.SetRowSpan(emptyGrid, 2);
            emptyGrid.SetDynamicResource(VisualElement.BackgroundColorProperty, "SecondColor");
            emptyGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("Image", converter: (IValueConverter)FindResource("IsNullOrEmptyString")));

            var emptyImage = new Image
            {
                Source = ImageSource.FromFile("empty_course_background.png"),
                Aspect = Aspect.AspectFill,
                WidthRequest = 325,
                HeightRequest = 142,
                Opacity = 0.12,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            };
            // The tint color is set as an attached property on the image, and the ImageTintEffect
            // added next is attached to the same image.
            emptyImage.SetDynamicResource(ImageTintEffectParameters.TintColorProperty, "FourthColor");
            emptyImage.Effects.Add(new ImageTintEffect());
            emptyGrid.Children.Add(emptyImage);
            contentGrid.Children.Add(emptyGrid);

            // With the default StartPoint of (0,0), setting EndPoint to (0,1) makes the gradient
            // run top to bottom. It stays solid black over the top 10% and fades to transparent at
            // the bottom, and is drawn at half opacity.
            var shadeGrid = new LightGrid
            {
                Opacity = 0.5,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Background = new LinearGradientBrush
                {
                    EndPoint = new Point(0, 1),
                    GradientStops =
                    {
                        new GradientStop(Color.Black, 0.1f),
                        new GradientStop(Color.Transparent, 1f)
                    }
                }
            };
            Grid.SetRowSpan(shadeGrid, 2);
            shadeGrid.SetBinding(VisualElement.HeightRequestProperty, PageBinding("ViewModel.CourseFrameHeight"));
            contentGrid.Children.Add(shadeGrid);

            // Sits in row 0 by default. It stacks two title labels in one cell, and their
            // IsVisible bindings on IsConfirmed decide which one shows.
            var titleGrid = new Grid
            {
                Margin = new Thickness(16, 11, 16, 0)
            };

            var titleLabel = new Label
            {
                Style = (Style)FindResource("Subheader"),
                FontAttributes = FontAttributes.Bold,
                LineBreakMode = LineBreakMode.TailTruncation,
                MaxLines = 3,
                LineHeight = 1.1
            };
            titleLabel.SetBinding(Label.TextProperty, new Binding("Title"));
            titleLabel.SetDynamicResource(Label.TextColorProperty, "TertiaryTextColor");
            // The "IsNot" converter from resources turns IsConfirmed into this label's visibility.
            // The other label binds IsConfirmed directly.
            titleLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsConfirmed", converter: (IValueConverter)FindResource("IsNot")));
            titleGrid.Children.Add(titleLabel);

            // The confirmed variant is built from spans so that the icon follows the title text on
            // the same line and wraps with it.
            var confirmedTitleLabel = new Label
            {
                Style = (Style)FindResource("Subheader"),
                FontAttributes = FontAttributes.Bold,
                MaxLines = 3,
                LineHeight = 1.1
            };
            confirmedTitleLabel.SetDynamicResource(Label.TextColorProperty, "TertiaryTextColor");
            confirmedTitleLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsConfirmed"));

            var titleSpan = new Span();
            titleSpan.SetBinding(Span.TextProperty, new Binding("Title"));
            var spaceSpan = new Span { Text = " " };
            // The glyph is drawn with the font family stored under the "Icon-Font" resource, and
            // its color follows "ThirdColor".
            var confirmedSpan = new Span
            {
                Text = "\uE001",
                FontFamily = (string)FindResource("Icon-Font"),
                FontSize = 18
            };
            confirmedSpan.SetDynamicResource(Span.TextColorProperty, "ThirdColor");
            var confirmedTap = new TapGestureRecognizer();
            // Tapping the icon runs the page's CourseIsConfirmedInfoCommand with no command
            // parameter, unlike the navigation taps.
            confirmedTap.SetBinding(TapGestureRecognizer.CommandProperty, PageBinding("ViewModel.CourseIsConfirmedInfoCommand"));
            confirmedSpan.GestureRecognizers.Add(confirmedTap);

            var formattedTitle = new FormattedString();
            formattedTitle.Spans.Add(titleSpan);
            formattedTitle.Spans.Add(spaceSpan);
            formattedTitle.Spans.Add(confirmedSpan);
            confirmedTitleLabel.FormattedText = formattedTitle;

            // Gives the confirmed label its own navigation tap with the course item as parameter,
            // the same command and parameter as the frame tap.
            var titleTap = new TapGestureRecognizer();
            titleTap.SetBinding(TapGestureRecognizer.CommandProperty, PageBinding("ViewModel.NavigateToListOfDialogsCommand"));
            titleTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            confirmedTitleLabel.GestureRecognizers.Add(titleTap);
            titleGrid.Children.Add(confirmedTitleLabel);
            contentGrid.Children.Add(titleGrid);

            // Fixed at 146 by 27 and pinned bottom-left of row 1, with 16 units of margin from the
            // left and bottom edges.
            var badgeGrid = new LightGrid
            {
                HeightRequest = 27,
                WidthRequest = 146,
                Margin = new Thickness(16, 0, 16, 16),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.End,
                Padding = new Thickness(0)
            };
            Grid.SetRow(badgeGrid, 1);

            var badgeBackground = new BoxView
            {
                HeightRequest = 27,
                WidthRequest = 146,
                CornerRadius = new CornerRadius(13.5)
            };
            badgeBackground.SetDynamicResource(VisualElement.BackgroundColorProperty, "SecondColor");
            badgeGrid.Children.Add(badgeBackground);

            var countersLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.Center,
                InputTransparent = true
            };

            var lessonsLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                Style = (Style)FindResource("Subheader"),
                FontSize = 10,
                CharacterSpacing = 0.1,
                Margin = new Thickness(0, 2, 0, 0)
            };
            lessonsLabel.SetBinding(Label.TextProperty, new Binding("NumberOfLessons"));
            lessonsLabel.SetDynamicResource(Label.TextColorProperty, "FourthColor");
            countersLayout.Children.Add(lessonsLabel);

            // Three 3-unit rows with 2 units of spacing make the dot column 3*3 + 2*2 = 13 units
            // tall. The column separates the lesson count from the test count.
            var dotsGrid = new LightGrid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(3) },
                    new RowDefinition { Height = new GridLength(3) },
                    new RowDefinition { Height = new GridLength(3) }
                },
                RowSpacing = 2,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0),
                Padding = new Thickness(0)
            };

            // A 3 by 3 box with corner radius 1.5 renders as a circle. The other two dots repeat
            // it in rows 1 and 2.
            var firstDot = new BoxView
            {
                HorizontalOptions = LayoutOptions.Fill,
                CornerRadius = new CornerRadius(1.5),
                HeightRequest = 3,
                WidthRequest = 3
            };
            firstDot.SetDynamicResource(VisualElement.BackgroundColorProperty, "FourthColor");
            firstDot.Opacity = 0.4;
            firstDot.Margin = new Thickness(0);
            dotsGrid.Children.Add(firstDot);

            var secondDot = new BoxView
            {
                CornerRadius = new CornerRadius(1.5),
                HeightRequest = 3,
                WidthRequest = 3
            };
            Grid.SetRow(secondDot, 1);
            secondDot.SetDynamicResource(VisualElement.BackgroundColorProperty, "FourthColor");
            secondDot.Opacity = 0.4;
            secondDot.Margin = new Thickness(0);
            dotsGrid.Children.Add(secondDot);

            var thirdDot = new BoxView
            {
                CornerRadius = new CornerRadius(1.5),
                HeightRequest = 3,
                WidthRequest = 3
            };
            Grid.SetRow(thirdDot, 2);
            thirdDot.SetDynamicResource(VisualElement.BackgroundColorProperty, "FourthColor");
            thirdDot.Opacity = 0.4;
            thirdDot.Margin = new Thickness(0);
            dotsGrid.Children.Add(thirdDot);
            countersLayout.Children.Add(dotsGrid);

            var testsLabel = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                Style = (Style)FindResource("Subheader"),
                FontSize = 10,
                CharacterSpacing = 0.1,
                Margin = new Thickness(0, 2, 0, 0)
            };
            testsLabel.SetBinding(Label.TextProperty, new Binding("NumberOfTests"));
            testsLabel.SetDynamicResource(Label.TextColorProperty, "FourthColor");
            countersLayout.Children.Add(testsLabel);

            badgeGrid.Children.Add(countersLayout);
            contentGrid.Children.Add(badgeGrid);

            // The returned root Grid is the element that owns the name scope set up at the start
            // of this method.
            courseFrame.Content = contentGrid;
            root.Children.Add(courseFrame);
            return root;
        }
    }
}
