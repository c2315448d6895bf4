/*
 * Builds, in code, the row template for messages the user sent and wires the page's appearing
 * handler. The template lays out a text label and an attachment list inside a rounded bubble, adds
 * a delete button beside it and a send-time caption below it. Delete and swipe gestures run
 * commands found on ancestor pages, with the message item as the parameter. Converters and other
 * static resources are looked up through GetStaticResource, which tries the page's resources
 * before the application's.
 */
using System;
using bravirix.ViewModels.PagesViewModels;
using ReactiveUI;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;

namespace bravirix.Views
{
    [QueryProperty(nameof(CourseId), "course_id")]
    [QueryProperty(nameof(UserId), "user_id")]
    [QueryProperty(nameof(IsStudent), "isstudent")]
    [QueryProperty(nameof(Design), "design")]
    [QueryProperty(nameof(Name), "name")]
    [QueryProperty(nameof(IsStudentsPage), "isstudentspage")]

    public partial class ListOfMessagesPage : BaseContentPage<ListOfMessagesPageViewModel>
    {
        /// <summary>
        /// Wires the page-level handlers: the chat loads again each time the page appears.
        /// </summary>
        private void SubscribePageEvents()
        {
            // The handler is added once per call, so calling SubscribePageEvents more than once
            // would run the reload that many times on each appearance.
            Appearing += (sender, args) =>
            {
                GetCachedMessagesToListView();
                
                // Only Android scrolls after the reload; other platforms keep whatever scroll
                // position the list has.
                if (Device.RuntimePlatform == Device.Android)
                    ScrollToLastItem();
            };
        }

        /// <summary>
        /// Scrolling is not animated, so the list jumps straight to the newest message.
        /// </summary>
        private void ScrollToLastItem()
        {
            // The newest message is the list's first item; the null-conditional check skips
            // scrolling when the list is null or empty.
            if (ViewModel.MessagesCollection?.Count > 0)
                MessagesCollectionView.ScrollTo(ViewModel.MessagesCollection[0], ScrollToPosition.End, false);
        }

        private DataTemplate CreateOwnMessageTemplate()
        {
            // The factory runs once for each row the list creates, so every row gets its own
            // controls, bindings and gesture recognizers.
            return new DataTemplate(() =>
            {
                var messageText = new CustomLabel
                {
                    Margin = new Thickness(0),
                    HorizontalOptions = LayoutOptions.End
                };
                messageText.SetBinding(CustomLabel.UrlTextProperty, "Message");
                messageText.SetDynamicResource(Label.TextColorProperty, "SecondColor");
                // The label hides itself through the IsNotNullOrEmptyString resource converter,
                // which is looked up when each row is built.
                messageText.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("Message", converter: (IValueConverter)GetStaticResource("IsNotNullOrEmptyString")));

                var attachments = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.End,
                    WidthRequest = 143,
                    Spacing = 16,
                    Padding = new Thickness(0)
                };
                // Each attachment is rendered by LoadAttachmentTemplate, and the list is hidden
                // through the IsNotZero converter bound to its count.
                attachments.SetBinding(BindableLayout.ItemsSourceProperty, "Attachments");
                attachments.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("Attachments.Count", converter: (IValueConverter)GetStaticResource("IsNotZero")));
                Grid.SetRow(attachments, 1);
                BindableLayout.SetItemTemplate(attachments, new DataTemplate(LoadAttachmentTemplate));

                var bubbleContent = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    Spacing = 0,
                    Margin = new Thickness(12, 10, 20, 10),
                    Children = { messageText, attachments }
                };

                // CornerRadius takes top-left, top-right, bottom-left, bottom-right, so (20, 20,
                // 20, 0) leaves only the bottom-right corner square.
                var bubble = new PancakeView
                {
                    CornerRadius = new CornerRadius(20, 20, 20, 0),
                    Content = bubbleContent
                };
                // The resource key is spelled "MeMassegeColor" and must match the theme dictionary
                // exactly, or the bubble gets no background.
                bubble.SetDynamicResource(VisualElement.BackgroundColorProperty, "MeMassegeColor");

                var deleteButton = new Button
                {
                    HeightRequest = 44,
                    WidthRequest = 44,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    CornerRadius = 10,
                    ImageSource = "close_large_icon.png",
                    Margin = new Thickness(20, 0, 10, 0)
                };
                // The bubble stays in the default column 0, so the button sits to its right in
                // column 1; both columns size to their content.
                Grid.SetColumn(deleteButton, 1);
                deleteButton.SetDynamicResource(VisualElement.BackgroundColorProperty, "FourthColor");
                deleteButton.SetBinding(VisualElement.IsVisibleProperty, "ShowDeleter");
                deleteButton.SetDynamicResource(IconTintColorEffect.TintColorProperty, "SecondColor");
                // The command comes from the nearest ancestor ContentPage's ViewModel property,
                // not from the row's own binding context.
                deleteButton.SetBinding(Button.CommandProperty,
                    new Binding("ViewModel.DeleteMessageCommand",
                        source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ContentPage))));
                // Binding to "." passes the message item itself to DeleteMessageCommand.
                deleteButton.SetBinding(Button.CommandParameterProperty, ".");

                // The 50-unit left margin keeps sent messages clear of the left edge, and End
                // alignment pushes them to the right side.
                var messageGrid = new Grid
                {
                    StyleId = "MessageGrid",
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = new GridLength(20) }
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = GridLength.Auto }
                    },
                    Margin = new Thickness(50, 10, 10, 10),
                    RowSpacing = 0,
                    ColumnSpacing = 0,
                    HorizontalOptions = LayoutOptions.End
                };

                // When ShowDeleter matches Value, the setter changes the left margin from 50 to
                // -24, making room for the 44-wide delete button plus its 30 units of side margin.
                var deleterShownTrigger = new DataTrigger(typeof(Grid))
                {
                    Binding = new Binding("ShowDeleter"),
                    Value = "True"
                };
                deleterShownTrigger.Setters.Add(new Setter
                {
                    Property = View.MarginProperty,
                    Value = new Thickness(-24, 10, 10, 10)
                });
                messageGrid.Triggers.Add(deleterShownTrigger);

                var swipeLeft = new SwipeGestureRecognizer { Direction = SwipeDirection.Left };
                // Swipe commands are read from the ListOfMessagesPage ancestor's BindingContext;
                // the delete button instead looks for any ContentPage.
                swipeLeft.SetBinding(SwipeGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.SwipeToLeftCommand",
                        source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ListOfMessagesPage))));
                swipeLeft.SetBinding(SwipeGestureRecognizer.CommandParameterProperty, ".");
                messageGrid.GestureRecognizers.Add(swipeLeft);

                var swipeRight = new SwipeGestureRecognizer { Direction = SwipeDirection.Right };
                swipeRight.SetBinding(SwipeGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.SwipeToRightCommand",
                        source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ListOfMessagesPage))));
                swipeRight.SetBinding(SwipeGestureRecognizer.CommandParameterProperty, ".");
                messageGrid.GestureRecognizers.Add(swipeRight);

                messageGrid.Children.Add(bubble);
                messageGrid.Children.Add(deleteButton);

                var sendDateCaption = new Span();
                // The caption's text comes from the value TranslateExtension provides for the
                // "Messenger_SendDate" key, and the bound TimeMessage follows it directly in the
                // same label.
                sendDateCaption.SetBinding(Span.TextProperty,
                    new TranslateExtension { Text = "Messenger_SendDate" }.ProvideValue(null));

                var sendTime = new Span();
                sendTime.SetBinding(Span.TextProperty, "TimeMessage");

                var sendDate = new Label
                {
                    VerticalOptions = LayoutOptions.End,
                    HorizontalOptions = LayoutOptions.End,
                    Margin = new Thickness(0, 0, 10, 10),
                    FontSize = 14,
                    FormattedText = new FormattedString { Spans = { sendDateCaption, sendTime } }
                };
                sendDate.SetDynamicResource(Label.TextColorProperty, "FifthColor");

                // On iOS every row is rotated 180 degrees; on other platforms it is not rotated.
                // The explicit left-to-right flow keeps the layout the same in right-to-left
                // cultures.
                var layout = new Grid
                {
                    Rotation = Device.RuntimePlatform == Device.iOS ? 180 : 0,
                    FlowDirection = FlowDirection.LeftToRight,
                    Children = { messageGrid, sendDate }
                };

                return new ViewCell { View = layout };
            });
        }

        /// <summary>
        /// Page resources win over application resources with the same key. A key found in neither
        /// makes the application dictionary's indexer throw KeyNotFoundException while the row is
        /// being built.
        /// </summary>
        private object GetStaticResource(string key)
        {
            return Resources != null && Resources.TryGetValue(key, out var value)
                ? value
                : Application.Current.Resources[key];
        }
    }
}
