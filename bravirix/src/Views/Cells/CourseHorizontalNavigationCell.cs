/*
 * Builds a horizontal lesson CollectionView with a home-button header and a certificate footer
 * whose styling follows IsCompletedCourse.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Shapes;
using Ascetic.UI;
using bravirix.Views.Effects;
using Color = Xamarin.Forms.Color;

namespace bravirix.Views.Cells
{
	public partial class CourseHorizontalNavigationCell : ContentView
	{
		private void InitializeComponent()
		{
			var resources = new ResourceDictionary();

			var singleLessonTemplate = new DataTemplate(() => new CourseHorizontalNavigationSingleLessonCell { BackgroundColor = Color.Transparent });
			resources.Add("singleLessonTemplate", singleLessonTemplate);
			var firstLessonTemplate = new DataTemplate(() => new CourseHorizontalNavigationFirstLessonCell { BackgroundColor = Color.Transparent });
			resources.Add("firstLessonTemplate", firstLessonTemplate);
			var middleLessonTemplate = CreateLessonTemplate();
			resources.Add("middleLessonTemplate", middleLessonTemplate);
			var endLessonTemplate = new DataTemplate(() => new CourseHorizontalNavigationEndLessonCell { BackgroundColor = Color.Transparent });
			resources.Add("endLessonTemplate", endLessonTemplate);

			var lessonTemplateSelector = new CourseHorizontalNavigationLessonTemplateSelector
			{
				SingleLessonTemplate = singleLessonTemplate,
				FirstLessonTemplate = firstLessonTemplate,
				MiddleLessonTemplate = middleLessonTemplate,
				EndLessonTemplate = endLessonTemplate
			};
			resources.Add("courseHorizontalNavigationLessonTemplateSelector", lessonTemplateSelector);
			Resources = resources;

			var collectionView = new CollectionView
			{
				MinimumHeightRequest = 52d,
				HeightRequest = 52d,
				ItemSizingStrategy = ItemSizingStrategy.MeasureAllItems,
				ItemsUpdatingScrollMode = ItemsUpdatingScrollMode.KeepScrollOffset,
				ItemTemplate = lessonTemplateSelector,
				HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
				VerticalOptions = LayoutOptions.Start,
				Margin = new Thickness(0d),
				ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Horizontal) { ItemSpacing = 0d }
			};
			collectionView.SetBinding(ItemsView.ItemsSourceProperty, new Binding("LessonsCollection", source: this));

			// Header: home button
			var homeFrame = new Frame
			{
				WidthRequest = 50d,
				HeightRequest = 50d,
				CornerRadius = 10f,
				HasShadow = false,
				IsClippedToBounds = true,
				BorderColor = Color.Transparent,
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Fill,
				Padding = new Thickness(0d)
			};
			homeFrame.SetDynamicResource(VisualElement.BackgroundColorProperty, "FourthColor");
			var homeTap = new TapGestureRecognizer();
			homeTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("OpenDetailsPageCommand", source: this));
			homeFrame.GestureRecognizers.Add(homeTap);

			var homeImage = new Image
			{
				Source = ImageSource.FromFile("home_icon.png"),
				Aspect = Aspect.AspectFit,
				WidthRequest = 22d,
				HeightRequest = 24d,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center
			};
			homeImage.SetDynamicResource(ImageTintEffectParameters.TintColorProperty, "SecondColor");
			homeFrame.Content = homeImage;
			collectionView.Header = homeFrame;

			// Footer: certificate button
			var footerGrid = new LightGrid
			{
				WidthRequest = 60d,
				HeightRequest = 50d,
				ColumnDefinitions =
				{
					new ColumnDefinition { Width = new GridLength(10d) },
					new ColumnDefinition { Width = new GridLength(50d) }
				},
				ColumnSpacing = 0d
			};
			footerGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("LessonsCollection.Count", converter: (IValueConverter)Application.Current.Resources["IsNotZero"]));

			var completedLine = new Line
			{
				X1 = 0d,
				Y1 = 25d,
				X2 = 10d,
				Y2 = 25d,
				StrokeThickness = 2d
			};
			Grid.SetColumn(completedLine, 0);
			completedLine.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsCompletedCourse"));
			completedLine.SetDynamicResource(Shape.StrokeProperty, "SecondColorBrush");
			footerGrid.Children.Add(completedLine);

			var notCompletedLine = new Line
			{
				X1 = 0d,
				Y1 = 25d,
				X2 = 10d,
				Y2 = 25d,
				StrokeThickness = 2d,
				StrokeDashArray = new DoubleCollection { 1d, 1d }
			};
			Grid.SetColumn(notCompletedLine, 0);
			notCompletedLine.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsCompletedCourse", converter: (IValueConverter)Application.Current.Resources["IsNot"]));
			notCompletedLine.SetDynamicResource(Shape.StrokeProperty, "FifthColorBrush");
			footerGrid.Children.Add(notCompletedLine);

			var certificateFrame = new Frame
			{
				CornerRadius = 10f,
				HasShadow = false,
				IsClippedToBounds = true,
				BorderColor = Color.Transparent,
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Fill,
				Padding = new Thickness(0d)
			};
			Grid.SetColumn(certificateFrame, 1);
			certificateFrame.SetDynamicResource(VisualElement.BackgroundColorProperty, "FourthColor");
			var certificateTap = new TapGestureRecognizer();
			certificateTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("OpenCertificatePageCommand", source: this));
			certificateFrame.GestureRecognizers.Add(certificateTap);

			var certificateCircle = new CustomControl
			{
				WidthRequest = 38d,
				HeightRequest = 38d,
				InputTransparent = true,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center
			};
			certificateCircle.SetValue(CustomControl.BorderWidthProperty, 2d);
			certificateCircle.SetValue(CustomControl.BackgroundColorProperty, Color.Transparent);
			certificateCircle.SetDynamicResource(CustomControl.BorderColorProperty, "FifthColor");
			certificateCircle.SetValue(Xamarin.Forms.Layout.CascadeInputTransparentProperty, false);
			certificateCircle.SetValue(CustomControl.CustomPainterProperty, new CirclePainter());
			certificateCircle.Triggers.Add(new DataTrigger(typeof(CustomControl))
			{
				Binding = new Binding("IsCompletedCourse"),
				Value = "True",
				Setters =
				{
					new Setter { Property = CustomControl.BorderColorProperty, Value = new DynamicResource("SecondColor") }
				}
			});

			var certificateImage = new Image
			{
				Source = ImageSource.FromFile("file_icon.png"),
				Aspect = Aspect.AspectFit,
				WidthRequest = 24d,
				HeightRequest = 24d,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center
			};
			certificateImage.SetDynamicResource(ImageTintEffectParameters.TintColorProperty, "FifthColor");
			certificateImage.Triggers.Add(new DataTrigger(typeof(Image))
			{
				Binding = new Binding("IsCompletedCourse"),
				Value = "True",
				Setters =
				{
					new Setter { Property = ImageTintEffectParameters.TintColorProperty, Value = new DynamicResource("SecondColor") }
				}
			});

			certificateCircle.SetValue(ContentView.ContentProperty, certificateImage);
			certificateFrame.Content = certificateCircle;
			footerGrid.Children.Add(certificateFrame);
			collectionView.Footer = footerGrid;

			this.@this = this;
			LessonsCollectionView = collectionView;
			Content = collectionView;
		}
	}
}
