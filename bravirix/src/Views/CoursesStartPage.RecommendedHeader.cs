/*
 * Builds the header shown above recommended courses as a data template, choosing its look from the
 * page view model's MyCoursesIsNotEmpty flag. The grid version, with a divider and a label, binds
 * to that flag directly, and a second label with a top margin binds to it through the IsNot
 * converter. Both reach the flag by finding the enclosing ContentPage rather than using the
 * header's own binding context.
 */
using bravirix.ViewModels.PagesViewModels;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace bravirix.Views
{
	public partial class CoursesStartPage : BaseContentPage<CoursesStartPageViewModel>
	{
		private DataTemplate CreateRecommendedHeaderTemplate()
		{
			// The factory lambda runs each time the template is instantiated, so every use gets
			// its own new view tree.
			return new DataTemplate(() => CreateRecommendedHeader());
		}

		private View CreateRecommendedHeader()
		{
			var header = new StackLayout();

			var headerGrid = new LightGrid();
			// Row 0 (43 units) holds the divider at its bottom edge, and row 1 (24 units) holds
			// the label.
			headerGrid.SetValue(Grid.RowDefinitionsProperty, new RowDefinitionCollection
			{
				new RowDefinition { Height = new GridLength(43) },
				new RowDefinition { Height = new GridLength(24) }
			});
			headerGrid.SetValue(Grid.RowSpacingProperty, 0d);
			headerGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("ViewModel.MyCoursesIsNotEmpty",
				source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ContentPage))));

			var divider = new BoxView
			{
				HeightRequest = 1,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.End,
				Margin = new Thickness(0, 0, 0, 15)
			};
			divider.SetDynamicResource(VisualElement.BackgroundColorProperty, "FirstColor");
			// With no Grid.Row set, the divider falls into row 0.
			headerGrid.Children.Add(divider);

			var recommendedLabel = new Label
			{
				FontSize = 20,
				VerticalTextAlignment = TextAlignment.Center,
				Style = (Style)FindResource("Subheader")
			};
			recommendedLabel.SetValue(Grid.RowProperty, 1);
			recommendedLabel.SetBinding(Label.TextProperty, Translate("CourseStartPage_RecommendedForYou"));
			headerGrid.Children.Add(recommendedLabel);

			header.Children.Add(headerGrid);

			var emptyRecommendedLabel = new Label
			{
				Margin = new Thickness(0, 16, 0, 0),
				FontSize = 20,
				VerticalTextAlignment = TextAlignment.Center,
				Style = (Style)FindResource("Subheader")
			};
			emptyRecommendedLabel.SetBinding(Label.TextProperty, Translate("CourseStartPage_RecommendedForYou"));
			// This uses the same ancestor lookup as the grid, passing the flag through the IsNot
			// resource converter.
			emptyRecommendedLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("ViewModel.MyCoursesIsNotEmpty",
				converter: (IValueConverter)FindResource("IsNot"),
				source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ContentPage))));
			header.Children.Add(emptyRecommendedLabel);

			return header;
		}
	}
}
