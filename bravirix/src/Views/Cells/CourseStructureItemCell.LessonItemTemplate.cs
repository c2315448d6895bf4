/*
 * Builds the visual tree for one lesson row of a course structure list in code and returns its
 * root. The root is a three-row grid: row 0 and row 2 hold drop spacers, and row 1 holds a
 * timeline marker, the lesson title, a control strip laid over both, and a separator. Gesture
 * recognizers and buttons bind their commands through PageBinding to the view model of the
 * enclosing ContentPage, and each passes the lesson item itself as the parameter. Visibility
 * follows properties of the lesson item through bindings and multi-triggers. FindResource resolves
 * the converters, looking first in the parentValues elements and then in the application
 * resources.
 */
using Ascetic.UI;
using bravirix.ViewModels.Cells.Courses;
using bravirix.Views.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace bravirix.Views.Cells
{
    public partial class CourseStructureItemCell : ContentView
    {
        private sealed partial class LessonItemTemplate
        {
            /// <summary>
            /// Each call builds a new set of controls and returns the root grid as an object. Every
            /// binding without an explicit source resolves against the row's binding context, which
            /// is the lesson item.
            /// </summary>
            internal object LoadDataTemplate()
            {
                // Column 0 is a fixed 56-unit strip for the timeline marker, and column 1 takes
                // the remaining width. All three rows are Auto, so a spacer row takes no height
                // while its only child is hidden.
                var root = new LightGrid
                {
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(56) },
                        new ColumnDefinition { Width = GridLength.Star }
                    },
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto }
                    },
                    RowSpacing = 0,
                    ColumnSpacing = 0
                };
                // The colour comes from a dynamic resource, so the row background follows changes
                // to the "FourthColor" resource at runtime.
                root.SetDynamicResource(BorderEffect.BackgroundContentColorProperty, "FourthColor");
                root.SetValue(BorderEffect.RadiusProperty, new CornerRadius(10));

                // Both layouts are created before anything else because later bindings use them as
                // sources. The drag recognizer reads lessonControlLayout.IsVisible, and the
                // timeline lines read lessonTitleLayout.Height. They are positioned and filled
                // further down.
                var lessonTitleLayout = new LightGrid { StyleId = "LessonTitleLayout" };
                var lessonControlLayout = new StackLayout { StyleId = "LessonControlLayout" };

                // A tap and a left swipe both call LessonControlShowCommand, and a right swipe
                // calls LessonControlHideCommand. Each one passes the lesson item through the "."
                // binding.
                var tap = new TapGestureRecognizer();
                tap.SetBinding(TapGestureRecognizer.CommandProperty, PageBinding("ViewModel.LessonControlShowCommand"));
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                root.GestureRecognizers.Add(tap);

                // A threshold of 2 lets a very short swipe count as a swipe.
                var swipeLeft = new SwipeGestureRecognizer { Direction = SwipeDirection.Left, Threshold = 2 };
                swipeLeft.SetBinding(SwipeGestureRecognizer.CommandProperty, PageBinding("ViewModel.LessonControlShowCommand"));
                swipeLeft.SetBinding(SwipeGestureRecognizer.CommandParameterProperty, new Binding("."));
                root.GestureRecognizers.Add(swipeLeft);

                var swipeRight = new SwipeGestureRecognizer { Direction = SwipeDirection.Right, Threshold = 2 };
                swipeRight.SetBinding(SwipeGestureRecognizer.CommandProperty, PageBinding("ViewModel.LessonControlHideCommand"));
                swipeRight.SetBinding(SwipeGestureRecognizer.CommandParameterProperty, new Binding("."));
                root.GestureRecognizers.Add(swipeRight);

                // All three drop-side commands (drag over, drop, drag leave) receive the lesson
                // item under the pointer. The view model can therefore tell which row is the
                // target.
                var drop = new DropGestureRecognizer { AllowDrop = true };
                drop.SetBinding(DropGestureRecognizer.DragOverCommandProperty, PageBinding("ViewModel.LessonDragOverCommand"));
                drop.SetBinding(DropGestureRecognizer.DragOverCommandParameterProperty, new Binding("."));
                drop.SetBinding(DropGestureRecognizer.DropCommandProperty, PageBinding("ViewModel.LessonDropCommand"));
                drop.SetBinding(DropGestureRecognizer.DropCommandParameterProperty, new Binding("."));
                drop.SetBinding(DropGestureRecognizer.DragLeaveCommandProperty, PageBinding("ViewModel.LessonDragLeaveCommand"));
                drop.SetBinding(DropGestureRecognizer.DragLeaveCommandParameterProperty, new Binding("."));
                root.GestureRecognizers.Add(drop);

                var drag = new DragGestureRecognizer();
                // CanDrag follows the control strip's visibility. A row can only be dragged while
                // ControlIsVisible has shown the strip, for example after a left swipe.
                drag.SetBinding(DragGestureRecognizer.CanDragProperty, new Binding("IsVisible", source: lessonControlLayout));
                drag.SetBinding(DragGestureRecognizer.DragStartingCommandProperty, PageBinding("ViewModel.LessonDragStartingCommand"));
                drag.SetBinding(DragGestureRecognizer.DragStartingCommandParameterProperty, new Binding("."));
                root.GestureRecognizers.Add(drag);

                // This 60-unit transparent spacer fills row 0 only while IsBeingDraggedOver is
                // true. It opens a gap above the row as a drop target and collapses the Auto row
                // back to zero afterwards.
                var dropAbove = new LightGrid { HeightRequest = 60, BackgroundColor = Color.Transparent };
                Grid.SetRow(dropAbove, 0);
                dropAbove.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBeingDraggedOver"));
                root.Children.Add(dropAbove);

                // The marker column ignores touches, and so do its children because
                // CascadeInputTransparent is set. Taps and swipes on it reach the root's
                // recognizers instead. The two equal star rows split the column so that one line
                // runs above the marker centre and one below.
                var markerLayout = new LightGrid
                {
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Star },
                        new RowDefinition { Height = GridLength.Star }
                    },
                    RowSpacing = 0,
                    InputTransparent = true,
                    CascadeInputTransparent = true
                };
                Grid.SetRow(markerLayout, 1);
                Grid.SetColumn(markerLayout, 0);

                var upperLine = new BoxView
                {
                    WidthRequest = 2,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Start
                };
                Grid.SetRow(upperLine, 0);
                upperLine.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasSection"));
                // The line's height follows the title layout's measured Height through the
                // "HalfDoubleValue" converter. If FindResource finds no such key, the cast yields
                // null and the binding runs without a converter.
                upperLine.SetBinding(VisualElement.HeightRequestProperty,
                    new Binding("Height", converter: (IValueConverter)FindResource("HalfDoubleValue"), source: lessonTitleLayout));
                upperLine.SetDynamicResource(VisualElement.BackgroundColorProperty, "SecondColor");
                markerLayout.Children.Add(upperLine);

                // The lower line starts hidden, and only the trigger below shows it.
                var lowerLine = new BoxView
                {
                    WidthRequest = 2,
                    IsVisible = false,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.End
                };
                Grid.SetRow(lowerLine, 1);
                lowerLine.SetBinding(VisualElement.HeightRequestProperty,
                    new Binding("Height", converter: (IValueConverter)FindResource("HalfDoubleValue"), source: lessonTitleLayout));
                lowerLine.SetDynamicResource(VisualElement.BackgroundColorProperty, "SecondColor");
                // The line appears only when HasSection is true and IsLastLesson, inverted by the
                // "IsNot" converter, is also true. The last lesson therefore ends the timeline at
                // its marker. Both conditions compare against the string "True".
                var lowerLineTrigger = new MultiTrigger(typeof(BoxView));
                lowerLineTrigger.Conditions.Add(new BindingCondition { Binding = new Binding("HasSection"), Value = "True" });
                lowerLineTrigger.Conditions.Add(new BindingCondition
                {
                    Binding = new Binding("IsLastLesson", converter: (IValueConverter)FindResource("IsNot")),
                    Value = "True"
                });
                lowerLineTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
                lowerLine.Triggers.Add(lowerLineTrigger);
                markerLayout.Children.Add(lowerLine);

                // The 18-unit marker spans both rows, so it sits centred where the upper and lower
                // lines meet. Its 4-unit border is drawn by CirclePainter in "SecondColor", the
                // same colour as the lines, and it is filled with the row background colour.
                var marker = new CustomControl
                {
                    WidthRequest = 18,
                    HeightRequest = 18,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetRow(marker, 0);
                Grid.SetRowSpan(marker, 2);
                marker.SetValue(CustomControl.BorderWidthProperty, 4d);
                marker.SetDynamicResource(CustomControl.BackgroundColorProperty, "FourthColor");
                marker.SetDynamicResource(CustomControl.BorderColorProperty, "SecondColor");
                marker.SetValue(CustomControl.CustomPainterProperty, new CirclePainter());

                // A 10×10 box with a corner radius of 5 is a filled circle. It shows inside the
                // marker only for lessons where IsStopLesson is true.
                var stopDot = new BoxView
                {
                    WidthRequest = 10,
                    HeightRequest = 10,
                    CornerRadius = new CornerRadius(5),
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                stopDot.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsStopLesson"));
                stopDot.SetDynamicResource(VisualElement.BackgroundColorProperty, "SeventhColor");
                marker.SetValue(ContentView.ContentProperty, stopDot);
                markerLayout.Children.Add(marker);
                root.Children.Add(markerLayout);

                // The title sits in row 1 beside the marker and ignores touches, so row gestures
                // still reach the root. Its measured Height drives the line heights bound above.
                Grid.SetRow(lessonTitleLayout, 1);
                Grid.SetColumn(lessonTitleLayout, 1);
                lessonTitleLayout.RowSpacing = 0;
                lessonTitleLayout.InputTransparent = true;
                lessonTitleLayout.CascadeInputTransparent = true;
                // The 20-unit top and bottom margins give the label its breathing room, and those
                // margins are included in the height the timeline lines follow.
                var titleLabel = new Label
                {
                    FontSize = 14,
                    LineBreakMode = LineBreakMode.WordWrap,
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalTextAlignment = TextAlignment.Center,
                    Margin = new Thickness(0, 20, 20, 20)
                };
                titleLabel.SetBinding(Label.TextProperty, new Binding("Title"));
                lessonTitleLayout.Children.Add(titleLabel);
                root.Children.Add(lessonTitleLayout);

                // The strip spans both columns of row 1, laid over the marker and title whenever
                // ControlIsVisible is true.
                Grid.SetRow(lessonControlLayout, 1);
                Grid.SetColumn(lessonControlLayout, 0);
                Grid.SetColumnSpan(lessonControlLayout, 2);
                lessonControlLayout.Orientation = StackOrientation.Horizontal;
                lessonControlLayout.Spacing = 10;
                lessonControlLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("ControlIsVisible"));
                lessonControlLayout.BackgroundColor = Color.Transparent;
                // InputTransparent with CascadeInputTransparent set to false makes the StackLayout
                // itself pass touches through, while its children can still receive them.
                lessonControlLayout.InputTransparent = true;
                lessonControlLayout.CascadeInputTransparent = false;
                lessonControlLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
                lessonControlLayout.VerticalOptions = LayoutOptions.Fill;
                lessonControlLayout.Margin = new Thickness(0, 0, 20, 0);

                // The transparent area fills the horizontal space left of the buttons. Tapping it
                // runs OpenPageManagementLessonCommand for this lesson.
                var openArea = new BoxView
                {
                    InputTransparent = false,
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Fill
                };
                var openTap = new TapGestureRecognizer();
                openTap.SetBinding(TapGestureRecognizer.CommandProperty, PageBinding("ViewModel.OpenPageManagementLessonCommand"));
                openTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                openArea.GestureRecognizers.Add(openTap);
                lessonControlLayout.Children.Add(openArea);

                // The buttons are packed at the end of the strip on the same "FourthColor"
                // background as the row, so they cover the title text beneath them. Input
                // transparency is set the same way as on the strip so the buttons still get taps.
                var buttonsLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    InputTransparent = true,
                    CascadeInputTransparent = false,
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.Fill,
                    Spacing = 20
                };
                buttonsLayout.SetDynamicResource(VisualElement.BackgroundColorProperty, "FourthColor");

                // The numbers are each icon's requested width and height. The small left margin on
                // the edit button sets it apart from the open area.
                var editButton = CreateButton("edit_icon.png", 22, 22);
                editButton.SetBinding(ImageButton.CommandProperty, PageBinding("ViewModel.OpenPopupManagementLessonCommand"));
                editButton.SetBinding(ImageButton.CommandParameterProperty, new Binding("."));
                editButton.Margin = new Thickness(5, 0, 0, 0);
                buttonsLayout.Children.Add(editButton);

                var addButton = CreateButton("add_large_icon.png", 19, 20);
                addButton.SetBinding(ImageButton.CommandProperty, PageBinding("ViewModel.OpenPopupAddLessonByLessonCommand"));
                addButton.SetBinding(ImageButton.CommandParameterProperty, new Binding("."));
                buttonsLayout.Children.Add(addButton);

                var deleteButton = CreateButton("trash_icon.png", 22, 24);
                deleteButton.SetBinding(ImageButton.CommandProperty, PageBinding("ViewModel.DeleteLessonCommand"));
                deleteButton.SetBinding(ImageButton.CommandParameterProperty, new Binding("."));
                buttonsLayout.Children.Add(deleteButton);

                // The move icon has no command, and because it is input transparent it does not
                // take touches itself.
                var moveButton = CreateButton("move_icon.png", 24, 24);
                moveButton.InputTransparent = true;
                buttonsLayout.Children.Add(moveButton);

                lessonControlLayout.Children.Add(buttonsLayout);
                root.Children.Add(lessonControlLayout);

                // The 1-unit line sits at the top of the title cell as a divider between
                // consecutive lessons.
                var separator = new BoxView
                {
                    HeightRequest = 1,
                    IsVisible = true,
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Start,
                    Margin = new Thickness(0, 0, 20, 0)
                };
                Grid.SetRow(separator, 1);
                Grid.SetColumn(separator, 1);
                separator.SetDynamicResource(VisualElement.BackgroundColorProperty, "FirstColor");
                // The separator is hidden only when both conditions hold: the lesson has no
                // section and it is the first lesson. Every other row keeps the divider.
                var separatorTrigger = new MultiTrigger(typeof(BoxView));
                separatorTrigger.Conditions.Add(new BindingCondition { Binding = new Binding("HasSection"), Value = "False" });
                separatorTrigger.Conditions.Add(new BindingCondition { Binding = new Binding("IsFirstLesson"), Value = "True" });
                separatorTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
                separator.Triggers.Add(separatorTrigger);
                root.Children.Add(separator);

                // This is the same kind of 60-unit spacer as dropAbove, but it sits in row 2 and
                // follows IsBeingDraggedDown. It opens a gap below the row during a drag.
                var dropBelow = new LightGrid { HeightRequest = 60, BackgroundColor = Color.Transparent };
                Grid.SetRow(dropBelow, 2);
                dropBelow.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBeingDraggedDown"));
                root.Children.Add(dropBelow);

                return root;
            }

            /// <summary>
            /// Builds a transparent, aspect-fit image button of the given size. The button is
            /// aligned to the end of its container and centred vertically.
            /// </summary>
            private static ImageButton CreateButton(string icon, double width, double height)
            {
                var button = new ImageButton
                {
                    Source = ImageSource.FromFile(icon),
                    Aspect = Aspect.AspectFit,
                    WidthRequest = width,
                    HeightRequest = height,
                    BackgroundColor = Color.Transparent,
                    BorderColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.Center
                };
                // The tint colour is taken from "SecondColor" as a dynamic resource and applied by
                // ImageButtonTintEffect, so every icon is drawn in the theme's second colour.
                button.SetDynamicResource(ImageButtonTintEffectParameters.TintColorProperty, "SecondColor");
                button.Effects.Add(new ImageButtonTintEffect());
                return button;
            }

            /// <summary>
            /// Binds to the nearest ancestor ContentPage, whose ViewModel the paths start at, because
            /// the row's own context is the lesson item, not the page view model.
            /// </summary>
            private static Binding PageBinding(string path)
            {
                // If the row is not inside a ContentPage, no ancestor is found and the bound
                // commands stay unset.
                return new Binding(path, source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ContentPage)));
            }

            /// <summary>
            /// Returns the first match for the key, or null when no match is found.
            /// </summary>
            private object FindResource(string key)
            {
                if (parentValues != null)
                {
                    // The parentValues entries are checked in order, and the first VisualElement
                    // whose Resources contain the key wins. Entries that are not VisualElements,
                    // or that have no Resources, are skipped.
                    foreach (var parent in parentValues)
                    {
                        if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
                            return value;
                    }
                }

                // Application-level resources are the fallback when no parent holds the key.
                // Application.Current may be null, in which case this step is skipped.
                if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var appValue))
                    return appValue;

                return null;
            }
        }
    }
}
