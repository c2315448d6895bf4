/*
 * Builds in code the template for one message attachment. Each item is a grid holding two
 * overlapping frames: an image preview and a file row with a download icon and the name. The
 * item's Name, passed through the "IsImage" converter, hides whichever frame does not apply.
 * Tapping either frame sends the item to the page view model's OpenFileCommand. The converter
 * comes from the page's resources first, then the application's.
 */
using bravirix.ViewModels.PagesViewModels;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;

namespace bravirix.Views
{
    [QueryProperty("CourseId", "course_id")]
    [QueryProperty("UserId", "user_id")]
    [QueryProperty("IsStudent", "isstudent")]
    [QueryProperty("Design", "design")]
    [QueryProperty("Name", "name")]
    [QueryProperty("IsStudentsPage", "isstudentspage")]
    public partial class ListOfMessagesPage : BaseContentPage<ListOfMessagesPageViewModel>
    {
        /// <summary>
        /// The factory lambda runs once for each item the template inflates, so every item gets its
        /// own set of views and triggers.
        /// </summary>
        private DataTemplate CreateAttachmentTemplate()
        {
            return new DataTemplate(() =>
            {
                // The lookup sits inside the factory, so it runs once per inflated item rather
                // than once per template.
                var isImageConverter = FindConverter("IsImage");

                // Neither frame sets a row or column, so both land in the same cell and overlap.
                // When the converter returns a clear true or false, one trigger fires and only one
                // frame stays visible.
                var root = new Grid();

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
                // This trigger hides the image frame when the converter reports that the name is
                // not an image.
                var imageTrigger = new DataTrigger(typeof(Frame))
                {
                    Binding = new Binding("Name", converter: isImageConverter),
                    Value = "False"
                };
                imageTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
                imageFrame.Triggers.Add(imageTrigger);

                var image = new Image
                {
                    Aspect = Aspect.AspectFill,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                // Link feeds the image source directly, so the preview loads from the attachment's
                // own address.
                image.SetBinding(Image.SourceProperty, "Link");
                // Each tappable element gets a newly created recognizer rather than sharing one
                // instance.
                image.GestureRecognizers.Add(CreateOpenFileGesture());
                imageFrame.Content = image;
                root.Children.Add(imageFrame);

                // No HeightRequest is set, so this frame takes its height from the icon and a
                // label of up to two lines.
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
                // This trigger is the mirror of the image trigger: it hides the file row when the
                // name is an image.
                var fileTrigger = new DataTrigger(typeof(Frame))
                {
                    Binding = new Binding("Name", converter: isImageConverter),
                    Value = "True"
                };
                fileTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
                fileFrame.Triggers.Add(fileTrigger);

                var fileGrid = new Grid();
                // The recognizer is on the grid, so a tap on either the icon or the label reaches
                // it.
                fileGrid.GestureRecognizers.Add(CreateOpenFileGesture());

                var fileRow = new StackLayout
                {
                    Margin = new Thickness(0),
                    Spacing = 10,
                    Orientation = StackOrientation.Horizontal
                };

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
                // A dynamic resource makes the background follow any later replacement of
                // "ThirdColor", such as a theme switch.
                iconFrame.SetDynamicResource(VisualElement.BackgroundColorProperty, "ThirdColor");

                var icon = new Image
                {
                    Source = "arrow_download",
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                icon.SetDynamicResource(IconTintColorEffect.TintColorProperty, "FourthColor");
                iconFrame.Content = icon;
                fileRow.Children.Add(iconFrame);

                // Middle truncation keeps both the start and the end of a long name visible, so
                // the extension still shows.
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
                nameLabel.SetBinding(Label.TextProperty, "Name");
                fileRow.Children.Add(nameLabel);

                fileGrid.Children.Add(fileRow);
                fileFrame.Content = fileGrid;
                root.Children.Add(fileFrame);

                return root;
            });
        }

        /// <summary>
        /// The template's binding context is the attachment item, not the view model. The command
        /// binding therefore climbs to the enclosing ListOfMessagesPage and reads OpenFileCommand
        /// from its BindingContext, and the "." parameter passes the tapped item itself.
        /// </summary>
        private static TapGestureRecognizer CreateOpenFileGesture()
        {
            var gesture = new TapGestureRecognizer();
            gesture.SetBinding(TapGestureRecognizer.CommandProperty,
                new Binding("BindingContext.OpenFileCommand",
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ListOfMessagesPage))));
            gesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
            return gesture;
        }

        /// <summary>
        /// Returns null when the key is missing from both dictionaries. If the page holds the key
        /// with a value that is not a converter, it also returns null, and the application
        /// resources are never checked.
        /// </summary>
        private IValueConverter FindConverter(string key)
        {
            object value = null;
            if (Resources != null && Resources.TryGetValue(key, out value))
                return value as IValueConverter;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value as IValueConverter;
            return null;
        }
    }
}
