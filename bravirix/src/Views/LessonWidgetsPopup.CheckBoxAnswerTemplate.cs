/*
 * Builds the item templates for the popup's two collection views in code: a drag-and-drop answer
 * row for one list, and a template from AnswerItemTemplate for the radio list. In each row, the
 * gestures and buttons bind to commands on the popup's BindingContext and pass the row's own item
 * as the parameter. The row's visual state (checked mark, answer text, drag spacers) binds to
 * properties of that item. InitializeComponent must run before the template assignments so the
 * named collection views exist.
 */
using bravirix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace bravirix.Views
{
    public partial class LessonWidgetsPopup : BasePopupPage<LessonWidgetsPopupViewModel>
    {
        public LessonWidgetsPopup()
        {
            InitializeComponent();
            LessonWidgetsCollectionView.ItemTemplate = LoadDataTemplate();
            // One AnswerItemTemplate instance is created here, and its LoadDataTemplate method is
            // handed over as the factory delegate, so that one instance builds every radio row.
            LessonWidgetsRadioCollectionView.ItemTemplate = new DataTemplate(new AnswerItemTemplate().LoadDataTemplate);
        }

        /// <summary>
        /// The factory runs once per realized item and builds a fresh view tree each time, because
        /// one view cannot sit in two rows.
        /// </summary>
        private DataTemplate LoadDataTemplate() => new DataTemplate(() =>
        {
            var dragGestureRecognizer = new DragGestureRecognizer() { CanDrag = true };
            // Inside a row the BindingContext is the item, so commands bind with Source = this and
            // a "BindingContext." path to reach the popup's view model, while Path "." passes the
            // item itself.
            dragGestureRecognizer.SetBinding(DragGestureRecognizer.DragStartingCommandProperty, new Binding { Source = this, Path = "BindingContext.ItemDraggedCommand" });
            dragGestureRecognizer.SetBinding(DragGestureRecognizer.DragStartingCommandParameterProperty, new Binding { Path = "." });

            var dragDropContainer = new StackLayout();

            var dropGestureRecognizer = new DropGestureRecognizer() { AllowDrop = true };
            dropGestureRecognizer.SetBinding(DropGestureRecognizer.DragOverCommandProperty, new Binding { Source = this, Path = "BindingContext.ItemDraggedOverCommand" });
            dropGestureRecognizer.SetBinding(DropGestureRecognizer.DragOverCommandParameterProperty, new Binding { Path = "." });
            dropGestureRecognizer.SetBinding(DropGestureRecognizer.DropCommandProperty, new Binding { Source = this, Path = "BindingContext.ItemDroppedCommand" });
            dropGestureRecognizer.SetBinding(DropGestureRecognizer.DropCommandParameterProperty, new Binding { Path = "." });

            // Spacer height 47 equals the row's 46 content height plus its 1 border row, so when
            // shown it opens a gap exactly one row tall above this item.
            var spacer = new Grid
            {
                HeightRequest = 47,
                BackgroundColor = Color.Transparent
            };

            // The gap above appears only while the item reports IsBeingDraggedOver.
            spacer.SetBinding(Grid.IsVisibleProperty, new Binding { Path = "IsBeingDraggedOver" });

            // The drop recognizer sits on the outer stack, so the visible spacers also accept the
            // drag-over and drop.
            dragDropContainer.GestureRecognizers.Add(dropGestureRecognizer);

            dragDropContainer.Children.Add(spacer);

            // Columns are 20 for the checkbox, star for the answer text and 80 for the buttons.
            // Rows are 46 for content and 1 for the bottom border.
            var mainContainer = new Grid
            {
                RowSpacing = 0,
                ColumnDefinitions = new ColumnDefinitionCollection() { new ColumnDefinition(){ Width=20 }, new ColumnDefinition(){ Width=GridLength.Star }, new ColumnDefinition(){ Width=80 } },
                ColumnSpacing = 11,
                RowDefinitions = new RowDefinitionCollection { new RowDefinition() { Height = 46 }, new RowDefinition() { Height = 1 } },
                GestureRecognizers = { dragGestureRecognizer }
            };

            var checkboxContainer = new Grid
            {
                HeightRequest = 46,
                WidthRequest = 20
            };

            // The tap is on the container because the checkbox itself is InputTransparent. The
            // command receives the item, and the checkbox redraws through its IsChecked binding.
            var checkBoxTap = new TapGestureRecognizer();
            checkBoxTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding { Source = this, Path = "BindingContext.PressCheckBoxCommand" });
            checkBoxTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding{ Path="." });
            checkboxContainer.GestureRecognizers.Add(checkBoxTap);
            // With an item Id of 5, this AutomationId becomes "right_5".
            checkboxContainer.SetBinding(Element.AutomationIdProperty, new Binding("Id", stringFormat: "right_{0}"));

            var checkBoxButton = new BorderedCheckBoxButton() { InputTransparent = true, VerticalOptions = LayoutOptions.Center };
            checkBoxButton.SetBinding(BorderedCheckBoxButton.IsCheckedProperty, new Binding { Path = "IsChecked" });
            checkBoxButton.SetDynamicResource(BorderedCheckBoxButton.CheckedBackgroundColorProperty, "ThirdColor");

            checkboxContainer.Children.Add(checkBoxButton);

            mainContainer.Children.Add(checkboxContainer);

            var answerEntry = new Entry()
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // TwoWay writes typed text straight back into the item's Answer.
            answerEntry.SetBinding(Entry.TextProperty, new Binding { Path = "Answer", Mode=BindingMode.TwoWay });
            answerEntry.SetBinding(Element.AutomationIdProperty, new Binding("Id", stringFormat: "answer_{0}"));
            mainContainer.Children.Add(answerEntry);
            Grid.SetColumn(answerEntry, 1);

            // The add, remove and move buttons all share column 2 and are kept apart only by
            // HorizontalOptions Start, Center and End.
            var addButton = new ImageButton
            {
                VerticalOptions = LayoutOptions.Center,
                Source = "add_large_icon.png",
                HeightRequest = 46,
                WidthRequest = 20,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.Start,
            };
            addButton.SetDynamicResource(Xamarin.CommunityToolkit.Effects.IconTintColorEffect.TintColorProperty, "SecondColor");
            addButton.SetBinding(ImageButton.CommandProperty, new Binding { Source = this, Path = "BindingContext.AddAnswerCommand" });
            addButton.SetBinding(ImageButton.CommandParameterProperty, new Binding { Path = "." });
            mainContainer.Children.Add(addButton);
            Grid.SetColumn(addButton, 2);

            var removeButton = new ImageButton
            {
                VerticalOptions = LayoutOptions.Center,
                Source = "trash_icon.png",
                HorizontalOptions = LayoutOptions.Center,
                HeightRequest = 46,
                WidthRequest = 20,
                BackgroundColor = Color.Transparent,
            };
            removeButton.SetDynamicResource(Xamarin.CommunityToolkit.Effects.IconTintColorEffect.TintColorProperty, "SecondColor");
            removeButton.SetBinding(ImageButton.CommandProperty, new Binding { Source = this, Path = "BindingContext.DeleteAnswerCommand" });
            removeButton.SetBinding(ImageButton.CommandParameterProperty, new Binding { Path = "." });
            mainContainer.Children.Add(removeButton);
            Grid.SetColumn(removeButton, 2);

            // The move icon is InputTransparent and only marks the drag handle. Touches fall
            // through to the grid that carries the drag recognizer.
            var moveButton = new ImageButton
            {
                InputTransparent = true,
                BackgroundColor = Color.Transparent,
                Source = "move_icon.png",
                HeightRequest = 46,
                WidthRequest = 20,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
            };
            moveButton.SetDynamicResource(Xamarin.CommunityToolkit.Effects.IconTintColorEffect.TintColorProperty, "SecondColor");

            mainContainer.Children.Add(moveButton);
            Grid.SetColumn(moveButton, 2);

            // The border sits in row 1 and spans all three columns, giving a 1-unit line under
            // each row.
            var bottomBorder = new BoxView
            {
                HeightRequest = 1,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0),
            };
            bottomBorder.SetDynamicResource(VisualElement.BackgroundColorProperty, "FirstColor");

            mainContainer.Children.Add(bottomBorder);
            Grid.SetColumnSpan(bottomBorder, 3);
            Grid.SetRow(bottomBorder, 1);

            dragDropContainer.Children.Add(mainContainer);

            // The variable is reused for a second spacer below the row. The first spacer stays in
            // Children.
            spacer = new Grid
            {
                HeightRequest = 47,
                BackgroundColor = Color.Transparent
            };

            // The gap below appears only while the item reports IsBeingDraggedDown.
            spacer.SetBinding(Grid.IsVisibleProperty, new Binding { Path = "IsBeingDraggedDown" });

            dragDropContainer.Children.Add(spacer);

            return dragDropContainer;
        });

    }
}
