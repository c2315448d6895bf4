using System;
using bravirix.ViewModels.PagesViewModels;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace bravirix.Views
{
	[QueryProperty(nameof(CourseId), "course_id")]
	[QueryProperty(nameof(IsStudent), "isstudent")]
	[QueryProperty(nameof(Design), "design")]
	public partial class ListOfDialogsPage : BaseContentPage<ListOfDialogsPageViewModel>
	{
		#region -- Public properties --

		/// <summary>
		/// Shell query values arrive URL-escaped, so "a%20b" becomes "a b". A missing value becomes
		/// an empty string before unescaping. The setter writes straight into ViewModel, which must
		/// already exist when the query is applied.
		/// </summary>
		public string CourseId { set => ViewModel.CourseId = Uri.UnescapeDataString(value ?? string.Empty); }
		public string Design { set => ViewModel.Design = Uri.UnescapeDataString(value ?? string.Empty); }
		/// <summary>
		/// Only the exact strings "1" and "true" give true. "True", "0", an empty value or null all
		/// give false.
		/// </summary>
		public string IsStudent { set => ViewModel.IsStudent = value == "1" || value == "true"; }

		#endregion

		#region -- Private helpers --

		/// <summary>
		/// Both platforms use the same row view.
		/// </summary>
		private object LoadIosDialogTemplate() => CreateDialogItemView();

		private object LoadAndroidDialogTemplate() => CreateDialogItemView();

		private DataTemplate CreateDialogItemTemplate()
		{
			return new DataTemplate(CreateDialogItemView);
		}

		/// <summary>
		/// Builds one swipeable dialog row. The avatar spans two 45-unit rows, name sits over
		/// message, time sits over the unseen badge, and a 1-unit separator runs below. Swiping
		/// reveals the delete button.
		/// </summary>
		private object CreateDialogItemView()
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
			// The command lives on the page's view model, so the binding climbs to the enclosing
			// ContentPage. The parameter is the row's item.
			deleteButton.SetBinding(Button.CommandProperty, new Binding(
				"ViewModel.DeleteDialogCommand",
				source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ContentPage))));
			deleteButton.SetBinding(Button.CommandParameterProperty, new Binding("."));

			var swipeItems = new SwipeItems
			{
				new SwipeItemView { Content = deleteButton },
			};

			// The row is 45 + 45 + 1 = 91 high with no spacing. Columns are 50 for the avatar,
			// star for text and 40 for time and badge.
			var rowGrid = new Grid
			{
				RowDefinitions =
				{
					new RowDefinition { Height = 45 },
					new RowDefinition { Height = 45 },
					new RowDefinition { Height = 1 },
				},
				ColumnDefinitions =
				{
					new ColumnDefinition { Width = 50 },
					new ColumnDefinition { Width = GridLength.Star },
					new ColumnDefinition { Width = 40 },
				},
				Margin = new Thickness(20, 0),
				RowSpacing = 0,
				ColumnSpacing = 0,
			};
			rowGrid.SetDynamicResource(VisualElement.BackgroundColorProperty, "BackgroundColor");

			var tapGesture = new TapGestureRecognizer();
			tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(
				"ViewModel.NavigateToListOfMessagesCommand",
				source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ContentPage))));
			tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
			// The tap goes on the whole grid, so anywhere on the row opens that dialog's messages.
			rowGrid.GestureRecognizers.Add(tapGesture);

			var separator = new BoxView
			{
				HeightRequest = 1,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.Start,
				Margin = new Thickness(0),
			};
			Grid.SetRow(separator, 2);
			Grid.SetColumnSpan(separator, 3);
			separator.SetDynamicResource(VisualElement.BackgroundColorProperty, "FirstColor");
			rowGrid.Children.Add(separator);

			var photoImage = new Image
			{
				Aspect = Aspect.AspectFill,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
			};
			photoImage.SetBinding(Image.SourceProperty, new Binding("Photo"));
			photoImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("Photo", converter: FindResource<IValueConverter>("IsNotNullOrEmptyString")));

			var initialsLabel = new Label
			{
				Style = FindResource<Style>("Subheader"),
				FontSize = 17,
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center,
			};
			initialsLabel.SetBinding(Label.TextProperty, new Binding("Name", converter: FindResource<IValueConverter>("FirstLetterTwoWords")));

			var initialsGrid = new Grid
			{
				BackgroundColor = Color.Wheat,
			};
			initialsGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("Photo", converter: FindResource<IValueConverter>("IsNullOrEmptyString")));
			initialsGrid.Children.Add(initialsLabel);

			var avatarGrid = new Grid();
			// Photo and initials share one cell. Which one shows depends on Photo through the two
			// converters.
			avatarGrid.Children.Add(photoImage);
			avatarGrid.Children.Add(initialsGrid);

			// A 50x50 frame with corner radius 25 and clipping turns the avatar into a circle that
			// fills the 50-wide column.
			var avatarFrame = new Frame
			{
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				HeightRequest = 50,
				WidthRequest = 50,
				CornerRadius = 25,
				HasShadow = false,
				IsClippedToBounds = true,
				Padding = new Thickness(0),
				Content = avatarGrid,
			};
			// Spanning both 45 rows centers the avatar in the 90-unit content height.
			Grid.SetRowSpan(avatarFrame, 2);
			rowGrid.Children.Add(avatarFrame);

			var nameLabel = new Label
			{
				VerticalOptions = LayoutOptions.End,
				Margin = new Thickness(8, 2),
				MaxLines = 1,
				LineBreakMode = LineBreakMode.TailTruncation,
			};
			Grid.SetColumn(nameLabel, 1);
			nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));
			rowGrid.Children.Add(nameLabel);

			var messageLabel = new Label
			{
				VerticalOptions = LayoutOptions.Start,
				Margin = new Thickness(8, 2),
				MaxLines = 1,
				LineBreakMode = LineBreakMode.TailTruncation,
			};
			Grid.SetRow(messageLabel, 1);
			Grid.SetColumn(messageLabel, 1);
			messageLabel.SetBinding(Label.TextProperty, new Binding("Message"));
			messageLabel.SetDynamicResource(Label.TextColorProperty, "FifthColor");
			rowGrid.Children.Add(messageLabel);

			var timeLabel = new Label
			{
				VerticalOptions = LayoutOptions.End,
				HorizontalOptions = LayoutOptions.Center,
				Margin = new Thickness(0, 2),
				MaxLines = 1,
				FontSize = 14,
			};
			Grid.SetColumn(timeLabel, 2);
			timeLabel.SetBinding(Label.TextProperty, new Binding("TimeMessage"));
			timeLabel.SetDynamicResource(Label.TextColorProperty, "FifthColor");
			rowGrid.Children.Add(timeLabel);

			var unseenLabel = new Label
			{
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center,
				Margin = new Thickness(0),
				FontSize = 14,
				TranslationY = Device.RuntimePlatform == Device.Android ? -2 : 0,
			};
			unseenLabel.SetBinding(Label.TextProperty, new Binding("NumberOfUnseenMessages"));
			unseenLabel.SetDynamicResource(Label.TextColorProperty, "FourthColor");

			var unseenFrame = new Frame
			{
				HeightRequest = 16,
				WidthRequest = 36,
				VerticalOptions = LayoutOptions.Start,
				HorizontalOptions = LayoutOptions.Center,
				Padding = new Thickness(0),
				CornerRadius = 8,
				HasShadow = false,
				Margin = new Thickness(0, 2),
				Content = unseenLabel,
			};
			Grid.SetRow(unseenFrame, 1);
			Grid.SetColumn(unseenFrame, 2);
			unseenFrame.SetDynamicResource(VisualElement.BackgroundColorProperty, "SecondColor");
			// The badge shows or hides through the IsNotZero converter on the unseen count.
			unseenFrame.SetBinding(VisualElement.IsVisibleProperty, new Binding("NumberOfUnseenMessages", converter: FindResource<IValueConverter>("IsNotZero")));
			rowGrid.Children.Add(unseenFrame);

			return new SwipeView
			{
				BackgroundColor = Color.Transparent,
				RightItems = swipeItems,
				Content = rowGrid,
			};
		}

		/// <summary>
		/// Looks in the page's own Resources first, then in the application's. A value of another
		/// type throws on the cast. A key found in neither place throws from the application
		/// dictionary's indexer.
		/// </summary>
		private T FindResource<T>(string key)
		{
			if (Resources != null && Resources.TryGetValue(key, out var value))
			{
				return (T)value;
			}

			return (T)Application.Current.Resources[key];
		}

		#endregion
	}
}
