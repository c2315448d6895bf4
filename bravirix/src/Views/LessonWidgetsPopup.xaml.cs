/*
 * Builds, in code, the visual row shown for each answer item in the lesson widgets popup. The row
 * has a radio box, an answer entry, add and delete buttons, a move icon, a divider, and two
 * spacers that appear while a drag is in progress. Item properties (IsChecked, Answer, Id,
 * IsBeingDraggedOver, IsBeingDraggedDown) bind against the item itself. Every command binds
 * through PageBinding to the enclosing popup's BindingContext and receives the item as its
 * parameter.
 */
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;
using bravirix.Views.Controls;

namespace bravirix.Views {
    public partial class LessonWidgetsPopup : BasePopupPage<bravirix.ViewModels.LessonWidgetsPopupViewModel> {
        private sealed partial class AnswerItemTemplate {
            /// <summary>
            /// Each call returns a fresh StackLayout, so every item gets its own controls. The item
            /// becomes the BindingContext, which is why command bindings cannot use plain paths and
            /// go through PageBinding instead.
            /// </summary>
            internal object LoadDataTemplate() {
                var layout = new StackLayout();

                // The drop recognizer sits on the whole stack, spacers included, so a drop onto a
                // visible gap still reaches this item. Binding "." passes the item itself to the
                // page's drag-over and drop commands, telling them which row is the target.
                var dropGesture = new DropGestureRecognizer { AllowDrop = true };
                dropGesture.SetBinding(DropGestureRecognizer.DragOverCommandProperty, PageBinding("BindingContext.ItemDraggedOverCommand"));
                dropGesture.SetBinding(DropGestureRecognizer.DragOverCommandParameterProperty, new Binding("."));
                dropGesture.SetBinding(DropGestureRecognizer.DropCommandProperty, PageBinding("BindingContext.ItemDroppedCommand"));
                dropGesture.SetBinding(DropGestureRecognizer.DropCommandParameterProperty, new Binding("."));
                layout.GestureRecognizers.Add(dropGesture);

                // The height of 47 is the 46 content row plus the 1 divider row, so the gap is
                // exactly one row tall. It is shown above the row while IsBeingDraggedOver is
                // true.
                var draggedOverSpacer = new Grid {
                    HeightRequest = 47d,
                    BackgroundColor = Color.Transparent
                };
                draggedOverSpacer.SetBinding(VisualElement.IsVisibleProperty, "IsBeingDraggedOver");
                layout.Children.Add(draggedOverSpacer);

                // Column widths are 20 for the radio box, star for the entry, and 80 for the three
                // icons, which share one cell. Row 0 is 46 high for content and row 1 is 1 high
                // for the divider. ColumnSpacing 11 separates the columns.
                var rowGrid = new Grid {
                    ColumnDefinitions = {
                        new ColumnDefinition { Width = new GridLength(20d) },
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = new GridLength(80d) }
                    },
                    ColumnSpacing = 11d,
                    RowDefinitions = {
                        new RowDefinition { Height = new GridLength(46d) },
                        new RowDefinition { Height = new GridLength(1d) }
                    },
                    RowSpacing = 0d
                };

                // Dragging starts only from the row grid, so the spacers above and below it cannot
                // be dragged.
                var dragGesture = new DragGestureRecognizer { CanDrag = true };
                dragGesture.SetBinding(DragGestureRecognizer.DragStartingCommandProperty, PageBinding("BindingContext.ItemDraggedCommand"));
                dragGesture.SetBinding(DragGestureRecognizer.DragStartingCommandParameterProperty, new Binding("."));
                rowGrid.GestureRecognizers.Add(dragGesture);

                // The tap is handled by this holder, not by the radio box, which is
                // InputTransparent so touches fall through to it. The AutomationId is formatted
                // from the item Id, so Id 5 gives "right_5".
                var radioBoxHolder = new Grid {
                    HeightRequest = 46d,
                    WidthRequest = 20d
                };
                var radioBoxTap = new TapGestureRecognizer();
                radioBoxTap.SetBinding(TapGestureRecognizer.CommandProperty, PageBinding("BindingContext.PressRadioBoxCommand"));
                radioBoxTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                radioBoxHolder.GestureRecognizers.Add(radioBoxTap);
                radioBoxHolder.SetBinding(Element.AutomationIdProperty, new Binding("Id", stringFormat: "right_{0}"));

                var radioBox = new BorderedRadioBoxButton {
                    InputTransparent = true,
                    VerticalOptions = LayoutOptions.Center
                };
                radioBox.SetBinding(BorderedRadioBoxButton.IsCheckedProperty, "IsChecked");
                radioBox.SetDynamicResource(BorderedRadioBoxButton.CheckedBackgroundColorProperty, "ThirdColor");
                radioBoxHolder.Children.Add(radioBox);
                rowGrid.Children.Add(radioBoxHolder);

                // Entry.Text binds two-way by default in Xamarin.Forms, so typed text writes back
                // to the item's Answer. An item with Id 5 gets the AutomationId "answer_5".
                var answerEntry = new Entry {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                Grid.SetColumn(answerEntry, 1);
                answerEntry.SetBinding(Entry.TextProperty, "Answer");
                answerEntry.SetBinding(Element.AutomationIdProperty, new Binding("Id", stringFormat: "answer_{0}"));
                rowGrid.Children.Add(answerEntry);

                // The add, delete and move icons all sit in column 2 and are told apart only by
                // HorizontalOptions Start, Center and End. Each is 20 wide inside the 80-wide
                // cell.
                var addButton = new ImageButton {
                    VerticalOptions = LayoutOptions.Center,
                    HeightRequest = 46d,
                    WidthRequest = 20d,
                    HorizontalOptions = LayoutOptions.Start,
                    Source = "add_large_icon.png"
                };
                Grid.SetColumn(addButton, 2);
                addButton.SetDynamicResource(IconTintColorEffect.TintColorProperty, "SecondColor");
                addButton.SetBinding(ImageButton.CommandProperty, PageBinding("BindingContext.AddAnswerCommand"));
                addButton.SetBinding(ImageButton.CommandParameterProperty, new Binding("."));
                addButton.BackgroundColor = Color.Transparent;
                rowGrid.Children.Add(addButton);

                var deleteButton = new ImageButton {
                    VerticalOptions = LayoutOptions.Center,
                    HeightRequest = 46d,
                    WidthRequest = 20d,
                    HorizontalOptions = LayoutOptions.Center,
                    Source = "trash_icon.png"
                };
                Grid.SetColumn(deleteButton, 2);
                deleteButton.SetDynamicResource(IconTintColorEffect.TintColorProperty, "SecondColor");
                deleteButton.SetBinding(ImageButton.CommandProperty, PageBinding("BindingContext.DeleteAnswerCommand"));
                deleteButton.SetBinding(ImageButton.CommandParameterProperty, new Binding("."));
                deleteButton.BackgroundColor = Color.Transparent;
                rowGrid.Children.Add(deleteButton);

                // The move icon has no command and is InputTransparent, so touches on it pass to
                // the row grid, whose drag recognizer starts the drag.
                var moveButton = new ImageButton {
                    VerticalOptions = LayoutOptions.Center,
                    HeightRequest = 46d,
                    WidthRequest = 20d,
                    HorizontalOptions = LayoutOptions.End,
                    Source = "move_icon.png",
                    BackgroundColor = Color.Transparent,
                    InputTransparent = true
                };
                Grid.SetColumn(moveButton, 2);
                moveButton.SetDynamicResource(IconTintColorEffect.TintColorProperty, "SecondColor");
                rowGrid.Children.Add(moveButton);

                // The divider spans all three columns in the 1-high second row, drawing a line
                // under the whole row.
                var divider = new BoxView {
                    HeightRequest = 1d,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Start,
                    Margin = new Thickness(0d)
                };
                Grid.SetColumnSpan(divider, 3);
                Grid.SetRow(divider, 1);
                divider.SetDynamicResource(VisualElement.BackgroundColorProperty, "FirstColor");
                rowGrid.Children.Add(divider);

                layout.Children.Add(rowGrid);

                // This spacer is the counterpart below the row, shown while IsBeingDraggedDown is
                // true, with the same one-row height of 47.
                var draggedDownSpacer = new Grid {
                    HeightRequest = 47d,
                    BackgroundColor = Color.Transparent
                };
                draggedDownSpacer.SetBinding(VisualElement.IsVisibleProperty, "IsBeingDraggedDown");
                layout.Children.Add(draggedDownSpacer);

                return layout;
            }

            /// <summary>
            /// Resolves the path against the nearest ancestor of type LessonWidgetsPopup, so
            /// "BindingContext.X" reaches the page's view model rather than the item. Outside such
            /// a page the binding finds no source and the command stays unset.
            /// </summary>
            private static Binding PageBinding(string path) {
                return new Binding(path, source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(LessonWidgetsPopup)));
            }
        }
    }
}
