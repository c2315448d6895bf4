/*
 * Builds, in code, the list cell that shows a message sent by the current user: a rounded bubble
 * with text and attachments, a round avatar over its lower corner, an optional delete button and a
 * send-date line. Converters and styles come from FindResource, which looks in the page resources
 * and then the application resources. Every element binds to the message item that is the cell's
 * BindingContext. The item's ShowDeleter flag shows the delete button and shifts margins to make
 * room for it. Swipes and the delete button reach commands on the page through ancestor bindings,
 * passing the item itself.
 */
using System;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using bravirix.ViewModels.PagesViewModels;

namespace bravirix.Views
{
	[QueryProperty(
		"CourseId", 
		"course_id"
	)]
	[QueryProperty(
		"UserId",
		"user_id"
	)]
	[QueryProperty(
		"IsStudent",
		"isstudent"
	)]
	[QueryProperty(
			"Design",
			"design"
	)]
	[QueryProperty(
		"Name",
		"name"
	)]
	[QueryProperty(
		"IsStudentsPage",
		"isstudentspage"
	)]
	public partial class ListOfMessagesPage : BaseContentPage<ListOfMessagesPageViewModel>
    {
		protected override void OnAppearing()
		{
			base.OnAppearing();

		}

		/// <summary>
		/// Page resources win over application resources for the same key. A missing key, or a
		/// value that is not a T, yields null; a null converter then leaves that binding
		/// unconverted.
		/// </summary>
		private T FindResource<T>(string key) where T : class
		{
			if (Resources != null && Resources.TryGetValue(key, out var value))
				return value as T;
			if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
				return value as T;
			return null;
		}

		private ViewCell CreateOwnMessageCell()
		{
			var messageFrame = new Frame
			{
				HorizontalOptions = LayoutOptions.End,
				VerticalOptions = LayoutOptions.FillAndExpand,
				CornerRadius = 20,
				Padding = new Thickness(0),
				HasShadow = false
			};
			// Row 0, column 0 of messageGrid, the Auto-sized cell left of the 20-unit gap column.
			Grid.SetRow(messageFrame, 0);
			Grid.SetColumn(messageFrame, 0);
			// A dynamic resource, so the bubble colour follows later changes to that resource.
			messageFrame.SetDynamicResource(VisualElement.BackgroundColorProperty, "MeMassegeColor");

			var messageLabel = new CustomLabel
			{
				Margin = new Thickness(0),
				HorizontalOptions = LayoutOptions.End
			};
			messageLabel.SetBinding(CustomLabel.UrlTextProperty, "Message");
			// The same Message value feeds both the text and the label's visibility.
			messageLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Message", converter: FindResource<IValueConverter>("IsNotNullOrEmptyString")));

			var attachmentsLayout = new StackLayout
			{
				Orientation = StackOrientation.Vertical,
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.End,
				WidthRequest = 143,
				Spacing = 16,
				Padding = new Thickness(0)
			};
			attachmentsLayout.SetBinding(BindableLayout.ItemsSourceProperty, "Attachments");
			// Visibility follows the item count, not the list reference.
			attachmentsLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("Attachments.Count", converter: FindResource<IValueConverter>("IsNotZero")));
			Grid.SetRow(attachmentsLayout, 1);
			// Each attachment gets its own view from CreateAttachmentView, with that attachment as
			// its BindingContext.
			BindableLayout.SetItemTemplate(attachmentsLayout, new DataTemplate(CreateAttachmentView));

			var messageContent = new StackLayout
			{
				Orientation = StackOrientation.Vertical,
				Spacing = 0,
				Margin = new Thickness(10, 10, 40, 10)
			};
			messageContent.Children.Add(messageLabel);
			messageContent.Children.Add(attachmentsLayout);
			messageFrame.Content = messageContent;

			var photoImage = new Image
			{
				Aspect = Aspect.AspectFill,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			photoImage.SetBinding(Image.SourceProperty, "Photo");
			photoImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("Photo", converter: FindResource<IValueConverter>("IsNotNullOrEmptyString")));

			var initialsLabel = new Label
			{
				Style = FindResource<Style>("Subheader"),
				FontSize = 17,
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center
			};
			initialsLabel.SetBinding(Label.TextProperty, new Binding("Name", converter: FindResource<IValueConverter>("FirstLetterTwoWords")));

			var initialsGrid = new Grid
			{
				BackgroundColor = Color.Wheat
			};
			// The photo and the initials grid share one cell of avatarGrid and both bind
			// visibility to Photo. The initials grid is added second, so it draws on top when both
			// are visible.
			initialsGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("Photo", converter: FindResource<IValueConverter>("IsNullOrEmptyString")));
			initialsGrid.Children.Add(initialsLabel);

			var avatarGrid = new Grid();
			avatarGrid.Children.Add(photoImage);
			avatarGrid.Children.Add(initialsGrid);

			var avatarFrame = new Frame
			{
				BackgroundColor = Color.White,
				HorizontalOptions = LayoutOptions.End,
				VerticalOptions = LayoutOptions.End,
				HeightRequest = 40,
				WidthRequest = 40,
				CornerRadius = 20,
				HasShadow = false,
				IsClippedToBounds = true,
				Padding = new Thickness(0),
				Content = avatarGrid
			};
			// Spanning rows 0–1 and columns 0–1 and aligned to End puts the 40×40 circle at the
			// bottom of the 20-unit row, on the right edge of the gap column, half over the
			// bubble.
			Grid.SetColumnSpan(avatarFrame, 2);
			Grid.SetRowSpan(avatarFrame, 2);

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
			Grid.SetColumn(deleteButton, 2);
			deleteButton.SetDynamicResource(VisualElement.BackgroundColorProperty, "FourthColor");
			deleteButton.SetBinding(VisualElement.IsVisibleProperty, "ShowDeleter");
			deleteButton.SetDynamicResource(IconTintColorEffect.TintColorProperty, "SecondColor");
			// The command is looked up on the nearest ContentPage ancestor, not on the item. The
			// CommandParameter "." hands the command the message item.
			deleteButton.SetBinding(Button.CommandProperty, new Binding("ViewModel.DeleteMessageCommand", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ContentPage))));
			deleteButton.SetBinding(Button.CommandParameterProperty, ".");

			var messageGrid = new Grid
			{
				RowDefinitions =
				{
					new RowDefinition { Height = GridLength.Auto },
					new RowDefinition { Height = 20 }
				},
				ColumnDefinitions =
				{
					new ColumnDefinition { Width = GridLength.Auto },
					new ColumnDefinition { Width = 20 },
					new ColumnDefinition { Width = GridLength.Auto }
				},
				Margin = new Thickness(30, 10, 10, 10),
				RowSpacing = 0,
				ColumnSpacing = 0,
				HorizontalOptions = LayoutOptions.End
			};
			// With the deleter shown, the left margin drops from 30 to -24, shifting the row left
			// to make room for the delete button.
			messageGrid.Triggers.Add(new DataTrigger(typeof(Grid))
			{
				Binding = new Binding("ShowDeleter"),
				Value = true,
				Setters = { new Setter { Property = View.MarginProperty, Value = new Thickness(-24, 10, 10, 10) } }
			});

			var swipeLeft = new SwipeGestureRecognizer { Direction = SwipeDirection.Left };
			// Both swipes resolve their commands through the page's BindingContext and pass the
			// item, so the page view model decides what a swipe does, such as toggling
			// ShowDeleter.
			swipeLeft.SetBinding(SwipeGestureRecognizer.CommandProperty, new Binding("BindingContext.SwipeToLeftCommand", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ListOfMessagesPage))));
			swipeLeft.SetBinding(SwipeGestureRecognizer.CommandParameterProperty, ".");
			messageGrid.GestureRecognizers.Add(swipeLeft);

			var swipeRight = new SwipeGestureRecognizer { Direction = SwipeDirection.Right };
			swipeRight.SetBinding(SwipeGestureRecognizer.CommandProperty, new Binding("BindingContext.SwipeToRightCommand", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ListOfMessagesPage))));
			swipeRight.SetBinding(SwipeGestureRecognizer.CommandParameterProperty, ".");
			messageGrid.GestureRecognizers.Add(swipeRight);

			messageGrid.Children.Add(messageFrame);
			messageGrid.Children.Add(avatarFrame);
			messageGrid.Children.Add(deleteButton);

			var sendDateSpan = new Span();
			// The localized prefix comes from the markup extension's ProvideValue, called with no
			// service provider, and its result is applied as the span's binding.
			sendDateSpan.SetBinding(Span.TextProperty, new TranslateExtension { Text = "Messenger_SendDate" }.ProvideValue(null));
			var timeSpan = new Span();
			timeSpan.SetBinding(Span.TextProperty, "TimeMessage");
			var dateText = new FormattedString();
			dateText.Spans.Add(sendDateSpan);
			dateText.Spans.Add(timeSpan);

			var dateLabel = new Label
			{
				VerticalOptions = LayoutOptions.End,
				Margin = new Thickness(0, 0, 60, 10),
				HorizontalOptions = LayoutOptions.End,
				FontSize = 14,
				FormattedText = dateText
			};
			dateLabel.SetDynamicResource(Label.TextColorProperty, "FifthColor");
			// The right margin grows from 60 to 134 while the deleter shows. The extra 74 equals
			// the button's 44 width plus its 20 and 10 side margins, keeping the date under the
			// bubble.
			dateLabel.Triggers.Add(new DataTrigger(typeof(Label))
			{
				Binding = new Binding("ShowDeleter"),
				Value = true,
				Setters = { new Setter { Property = View.MarginProperty, Value = new Thickness(0, 0, 134, 10) } }
			});

			var rootGrid = new Grid
			{
				Rotation = Device.RuntimePlatform == Device.iOS ? 180 : 0,
				FlowDirection = FlowDirection.LeftToRight
			};
			rootGrid.Children.Add(messageGrid);
			rootGrid.Children.Add(dateLabel);

			// A new ViewCell is built on every call, so no views are shared between rows.
			return new ViewCell { View = rootGrid };
		}
	}
}
