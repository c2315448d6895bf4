/*
 * Builds a course-navigation cell for one section entirely in code: a connector line, a header
 * with completion marker, title and expand arrow, and a lesson list shown only while the section
 * is expanded. Visibility and colors come from data triggers bound to the section's properties.
 * Tapping the header sends the section to the enclosing page's expand command.
 */
using System.ComponentModel;
using System.Windows.Input;
using bravirix.Views.Effects;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;
using Xamarin.Forms.Xaml;

namespace bravirix.Views.Cells
{
    [DesignTimeVisible(false)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CourseMainNavigationItemCell : ContentView
    {
        public static readonly BindableProperty OpenLessonPageCommandProperty =
            BindableProperty.Create(nameof(OpenLessonPageCommand), typeof(ICommand), typeof(CourseMainNavigationItemCell));

        private CourseMainNavigationItemCell @this;

        private Label SectionTitleLayout;

        public CourseMainNavigationItemCell()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Run with the lesson when a lesson row is tapped; the host page supplies it.
        /// </summary>
        public ICommand OpenLessonPageCommand
        {
            get => (ICommand)GetValue(OpenLessonPageCommandProperty);
            set => SetValue(OpenLessonPageCommandProperty, value);
        }

        /// <summary>
        /// Resources are assigned first so that GetConverter finds the three local converters;
        /// other keys fall through to application resources.
        /// </summary>
        private void InitializeComponent()
        {
            Resources = new ResourceDictionary
            {
                { "MainNavigationSectionLineLength", new MainNavigationSectionLineLengthConverter() },
                { "MainNavigationLessonLineLength", new MainNavigationLessonLineLengthConverter() },
                { "LessonStatusToColor", new LessonStatusToColorConverter() }
            };

            var rootGrid = new LightGrid();
            rootGrid.SetValue(Grid.RowDefinitionsProperty, new RowDefinitionCollection
            {
                new RowDefinition { Height = GridLength.Auto },
                new RowDefinition { Height = GridLength.Auto }
            });
            rootGrid.SetValue(Grid.RowSpacingProperty, 0d);

            // Connector line from the previous section
            var topLine = new Line { X1 = 28, Y1 = 0, X2 = 28, Y2 = 10, StrokeThickness = 2 };
            Grid.SetRow(topLine, 0);
            topLine.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsFirstSection", converter: GetConverter("IsNot")));
            topLine.SetDynamicResource(Shape.StrokeProperty, "SecondColorBrush");
            var topLineTrigger = new DataTrigger(typeof(Line))
            {
                Binding = new Binding("IsCompletedSection"),
                Value = "False"
            };
            topLineTrigger.Setters.Add(new Setter { Property = Shape.StrokeDashArrayProperty, Value = new DoubleCollection { 1, 1 } });
            topLineTrigger.Setters.Add(new Setter { Property = Shape.StrokeDashOffsetProperty, Value = 0d });
            topLineTrigger.Setters.Add(new Setter { Property = Shape.StrokeProperty, Value = new Xamarin.Forms.Internals.DynamicResource("FifthColorBrush") });
            topLine.Triggers.Add(topLineTrigger);
            rootGrid.Children.Add(topLine);

            var sectionLayout = new StackLayout { Spacing = 0 };
            Grid.SetRow(sectionLayout, 1);
            sectionLayout.SetDynamicResource(BorderEffect.BackgroundContentColorProperty, "FourthColor");
            sectionLayout.SetValue(BorderEffect.RadiusProperty, new CornerRadius(10));

            // Section header
            var headerGrid = new LightGrid();
            headerGrid.SetValue(Grid.RowDefinitionsProperty, new RowDefinitionCollection
            {
                new RowDefinition { Height = 20 },
                new RowDefinition { Height = 18 },
                new RowDefinition { Height = GridLength.Auto },
                new RowDefinition { Height = 20 },
                new RowDefinition { Height = GridLength.Auto }
            });
            headerGrid.SetValue(Grid.ColumnDefinitionsProperty, new ColumnDefinitionCollection
            {
                new ColumnDefinition { Width = 56 },
                new ColumnDefinition { Width = GridLength.Star }
            });
            headerGrid.SetValue(Grid.RowSpacingProperty, 0d);
            headerGrid.SetValue(Grid.ColumnSpacingProperty, 0d);
            headerGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("SectionId", converter: GetConverter("IsNotZero")));

            var expandTap = new TapGestureRecognizer();
            expandTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(
                "ViewModel.ExpandedSectionViewCommand",
                source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ContentPage))));
            expandTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            headerGrid.GestureRecognizers.Add(expandTap);

            // Completion marker
            var markerGrid = new LightGrid();
            Grid.SetRow(markerGrid, 1);
            Grid.SetColumn(markerGrid, 0);

            var statusCircle = new Ascetic.UI.CustomControl
            {
                WidthRequest = 18,
                HeightRequest = 18,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            statusCircle.SetValue(Ascetic.UI.CustomControl.BorderWidthProperty, 2d);
            statusCircle.SetValue(Ascetic.UI.CustomControl.BackgroundColorProperty, Color.Transparent);
            statusCircle.SetDynamicResource(Ascetic.UI.CustomControl.BorderColorProperty, "FifthColor");
            statusCircle.SetValue(Ascetic.UI.CustomControl.CustomPainterProperty, new Ascetic.UI.CirclePainter());
            var statusCircleTrigger = new DataTrigger(typeof(Ascetic.UI.CustomControl))
            {
                Binding = new Binding("IsCompletedSection"),
                Value = "True"
            };
            statusCircleTrigger.Setters.Add(new Setter { Property = Ascetic.UI.CustomControl.BorderColorProperty, Value = new Xamarin.Forms.Internals.DynamicResource("SecondColor") });
            statusCircle.Triggers.Add(statusCircleTrigger);
            markerGrid.Children.Add(statusCircle);

            var completedDot = new BoxView
            {
                WidthRequest = 10,
                HeightRequest = 10,
                CornerRadius = new CornerRadius(5),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            completedDot.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsCompletedSection"));
            completedDot.SetDynamicResource(VisualElement.BackgroundColorProperty, "ThirdColor");
            markerGrid.Children.Add(completedDot);
            headerGrid.Children.Add(markerGrid);

            // Section title
            var sectionTitleLabel = new Label();
            Grid.SetRow(sectionTitleLabel, 1);
            Grid.SetRowSpan(sectionTitleLabel, 2);
            Grid.SetColumn(sectionTitleLabel, 1);
            sectionTitleLabel.SetBinding(Label.TextProperty, new Binding("Title"));
            sectionTitleLabel.FontSize = 14;
            sectionTitleLabel.FontFamily = (string)FindStaticResource("Medium");
            sectionTitleLabel.TextTransform = TextTransform.Uppercase;
            sectionTitleLabel.LineBreakMode = LineBreakMode.WordWrap;
            sectionTitleLabel.Margin = new Thickness(0, -1, 35, 0);
            var sectionTitleTrigger = new DataTrigger(typeof(Label))
            {
                Binding = new Binding("IsCompletedSection"),
                Value = "False"
            };
            sectionTitleTrigger.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = new Xamarin.Forms.Internals.DynamicResource("FifthColor") });
            sectionTitleLabel.Triggers.Add(sectionTitleTrigger);
            headerGrid.Children.Add(sectionTitleLabel);

            var separator = new BoxView
            {
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.End,
                Margin = new Thickness(0, 0, 15, 8)
            };
            Grid.SetRow(separator, 3);
            Grid.SetColumn(separator, 1);
            separator.SetDynamicResource(VisualElement.BackgroundColorProperty, "FirstColor");
            headerGrid.Children.Add(separator);

            // Expand / collapse arrow
            var expandArrow = new Image
            {
                Source = "arrow_up_small_icon.png",
                Aspect = Aspect.AspectFit,
                WidthRequest = 9,
                HeightRequest = 6,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, 25, 0)
            };
            Grid.SetRow(expandArrow, 1);
            Grid.SetRowSpan(expandArrow, 2);
            Grid.SetColumn(expandArrow, 1);
            expandArrow.SetDynamicResource(ImageTintEffectParameters.TintColorProperty, "SecondColor");
            var expandArrowTrigger = new DataTrigger(typeof(Image))
            {
                Binding = new Binding("ExpandedViewStatus"),
                Value = "False"
            };
            expandArrowTrigger.Setters.Add(new Setter { Property = VisualElement.RotationProperty, Value = 180d });
            expandArrow.Triggers.Add(expandArrowTrigger);
            headerGrid.Children.Add(expandArrow);

            // Connector line down to the lessons
            var sectionLine = new Line { IsVisible = false, StrokeThickness = 2, X1 = 28, Y1 = 0, X2 = 28 };
            Grid.SetRow(sectionLine, 2);
            Grid.SetRowSpan(sectionLine, 3);
            Grid.SetColumn(sectionLine, 0);
            sectionLine.SetDynamicResource(Shape.StrokeProperty, "SecondColorBrush");
            sectionLine.SetBinding(Line.Y2Property, new Binding(
                "Height",
                converter: GetConverter("MainNavigationSectionLineLength"),
                source: sectionTitleLabel));
            var sectionLineVisibleTrigger = new MultiTrigger(typeof(Line));
            sectionLineVisibleTrigger.Conditions.Add(new BindingCondition
            {
                Binding = new Binding("SectionId", converter: GetConverter("IsNotZero")),
                Value = "True"
            });
            sectionLineVisibleTrigger.Conditions.Add(new BindingCondition
            {
                Binding = new Binding("LessonCollection.Count", converter: GetConverter("IsZero")),
                Value = "False"
            });
            sectionLineVisibleTrigger.Conditions.Add(new BindingCondition
            {
                Binding = new Binding("ExpandedViewStatus"),
                Value = "True"
            });
            sectionLineVisibleTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
            sectionLine.Triggers.Add(sectionLineVisibleTrigger);
            var sectionLineStyleTrigger = new DataTrigger(typeof(Line))
            {
                Binding = new Binding("FirstLessonIsCompleted"),
                Value = "False"
            };
            sectionLineStyleTrigger.Setters.Add(new Setter { Property = Shape.StrokeProperty, Value = new Xamarin.Forms.Internals.DynamicResource("FifthColorBrush") });
            sectionLineStyleTrigger.Setters.Add(new Setter { Property = Shape.StrokeDashArrayProperty, Value = new DoubleCollection { 3, 1 } });
            sectionLineStyleTrigger.Setters.Add(new Setter { Property = Shape.StrokeDashOffsetProperty, Value = 0d });
            sectionLine.Triggers.Add(sectionLineStyleTrigger);
            headerGrid.Children.Add(sectionLine);

            var expandedSpacer = new BoxView
            {
                HeightRequest = 10,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Start
            };
            Grid.SetRow(expandedSpacer, 4);
            expandedSpacer.SetBinding(VisualElement.IsVisibleProperty, new Binding("ExpandedViewStatus"));
            headerGrid.Children.Add(expandedSpacer);

            sectionLayout.Children.Add(headerGrid);

            // Lessons of the section
            var lessonsGrid = new LightGrid();
            lessonsGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("ExpandedViewStatus"));

            var noLessonsLabel = new Label();
            noLessonsLabel.SetBinding(Label.TextProperty, new TranslateExtension { Text = "CourseStructure_NoLessons" }.ProvideValue(null));
            noLessonsLabel.FontSize = 14;
            noLessonsLabel.FontFamily = (string)FindStaticResource("Medium");
            noLessonsLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("LessonCollection.Count", converter: GetConverter("IsZero")));
            noLessonsLabel.SetDynamicResource(Label.TextColorProperty, "SecondaryTextColor");
            noLessonsLabel.TextTransform = TextTransform.Uppercase;
            noLessonsLabel.Margin = new Thickness(56, 0, 0, 15);
            lessonsGrid.Children.Add(noLessonsLabel);

            var lessonsLayout = new StackLayout();
            lessonsLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("LessonCollection.Count", converter: GetConverter("IsNotZero")));
            lessonsLayout.Spacing = 0;
            lessonsLayout.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("NavigationLessonCollection"));
            BindableLayout.SetItemTemplate(lessonsLayout, new DataTemplate(CreateLessonItemView));
            lessonsGrid.Children.Add(lessonsLayout);

            sectionLayout.Children.Add(lessonsGrid);
            rootGrid.Children.Add(sectionLayout);

            @this = this;
            SectionTitleLayout = sectionTitleLabel;

            Content = rootGrid;
        }

        private IValueConverter GetConverter(string key)
        {
            return (IValueConverter)FindStaticResource(key);
        }

        private object FindStaticResource(string key)
        {
            // Local keys win over application keys with the same name.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            // Throws if the key is in neither dictionary.
            return Application.Current.Resources[key];
        }
    }
}
