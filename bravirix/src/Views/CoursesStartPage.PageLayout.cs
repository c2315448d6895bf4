/*
 * Builds the courses page in code. Templates go into page resources first so later lookups find
 * them. A five-row grid then holds the header, search and separator, with the empty-state panel,
 * course list and spinner overlapping in the last row and shown or hidden by view-model bindings.
 */
using FFImageLoading.Forms;
using bravirix.Views.Cells;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace bravirix.Views
{
    public partial class CoursesStartPage : bravirix.Views.BaseContentPage<bravirix.ViewModels.PagesViewModels.CoursesStartPageViewModel>
    {
        private void InitializeComponent()
        {
            var resources = new ResourceDictionary();
            Resources = resources;

            var courseTemplate = new DataTemplate();
            var courseLoader = new ci { root = this, parentValues = new object[] { courseTemplate, resources, this } };
            ((IDataTemplate)courseTemplate).LoadTemplate = courseLoader.LoadDataTemplate;
            resources.Add("Course", courseTemplate);

            var groupHeaderTemplate = new DataTemplate();
            var groupHeaderLoader = new cj { root = this, parentValues = new object[] { groupHeaderTemplate, resources, this } };
            ((IDataTemplate)groupHeaderTemplate).LoadTemplate = groupHeaderLoader.LoadDataTemplate;
            resources.Add("GroupHeader", groupHeaderTemplate);

            var groupHeaderEmptyTemplate = new DataTemplate();
            var groupHeaderEmptyLoader = new ck { root = this, parentValues = new object[] { groupHeaderEmptyTemplate, resources, this } };
            ((IDataTemplate)groupHeaderEmptyTemplate).LoadTemplate = groupHeaderEmptyLoader.LoadDataTemplate;
            resources.Add("GroupHeaderEmpty", groupHeaderEmptyTemplate);

            var headerSelector = new CourseTemplate();
            headerSelector.GroupeHeaderType = (DataTemplate)GetStaticResource("GroupHeader");
            headerSelector.GroupeHeaderEmptyType = (DataTemplate)GetStaticResource("GroupHeaderEmpty");
            resources.Add("CoursesHeaderTemplateSelector", headerSelector);

            Shell.SetNavBarIsVisible(this, false);
            SetDynamicResource(VisualElement.BackgroundColorProperty, "BackgroundColor");

            var mainGrid = new LightGrid();
            mainGrid.RowSpacing = 0d;
            mainGrid.SetValue(Grid.RowDefinitionsProperty, new RowDefinitionCollectionTypeConverter().ConvertFromInvariantString("Auto,80,55,1,*"));
            mainGrid.SetDynamicResource(VisualElement.BackgroundColorProperty, "BackgroundColor");

            var logo = new LogoItemCell();
            logo.Margin = new Thickness(20d, 46d, 20d, 0d);
            mainGrid.Children.Add(logo);

            var titleLabel = new Label();
            Grid.SetRow(titleLabel, 1);
            titleLabel.SetBinding(Label.TextProperty, Translate("Courses_MyCourses"));
            titleLabel.Style = (Style)GetStaticResource("Header");
            titleLabel.VerticalTextAlignment = TextAlignment.Center;
            titleLabel.Margin = new Thickness(20d, 0d);
            mainGrid.Children.Add(titleLabel);

            var searchGrid = new LightGrid();
            Grid.SetRow(searchGrid, 2);
            searchGrid.Margin = new Thickness(20d, 0d);
            searchGrid.HeightRequest = 40d;
            searchGrid.VerticalOptions = LayoutOptions.Start;
            searchGrid.HorizontalOptions = LayoutOptions.FillAndExpand;
            searchGrid.Padding = new Thickness(0d);

            var searchBackground = new BoxView();
            searchBackground.SetDynamicResource(VisualElement.BackgroundColorProperty, "FourthColor");
            searchBackground.CornerRadius = new CornerRadius(20d);
            searchBackground.HeightRequest = 40d;
            searchGrid.Children.Add(searchBackground);

            var searchLayout = new StackLayout();
            searchLayout.Orientation = StackOrientation.Horizontal;
            searchLayout.HorizontalOptions = LayoutOptions.FillAndExpand;

            var searchIcon = new CachedImage();
            searchIcon.Source = ImageSource.FromFile("search_icon.png");
            searchIcon.HorizontalOptions = LayoutOptions.Center;
            searchIcon.VerticalOptions = LayoutOptions.Center;
            searchIcon.Margin = new Thickness(20d, 10d, 10d, 10d);
            searchLayout.Children.Add(searchIcon);

            var searchEntry = new Entry();
            searchEntry.SetBinding(Entry.PlaceholderProperty, Translate("Courses_SearchField"));
            searchEntry.SetBinding(Entry.TextProperty, new Binding("SearchString"));
            searchEntry.Margin = new Thickness(0d);
            searchEntry.HorizontalOptions = LayoutOptions.FillAndExpand;
            searchLayout.Children.Add(searchEntry);

            searchGrid.Children.Add(searchLayout);
            mainGrid.Children.Add(searchGrid);

            var separator = new BoxView();
            Grid.SetRow(separator, 3);
            separator.HeightRequest = 1d;
            separator.HorizontalOptions = LayoutOptions.FillAndExpand;
            separator.VerticalOptions = LayoutOptions.Start;
            separator.Margin = new Thickness(20d, 0d);
            separator.SetDynamicResource(VisualElement.BackgroundColorProperty, "FirstColor");
            mainGrid.Children.Add(separator);

            var emptyGrid = new LightGrid();
            Grid.SetRow(emptyGrid, 4);
            emptyGrid.Margin = new Thickness(20d, 0d);
            emptyGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("Ready"));

            var emptyLayout = new StackLayout();
            emptyLayout.VerticalOptions = LayoutOptions.Center;
            emptyLayout.HorizontalOptions = LayoutOptions.Center;
            emptyLayout.Orientation = StackOrientation.Vertical;
            emptyLayout.InputTransparent = true;
            emptyLayout.CascadeInputTransparent = false;

            var emptyLabel = new Label();
            emptyLabel.VerticalTextAlignment = TextAlignment.Center;
            emptyLabel.HorizontalTextAlignment = TextAlignment.Center;
            emptyLabel.SetDynamicResource(Label.TextColorProperty, "FifthColor");
            emptyLabel.FontSize = 24d;
            emptyLabel.FontFamily = (string)GetStaticResource("Medium");
            emptyLabel.Margin = new Thickness(20d, 0d);

            var emptyText = new FormattedString();

            var emptyTextStart = new Span();
            emptyTextStart.SetBinding(Span.TextProperty, Translate("Courses_EmptyField_1"));
            emptyText.Spans.Add(emptyTextStart);

            var emptyTextLink = new Span();
            emptyTextLink.SetBinding(Span.TextProperty, Translate("Courses_EmptyField_2"));
            emptyTextLink.TextDecorations = TextDecorations.Underline;
            emptyTextLink.SetDynamicResource(Span.TextColorProperty, "SixthColor");
            var emptyTextLinkTap = new TapGestureRecognizer();
            emptyTextLinkTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("NavigateToCreateCoursePageCommand"));
            emptyTextLink.GestureRecognizers.Add(emptyTextLinkTap);
            emptyText.Spans.Add(emptyTextLink);

            var emptyTextEnd = new Span();
            emptyTextEnd.SetBinding(Span.TextProperty, Translate("Courses_EmptyField_3"));
            emptyText.Spans.Add(emptyTextEnd);

            emptyLabel.FormattedText = emptyText;
            emptyLayout.Children.Add(emptyLabel);
            emptyGrid.Children.Add(emptyLayout);

            var emptyCreateButton = new Button();
            emptyCreateButton.HeightRequest = 60d;
            emptyCreateButton.VerticalOptions = LayoutOptions.End;
            emptyCreateButton.HorizontalOptions = LayoutOptions.FillAndExpand;
            emptyCreateButton.SetBinding(Button.TextProperty, Translate("Courses_CreateCourse"));
            emptyCreateButton.SetDynamicResource(VisualElement.BackgroundColorProperty, "ThirdColor");
            emptyCreateButton.FontSize = 12d;
            emptyCreateButton.Margin = new Thickness(0d, 20d, 2d, 20d);
            emptyCreateButton.SetBinding(Button.CommandProperty, new Binding("NavigateToCreateCoursePageCommand"));
            emptyCreateButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsNotAppleAdmin"));
            emptyGrid.Children.Add(emptyCreateButton);

            mainGrid.Children.Add(emptyGrid);

            var courseRefresh = new RefreshView();
            Grid.SetRow(courseRefresh, 4);
            courseRefresh.SetDynamicResource(RefreshView.RefreshColorProperty, "ThirdColor");
            courseRefresh.SetBinding(RefreshView.CommandProperty, new Binding("ReloadContentCommand"));
            courseRefresh.SetBinding(RefreshView.IsRefreshingProperty, new Binding("IsRefreshing"));
            courseRefresh.SetBinding(VisualElement.IsVisibleProperty, new Binding("Ready", converter: (IValueConverter)GetStaticResource("IsNot")));

            var coursesView = new CollectionView();
            coursesView.SetBinding(ItemsView.ItemsSourceProperty, new Binding("CoursesCollection"));
            coursesView.ItemSizingStrategy = Device.RuntimePlatform == Device.iOS
                ? ItemSizingStrategy.MeasureFirstItem
                : ItemSizingStrategy.MeasureAllItems;
            coursesView.ItemsUpdatingScrollMode = ItemsUpdatingScrollMode.KeepScrollOffset;
            coursesView.Margin = new Thickness(25d, 0d, 25d, 0d);
            coursesView.VerticalScrollBarVisibility = ScrollBarVisibility.Never;
            coursesView.ItemTemplate = (DataTemplate)GetStaticResource("Course");
            coursesView.IsGrouped = true;
            coursesView.GroupHeaderTemplate = (DataTemplate)GetStaticResource("CoursesHeaderTemplateSelector");

            var footerGrid = new Grid();
            footerGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsNotAppleAdmin"));

            var footerContent = new LightGrid();
            footerContent.SetBinding(VisualElement.IsVisibleProperty, new Binding("CoursesCollection.Count", converter: (IValueConverter)GetStaticResource("IsNotZero")));

            var footerCreateButton = new Button();
            footerCreateButton.HeightRequest = 60d;
            footerCreateButton.VerticalOptions = LayoutOptions.Center;
            footerCreateButton.HorizontalOptions = LayoutOptions.FillAndExpand;
            footerCreateButton.SetBinding(Button.TextProperty, Translate("Courses_CreateCourse"));
            footerCreateButton.SetDynamicResource(VisualElement.BackgroundColorProperty, "ThirdColor");
            footerCreateButton.FontSize = 12d;
            footerCreateButton.Margin = new Thickness(0d, 20d, 2d, 20d);
            footerCreateButton.SetBinding(Button.CommandProperty, new Binding("NavigateToCreateCoursePageCommand"));
            footerCreateButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBusy", converter: (IValueConverter)GetStaticResource("IsNot")));

            footerContent.Children.Add(footerCreateButton);
            footerGrid.Children.Add(footerContent);
            coursesView.Footer = footerGrid;
            courseRefresh.Content = coursesView;
            mainGrid.Children.Add(courseRefresh);

            var busyIndicator = new ActivityIndicator();
            Grid.SetRow(busyIndicator, 4);
            busyIndicator.SetBinding(ActivityIndicator.IsRunningProperty, new Binding("IsBusy"));
            busyIndicator.SetDynamicResource(ActivityIndicator.ColorProperty, "ThirdColor");
            busyIndicator.HorizontalOptions = LayoutOptions.Center;
            busyIndicator.VerticalOptions = LayoutOptions.Center;
            mainGrid.Children.Add(busyIndicator);

            var rootGrid = new LightGrid();
            rootGrid.Children.Add(mainGrid);

            var success = new SuccessFrame();
            success.IsVisible = false;
            rootGrid.Children.Add(success);

            var errors = new ErrorsFrame();
            errors.SetBinding(ErrorsFrame.ErrorsCollectionProperty, new Binding("Errors"));
            rootGrid.Children.Add(errors);

            var nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);
            RegisterElementName(nameScope, "this", this);
            RegisterElementName(nameScope, "MainGrid", mainGrid);
            RegisterElementName(nameScope, "CourseCollection", courseRefresh);
            RegisterElementName(nameScope, "CoursesCollection", coursesView);
            RegisterElementName(nameScope, "successFrame", success);

            this.@this = this;
            MainGrid = mainGrid;
            CourseCollection = courseRefresh;
            CoursesCollection = coursesView;
            successFrame = success;

            Content = rootGrid;
        }

        private static void RegisterElementName(INameScope nameScope, string name, Element element)
        {
            nameScope.RegisterName(name, element);
            // Keeps any existing StyleId; only an unset one takes the registered name.
            if (element.StyleId == null)
            {
                element.StyleId = name;
            }
        }

        private object GetStaticResource(string key)
        {
            // Page resources are checked before application resources, so the keys added at the
            // start of InitializeComponent resolve here.
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }
            return Application.Current.Resources[key];
        }

        private static BindingBase Translate(string key)
        {
            return ((IMarkupExtension<BindingBase>)new TranslateExtension { Text = key }).ProvideValue(null);
        }
    }
}
