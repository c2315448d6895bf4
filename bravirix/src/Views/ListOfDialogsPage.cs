/*
 * Builds the messenger dialogue page in code, with a header, a bound search field, and a
 * pull-to-refresh list that asks for more items when its last item shows, under an errors overlay.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.CommunityToolkit.Extensions;

using bravirix.ViewModels.PagesViewModels;


namespace bravirix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [QueryProperty(nameof(CourseId), "course_id")]
    [QueryProperty(nameof(IsStudent), "isstudent")]
    [QueryProperty(nameof(Design), "design")]
    public partial class ListOfDialogsPage : BaseContentPage<ListOfDialogsPageViewModel>
    {
        private Grid MainGrid;
        /// <summary>
        /// Holds the header grid; the new modifier hides the inherited Title member.
        /// </summary>
        private new Grid Title;

        public ListOfDialogsPage()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            Shell.SetNavBarIsVisible(this, false);
            Shell.SetNavBarHasShadow(this, false);
            this.SetDynamicResource(Shell.BackgroundColorProperty, "BackgroundColor");
            this.SetDynamicResource(VisualElement.BackgroundColorProperty, "BackgroundColor");

            var iosTemplate = new DataTemplate(LoadIosDialogTemplate);
            Resources.Add("TemplateForIOS", iosTemplate);
            var androidTemplate = new DataTemplate(LoadAndroidDialogTemplate);
            Resources.Add("TemplateForAndroid", androidTemplate);

            var templateSelector = new DialoguesDataTemplateSelector
            {
                iosDevice = (DataTemplate)Resources["TemplateForIOS"],
                androidDevice = (DataTemplate)Resources["TemplateForAndroid"]
            };
            Resources.Add("DialoguesDataTemplateSelector", templateSelector);

            var rootGrid = new Grid();

            var mainGrid = new Grid
            {
                RowSpacing = 0,
                RowDefinitions = (RowDefinitionCollection)new RowDefinitionCollectionTypeConverter().ConvertFromInvariantString("Auto,1,60,*")
            };
            mainGrid.SetDynamicResource(VisualElement.BackgroundColorProperty, "BackgroundColor");

            var titleGrid = new Grid
            {
                ColumnDefinitions = (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString("40,*,40"),
                Margin = new Thickness(20, 10, 20, 10),
                VerticalOptions = LayoutOptions.Center
            };

            var backGrid = new Grid
            {
                WidthRequest = 25,
                VerticalOptions = LayoutOptions.Center
            };
            var backTap = new TapGestureRecognizer();
            backTap.SetBinding(TapGestureRecognizer.CommandProperty, "BackCommand");
            backGrid.GestureRecognizers.Add(backTap);

            var backButton = new ImageButton
            {
                Source = "arrow_up_icon.png",
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.Start,
                Rotation = -90,
                HeightRequest = 15,
                WidthRequest = 15,
                InputTransparent = true,
                Margin = new Thickness(0)
            };
            backButton.SetDynamicResource(IconTintColorEffect.TintColorProperty, "SecondColor");
            backGrid.Children.Add(backButton);
            titleGrid.Children.Add(backGrid);

            var titleLabel = new Label
            {
                Style = (Style)Application.Current.Resources["Subheader"],
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(titleLabel, 1);
            titleLabel.SetBinding(Label.TextProperty, new TranslateExtension { Text = "Messenger_Title" }.ProvideValue(null));
            titleGrid.Children.Add(titleLabel);

            // The course's contents, as the list icon of the mailing page's header.
            var contentsButton = new ImageButton
            {
                Source = "list_icon.png",
                AutomationId = "contents",
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 23,
                HeightRequest = 18
            };
            Grid.SetColumn(contentsButton, 2);
            contentsButton.SetBinding(ImageButton.CommandProperty, "NavigateToCourseNavigationPageCommand");
            contentsButton.SetDynamicResource(IconTintColorEffect.TintColorProperty, "SecondColor");
            titleGrid.Children.Add(contentsButton);
            mainGrid.Children.Add(titleGrid);

            var separator = new BoxView
            {
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End,
                Margin = new Thickness(20, 0)
            };
            Grid.SetRow(separator, 1);
            separator.SetDynamicResource(VisualElement.BackgroundColorProperty, "FirstColor");
            mainGrid.Children.Add(separator);

            var searchFrame = new Frame
            {
                Margin = new Thickness(20, 10),
                HeightRequest = 40,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                CornerRadius = 20,
                HasShadow = false,
                Padding = new Thickness(0)
            };
            Grid.SetRow(searchFrame, 2);
            searchFrame.SetDynamicResource(VisualElement.BackgroundColorProperty, "FourthColor");

            var searchLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal
            };

            var searchIcon = new FFImageLoading.Forms.CachedImage
            {
                Source = "search_icon.png",
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(20, 10, 10, 10)
            };
            searchIcon.SetDynamicResource(IconTintColorEffect.TintColorProperty, "FifthColor");
            searchLayout.Children.Add(searchIcon);

            var searchEntry = new Entry
            {
                Margin = new Thickness(0, 0, 20, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            searchEntry.SetBinding(Entry.PlaceholderProperty, new TranslateExtension { Text = "Students_SearchField" }.ProvideValue(null));
            searchEntry.SetBinding(Entry.TextProperty, "SearchString");
            searchEntry.SetDynamicResource(Entry.PlaceholderColorProperty, "FifthColor");
            searchLayout.Children.Add(searchEntry);

            searchFrame.Content = searchLayout;
            mainGrid.Children.Add(searchFrame);

            var refreshView = new RefreshView();
            Grid.SetRow(refreshView, 3);
            refreshView.SetDynamicResource(RefreshView.RefreshColorProperty, "ThirdColor");
            refreshView.SetBinding(RefreshView.CommandProperty, "ReloadContentCommand");
            refreshView.SetBinding(RefreshView.IsRefreshingProperty, "IsRefreshing");

            var dialoguesView = new CollectionView
            {
                ItemSizingStrategy = ItemSizingStrategy.MeasureFirstItem,
                Margin = new Thickness(0),
                ItemTemplate = (DataTemplate)Resources["DialoguesDataTemplateSelector"],
                RemainingItemsThreshold = 0,
                ItemsUpdatingScrollMode = ItemsUpdatingScrollMode.KeepScrollOffset
            };
            dialoguesView.SetBinding(ItemsView.ItemsSourceProperty, "DialoguesCollection");
            dialoguesView.SetBinding(ItemsView.RemainingItemsThresholdReachedCommandProperty, "LoadNextDialoguesListCommand");

            refreshView.Content = dialoguesView;
            mainGrid.Children.Add(refreshView);
            rootGrid.Children.Add(mainGrid);

            var errorsFrame = new ErrorsFrame();
            errorsFrame.SetBinding(ErrorsFrame.ErrorsCollectionProperty, "Errors");
            rootGrid.Children.Add(errorsFrame);

            MainGrid = mainGrid;
            Title = titleGrid;

            Content = rootGrid;
        }
    }
}
