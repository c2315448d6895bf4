/*
 * Builds the profile design-settings page entirely in code. The page holds three theme tiles, an
 * app-icon picker that is hidden on Android, two priority switches, and Cancel and Save buttons,
 * all laid over a tinted background image. Every control binds to the view model by string path,
 * so a renamed view-model member fails silently rather than at compile time. The constructor must
 * build the layout before it registers the success handler, because that handler writes to
 * successFrame.
 */
using System.Reactive;
using System.Reactive.Disposables;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using bravirix.Views.Cells;
using bravirix.Views.Effects;
using ReactiveUI;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace bravirix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [DataContract]
    public partial class ProfileDesignPage : BaseContentPage<ViewModels.PagesViewModels.ProfileDesignPageViewModel>
    {
        /// <summary>
        /// Assigned at the end of InitializeComponent; successFrame is the reference the success
        /// handler writes to.
        /// </summary>
        private LightGrid MainGrid;
        private SuccessFrame successFrame;
        private WarningFrame warningFrame;
        private ErrorsFrame errorsFrame;

        public ProfileDesignPage()
        {
            // Must run before WhenActivated, since the handler below dereferences successFrame,
            // which this call assigns.
            InitializeComponent();

            // Registered on each activation and disposed through d on deactivation, so repeated
            // navigation does not stack handlers.
            this.WhenActivated(d =>
            {
                ViewModel.SuccessInteraction.RegisterHandler(async interaction =>
                {
                    successFrame.LabelText = interaction.Input;
                    successFrame.IsVisible = true;
                    // The frame stays up for 2.5 seconds; SetOutput comes only after it hides, so
                    // whoever awaits the interaction resumes once the message is gone.
                    await Task.Delay(2500);
                    successFrame.IsVisible = false;
                    interaction.SetOutput(Unit.Default);
                }).DisposeWith(d);
            });
        }

        /// <summary>
        /// One app icon: its image, framed while it is the selected one; a tap runs the page's
        /// SelectAppIconCommand with it.
        /// </summary>
        private object LoadAppIconTemplate()
        {
            var icon = new LightGrid
            {
                WidthRequest = 66,
                HeightRequest = 66
            };

            // Added before the image, so it draws underneath; the image's 3-unit margin leaves a
            // ThirdColor ring around the selected icon.
            var selection = new BoxView { CornerRadius = 14 };
            selection.SetDynamicResource(BackgroundColorProperty, "ThirdColor");
            selection.SetBinding(IsVisibleProperty, "IsSelected");
            icon.Children.Add(selection);

            var image = new Image
            {
                Aspect = Aspect.AspectFit,
                Margin = new Thickness(3)
            };
            image.SetBinding(Image.SourceProperty, "Resource");
            icon.Children.Add(image);

            var tap = new TapGestureRecognizer();
            // Each item's BindingContext is the icon item, so the command is reached through the
            // enclosing ContentPage's ViewModel property instead.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ViewModel.SelectAppIconCommand", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ContentPage))));
            // "." passes the bound icon item itself as the command parameter.
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
            icon.GestureRecognizers.Add(tap);

            return icon;
        }

        /// <summary>
        /// rootGrid children stack in insertion order: background image, content, busy indicator,
        /// then the success, warning and errors frames on top. For the custom tile, a FourthColor
        /// fill with a 2-unit margin sits inside the ThirdColor selection box, so selecting it
        /// shows a ring around a filled background.
        /// </summary>
        private void InitializeComponent()
        {
            Resources = new ResourceDictionary();
            SetDynamicResource(BackgroundColorProperty, "BackgroundColor");
            Shell.SetNavBarIsVisible(this, false);

            var rootGrid = new LightGrid();

            var backgroundImage = new Image
            {
                Source = "profile_background.png",
                Aspect = Aspect.AspectFill,
                WidthRequest = 968,
                HeightRequest = 235,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start
            };
            backgroundImage.SetDynamicResource(ImageTintEffectParameters.TintColorProperty, "FourthColor");
            rootGrid.Children.Add(backgroundImage);

            var mainGrid = new LightGrid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star }
                },
                RowSpacing = 0,
                Padding = new Thickness(0)
            };

            var header = new ProfileHeaderItemCell
            {
                Margin = new Thickness(20, 46, 20, 10)
            };
            header.SetBinding(ProfileHeaderItemCell.NavigateToCommandProperty, "NavigateToMainPageCommand");
            header.SetBinding(ProfileHeaderItemCell.BackCommandProperty, "BackCommand");
            header.SetValue(ProfileHeaderItemCell.IsBackCommandVisibleProperty, true);
            mainGrid.Children.Add(header);

            var refreshView = new RefreshView();
            Grid.SetRow(refreshView, 1);
            refreshView.SetDynamicResource(RefreshView.RefreshColorProperty, "ThirdColor");
            refreshView.SetBinding(RefreshView.CommandProperty, "ReloadContentCommand");

            var scrollView = new ScrollView
            {
                VerticalScrollBarVisibility = ScrollBarVisibility.Never,
                Padding = new Thickness(20, 0, 20, 30)
            };

            var contentStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Start,
                Spacing = 20,
                Padding = new Thickness(0)
            };

            contentStack.Children.Add(CreateTitleLabel("Profile_DesignSettings", "Header"));
            contentStack.Children.Add(CreateTitleLabel("ProfileDesign_ChooseTheme", "Subheader"));

            var themesGrid = new LightGrid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                RowSpacing = 10,
                ColumnSpacing = 0
            };

            var lightTile = CreateThemeTile(0, "light", "IsLightUserDesignTheme");
            lightTile.Children.Add(CreateThemeImage("light_theme_bg.png"));
            themesGrid.Children.Add(lightTile);
            themesGrid.Children.Add(CreateThemeLabel(0, "ProfileDesign_Light", "light"));

            var darkTile = CreateThemeTile(1, "dark", "IsDarkUserDesignTheme");
            darkTile.Children.Add(CreateThemeImage("dark_theme_bg.png"));
            themesGrid.Children.Add(darkTile);
            themesGrid.Children.Add(CreateThemeLabel(1, "ProfileDesign_Dark", "dark"));

            var customTile = CreateThemeTile(2, "custom", "IsCustomUserDesignTheme");
            var customInner = new BoxView
            {
                CornerRadius = 7,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                Margin = new Thickness(2)
            };
            customInner.SetDynamicResource(BackgroundColorProperty, "FourthColor");
            customInner.SetBinding(IsVisibleProperty, "IsCustomUserDesignTheme");
            customTile.Children.Add(customInner);
            customTile.Children.Add(CreateThemeImage("custom_theme_bg.png"));
            themesGrid.Children.Add(customTile);
            themesGrid.Children.Add(CreateThemeLabel(2, "ProfileDesign_Custom", "custom"));

            contentStack.Children.Add(themesGrid);
            contentStack.Children.Add(CreateSeparator());

            var appIconStack = new StackLayout
            {
                Spacing = 20,
                IsVisible = Device.RuntimePlatform != Device.Android
            };
            appIconStack.Children.Add(CreateTitleLabel("ProfileDesign_ChooseAppIcon", "Subheader"));

            var appIcons = new CollectionView
            {
                HeightRequest = 66,
                ItemSizingStrategy = ItemSizingStrategy.MeasureAllItems,
                ItemsUpdatingScrollMode = ItemsUpdatingScrollMode.KeepScrollOffset,
                VerticalScrollBarVisibility = ScrollBarVisibility.Never,
                ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Horizontal) { ItemSpacing = 30 },
                ItemTemplate = new DataTemplate(LoadAppIconTemplate)
            };
            appIcons.SetBinding(ItemsView.ItemsSourceProperty, "AppIcons");
            appIconStack.Children.Add(appIcons);
            appIconStack.Children.Add(CreateSeparator());
            contentStack.Children.Add(appIconStack);

            contentStack.Children.Add(CreateTitleLabel("ProfileDesign_DesignPriority", "Subheader"));
            contentStack.Children.Add(CreatePriorityRow("ProfileDesign_ApplyCourseDesign", "PriorityCourseDesign"));
            contentStack.Children.Add(CreateSeparator());

            contentStack.Children.Add(CreateTitleLabel("ProfileDesign_SystemThemePriority", "Subheader"));
            contentStack.Children.Add(CreatePriorityRow("ProfileDesign_ApplySystemTheme", "PrioritySystemTheme"));
            contentStack.Children.Add(CreateSeparator());

            var buttonsGrid = new LightGrid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                ColumnSpacing = 10,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, 0, 30)
            };

            var cancelButton = new Button();
            Grid.SetColumn(cancelButton, 0);
            cancelButton.Style = GetStyle("AltButton");
            cancelButton.SetBinding(Button.TextProperty, Translate("Common_Cancel2"));
            cancelButton.SetBinding(Button.CommandProperty, "BackCommand");
            cancelButton.VerticalOptions = LayoutOptions.Fill;
            cancelButton.HorizontalOptions = LayoutOptions.FillAndExpand;
            buttonsGrid.Children.Add(cancelButton);

            var saveButton = new Button();
            Grid.SetColumn(saveButton, 1);
            saveButton.SetBinding(Button.TextProperty, Translate("Common_Save"));
            saveButton.SetBinding(Button.CommandProperty, "SaveCommand");
            saveButton.VerticalOptions = LayoutOptions.Fill;
            saveButton.HorizontalOptions = LayoutOptions.FillAndExpand;
            buttonsGrid.Children.Add(saveButton);

            contentStack.Children.Add(buttonsGrid);

            scrollView.Content = contentStack;
            refreshView.Content = scrollView;
            mainGrid.Children.Add(refreshView);
            rootGrid.Children.Add(mainGrid);

            var busyIndicator = new ActivityIndicator
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            busyIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsBusy");
            busyIndicator.SetDynamicResource(ActivityIndicator.ColorProperty, "ThirdColor");
            rootGrid.Children.Add(busyIndicator);

            var success = new SuccessFrame { IsVisible = false };
            rootGrid.Children.Add(success);

            var warning = new WarningFrame { IsVisible = false };
            rootGrid.Children.Add(warning);

            var errors = new ErrorsFrame();
            errors.SetBinding(ErrorsFrame.ErrorsCollectionProperty, "Errors");
            rootGrid.Children.Add(errors);

            MainGrid = mainGrid;
            successFrame = success;
            warningFrame = warning;
            errorsFrame = errors;

            Content = rootGrid;
        }

        /// <summary>
        /// Produces a binding keyed by the resource name, so the text updates through the binding
        /// rather than being fixed at build time.
        /// </summary>
        private static BindingBase Translate(string key) =>
            new TranslateExtension { Text = key }.ProvideValue(null);

        /// <summary>
        /// Reads application-level resources only; this page's own Resources dictionary is replaced
        /// with an empty one in InitializeComponent.
        /// </summary>
        private static Style GetStyle(string key) => (Style)Application.Current.Resources[key];

        private static Label CreateTitleLabel(string textKey, string styleKey)
        {
            var label = new Label();
            label.SetBinding(Label.TextProperty, Translate(textKey));
            label.Style = GetStyle(styleKey);
            return label;
        }

        private static BoxView CreateSeparator()
        {
            var separator = new BoxView { HeightRequest = 1 };
            separator.SetDynamicResource(BackgroundColorProperty, "FirstColor");
            separator.HorizontalOptions = LayoutOptions.Fill;
            separator.VerticalOptions = LayoutOptions.Start;
            return separator;
        }

        /// <summary>
        /// The tile occupies row 0 of the themes grid at the given column. Its selection box fills
        /// the tile, and the 90x198 image added later, with a 2-unit margin, leaves a ThirdColor
        /// border visible while selectedPath is true.
        /// </summary>
        private static LightGrid CreateThemeTile(int column, string theme, string selectedPath)
        {
            var tile = new LightGrid
            {
                WidthRequest = 90,
                HeightRequest = 200
            };
            Grid.SetRow(tile, 0);
            Grid.SetColumn(tile, column);
            tile.SetDynamicResource(BorderEffect.BackgroundContentColorProperty, "FifthColor");
            tile.SetValue(BorderEffect.WidthProperty, 2);
            tile.SetDynamicResource(BorderEffect.ColorProperty, "FifthColor");
            tile.SetValue(BorderEffect.RadiusProperty, new CornerRadius(7));
            tile.HorizontalOptions = LayoutOptions.Center;

            // The parameter is the literal theme name ("light", "dark" or "custom"), not a
            // binding.
            var tap = new TapGestureRecognizer { CommandParameter = theme };
            tap.SetBinding(TapGestureRecognizer.CommandProperty, "ChooseThemeCommand");
            tile.GestureRecognizers.Add(tap);

            var selection = new BoxView { CornerRadius = 7 };
            selection.SetDynamicResource(BackgroundColorProperty, "ThirdColor");
            selection.SetBinding(IsVisibleProperty, selectedPath);
            selection.HorizontalOptions = LayoutOptions.Fill;
            selection.VerticalOptions = LayoutOptions.Fill;
            tile.Children.Add(selection);

            return tile;
        }

        private static Image CreateThemeImage(string source) => new Image
        {
            Source = source,
            Aspect = Aspect.Fill,
            WidthRequest = 90,
            HeightRequest = 198,
            Margin = new Thickness(2)
        };

        /// <summary>
        /// Placed in row 1 beneath the tile in the same column, with the same command and
        /// parameter, so tapping either the name or the tile picks that theme.
        /// </summary>
        private static Label CreateThemeLabel(int column, string textKey, string theme)
        {
            var label = new Label();
            Grid.SetRow(label, 1);
            Grid.SetColumn(label, column);
            label.SetBinding(Label.TextProperty, Translate(textKey));
            label.Style = GetStyle("LinkLabel");
            label.HorizontalTextAlignment = TextAlignment.Center;
            label.VerticalTextAlignment = TextAlignment.Center;

            var tap = new TapGestureRecognizer { CommandParameter = theme };
            tap.SetBinding(TapGestureRecognizer.CommandProperty, "ChooseThemeCommand");
            label.GestureRecognizers.Add(tap);

            return label;
        }

        /// <summary>
        /// The label takes the star column and the switch the auto column, so long text wraps
        /// instead of pushing the switch off the row.
        /// </summary>
        private static LightGrid CreatePriorityRow(string textKey, string togglePath)
        {
            var row = new LightGrid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                },
                RowSpacing = 0,
                ColumnSpacing = 0
            };

            var label = new Label();
            Grid.SetColumn(label, 0);
            label.SetBinding(Label.TextProperty, Translate(textKey));
            label.HorizontalTextAlignment = TextAlignment.Start;
            label.VerticalTextAlignment = TextAlignment.Center;
            row.Children.Add(label);

            var toggle = new Switch();
            Grid.SetColumn(toggle, 1);
            // Switch.IsToggled binds two-way by default, so flipping it writes back to the
            // property named by togglePath.
            toggle.SetBinding(Switch.IsToggledProperty, togglePath);
            // Each switch gets a distinct identifier equal to its bound path.
            toggle.AutomationId = togglePath;
            toggle.SetDynamicResource(Switch.OnColorProperty, "ThirdColor");
            toggle.SetDynamicResource(Switch.ThumbColorProperty, "TertiaryTextColor");
            toggle.HorizontalOptions = LayoutOptions.End;
            toggle.VerticalOptions = LayoutOptions.Center;
            row.Children.Add(toggle);

            return row;
        }
    }
}
