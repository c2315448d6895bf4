/*
 * Holds part of the notifications page. The constructor builds the view from XAML, and two nested
 * loaders produce the rows of the two notification templates by calling back into the page held in
 * their root field. The delete button built here sends its row's binding context to the page view
 * model's DeleteNotificationCommand.
 */
using bravirix.ViewModels.PagesViewModels;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;

namespace bravirix.Views
{
    public partial class NotificationsPage : BaseContentPage<NotificationsPageViewModel>
    {
        private NotificationsPage RootPage;

        private Grid MainGrid;

        /// <summary>
        /// This field hides the page's inherited string Title with a Grid, so inside this class
        /// Title means the grid and not the page title text.
        /// </summary>
        private new Grid Title;

        private CollectionView CoursesCollection;

        public NotificationsPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Loader of the "android" template: the row in a side context menu.
        /// </summary>
        private sealed class fb
        {
            internal object[] parentValues;

            internal NotificationsPage root;

            /// <summary>
            /// Each call builds a fresh row through the page in root, so root has to be set before
            /// the template loads its first row.
            /// </summary>
            public object LoadDataTemplate()
            {
                return root.CreateNotificationItemView();
            }
        }

        /// <summary>
        /// Loader of the "ios" template: the row with swipe gestures and the inline deleter.
        /// </summary>
        private sealed class fd
        {
            internal object[] parentValues;

            internal NotificationsPage root;

            public object LoadDataTemplate()
            {
                // Unlike fb, this goes through a DataTemplate and returns the content that
                // template creates, not a view built directly.
                return root.CreateSwipeNotificationItemTemplate().CreateContent();
            }
        }

        /// <summary>
        /// The side context menu's action: deletes the row's notification.
        /// </summary>
        private object CreateNotificationContextView()
        {
            var deleteButton = new Button
            {
                HeightRequest = 44,
                WidthRequest = 44,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                CornerRadius = 10,
                ImageSource = "close_large_icon.png",
                Margin = new Thickness(20, 0, 0, 0),
            };
            deleteButton.SetDynamicResource(VisualElement.BackgroundColorProperty, "FourthColor");
            deleteButton.SetDynamicResource(IconTintColorEffect.TintColorProperty, "SecondColor");
            // The button's own binding context is the notification row, so the command is looked
            // up on the ViewModel of the nearest ContentPage ancestor.
            deleteButton.SetBinding(Button.CommandProperty, new Binding(
                "ViewModel.DeleteNotificationCommand",
                source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ContentPage))));
            // The path "." passes the whole row item, so the command receives the notification to
            // delete.
            deleteButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
            return deleteButton;
        }
    }
}
