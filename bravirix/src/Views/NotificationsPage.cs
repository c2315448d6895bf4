/*
 * Builds the notifications page in code, binding it to view-model properties; the empty-state
 * label and the refreshable list share one grid row, switched by the IsEmptyView and IsView
 * bindings.
 */
namespace bravirix.Views {
    using Xamarin.CommunityToolkit.Extensions;
    using Xamarin.Forms;
    using Xamarin.Forms.Internals;
    using Xamarin.Forms.Xaml;

    using bravirix.ViewModels.PagesViewModels;

    public partial class NotificationsPage : bravirix.Views.BaseContentPage<bravirix.ViewModels.PagesViewModels.NotificationsPageViewModel> {

        /// <summary>
        /// The "android" and "ios" templates must be added to the resources before the selector
        /// reads them back by key.
        /// </summary>
        private void InitializeComponent() {
            var resources = new ResourceDictionary();
            this.Resources = resources;

            var androidLoader = new fb { root = this };
            var androidTemplate = new DataTemplate(androidLoader.LoadDataTemplate);
            androidLoader.parentValues = new object[] { androidTemplate, resources, this };
            resources.Add("android", androidTemplate);

            var iosLoader = new fd { root = this };
            var iosTemplate = new DataTemplate(iosLoader.LoadDataTemplate);
            iosLoader.parentValues = new object[] { iosTemplate, resources, this };
            resources.Add("ios", iosTemplate);

            var templateSelector = new NotificationDataTemplateSelector();
            templateSelector.Android = (DataTemplate)resources["android"];
            templateSelector.iOS = (DataTemplate)resources["ios"];
            resources.Add("NotificationDataTemplateSelector", templateSelector);

            Shell.SetNavBarHasShadow(this, false);
            Shell.SetNavBarIsVisible(this, false);
            this.SetDynamicResource(Shell.BackgroundColorProperty, "BackgroundColor");
            this.SetDynamicResource(VisualElement.BackgroundColorProperty, "BackgroundColor");

            var rootGrid = new Grid();

            var mainGrid = new Grid();
            mainGrid.RowSpacing = 0d;
            mainGrid.Padding = new Thickness(0);
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            mainGrid.SetDynamicResource(VisualElement.BackgroundColorProperty, "BackgroundColor");

            var titleGrid = new Grid();
            titleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
            titleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            titleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
            titleGrid.Margin = new Thickness(20, 40, 20, 0);
            titleGrid.VerticalOptions = LayoutOptions.Center;

            var titleLabel = new Label();
            Grid.SetColumn(titleLabel, 1);
            titleLabel.SetBinding(Label.TextProperty, new TranslateExtension { Text = "Notifications_Title" }.ProvideValue(null));
            titleLabel.Style = (Style)Application.Current.Resources["Subheader"];
            titleLabel.HorizontalOptions = LayoutOptions.Center;
            titleLabel.VerticalOptions = LayoutOptions.Center;
            titleGrid.Children.Add(titleLabel);
            mainGrid.Children.Add(titleGrid);

            var separator = new BoxView();
            Grid.SetRow(separator, 1);
            separator.HeightRequest = 1d;
            separator.HorizontalOptions = LayoutOptions.FillAndExpand;
            separator.VerticalOptions = LayoutOptions.Start;
            separator.Margin = new Thickness(20, 0);
            separator.SetDynamicResource(VisualElement.BackgroundColorProperty, "FirstColor");
            mainGrid.Children.Add(separator);

            var emptyLabel = new Label();
            Grid.SetRow(emptyLabel, 2);
            emptyLabel.SetBinding(Label.TextProperty, new TranslateExtension { Text = "Notifications_Empty" }.ProvideValue(null));
            emptyLabel.HorizontalOptions = LayoutOptions.Center;
            emptyLabel.VerticalOptions = LayoutOptions.Center;
            emptyLabel.SetDynamicResource(Label.TextColorProperty, "FifthColor");
            emptyLabel.SetBinding(VisualElement.IsVisibleProperty, "IsEmptyView");
            mainGrid.Children.Add(emptyLabel);

            var listFrame = new Frame();
            Grid.SetRow(listFrame, 2);
            listFrame.SetDynamicResource(VisualElement.BackgroundColorProperty, "FourthColor");
            listFrame.Padding = new Thickness(0);
            listFrame.HasShadow = false;
            listFrame.Margin = new Thickness(20, 0, 20, 20);
            listFrame.CornerRadius = 22f;
            listFrame.HorizontalOptions = LayoutOptions.Fill;
            listFrame.VerticalOptions = LayoutOptions.Fill;
            listFrame.SetBinding(VisualElement.IsVisibleProperty, "IsView");

            var refreshView = new RefreshView();
            refreshView.SetDynamicResource(RefreshView.RefreshColorProperty, "ThirdColor");
            refreshView.SetBinding(RefreshView.CommandProperty, "ReloadContentCommand");
            refreshView.SetBinding(RefreshView.IsRefreshingProperty, "IsRefreshing");

            var notificationsCollection = new CollectionView();
            notificationsCollection.SetBinding(ItemsView.ItemsSourceProperty, "NotificationsCollection");
            notificationsCollection.ItemSizingStrategy = ItemSizingStrategy.MeasureAllItems;
            notificationsCollection.ItemsUpdatingScrollMode = ItemsUpdatingScrollMode.KeepScrollOffset;
            notificationsCollection.Margin = new Thickness(10, 20);
            notificationsCollection.VerticalScrollBarVisibility = ScrollBarVisibility.Never;
            notificationsCollection.SetBinding(ItemsView.RemainingItemsThresholdProperty, "NotificationsItemsTreshold");
            notificationsCollection.SetBinding(ItemsView.RemainingItemsThresholdReachedCommandProperty, "LoadNextNotificationsListCommand");
            notificationsCollection.ItemTemplate = (DataTemplate)resources["NotificationDataTemplateSelector"];
            notificationsCollection.ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical) { ItemSpacing = 15d };

            refreshView.Content = notificationsCollection;
            listFrame.Content = refreshView;
            mainGrid.Children.Add(listFrame);
            rootGrid.Children.Add(mainGrid);

            var busyIndicator = new ActivityIndicator();
            busyIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsBusy");
            busyIndicator.SetDynamicResource(ActivityIndicator.ColorProperty, "ThirdColor");
            busyIndicator.HorizontalOptions = LayoutOptions.Center;
            busyIndicator.VerticalOptions = LayoutOptions.Center;
            rootGrid.Children.Add(busyIndicator);

            var errorsFrame = new ErrorsFrame();
            errorsFrame.SetBinding(ErrorsFrame.ErrorsCollectionProperty, "Errors");
            rootGrid.Children.Add(errorsFrame);

            var nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("RootPage", this);
            if (this.StyleId == null) {
                this.StyleId = "RootPage";
            }
            nameScope.RegisterName("MainGrid", mainGrid);
            if (mainGrid.StyleId == null) {
                mainGrid.StyleId = "MainGrid";
            }
            nameScope.RegisterName("Title", titleGrid);
            if (titleGrid.StyleId == null) {
                titleGrid.StyleId = "Title";
            }
            nameScope.RegisterName("CoursesCollection", notificationsCollection);
            if (notificationsCollection.StyleId == null) {
                notificationsCollection.StyleId = "CoursesCollection";
            }
            this.RootPage = this;
            this.MainGrid = mainGrid;
            this.Title = titleGrid;
            this.CoursesCollection = notificationsCollection;

            this.Content = rootGrid;
        }
    }
}
