/*
 * Builds in code the view for one message attachment, bound to an item with Name and Link. An
 * image frame and a file frame share one grid cell. Two data triggers run Name through the
 * "IsImage" converter, so an image shows as a picture and anything else shows as a download row
 * with its name. A tap on either goes to the page's OpenFileCommand with the attachment item as
 * the parameter. The converter is looked up in the page's resources first, then in the
 * application's.
 */
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using bravirix.ViewModels.PagesViewModels;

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
        /// Creates no binding context of its own, so "Name" and "Link" resolve against the item the
        /// view inherits, for example a list row's item.
        /// </summary>
        private View CreateAttachmentView()
        {
            // Fetched once and shared by both triggers. When Name is an image, the two triggers
            // hide opposite frames.
            var isImageConverter = GetResourceConverter("IsImage");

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
            // Hides the image frame when the converter reports False for Name, for example for a
            // document attachment.
            var imageHiddenTrigger = new DataTrigger(typeof(Frame))
            {
                Binding = new Binding("Name", converter: isImageConverter),
                Value = "False"
            };
            imageHiddenTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
            imageFrame.Triggers.Add(imageHiddenTrigger);

            var image = new Image
            {
                Aspect = Aspect.AspectFill,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            image.SetBinding(Image.SourceProperty, "Link");
            // Only the image carries the tap here, so the tap area is the picture inside the
            // rounded frame.
            image.GestureRecognizers.Add(CreateOpenFileTap());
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
            // Mirrors the image trigger with Value "True", so an image attachment shows no file
            // row.
            var fileHiddenTrigger = new DataTrigger(typeof(Frame))
            {
                Binding = new Binding("Name", converter: isImageConverter),
                Value = "True"
            };
            fileHiddenTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
            fileFrame.Triggers.Add(fileHiddenTrigger);

            var fileGrid = new Grid();
            // Placed on the grid rather than the icon, so a tap anywhere on the row (icon or name)
            // opens the file.
            fileGrid.GestureRecognizers.Add(CreateOpenFileTap());

            var fileRow = new StackLayout
            {
                Margin = new Thickness(0),
                Spacing = 10,
                Orientation = StackOrientation.Horizontal
            };

            var downloadFrame = new Frame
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
            // A dynamic resource, so a change to "ThirdColor" in the resources recolours the
            // circle without rebuilding the view.
            downloadFrame.SetDynamicResource(VisualElement.BackgroundColorProperty, "ThirdColor");

            var downloadIcon = new Image
            {
                Source = "arrow_download",
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            // Tints the icon through the toolkit effect's attached property, which also follows
            // resource changes.
            downloadIcon.SetDynamicResource(IconTintColorEffect.TintColorProperty, "FourthColor");
            downloadFrame.Content = downloadIcon;
            fileRow.Children.Add(downloadFrame);

            var fileName = new Label
            {
                FontSize = 17,
                LineBreakMode = LineBreakMode.TailTruncation,
                MaxLines = 2,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(0)
            };
            // MaxLines 2 with tail truncation keeps long names within two lines inside the
            // 143-wide frame.
            fileName.SetBinding(Label.TextProperty, "Name");
            fileRow.Children.Add(fileName);

            fileGrid.Children.Add(fileRow);
            fileFrame.Content = fileGrid;

            // Both frames sit in the grid's single default cell and overlap; the triggers leave
            // one of them visible.
            var root = new Grid();
            root.Children.Add(imageFrame);
            root.Children.Add(fileFrame);
            return root;
        }

        /// <summary>
        /// Called once per tap target, so each element gets its own recognizer.
        /// </summary>
        private static TapGestureRecognizer CreateOpenFileTap()
        {
            var tap = new TapGestureRecognizer();
            // The item is the binding context here, so the command is found on the ancestor page's
            // view model. The "." binding passes the attachment item itself as the parameter.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.OpenFileCommand",
                source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ListOfMessagesPage))));
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
            return tap;
        }

        private IValueConverter GetResourceConverter(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value as IValueConverter;
            // Falls back to application resources. The indexer throws when the key is missing
            // there, and a value that is not a converter gives null.
            return Application.Current?.Resources[key] as IValueConverter;
        }
    }
}
