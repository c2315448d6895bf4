/*
 * Builds the profile screen in code: a header above a pull-to-refresh form whose fields, photo
 * picker and account links bind by name to view-model properties and commands. Busy, success,
 * warning and error overlays sit later in the root grid. While the page is active, the view
 * model's success interaction shows the success overlay for 2.5 seconds.
 */
using System.Reactive;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using bravirix.ViewModels.PagesViewModels;
using bravirix.Views.Cells;
using bravirix.Views.Effects;
using ReactiveUI;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace bravirix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfilePage : BaseContentPage<ProfilePageViewModel>
    {
        private LightGrid MainGrid;
        private StackLayout Stack;
        private SuccessFrame successFrame;
        private WarningFrame warningFrame;
        private ErrorsFrame errorsFrame;

        public ProfilePage()
        {
            InitializeComponent();

            this.WhenActivated(d =>
            {
                // Disposed with the activation scope, so the handler is only registered while the
                // page is active.
                ViewModel.SuccessInteraction.RegisterHandler(async interaction =>
                {
                    successFrame.LabelText = interaction.Input;
                    successFrame.IsVisible = true;
                    await Task.Delay(2500);
                    successFrame.IsVisible = false;
                    // The output is set only after the overlay hides.
                    interaction.SetOutput(Unit.Default);
                }).DisposeWith(d);
            });
        }

        private void InitializeComponent()
        {
            Resources = new ResourceDictionary { { "SexConverter", new SexConverter() } };
            SetDynamicResource(BackgroundColorProperty, "BackgroundColor");
            Shell.SetNavBarIsVisible(this, false);

            var rootGrid = new LightGrid();

            var background = new Image
            {
                Source = "profile_background.png",
                Aspect = Aspect.AspectFill,
                WidthRequest = 968,
                HeightRequest = 235,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start
            };
            background.SetDynamicResource(ImageTintEffectParameters.TintColorProperty, "FourthColor");
            background.Effects.Add(new ImageTintEffect());
            rootGrid.Children.Add(background);

            MainGrid = new LightGrid
            {
                RowSpacing = 0,
                Padding = new Thickness(0)
            };
            MainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            MainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var header = new ProfileHeaderItemCell { Margin = new Thickness(20, 46, 20, 10) };
            header.SetBinding(ProfileHeaderItemCell.CurrentLanguageProperty, "Language");
            header.SetBinding(ProfileHeaderItemCell.SelectLanguageCommandProperty, "SelectLanguageCommand");
            header.SetBinding(ProfileHeaderItemCell.NavigateToCommandProperty, "NavigateToMainPageCommand");
            header.SetDynamicResource(ProfileHeaderItemCell.SelectedLanguageColorProperty, "SecondColor");
            header.SetDynamicResource(ProfileHeaderItemCell.UnSelectedLanguageColorProperty, "FifthColor");
            MainGrid.Children.Add(header);

            var refreshView = new RefreshView();
            Grid.SetRow(refreshView, 1);
            refreshView.SetDynamicResource(RefreshView.RefreshColorProperty, "ThirdColor");
            refreshView.SetBinding(RefreshView.CommandProperty, "ReloadContentCommand");

            Stack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Start,
                Spacing = 10,
                Padding = new Thickness(0)
            };

            var title = new Label
            {
                Style = (Style)FindStaticResource("Header"),
                Margin = new Thickness(0, 0, 0, 16)
            };
            title.SetBinding(Label.TextProperty, Translate("Profile_YourProfile"));
            Stack.Children.Add(title);

            var nameEntry = new BorderedEntry();
            nameEntry.SetBinding(BasePlainEntry.PlaceholderTextProperty, Translate("Profile_Name"));
            nameEntry.SetBinding(BasePlainEntry.TextSourceProperty, "Name");
            nameEntry.SetValue(BasePlainEntry.EntryFeaturesProperty, Ascetic.UI.EntryDataFeatures.Capitalize);
            Stack.Children.Add(nameEntry);

            var phoneButton = new BorderedButton();
            phoneButton.SetBinding(BorderedButton.PlaceholderTextProperty, Translate("Profile_Phone"));
            phoneButton.SetBinding(BorderedButton.LabelTextProperty, "Phone");
            phoneButton.SetBinding(Ascetic.UI.BaseCustomButton.CommandProperty, "ChangeLoginCommand");
            phoneButton.SetValue(Ascetic.UI.BaseCustomButton.CommandParameterProperty, "phone");
            Stack.Children.Add(phoneButton);

            var emailButton = new BorderedButton();
            emailButton.SetBinding(BorderedButton.PlaceholderTextProperty, Translate("Profile_Email"));
            emailButton.SetBinding(BorderedButton.LabelTextProperty, "Email");
            emailButton.SetBinding(Ascetic.UI.BaseCustomButton.CommandProperty, "ChangeLoginCommand");
            emailButton.SetValue(Ascetic.UI.BaseCustomButton.CommandParameterProperty, "email");
            Stack.Children.Add(emailButton);

            var passwordEntry = new BorderedEntry();
            passwordEntry.SetBinding(BasePlainEntry.PlaceholderTextProperty, Translate("Profile_Password"));
            passwordEntry.SetBinding(BasePlainEntry.TextSourceProperty, "Password");
            passwordEntry.SetValue(BasePlainEntry.EntryFeaturesProperty, Ascetic.UI.EntryDataFeatures.Password);

            var hiddenPasswordTrigger = new DataTrigger(typeof(BorderedEntry))
            {
                Binding = new Binding("IsPasswordShow"),
                Value = "false"
            };
            hiddenPasswordTrigger.Setters.Add(new Setter
            {
                Property = BasePlainEntry.EntryFeaturesProperty,
                Value = Ascetic.UI.EntryDataFeatures.Password
            });
            passwordEntry.Triggers.Add(hiddenPasswordTrigger);

            var shownPasswordTrigger = new DataTrigger(typeof(BorderedEntry))
            {
                Binding = new Binding("IsPasswordShow"),
                Value = "true"
            };
            shownPasswordTrigger.Setters.Add(new Setter
            {
                Property = BasePlainEntry.EntryFeaturesProperty,
                Value = Ascetic.UI.EntryDataFeatures.Simple
            });
            passwordEntry.Triggers.Add(shownPasswordTrigger);

            var passwordToggleStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = Color.Transparent,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.End,
                Spacing = 16,
                Padding = new Thickness(0, 0, 16, 0)
            };
            Grid.SetRow(passwordToggleStack, 0);
            Grid.SetRowSpan(passwordToggleStack, 2);
            Grid.SetColumn(passwordToggleStack, 1);

            var passwordToggle = new ImageButton
            {
                Source = "password_hide_icon.png",
                Aspect = Aspect.AspectFit,
                WidthRequest = 24,
                HeightRequest = 24,
                BorderColor = Color.Transparent,
                BackgroundColor = Color.Transparent,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End
            };
            passwordToggle.SetBinding(ImageButton.CommandProperty, "ShowPasswordCommand");
            passwordToggle.SetDynamicResource(ImageButtonTintEffectParameters.TintColorProperty, "SecondColor");

            var passwordShownIconTrigger = new DataTrigger(typeof(ImageButton))
            {
                Binding = new Binding("IsPasswordShow"),
                Value = "true"
            };
            passwordShownIconTrigger.Setters.Add(new Setter
            {
                Property = ImageButton.SourceProperty,
                Value = ImageSource.FromFile("password_show_icon.png")
            });
            passwordToggle.Triggers.Add(passwordShownIconTrigger);
            passwordToggle.Effects.Add(new ImageButtonTintEffect());

            passwordToggleStack.Children.Add(passwordToggle);
            passwordEntry.Children.Add(passwordToggleStack);
            Stack.Children.Add(passwordEntry);

            var birthdateButton = new BorderedButton();
            birthdateButton.SetBinding(BorderedButton.PlaceholderTextProperty, Translate("Profile_BirthDate"));
            birthdateButton.SetBinding(BorderedButton.LabelTextProperty, new Binding("Birthdate", stringFormat: "{0:dd.MM.yyyy}"));
            birthdateButton.SetBinding(Ascetic.UI.BaseCustomButton.CommandProperty, "SelectBirthdateCommand");
            Stack.Children.Add(birthdateButton);

            var sexButton = new BorderedButton();
            sexButton.SetBinding(BorderedButton.PlaceholderTextProperty, Translate("Profile_YourSex"));
            sexButton.SetBinding(BorderedButton.LabelTextProperty, new Binding("Sex", converter: (IValueConverter)FindStaticResource("SexConverter")));
            sexButton.SetValue(BorderedButton.ImageSourceProperty, "arrow_down_icon.png");
            sexButton.SetBinding(Ascetic.UI.BaseCustomButton.CommandProperty, "SelectSexCommand");
            Stack.Children.Add(sexButton);

            var photoGrid = new LightGrid
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
                Padding = new Thickness(0),
                Margin = new Thickness(0, 10, 0, 0),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Start
            };
            photoGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 70 });
            photoGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 15 });
            photoGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var cameraFrame = new Frame
            {
                WidthRequest = 70,
                HeightRequest = 70,
                CornerRadius = 35f,
                HasShadow = false,
                InputTransparent = false,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                Padding = new Thickness(0),
                Margin = new Thickness(0)
            };
            Grid.SetColumn(cameraFrame, 0);
            cameraFrame.SetDynamicResource(Frame.BorderColorProperty, "SecondColor");
            var cameraTap = new TapGestureRecognizer();
            cameraTap.SetBinding(TapGestureRecognizer.CommandProperty, "ChangeImageCommand");
            cameraFrame.GestureRecognizers.Add(cameraTap);

            var cameraIcon = new Image
            {
                Source = "camera_icon.png",
                Aspect = Aspect.AspectFit,
                InputTransparent = true,
                WidthRequest = 26,
                HeightRequest = 22,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            cameraIcon.SetDynamicResource(ImageTintEffectParameters.TintColorProperty, "SecondColor");
            cameraIcon.Effects.Add(new ImageTintEffect());
            cameraFrame.Content = cameraIcon;
            photoGrid.Children.Add(cameraFrame);

            var photoFrame = new Frame
            {
                WidthRequest = 70,
                HeightRequest = 70,
                CornerRadius = 35f,
                HasShadow = false,
                InputTransparent = true,
                BackgroundColor = Color.Transparent,
                BorderColor = Color.Transparent,
                IsClippedToBounds = true,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                Padding = new Thickness(0),
                Margin = new Thickness(0)
            };
            Grid.SetColumn(photoFrame, 0);
            photoFrame.SetBinding(IsVisibleProperty, new Binding("Photo", converter: (IValueConverter)FindStaticResource("IsNotNullOrEmptyString")));

            var photo = new FFImageLoading.Forms.CachedImage
            {
                Aspect = Aspect.AspectFit,
                LoadingPlaceholder = "empty_white.png",
                InputTransparent = true,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            photo.SetBinding(FFImageLoading.Forms.CachedImage.SourceProperty, "Photo");
            photoFrame.Content = photo;
            photoGrid.Children.Add(photoFrame);

            var uploadPhotoLabel = new Label
            {
                Style = (Style)FindStaticResource("LinkLabel"),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetColumn(uploadPhotoLabel, 2);
            uploadPhotoLabel.SetBinding(IsVisibleProperty, new Binding("Photo", converter: (IValueConverter)FindStaticResource("IsNullOrEmptyString")));
            uploadPhotoLabel.SetBinding(Label.TextProperty, Translate("Profile_UploadPhoto"));
            var uploadPhotoTap = new TapGestureRecognizer();
            uploadPhotoTap.SetBinding(TapGestureRecognizer.CommandProperty, "ChangeImageCommand");
            uploadPhotoLabel.GestureRecognizers.Add(uploadPhotoTap);
            photoGrid.Children.Add(uploadPhotoLabel);

            var editPhotoLabel = new Label
            {
                Style = (Style)FindStaticResource("LinkLabel"),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetColumn(editPhotoLabel, 2);
            editPhotoLabel.SetBinding(IsVisibleProperty, new Binding("Photo", converter: (IValueConverter)FindStaticResource("IsNotNullOrEmptyString")));
            editPhotoLabel.SetBinding(Label.TextProperty, Translate("Profile_EditPhoto"));
            var editPhotoTap = new TapGestureRecognizer();
            editPhotoTap.SetBinding(TapGestureRecognizer.CommandProperty, "ChangeImageCommand");
            editPhotoLabel.GestureRecognizers.Add(editPhotoTap);
            photoGrid.Children.Add(editPhotoLabel);

            Stack.Children.Add(photoGrid);

            var saveButton = new Button
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 10, 0, 0)
            };
            saveButton.SetBinding(Button.TextProperty, Translate("Profile_Save"));
            saveButton.SetBinding(Button.CommandProperty, "SaveProfileCommand");
            Stack.Children.Add(saveButton);

            var designSettingsLabel = new Label
            {
                Style = (Style)FindStaticResource("LinkLabel"),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(0, 20, 0, 0)
            };
            designSettingsLabel.SetBinding(Label.TextProperty, Translate("Profile_DesignSettings"));
            var designSettingsTap = new TapGestureRecognizer();
            designSettingsTap.SetBinding(TapGestureRecognizer.CommandProperty, "NavigateToProfileDesignSettingsPageCommand");
            designSettingsLabel.GestureRecognizers.Add(designSettingsTap);
            Stack.Children.Add(designSettingsLabel);

            var accountGrid = new LightGrid
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
                Margin = new Thickness(0, 18, 0, 0)
            };
            accountGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            accountGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var logoutLabel = new Label
            {
                Style = (Style)FindStaticResource("LinkLabel"),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetColumn(logoutLabel, 0);
            logoutLabel.SetBinding(Label.TextProperty, Translate("Profile_Logout"));
            var logoutTap = new TapGestureRecognizer();
            logoutTap.SetBinding(TapGestureRecognizer.CommandProperty, "LogoutCommand");
            logoutLabel.GestureRecognizers.Add(logoutTap);
            accountGrid.Children.Add(logoutLabel);

            var deleteLabel = new Label
            {
                Style = (Style)FindStaticResource("LinkLabel"),
                HorizontalTextAlignment = TextAlignment.End,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetColumn(deleteLabel, 1);
            deleteLabel.SetBinding(Label.TextProperty, Translate("Profile_Delete"));
            var deleteTap = new TapGestureRecognizer();
            deleteTap.SetBinding(TapGestureRecognizer.CommandProperty, "DeleteProfileCommand");
            deleteLabel.GestureRecognizers.Add(deleteTap);
            accountGrid.Children.Add(deleteLabel);

            Stack.Children.Add(accountGrid);

            refreshView.Content = new ScrollView
            {
                VerticalScrollBarVisibility = ScrollBarVisibility.Never,
                Padding = new Thickness(20, 0, 20, 30),
                Content = Stack
            };
            MainGrid.Children.Add(refreshView);
            rootGrid.Children.Add(MainGrid);

            var busyIndicator = new ActivityIndicator
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            busyIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsBusy");
            busyIndicator.SetDynamicResource(ActivityIndicator.ColorProperty, "ThirdColor");
            rootGrid.Children.Add(busyIndicator);

            successFrame = new SuccessFrame { IsVisible = false };
            rootGrid.Children.Add(successFrame);

            warningFrame = new WarningFrame { IsVisible = false };
            rootGrid.Children.Add(warningFrame);

            errorsFrame = new ErrorsFrame();
            errorsFrame.SetBinding(ErrorsFrame.ErrorsCollectionProperty, "Errors");
            rootGrid.Children.Add(errorsFrame);

            Content = rootGrid;
        }

        private static BindingBase Translate(string key)
        {
            return new TranslateExtension { Text = key }.ProvideValue(null);
        }

        /// <summary>
        /// Checks the page's own resources first, then the application's.
        /// </summary>
        private object FindStaticResource(string key)
        {
            return Resources.TryGetValue(key, out var value) ? value : Application.Current.Resources[key];
        }
    }
}
