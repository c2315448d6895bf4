/*
 * Builds in code the view for one lesson row of a course navigation list, and returns it for the
 * cell to host. The row is a grid: on the left, a status column with a completion ring, a two-half
 * view-status mark and a paid badge; on the right, the wrapping lesson title; below the ring, a
 * connector line. Every changing part is driven by bindings and triggers on the row's
 * BindingContext, so the view updates itself when the lesson properties change. Converters are
 * fetched by key through GetStaticResource. Taps send the bound lesson to the cell's
 * OpenLessonPageCommand.
 */
using Ascetic.UI;
using bravirix.Views.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace bravirix.Views.Cells
{
    public partial class CourseMainNavigationItemCell : ContentView
    {
        /// <summary>
        /// Looks in the cell's own Resources first, so a local entry overrides the application-wide
        /// one with the same key. The fallback indexer is not guarded, so a key missing from both
        /// dictionaries fails there rather than returning null.
        /// </summary>
        private object GetStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }

        /// <summary>
        /// Creates a new element tree on each call, with every binding and trigger attached to it.
        /// </summary>
        private View CreateLessonItemView()
        {
            // Row 0 (Auto) holds the optional section spacer. Row 1 (18) is the status row that
            // lines up with the title's first line. Row 2 (Auto) grows as the title wraps. Row 3
            // (18) is the gap before the next row. Column 0 is 56 wide, so its centre is at x =
            // 28, where the connector line is drawn.
            var root = new LightGrid
            {
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = 18 },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = 18 }
                },
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = 56 },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                RowSpacing = 0,
                ColumnSpacing = 0
            };

            var tap = new TapGestureRecognizer();
            // The command is resolved on this cell, while the parameter "." is the row's own
            // binding context, so the handler receives the tapped lesson item.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("OpenLessonPageCommand", source: this));
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            root.GestureRecognizers.Add(tap);

            var sectionSpacer = new BoxView
            {
                HeightRequest = 18,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Start
            };
            Grid.SetRow(sectionSpacer, 0);
            // Visibility follows SectionId through the converter stored under "IsZero". When the
            // spacer is hidden, Auto row 0 collapses to zero height and the status row moves to
            // the top.
            sectionSpacer.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("SectionId", converter: (IValueConverter)GetStaticResource("IsZero")));
            root.Children.Add(sectionSpacer);

            // Its children get no row or column settings, so they share one cell and are layered,
            // centred, over the 18-high status row.
            var statusLayout = new LightGrid();
            Grid.SetRow(statusLayout, 1);
            Grid.SetColumn(statusLayout, 0);

            var completionCircle = new CustomControl
            {
                WidthRequest = 18,
                HeightRequest = 18,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            // By default the ring has a 2-wide FifthColor border, no fill, and is drawn by
            // CirclePainter.
            completionCircle.SetValue(CustomControl.BorderWidthProperty, 2d);
            completionCircle.SetValue(CustomControl.BackgroundColorProperty, Color.Transparent);
            completionCircle.SetDynamicResource(CustomControl.BorderColorProperty, "FifthColor");
            completionCircle.SetValue(CustomControl.CustomPainterProperty, new CirclePainter());
            // While IsCompletedLesson is true, the border switches to SecondColor. When it turns
            // false, the setter is undone and the FifthColor dynamic resource applies again.
            var completedTrigger = new DataTrigger(typeof(CustomControl))
            {
                Binding = new Binding("IsCompletedLesson"),
                Value = true
            };
            completedTrigger.Setters.Add(new Setter
            {
                Property = CustomControl.BorderColorProperty,
                Value = new Xamarin.Forms.Internals.DynamicResource("SecondColor")
            });
            completionCircle.Triggers.Add(completedTrigger);
            statusLayout.Children.Add(completionCircle);

            // A 10×10 box is split into two 5×10 halves. Each half rounds only its outer corners
            // with radius 5, so together they form one small round mark, with each half coloured
            // separately.
            var viewStatusLayout = new LightGrid
            {
                WidthRequest = 10,
                HeightRequest = 10,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };

            var firstViewStatus = new CustomControl
            {
                WidthRequest = 5,
                HeightRequest = 10,
                HorizontalOptions = LayoutOptions.Start
            };
            // The left half's fill comes from FirstViewStatus through the LessonStatusToColor
            // converter. The right half does the same with SecondViewStatus.
            firstViewStatus.SetBinding(CustomControl.BackgroundColorProperty,
                new Binding("FirstViewStatus", converter: (IValueConverter)GetStaticResource("LessonStatusToColor")));
            firstViewStatus.SetValue(CustomControl.BorderColorProperty, Color.Transparent);
            var firstPainter = new RoundedCornerPainter();
            firstPainter.SetValue(RoundedCornerPainter.CornerRadiusProperty, 5d);
            firstPainter.SetValue(RoundedCornerPainter.CornersProperty, CornersEnum.TopLeft | CornersEnum.BottomLeft);
            firstViewStatus.SetValue(CustomControl.CustomPainterProperty, firstPainter);
            viewStatusLayout.Children.Add(firstViewStatus);

            var secondViewStatus = new CustomControl
            {
                WidthRequest = 5,
                HeightRequest = 10,
                HorizontalOptions = LayoutOptions.End
            };
            secondViewStatus.SetBinding(CustomControl.BackgroundColorProperty,
                new Binding("SecondViewStatus", converter: (IValueConverter)GetStaticResource("LessonStatusToColor")));
            secondViewStatus.SetValue(CustomControl.BorderColorProperty, Color.Transparent);
            var secondPainter = new RoundedCornerPainter();
            secondPainter.SetValue(RoundedCornerPainter.CornerRadiusProperty, 5d);
            secondPainter.SetValue(RoundedCornerPainter.CornersProperty, CornersEnum.TopRight | CornersEnum.BottomRight);
            secondViewStatus.SetValue(CustomControl.CustomPainterProperty, secondPainter);
            viewStatusLayout.Children.Add(secondViewStatus);

            statusLayout.Children.Add(viewStatusLayout);

            // The badge starts centred on the ring. It is then shifted 12 left and 6 down, so it
            // overlaps the ring's lower-left edge. It appears only while IsNotAvailableLesson is
            // true.
            var paidBadge = new LightGrid
            {
                WidthRequest = 14,
                HeightRequest = 12,
                TranslationX = -12,
                TranslationY = 6,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            paidBadge.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsNotAvailableLesson"));
            // Background and corner radius are set through BorderEffect attached properties rather
            // than the grid's own BackgroundColor.
            paidBadge.SetDynamicResource(BorderEffect.BackgroundContentColorProperty, "EighthColor");
            paidBadge.SetValue(BorderEffect.RadiusProperty, new CornerRadius(5));

            var paidIcon = new Image
            {
                Source = "dollar_medium_icon.png",
                Aspect = Aspect.AspectFit,
                WidthRequest = 6,
                HeightRequest = 12
            };
            // The icon colour is applied as a tint through the effect parameter, not baked into
            // the image.
            paidIcon.SetDynamicResource(ImageTintEffectParameters.TintColorProperty, "PrimaryAltTextColor");
            paidBadge.Children.Add(paidIcon);

            statusLayout.Children.Add(paidBadge);
            root.Children.Add(statusLayout);

            // The -1 top margin nudges the first line up to line up with the ring. The 25 right
            // margin keeps wrapped text away from the edge. The label spans rows 1–2, so extra
            // lines make Auto row 2 taller.
            var lessonTitleLabel = new Label
            {
                FontSize = 16,
                LineBreakMode = LineBreakMode.WordWrap,
                Margin = new Thickness(0, -1, 25, 0)
            };
            Grid.SetRow(lessonTitleLabel, 1);
            Grid.SetRowSpan(lessonTitleLabel, 2);
            Grid.SetColumn(lessonTitleLabel, 1);
            lessonTitleLabel.SetBinding(Label.TextProperty, new Binding("Title"));
            // Unfinished lessons show their title in FifthColor. Finished ones keep the label's
            // default text colour.
            var notCompletedTrigger = new DataTrigger(typeof(Label))
            {
                Binding = new Binding("IsCompletedLesson"),
                Value = false
            };
            notCompletedTrigger.Setters.Add(new Setter
            {
                Property = Label.TextColorProperty,
                Value = new Xamarin.Forms.Internals.DynamicResource("FifthColor")
            });
            lessonTitleLabel.Triggers.Add(notCompletedTrigger);
            root.Children.Add(lessonTitleLabel);

            // The line is hidden until the trigger below shows it. It runs vertically at x = 28,
            // the centre of column 0, and starts at the top of row 2, just under the status row.
            var connectorLine = new Xamarin.Forms.Shapes.Line
            {
                IsVisible = false,
                X1 = 28,
                Y1 = 0,
                X2 = 28,
                StrokeThickness = 2
            };
            Grid.SetRow(connectorLine, 2);
            Grid.SetRowSpan(connectorLine, 2);
            Grid.SetColumn(connectorLine, 0);
            // The line's length follows the title label's rendered Height through the
            // MainNavigationLessonLineLength converter. As the title wraps onto more lines, the
            // line gets longer.
            connectorLine.SetBinding(Xamarin.Forms.Shapes.Line.Y2Property,
                new Binding("Height",
                    converter: (IValueConverter)GetStaticResource("MainNavigationLessonLineLength"),
                    source: lessonTitleLabel));
            connectorLine.SetDynamicResource(Xamarin.Forms.Shapes.Shape.StrokeProperty, "SecondColorBrush");

            // Both conditions must hold at once, so the line shows only for lessons that have a
            // section and are not the last one.
            var visibleTrigger = new MultiTrigger(typeof(Xamarin.Forms.Shapes.Line));
            visibleTrigger.Conditions.Add(new BindingCondition { Binding = new Binding("HasSection"), Value = true });
            visibleTrigger.Conditions.Add(new BindingCondition { Binding = new Binding("IsLastLesson"), Value = false });
            visibleTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
            connectorLine.Triggers.Add(visibleTrigger);

            // When the next lesson is unfinished, the line turns FifthColor and dashed. Dash
            // lengths are multiples of StrokeThickness, so {3, 1} at thickness 2 gives 6-long
            // dashes with 2-long gaps, starting at offset 0.
            var nextNotCompletedTrigger = new DataTrigger(typeof(Xamarin.Forms.Shapes.Line))
            {
                Binding = new Binding("NextLessonIsCompleted"),
                Value = false
            };
            nextNotCompletedTrigger.Setters.Add(new Setter
            {
                Property = Xamarin.Forms.Shapes.Shape.StrokeProperty,
                Value = new Xamarin.Forms.Internals.DynamicResource("FifthColorBrush")
            });
            nextNotCompletedTrigger.Setters.Add(new Setter
            {
                Property = Xamarin.Forms.Shapes.Shape.StrokeDashArrayProperty,
                Value = new DoubleCollection { 3, 1 }
            });
            nextNotCompletedTrigger.Setters.Add(new Setter
            {
                Property = Xamarin.Forms.Shapes.Shape.StrokeDashOffsetProperty,
                Value = 0d
            });
            connectorLine.Triggers.Add(nextNotCompletedTrigger);
            root.Children.Add(connectorLine);

            return root;
        }
    }
}
