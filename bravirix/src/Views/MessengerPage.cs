/*
 * Builds the page's layout in code: a title, a separator and a pull-to-refresh course list, with a
 * busy indicator and an errors frame overlaid in the same root grid cell, all bound by property
 * name.
 */
using bravirix.ViewModels.PagesViewModels;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace bravirix.Views
{
    public partial class MessengerPage : BaseContentPage<MessengerViewModel>
    {
        private MessengerPage RootPage;
        private Grid MainGrid;
        /// <summary>
        /// Hides the inherited Title member, so here Title means the header grid.
        /// </summary>
        private new Grid Title;
        private CollectionView CoursesCollection;

        public MessengerPage()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            var mainGrid = new Grid();
            var titleGrid = new Grid();
            var titleLabel = new Label();
            var separator = new BoxView();
            var refreshView = new RefreshView();
            var coursesCollection = new CollectionView();
            var busyIndicator = new ActivityIndicator();
            var errorsFrame = new ErrorsFrame();
            var rootGrid = new Grid();

            var nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);

            void RegisterName(string name, Element element)
            {
                nameScope.RegisterName(name, element);
                if (element.StyleId == null)
                    element.StyleId = name;
            }

            RegisterName("RootPage", this);
            RegisterName("MainGrid", mainGrid);
            RegisterName("Title", titleGrid);
            RegisterName("CoursesCollection", coursesCollection);

            RootPage = this;
            MainGrid = mainGrid;
            Title = titleGrid;
            CoursesCollection = coursesCollection;

            Resources = new ResourceDictionary();
            SetValue(Shell.NavBarHasShadowProperty, false);
            SetValue(Shell.NavBarIsVisibleProperty, false);
            SetDynamicResource(Shell.BackgroundColorProperty, "BackgroundColor");
            SetDynamicResource(BackgroundColorProperty, "BackgroundColor");

            mainGrid.RowSpacing = 0;
            mainGrid.Padding = new Thickness(0);
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = 20 });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            mainGrid.SetDynamicResource(BackgroundColorProperty, "BackgroundColor");

            titleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 40 });
            titleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            titleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 40 });
            titleGrid.Margin = new Thickness(20, 10, 20, 10);
            titleGrid.VerticalOptions = LayoutOptions.Center;

            Grid.SetColumn(titleLabel, 1);
            titleLabel.SetBinding(Label.TextProperty, new TranslateExtension { Text = "Messenger_Title" }.ProvideValue(null));
            titleLabel.Style = (Style)Application.Current.Resources["Subheader"];
            titleLabel.HorizontalOptions = LayoutOptions.Center;
            titleLabel.VerticalOptions = LayoutOptions.Center;
            titleGrid.Children.Add(titleLabel);
            mainGrid.Children.Add(titleGrid);

            Grid.SetRow(separator, 1);
            separator.HeightRequest = 1;
            separator.HorizontalOptions = LayoutOptions.FillAndExpand;
            separator.VerticalOptions = LayoutOptions.Start;
            separator.Margin = new Thickness(20, 0);
            separator.SetDynamicResource(BackgroundColorProperty, "FirstColor");
            mainGrid.Children.Add(separator);

            Grid.SetRow(refreshView, 2);
            refreshView.SetDynamicResource(RefreshView.RefreshColorProperty, "ThirdColor");
            refreshView.SetBinding(RefreshView.CommandProperty, "ReloadContentCommand");
            refreshView.SetBinding(RefreshView.IsRefreshingProperty, "IsRefreshing");

            coursesCollection.SetBinding(ItemsView.ItemsSourceProperty, "CoursesCollection");
            coursesCollection.ItemSizingStrategy = ItemSizingStrategy.MeasureAllItems;
            coursesCollection.ItemsUpdatingScrollMode = ItemsUpdatingScrollMode.KeepScrollOffset;
            coursesCollection.Margin = new Thickness(25, 0, 25, 0);
            coursesCollection.VerticalScrollBarVisibility = ScrollBarVisibility.Never;

            var itemTemplateLoader = new CoursesItemTemplateLoader { root = this };
            var itemTemplate = new DataTemplate(itemTemplateLoader.LoadDataTemplate);
            itemTemplateLoader.parentValues = new object[] { itemTemplate, coursesCollection, refreshView, mainGrid, rootGrid, this };
            coursesCollection.ItemTemplate = itemTemplate;

            refreshView.Content = coursesCollection;
            mainGrid.Children.Add(refreshView);
            rootGrid.Children.Add(mainGrid);

            busyIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsBusy");
            busyIndicator.SetDynamicResource(ActivityIndicator.ColorProperty, "ThirdColor");
            busyIndicator.HorizontalOptions = LayoutOptions.Center;
            busyIndicator.VerticalOptions = LayoutOptions.Center;
            rootGrid.Children.Add(busyIndicator);

            errorsFrame.SetBinding(ErrorsFrame.ErrorsCollectionProperty, "Errors");
            rootGrid.Children.Add(errorsFrame);

            Content = rootGrid;
        }
    }
}
