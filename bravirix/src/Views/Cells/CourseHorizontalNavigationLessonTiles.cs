/*
 * Builds in code the lesson tiles of a horizontal lesson strip and chooses one for each lesson.
 * Each tile is an 88 by 50 grid stacking a background with selectable rounded corners, a 40-wide
 * connector line at half height, and the lesson's ring cell on the right. The ring's tap command
 * is found on the enclosing CourseHorizontalNavigationCell. The subclasses only pass which corners
 * to round, and the template selector turns IsFirstLesson and IsLastLesson into one of four
 * templates.
 */
using Ascetic.UI;
using bravirix.ViewModels.Cells.Courses;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;

namespace bravirix.Views.Cells
{
    /// <summary>
    /// A lesson tile of the lesson strip: the line from the tile before, then the lesson's ring;
    /// a tap runs the strip's OpenLessonPageCommand with the lesson. The tiles differ only in the
    /// rounded corners of their background.
    /// </summary>
    public class CourseHorizontalNavigationLessonTile : ContentView
    {
        public CourseHorizontalNavigationLessonTile(CornersEnum corners)
        {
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
            // Background colour and border colour come from the theme, and the shape comes from
            // the painter built below.
            background.SetDynamicResource(CustomControl.BackgroundColorProperty, "FourthColor");
            background.SetValue(CustomControl.BorderColorProperty, Color.Transparent);
            var painter = new RoundedCornerPainter();
            // Only the corners in the given flags are rounded, each with radius 10.
            painter.SetValue(RoundedCornerPainter.CornerRadiusProperty, 10d);
            painter.SetValue(RoundedCornerPainter.CornersProperty, corners);
            background.SetValue(CustomControl.CustomPainterProperty, painter);
            root.Children.Add(background);

            // A y of 25 is half the tile's height of 50, so the line runs level through the tile's
            // centre into the ring area.
            var completedLine = new Line { X1 = 0, Y1 = 25, X2 = 40, Y2 = 25, StrokeThickness = 2 };
            completedLine.SetBinding(IsVisibleProperty, nameof(LessonItemViewModel.IsCompletedLesson));
            completedLine.SetDynamicResource(Shape.StrokeProperty, "SecondColorBrush");
            root.Children.Add(completedLine);

            // Both lines sit in the same place; the "IsNot" converter makes exactly one visible.
            // The dash array is in stroke-thickness units, so at thickness 2 it draws 6-unit
            // dashes with 2-unit gaps.
            var pendingLine = new Line { X1 = 0, Y1 = 25, X2 = 40, Y2 = 25, StrokeThickness = 2, StrokeDashArray = new DoubleCollection { 3, 1 } };
            pendingLine.SetBinding(IsVisibleProperty, new Binding(nameof(LessonItemViewModel.IsCompletedLesson), converter: (IValueConverter)Application.Current.Resources["IsNot"]));
            pendingLine.SetDynamicResource(Shape.StrokeProperty, "FifthColorBrush");
            root.Children.Add(pendingLine);

            // Pushed to the right edge with a 10 margin, so the ring sits after the line's end at
            // x 40.
            var lessonHost = new LightGrid
            {
                HorizontalOptions = LayoutOptions.End,
                Margin = new Thickness(0, 0, 10, 0)
            };
            var tap = new TapGestureRecognizer();
            // The command is looked up on the nearest CourseHorizontalNavigationCell ancestor, so
            // a tile placed outside such a cell gets no command and its tap does nothing.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(CourseHorizontalNavigationCell.OpenLessonPageCommand),
                source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(CourseHorizontalNavigationCell))));
            // The "." path passes the tile's own BindingContext, which is the lesson item, as the
            // command parameter.
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
            lessonHost.GestureRecognizers.Add(tap);
            lessonHost.Children.Add(new CourseHorizontalNavigationLessonItemCell());
            root.Children.Add(lessonHost);

            Content = root;
        }
    }

    /// <summary>
    /// The only lesson of the course.
    /// </summary>
    public class CourseHorizontalNavigationSingleLessonCell : CourseHorizontalNavigationLessonTile
    {
        /// <summary>
        /// A lone lesson rounds all four corners because it is both the start and the end of the
        /// strip.
        /// </summary>
        public CourseHorizontalNavigationSingleLessonCell() : base(CornersEnum.TopLeft | CornersEnum.TopRight | CornersEnum.BottomRight | CornersEnum.BottomLeft)
        {
        }
    }

    /// <summary>
    /// The first lesson of the course.
    /// </summary>
    public class CourseHorizontalNavigationFirstLessonCell : CourseHorizontalNavigationLessonTile
    {
        public CourseHorizontalNavigationFirstLessonCell() : base(CornersEnum.TopLeft | CornersEnum.BottomLeft)
        {
        }
    }

    /// <summary>
    /// The last lesson of the course.
    /// </summary>
    public class CourseHorizontalNavigationEndLessonCell : CourseHorizontalNavigationLessonTile
    {
        public CourseHorizontalNavigationEndLessonCell() : base(CornersEnum.TopRight | CornersEnum.BottomRight)
        {
        }
    }

    /// <summary>
    /// Picks the tile of a lesson by its place in the course.
    /// </summary>
    public class CourseHorizontalNavigationLessonTemplateSelector : DataTemplateSelector
    {
        public DataTemplate SingleLessonTemplate { get; set; }

        public DataTemplate FirstLessonTemplate { get; set; }

        public DataTemplate MiddleLessonTemplate { get; set; }

        public DataTemplate EndLessonTemplate { get; set; }

        /// <summary>
        /// The item must be a LessonItemViewModel, or the cast throws. The single-lesson case must
        /// be tested first: a course with one lesson has both flags set, and without this check it
        /// would get the first-lesson tile. For example, in three lessons the flags go (first),
        /// (neither), (last), giving First, Middle and End.
        /// </summary>
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            var lesson = (LessonItemViewModel)item;
            if (lesson.IsFirstLesson && lesson.IsLastLesson)
            {
                return SingleLessonTemplate;
            }
            if (lesson.IsFirstLesson)
            {
                return FirstLessonTemplate;
            }
            return lesson.IsLastLesson ? EndLessonTemplate : MiddleLessonTemplate;
        }
    }
}
