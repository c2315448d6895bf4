/*
 * Builds the row template for a file message in the page's message list. Each row stacks two
 * frames in one grid: a rounded preview that shows the item's Link as an image, and a
 * download-icon row that shows the item's Name. Two data triggers on Name, run through the IsImage
 * converter, hide one frame or the other. Taps on either frame send the message item to the page
 * view model's OpenFileCommand.
 */
using bravirix.ViewModels.PagesViewModels;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;

namespace bravirix.Views
{
    [QueryProperty("CourseId", "course_id")]
    [QueryProperty("UserId", "user_id")]
    [QueryProperty("IsStudent", "isstudent")]
    [QueryProperty("Design", "design")]
    [QueryProperty("Name", "name")]
    [QueryProperty("IsStudentsPage", "isstudentspage")]

    public partial class ListOfMessagesPage : BaseContentPage<bravirix.ViewModels.PagesViewModels.ListOfMessagesPageViewModel>
    {
        private DataTemplate CreateFileMessageTemplate()
        {
            // The lambda runs once per rendered item, so every row gets its own frames, triggers
            // and gesture recognizers, and no views are shared between rows.
            return new DataTemplate(() =>
            {
                var imageFrame = new Frame
                {
                    BackgroundColor = Color.White,
                    HeightRequest = 95,
                    WidthRequest = 143,
                    CornerRadius = 20,
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.End,
                    IsClippedToBounds = true,
                    Padding = new Thickness(0),
                    HasShadow = false,
                    Margin = new Thickness(0)
                };
                // The preview frame is hidden when the IsImage result matches "False", so it only
                // shows for names the converter treats as images.
                imageFrame.Triggers.Add(CreateIsImageTrigger("False"));

                var image = new Image
                {
                    Aspect = Aspect.AspectFill,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                // Link is read from the row's item and used directly as the image source.
                image.SetBinding(Image.SourceProperty, "Link");
                // Each tap target needs its own recognizer instance, because one recognizer cannot
                // be attached to two views.
                image.GestureRecognizers.Add(CreateFileTapGesture());
                imageFrame.Content = image;

                var fileFrame = new Frame
                {
                    WidthRequest = 143,
                    CornerRadius = 10,
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.End,
                    IsClippedToBounds = true,
                    Padding = new Thickness(0),
                    HasShadow = false,
                    Margin = new Thickness(0),
                    BackgroundColor = Color.Transparent
                };
                // This is the mirror of the preview trigger: the file frame hides when IsImage
                // matches "True". Together the two triggers keep only one frame visible for a
                // converter result of True or False.
                fileFrame.Triggers.Add(CreateIsImageTrigger("True"));

                var iconFrame = new Frame
                {
                    HasShadow = false,
                    MinimumHeightRequest = 40,
                    MinimumWidthRequest = 40,
                    CornerRadius = 20,
                    Padding = new Thickness(0),
                    Margin = new Thickness(0),
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center,
                    HeightRequest = 40,
                    WidthRequest = 40
                };
                // A dynamic resource lets the icon background follow theme changes to ThirdColor
                // at run time.
                iconFrame.SetDynamicResource(Frame.BackgroundColorProperty, "ThirdColor");

                var icon = new Image
                {
                    Source = "arrow_download",
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                icon.SetDynamicResource(IconTintColorEffect.TintColorProperty, "FourthColor");
                iconFrame.Content = icon;

                var nameLabel = new Label
                {
                    FontSize = 17,
                    LineBreakMode = LineBreakMode.MiddleTruncation,
                    MaxLines = 2,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalTextAlignment = TextAlignment.Center,
                    Margin = new Thickness(0)
                };
                // MiddleTruncation with MaxLines 2 keeps both the start of a long file name and
                // its extension visible.
                nameLabel.SetBinding(Label.TextProperty, "Name");

                var fileRow = new StackLayout
                {
                    Margin = new Thickness(0),
                    Spacing = 10,
                    Orientation = StackOrientation.Horizontal,
                    Children = { iconFrame, nameLabel }
                };

                var fileGrid = new Grid
                {
                    Children = { fileRow }
                };
                fileGrid.GestureRecognizers.Add(CreateFileTapGesture());
                fileFrame.Content = fileGrid;

                // Both frames share one grid cell. Visibility, not position, decides which frame
                // the user sees.
                return new Grid
                {
                    Children = { imageFrame, fileFrame }
                };
            });
        }

        /// <summary>
        /// The value is compared against the converter's output for Name. The setter only ever
        /// hides the frame, so a frame stays visible whenever the result does not match.
        /// </summary>
        private DataTrigger CreateIsImageTrigger(string value)
        {
            var trigger = new DataTrigger(typeof(Frame))
            {
                Binding = new Binding("Name", converter: FindPageConverter("IsImage")),
                Value = value
            };
            trigger.Setters.Add(new Setter { Property = Frame.IsVisibleProperty, Value = false });
            return trigger;
        }

        private TapGestureRecognizer CreateFileTapGesture()
        {
            var tap = new TapGestureRecognizer();
            // The binding searches up the tree to the ListOfMessagesPage. Inside the template the
            // BindingContext is the message item, so the command must come from the page's view
            // model instead.
            tap.SetBinding(TapGestureRecognizer.CommandProperty,
                new Binding("BindingContext.OpenFileCommand",
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ListOfMessagesPage))));
            // The path "." passes the whole message item as the command parameter, not one of its
            // properties.
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
            return tap;
        }

        /// <summary>
        /// Page resources are checked first, then application resources, so a page-level IsImage
        /// entry overrides an app-wide one.
        /// </summary>
        private IValueConverter FindPageConverter(string key)
        {
            // A key that exists but holds something other than an IValueConverter yields null
            // here, and the search does not continue to application resources.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value as IValueConverter;

            var appResources = Xamarin.Forms.Application.Current?.Resources;
            if (appResources != null && appResources.TryGetValue(key, out value))
                return value as IValueConverter;

            // With null, the trigger binding compares the raw Name string against "True" or
            // "False".
            return null;
        }
    }
}
