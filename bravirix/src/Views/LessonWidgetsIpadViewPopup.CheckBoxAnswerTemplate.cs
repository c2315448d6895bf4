/*
 * Builds, inside the popup's constructor, the item template for an editable list of check-box
 * answers that can be reordered by drag and drop, then gives it and two other templates to the
 * page's lists. Each row is a stack of three parts: a hidden top spacer, a grid with a check box,
 * a text entry and add, delete and move icons, and a hidden bottom spacer. Gestures and buttons
 * bind to commands on the page's BindingContext and pass the row's own item as the parameter, so
 * the view model decides how taps, drags and drops change the list.
 */
using bravirix.ViewModels;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace bravirix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LessonWidgetsIpadViewPopup : BasePopupPage<LessonWidgetsPopupViewModel>
    {
        public LessonWidgetsIpadViewPopup()
        {
            // The named lists assigned at the end are created by the XAML loaded here, so those
            // assignments must come after this call.
            InitializeComponent();

            // The factory runs once for each row the list creates, so every row gets its own views
            // and recognizers.
            DataTemplate checkBoxAnswerTemplate = new DataTemplate(() =>
            {
                StackLayout stackLayout = new StackLayout();

                DropGestureRecognizer dropGestureRecognizer = new DropGestureRecognizer
                {
                    AllowDrop = true
                };

                // Inside a template the BindingContext is the row's item, so source: this reads
                // the command from the page's BindingContext instead.
                dropGestureRecognizer.SetBinding(DropGestureRecognizer.DragOverCommandProperty, new Binding(source: this, path: "BindingContext.ItemDraggedOverCommand"));
                // Binding(".") passes the row's item itself, letting the command know which answer
                // is under the drag.
                dropGestureRecognizer.SetBinding(DropGestureRecognizer.DragOverCommandParameterProperty, new Binding("."));

                dropGestureRecognizer.SetBinding(DropGestureRecognizer.DropCommandProperty, new Binding(source: this, path: "BindingContext.ItemDroppedCommand"));
                dropGestureRecognizer.SetBinding(DropGestureRecognizer.DropCommandParameterProperty, new Binding("."));

                // The drop recognizer sits on the whole stack, so a drop over a visible spacer gap
                // still reaches this row.
                stackLayout.GestureRecognizers.Add(dropGestureRecognizer);

                DragGestureRecognizer dragGestureRecognizer = new DragGestureRecognizer
                {
                    CanDrag = true
                };

                // The drag recognizer is added to the inner grid later, so only the visible row
                // can start a drag and the spacers cannot.
                dragGestureRecognizer.SetBinding(DragGestureRecognizer.DragStartingCommandProperty, new Binding(source: this, path: "BindingContext.ItemDraggedCommand"));

                dragGestureRecognizer.SetBinding(DragGestureRecognizer.DragStartingCommandParameterProperty, new Binding("."));

                // Checkbox

                Grid checkBoxGrid = new Grid
                {
                    HeightRequest = 46,
                    WidthRequest = 20,
                };

                // The tap goes through the command, so the check state changes only when the view
                // model updates IsChecked.
                TapGestureRecognizer tapCheckBoxGestureRecognizer = new TapGestureRecognizer();
                tapCheckBoxGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(source: this, path: "BindingContext.PressCheckBoxCommand"));
                tapCheckBoxGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                checkBoxGrid.GestureRecognizers.Add(tapCheckBoxGestureRecognizer);
                // The item's Id becomes the automation id, so Id 7 gives "right_7".
                checkBoxGrid.SetBinding(Element.AutomationIdProperty, new Binding("Id", stringFormat: "right_{0}"));

                // InputTransparent lets taps fall through to the grid's recognizer instead of
                // toggling the button directly.
                BorderedCheckBoxButton borderedCheckBoxButton = new BorderedCheckBoxButton()
                {
                    InputTransparent = true,
                };

                borderedCheckBoxButton.SetBinding(BorderedCheckBoxButton.IsCheckedProperty, new Binding("IsChecked"));
                borderedCheckBoxButton.SetDynamicResource(BorderedCheckBoxButton.CheckedBackgroundColorProperty, key: "ThirdColor");
                borderedCheckBoxButton.VerticalOptions = LayoutOptions.Center;

                checkBoxGrid.Children.Add(borderedCheckBoxButton);

                // Text

                Entry entry = new Entry();
                // Column 1 is the "*" column, so the entry takes all width left after the 20 and
                // 80 columns.
                entry.SetValue(Grid.ColumnProperty, 1);
                entry.SetBinding(Entry.TextProperty, new Binding("Answer"));
                entry.SetBinding(Element.AutomationIdProperty, new Binding("Id", stringFormat: "answer_{0}"));
                entry.VerticalOptions = LayoutOptions.Center;
                entry.HorizontalOptions = LayoutOptions.FillAndExpand;

                // Add button

                ImageButton addImageButton = new ImageButton();
                // The add, delete and move icons all sit in the 80-wide column 2, set apart by
                // Start, Center and End alignment.
                addImageButton.SetValue(Grid.ColumnProperty, 2);
                addImageButton.VerticalOptions = LayoutOptions.Center;
                addImageButton.HeightRequest = 46;
                addImageButton.WidthRequest = 20;
                addImageButton.HorizontalOptions = LayoutOptions.Start;
                addImageButton.SetValue(ImageButton.SourceProperty, "add_large_icon.png");
                addImageButton.SetDynamicResource(IconTintColorEffect.TintColorProperty, key: "SecondColor");

                addImageButton.SetBinding(ImageButton.CommandProperty, new Binding(source: this, path: "BindingContext.AddAnswerCommand"));
                addImageButton.SetBinding(ImageButton.CommandParameterProperty, new Binding("."));
                addImageButton.BackgroundColor = Color.Transparent;

                // Delete button

                ImageButton deleteImageButton = new ImageButton();
                // Centered in the same column as the add button, between it and the move icon.
                deleteImageButton.SetValue(Grid.ColumnProperty, 2);
                deleteImageButton.VerticalOptions = LayoutOptions.Center;
                deleteImageButton.HeightRequest = 46;
                deleteImageButton.WidthRequest = 20;
                deleteImageButton.HorizontalOptions = LayoutOptions.Center;
                deleteImageButton.SetValue(ImageButton.SourceProperty, "trash_icon.png");
                deleteImageButton.SetDynamicResource(IconTintColorEffect.TintColorProperty, key: "SecondColor");

                deleteImageButton.SetBinding(ImageButton.CommandProperty, new Binding(source: this, path: "BindingContext.DeleteAnswerCommand"));
                deleteImageButton.SetBinding(ImageButton.CommandParameterProperty, new Binding("."));
                deleteImageButton.BackgroundColor = Color.Transparent;

                // Move Image

                ImageButton moveImage = new ImageButton();
                // Aligned to the end of column 2, the last of the three icons.
                moveImage.SetValue(Grid.ColumnProperty, 2);
                moveImage.VerticalOptions = LayoutOptions.Center;
                moveImage.HeightRequest = 46;
                moveImage.WidthRequest = 20;
                moveImage.HorizontalOptions = LayoutOptions.End;
                moveImage.SetValue(ImageButton.SourceProperty, "move_icon.png");
                moveImage.BackgroundColor = Color.Transparent;
                // Touches on the move icon pass through to the grid so its drag recognizer can
                // start the drag.
                moveImage.InputTransparent = true;
                moveImage.SetDynamicResource(IconTintColorEffect.TintColorProperty, key: "SecondColor");

                // Bottom divider

                BoxView bottomDivider = new BoxView();
                // The divider spans all three columns in the 1-high second row, drawing a line
                // under the whole answer.
                bottomDivider.SetValue(Grid.ColumnSpanProperty, 3);
                bottomDivider.SetValue(Grid.RowProperty, 1);
                bottomDivider.SetDynamicResource(BoxView.BackgroundColorProperty, "FirstColor");
                bottomDivider.HeightRequest = 1;
                bottomDivider.HorizontalOptions = LayoutOptions.FillAndExpand;
                bottomDivider.VerticalOptions = LayoutOptions.Start;
                bottomDivider.Margin = new Thickness(0);

                // Grid

                Grid grid = new Grid
                {
                    ColumnDefinitions = (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString("20,*,80"),
                    ColumnSpacing = 11,
                    RowDefinitions = (RowDefinitionCollection)new RowDefinitionCollectionTypeConverter().ConvertFromInvariantString("46,1"),
                    RowSpacing = 0,
                    Children =
                    {
                        checkBoxGrid,
                        entry,
                        addImageButton,
                        deleteImageButton,
                        moveImage,
                        bottomDivider,
                    }
                };

                // Starting a drag sends the row's item to ItemDraggedCommand.
                grid.GestureRecognizers.Add(dragGestureRecognizer);

                stackLayout.Children.Add(grid);

                // Top drop placeholder

                Grid topSpacer = new Grid
                {
                    BackgroundColor = Color.Transparent,
                    HeightRequest = 47
                };
                // A height of 47 matches one row (46 plus the 1 divider), so showing it opens a
                // gap the size of a row above this answer.
                topSpacer.SetBinding(VisualElement.IsVisibleProperty, new Binding(path: "IsBeingDraggedOver"));

                // Inserted at index 0 so the spacer sits above the grid.
                stackLayout.Children.Insert(0, topSpacer);

                // Bottom drop placeholder

                Grid bottomSpacer = new Grid
                {
                    BackgroundColor = Color.Transparent,
                    HeightRequest = 47
                };
                // Shown when IsBeingDraggedDown is true, opening a row-sized gap below this
                // answer.
                bottomSpacer.SetBinding(VisualElement.IsVisibleProperty, new Binding(path: "IsBeingDraggedDown"));

                stackLayout.Children.Add(bottomSpacer);

                return stackLayout;
            });

            // The radio list and the kinds list take templates built by other members of this
            // class.
            LessonWidgetsCollectionViewGrid.ItemTemplate = checkBoxAnswerTemplate;
            LessonWidgetsRadioCollectionViewGrid.ItemTemplate = new DataTemplate(LoadDataTemplate);
            LessonWidgetsKindsListView.ItemTemplate = CreateRowItemTemplate();
        }
    }
}
