/*
 * Builds the view tree for one answer row of a radio-button question in the lesson widgets popup:
 * a radio box, an editable answer text field, add, delete and move icons, and a separator line.
 * The row's binding context is the answer item, while each command is read from the popup's own
 * BindingContext and receives that item as its parameter. Dragging starts on the inner grid and
 * drops land on the outer stack. Transparent spacers above and below the grid appear when the
 * item's IsBeingDraggedOver or IsBeingDraggedDown flag is true.
 */
#nullable disable
using bravirix.Models;
using bravirix.ViewModels;
using bravirix.Views.Controls;
using ReactiveUI;
using Rg.Plugins.Popup.Animations;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace bravirix.Views
{
    public partial class LessonWidgetsIpadViewPopup : BasePopupPage<ViewModels.LessonWidgetsPopupViewModel>
    {
        /// <summary>
        /// Метод, который создает DataTemplate для виджетов в попап-окне
        /// </summary>
        private object LoadDataTemplate()
        {

            // The drop target sits on the outer StackLayout, so a drop anywhere on the row counts,
            // including its spacers while they are shown.
            var dropGesture = new DropGestureRecognizer { AllowDrop = true };
            // The source is the popup, not the row, because the row's own context is the answer
            // item; going through BindingContext means the command is looked up on the popup's
            // view model.
            dropGesture.SetBinding(DropGestureRecognizer.DragOverCommandProperty,
                                       new Binding { Source = this, Path = "BindingContext.ItemDraggedOverCommand" });
            // Binding "." passes the whole answer item, so the command can tell which row it is
            // over.
            dropGesture.SetBinding(DropGestureRecognizer.DragOverCommandParameterProperty,
                                       new Binding("."));

            dropGesture.SetBinding(DropGestureRecognizer.DropCommandProperty,
                                   new Binding { Source = this, Path = "BindingContext.ItemDroppedCommand" });
            dropGesture.SetBinding(DropGestureRecognizer.DropCommandParameterProperty,
                                               new Binding("."));

            // 47 is the grid's two row heights, 46 plus 1, so this spacer opens a gap exactly one
            // row tall above the row.
            var draggedOverSpacer = new Grid
            {
                HeightRequest = 47.0,
                BackgroundColor = Color.Transparent,
            };
            draggedOverSpacer.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBeingDraggedOver"));

            // The drag source is the inner grid, not the outer stack, so the spacers never start a
            // drag themselves.
            var dragGesture = new DragGestureRecognizer { CanDrag = true };
            dragGesture.SetBinding(DragGestureRecognizer.DragStartingCommandProperty,
                                   new Binding { Source = this, Path = "BindingContext.ItemDraggedCommand" });
            dragGesture.SetBinding(DragGestureRecognizer.DragStartingCommandParameterProperty,
                                   new Binding("."));

            var radioBoxTapped = new TapGestureRecognizer();
            radioBoxTapped.SetBinding(TapGestureRecognizer.CommandProperty,
                                      new Binding { Source = this, Path = "BindingContext.PressRadioBoxCommand" });
            radioBoxTapped.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding { Path = "." });

            // InputTransparent lets a tap fall through to the 20 by 46 grid around the box. That
            // grid holds radioBoxTapped, which gives a larger hit area than the box alone.
            var radioBox = new BorderedRadioBoxButton
            {
                VerticalOptions = LayoutOptions.Center,
                InputTransparent = true
            };
            radioBox.SetBinding(BorderedRadioBoxButton.IsCheckedProperty, new Binding("IsChecked"));
            // Dynamic resources are looked up by key at run time, so a theme change recolours the
            // row without rebuilding it.
            radioBox.SetDynamicResource(BorderedRadioBoxButton.CheckedBackgroundColorProperty, "ThirdColor");

            var answerEntry = new Entry
            {
                VerticalOptions = LayoutOptions.Center,

                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetColumn(answerEntry, 1);
            answerEntry.SetBinding(Entry.TextProperty, new Binding("Answer"));
            // With an Id of 7, this gives the automation id "answer_7".
            answerEntry.SetBinding(Element.AutomationIdProperty, new Binding("Id", stringFormat: "answer_{0}"));

            // The add, delete and move icons all go in column 2, which is 80 wide. Each icon is 20
            // wide, and Start, Center and End place them left, middle and right within that one
            // cell.
            var addButton = new ImageButton
            {
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 46,
                WidthRequest = 20,
                HorizontalOptions = LayoutOptions.Start,
                Source = "add_large_icon.png",
                BackgroundColor = Color.Transparent,
            };
            Grid.SetColumn(addButton, 2);
            addButton.SetDynamicResource(IconTintColorEffect.TintColorProperty, "SecondColor");
            addButton.SetBinding(ImageButton.CommandProperty,
                                 new Binding { Source = this, Path = "BindingContext.AddAnswerCommand" });
            addButton.SetBinding(ImageButton.CommandParameterProperty, new Binding { Path = "." });

            var deleteButton = new ImageButton
            {
                WidthRequest = 20,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 46,
                HorizontalOptions = LayoutOptions.Center,
                Source = "trash_icon.png",
                BackgroundColor = Color.Transparent,
            };
            Grid.SetColumn(deleteButton, 2);
            deleteButton.SetDynamicResource(IconTintColorEffect.TintColorProperty, "SecondColor");
            deleteButton.SetBinding(ImageButton.CommandProperty,
                                    new Binding { Source = this, Path = "BindingContext.DeleteAnswerCommand" });
            deleteButton.SetBinding(ImageButton.CommandParameterProperty, new Binding { Path = "." });

            // This icon only shows a drag handle. InputTransparent passes touches to the grid,
            // whose drag gesture does the work.
            var moveButton = new ImageButton
            {
                WidthRequest = 20,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 46,
                HorizontalOptions = LayoutOptions.End,
                Source = "move_icon.png",
                BackgroundColor = Color.Transparent,
                InputTransparent = true
            };
            Grid.SetColumn(moveButton, 2);
            moveButton.SetDynamicResource(IconTintColorEffect.TintColorProperty, "SecondColor");

            var lineSeparator = new BoxView
            {
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(0)
            };
            // Row 1 is the 1-unit line under the 46-unit content row. Spanning all three columns
            // draws it across the full width.
            Grid.SetRow(lineSeparator, 1);
            Grid.SetColumnSpan(lineSeparator, 3);
            lineSeparator.SetDynamicResource(VisualElement.BackgroundColorProperty, "FirstColor");

            // This mirrors the upper spacer but opens a 47-unit gap below the row when
            // IsBeingDraggedDown is true.
            var draggedDownSpacer = new Grid
            {
                HeightRequest = 47.0,
                BackgroundColor = Color.Transparent
            };
            draggedDownSpacer.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBeingDraggedDown"));

            // Column widths are 20, star and 80, with spacing 11. In a 400-wide row the answer
            // field gets 400 − 20 − 80 − 2×11 = 278.
            var layout = new StackLayout
            {
                GestureRecognizers =
                {
                    dropGesture
                },
                Children =
                    {
                        draggedOverSpacer,
                        new Grid
                        {
                           RowDefinitions =
                            {
                                new RowDefinition { Height = new GridLength(46, GridUnitType.Absolute)},
                                new RowDefinition { Height = new GridLength(1, GridUnitType.Absolute)}
                            },
                            RowSpacing = 0,
                            ColumnDefinitions =
                            {
                                new ColumnDefinition { Width = 20},
                                new ColumnDefinition { Width = GridLength.Star},
                                new ColumnDefinition { Width = 80}
                            },
                            ColumnSpacing = 11,
                            GestureRecognizers =
                            {
                                dragGesture
                            },
                            Children =
                            {
                                new Grid
                                {
                                    // Its size matches column 0 and the content row, so the whole
                                    // cell is tappable.
                                    HeightRequest=46,
                                    WidthRequest=20,
                                    GestureRecognizers =
                                    {
                                        radioBoxTapped,
                                    },

                                    Children =
                                    {
                                        radioBox
                                    }
                                },
                                answerEntry,
                                addButton,
                                deleteButton,
                                moveButton,

                                lineSeparator
                            }
                        },
                        draggedDownSpacer
                    }
            };

            // The tap grid around the radio box is the right-answer switch, named as in the other
            // row templates.
            ((Grid)radioBox.Parent).SetBinding(Element.AutomationIdProperty, new Binding("Id", stringFormat: "right_{0}"));

            // The cast above depends on radioBox already being a child of the tap grid, so it has
            // to come after this tree is built.
            return layout;
        }
    }
}
