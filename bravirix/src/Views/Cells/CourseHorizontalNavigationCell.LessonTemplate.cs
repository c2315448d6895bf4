/*
 * Lays out a horizontal course navigation view whose lesson list, and the commands for opening
 * details, certificate and lesson pages, are supplied through bindable properties. For each lesson
 * it can build a cell in code: a background with rounded right corners, and a solid or dashed
 * connector line chosen by the lesson's IsCompletedLesson flag. Each cell also holds a tappable
 * lesson item that runs OpenLessonPageCommand with that lesson as its parameter. The converter
 * that inverts the flag is looked up first in the view's resources, then in the application's.
 */
using Ascetic.UI;
using bravirix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;
using Xamarin.Forms.Xaml;

namespace bravirix.Views.Cells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CourseHorizontalNavigationCell : ContentView
    {
        /// <summary>
        /// Accepts any non-generic IEnumerable and has no default, so it stays null until set or
        /// bound.
        /// </summary>
        public static readonly BindableProperty LessonsCollectionProperty =
            BindableProperty.Create(nameof(LessonsCollection), typeof(System.Collections.IEnumerable), typeof(CourseHorizontalNavigationCell));

        /// <summary>
        /// The command properties have no default values, so each is null until a page binds or
        /// assigns it.
        /// </summary>
        public static readonly BindableProperty OpenDetailsPageCommandProperty =
            BindableProperty.Create(nameof(OpenDetailsPageCommand), typeof(System.Windows.Input.ICommand), typeof(CourseHorizontalNavigationCell));

        public static readonly BindableProperty OpenCertificatePageCommandProperty =
            BindableProperty.Create(nameof(OpenCertificatePageCommand), typeof(System.Windows.Input.ICommand), typeof(CourseHorizontalNavigationCell));

        public static readonly BindableProperty OpenLessonPageCommandProperty =
            BindableProperty.Create(nameof(OpenLessonPageCommand), typeof(System.Windows.Input.ICommand), typeof(CourseHorizontalNavigationCell));

        private CourseHorizontalNavigationCell @this;

        private CollectionView LessonsCollectionView;

        /// <summary>
        /// The wrapper goes through GetValue/SetValue, so code, XAML setters and bindings all read
        /// and write the same stored value.
        /// </summary>
        public System.Collections.IEnumerable LessonsCollection
        {
            get => (System.Collections.IEnumerable)GetValue(LessonsCollectionProperty);
            set => SetValue(LessonsCollectionProperty, value);
        }

        public System.Windows.Input.ICommand OpenDetailsPageCommand
        {
            get => (System.Windows.Input.ICommand)GetValue(OpenDetailsPageCommandProperty);
            set => SetValue(OpenDetailsPageCommandProperty, value);
        }

        public System.Windows.Input.ICommand OpenCertificatePageCommand
        {
            get => (System.Windows.Input.ICommand)GetValue(OpenCertificatePageCommandProperty);
            set => SetValue(OpenCertificatePageCommandProperty, value);
        }

        public System.Windows.Input.ICommand OpenLessonPageCommand
        {
            get => (System.Windows.Input.ICommand)GetValue(OpenLessonPageCommandProperty);
            set => SetValue(OpenLessonPageCommandProperty, value);
        }

        /// <summary>
        /// InitializeComponent loads the compiled XAML and must run before any element it defines
        /// is used.
        /// </summary>
        public CourseHorizontalNavigationCell()
        {
            InitializeComponent();
        }

        private DataTemplate CreateLessonTemplate()
        {
            // The factory runs once for each realized item, so every lesson gets its own views,
            // and string bindings resolve against that lesson as BindingContext.
            return new DataTemplate(() =>
            {
                // The fixed 50-unit height puts the lines drawn at Y=25 on the vertical center (50
                // / 2 = 25).
                var root = new LightGrid
                {
                    WidthRequest = 88,
                    HeightRequest = 50
                };

                var background = new CustomControl
                {
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill
                };
                // A dynamic resource keeps the color in step if FourthColor is replaced at
                // runtime, unlike a one-time SetValue.
                background.SetDynamicResource(CustomControl.BackgroundColorProperty, "FourthColor");
                background.SetValue(CustomControl.BorderColorProperty, Color.Transparent);
                var painter = new RoundedCornerPainter();
                painter.SetValue(RoundedCornerPainter.CornerRadiusProperty, 10d);
                // Only the top-right and bottom-right corners are rounded to 10.
                painter.SetValue(RoundedCornerPainter.CornersProperty, CornersEnum.TopRight | CornersEnum.BottomRight);
                background.SetValue(CustomControl.CustomPainterProperty, painter);
                root.Children.Add(background);

                var completedLine = new Line
                {
                    X1 = 0,
                    Y1 = 25,
                    X2 = 40,
                    Y2 = 25,
                    StrokeThickness = 2
                };
                // The solid 40-unit line is shown for completed lessons.
                completedLine.SetBinding(IsVisibleProperty, "IsCompletedLesson");
                completedLine.SetDynamicResource(Shape.StrokeProperty, "SecondColorBrush");
                root.Children.Add(completedLine);

                // Dash values scale with stroke thickness, so {3, 1} at thickness 2 gives 6-unit
                // dashes with 2-unit gaps.
                var pendingLine = new Line
                {
                    X1 = 0,
                    Y1 = 25,
                    X2 = 40,
                    Y2 = 25,
                    StrokeThickness = 2,
                    StrokeDashArray = new DoubleCollection { 3, 1 }
                };
                // The inverted flag shows this dashed line only for lessons that are not
                // completed, so one of the two lines appears per lesson.
                pendingLine.SetBinding(IsVisibleProperty, new Binding("IsCompletedLesson", converter: FindConverter("IsNot")));
                pendingLine.SetDynamicResource(Shape.StrokeProperty, "FifthColorBrush");
                root.Children.Add(pendingLine);

                // End alignment with a 10-unit right margin places the lesson item at the right
                // side of the 88-unit cell.
                var lessonHost = new LightGrid
                {
                    HorizontalOptions = LayoutOptions.End,
                    Margin = new Thickness(0, 0, 10, 0)
                };
                var tap = new TapGestureRecognizer();
                // Binding to this view rather than the lesson is needed because the template's
                // BindingContext is the lesson, which has no such command.
                tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("OpenLessonPageCommand", source: this));
                // The "." path passes the whole lesson item as the command parameter.
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
                lessonHost.GestureRecognizers.Add(tap);
                lessonHost.Children.Add(new CourseHorizontalNavigationLessonItemCell());
                root.Children.Add(lessonHost);

                return root;
            });
        }

        /// <summary>
        /// Returns null when the key is in neither dictionary, or when the resource found is not an
        /// IValueConverter, because of the as cast.
        /// </summary>
        private IValueConverter FindConverter(string key)
        {
            object converter;
            if (Resources != null && Resources.TryGetValue(key, out converter))
                return converter as IValueConverter;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out converter))
                return converter as IValueConverter;
            return null;
        }
    }
}
