/*
 * Builds, in code, the row view for each notification on the notifications page. It wraps a
 * four-row grid in a side context menu, and the grid's icon, title, text and date bind to the
 * notification item set as binding context. CreateNotificationItemView lays out the grid, links a
 * tap to the page view model's navigation command, and calls CreateNotificationIcon once for each
 * notification kind. Colours are set as dynamic resources, so they follow later changes to those
 * resource keys.
 */
using ContextMenu;
using ContextMenu.Views;
using bravirix.ViewModels.PagesViewModels;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;

namespace bravirix.Views
{
    public partial class NotificationsPage : BaseContentPage<NotificationsPageViewModel>
    {
        private View CreateNotificationItemView()
        {
            var menuView = new SideContextMenuView();
            menuView.SetValue(BaseContextMenuView.IsAutoCloseEnabledProperty, true);
            // DataTemplate calls CreateNotificationContextView to build the menu's context
            // content.
            menuView.SetValue(BaseContextMenuView.ContextTemplateProperty, new DataTemplate(CreateNotificationContextView));

            // Columns are a 44-wide icon column, a star-width text column and a 25-wide trailing
            // column that the title and text span into but the date does not. Rows are auto title,
            // auto text, a fixed 17 date row and a 5-unit separator row.
            var itemGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = 44 },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = 25 }
                },
                ColumnSpacing = 10,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = 17 },
                    new RowDefinition { Height = 5 }
                },
                RowSpacing = 10,
                BackgroundColor = Color.Transparent
            };
            // Binding to CoursesCollection's Width makes each row as wide as the collection.
            itemGrid.SetBinding(VisualElement.WidthRequestProperty, new Binding("Width", source: CoursesCollection));

            var tapGesture = new TapGestureRecognizer();
            // The item's binding context is the notification, not the page view model, so the
            // command is found by walking up to the enclosing ContentPage and reading its
            // ViewModel; the "." parameter passes the tapped notification itself.
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
                new Binding("ViewModel.NavigateFromNotificationCommand",
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ContentPage))));
            tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            itemGrid.GestureRecognizers.Add(tapGesture);

            // All four icons share column 0 across every row, and their visibility bindings decide
            // which appears; if several flags are true they overlap, and if none are true the
            // column stays empty.
            itemGrid.Children.Add(CreateNotificationIcon("IsBuyCourse", "EighthColor", "dollar_large_icon.png"));
            itemGrid.Children.Add(CreateNotificationIcon("IsNewStudent", "ThirdColor", "users_icon.png"));
            itemGrid.Children.Add(CreateNotificationIcon("IsBuyLesson", "SeventhColor", "dollar_large_icon.png"));
            itemGrid.Children.Add(CreateNotificationIcon("IsMailing", "SixthColor", "messenger_icon.png"));

            var titleLabel = new Label
            {
                FontSize = 17,
                VerticalOptions = LayoutOptions.Start
            };
            titleLabel.SetBinding(Label.TextProperty, new Binding("TitleNotification"));
            Grid.SetColumn(titleLabel, 1);
            Grid.SetColumnSpan(titleLabel, 2);
            itemGrid.Children.Add(titleLabel);

            var textLabel = new Label
            {
                FontSize = 14,
                VerticalOptions = LayoutOptions.Start
            };
            textLabel.SetBinding(Label.TextProperty, new Binding("TextNotification"));
            Grid.SetColumn(textLabel, 1);
            Grid.SetRow(textLabel, 1);
            Grid.SetColumnSpan(textLabel, 2);
            textLabel.SetDynamicResource(Label.TextColorProperty, "FifthColor");
            itemGrid.Children.Add(textLabel);

            var dateLabel = new Label
            {
                FontSize = 14
            };
            dateLabel.SetBinding(Label.TextProperty, new Binding("DateNotification"));
            Grid.SetColumn(dateLabel, 1);
            Grid.SetRow(dateLabel, 2);
            dateLabel.SetDynamicResource(Label.TextColorProperty, "FifthColor");
            // The font family is read once when the view is created, so unlike the dynamic colours
            // it does not follow later resource changes.
            dateLabel.FontFamily = (string)Application.Current.Resources["Regular"];
            itemGrid.Children.Add(dateLabel);

            var separator = new BoxView
            {
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End,
                Margin = new Thickness(0)
            };
            // Spanning all three columns with End alignment pins the 1-unit line to the bottom of
            // the 5-unit row, under the whole item.
            Grid.SetRow(separator, 3);
            Grid.SetColumnSpan(separator, 3);
            separator.SetDynamicResource(VisualElement.BackgroundColorProperty, "FirstColor");
            itemGrid.Children.Add(separator);

            // The grid becomes the menu view's content, and the menu view, not the grid, is what
            // the caller gets.
            menuView.SetValue(BaseContextMenuView.ViewProperty, itemGrid);
            return menuView;
        }

        /// <summary>
        /// Returns a 44x44 icon cell that is visible only while the bool property named by
        /// visibilityPath is true, drawing iconSource over a faded circle, both coloured from the
        /// colorKey resource.
        /// </summary>
        private static View CreateNotificationIcon(string visibilityPath, string colorKey, string iconSource)
        {
            var iconGrid = new Grid
            {
                HeightRequest = 44,
                WidthRequest = 44,
                VerticalOptions = LayoutOptions.Start
            };
            // The row span lets the icon sit at the top beside the title, text and date.
            Grid.SetRowSpan(iconGrid, 4);
            iconGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding(visibilityPath));

            // A corner radius of 22, half the 44 size, makes the frame a circle, and opacity 0.2
            // fades it behind the icon.
            var background = new Frame
            {
                HeightRequest = 44,
                WidthRequest = 44,
                MinimumHeightRequest = 44,
                MinimumWidthRequest = 44,
                CornerRadius = 22,
                Padding = new Thickness(0),
                HasShadow = false,
                Opacity = 0.2,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            background.SetDynamicResource(VisualElement.BackgroundColorProperty, colorKey);
            iconGrid.Children.Add(background);

            var icon = new Image
            {
                Source = ImageSource.FromFile(iconSource),
                HeightRequest = 22,
                WidthRequest = 22,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            // The tint uses the same key as the circle, so the 22-unit icon matches its background
            // colour.
            icon.SetDynamicResource(IconTintColorEffect.TintColorProperty, colorKey);
            iconGrid.Children.Add(icon);

            return iconGrid;
        }
    }
}
