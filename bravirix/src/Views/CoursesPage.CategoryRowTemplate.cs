/*
 * Builds the visual for one category row in code: a 40-unit-high grid holding a label that shows
 * the category name followed by its counter, where tapping the row runs the page view model's
 * selection command with that row's item.
 */
using FFImageLoading;
using bravirix.ViewModels.PagesViewModels;
using ReactiveUI;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace bravirix.Views
{
    [QueryProperty("CourseId", "course_id")]
    [QueryProperty("Role", "role")]
    [QueryProperty("IsPush", "ispush")]
    public partial class CoursesPage : BaseContentPage<CoursesPageViewModel>
    {
        public object LoadDataTemplate()
        {
            var grid = new Grid
            {
                RowDefinitions = new RowDefinitionCollection { new RowDefinition { Height = 40 } },
                Margin = new Thickness(20, 0)
            };

            var tapGestureRecognizer = new TapGestureRecognizer();
            // The row's BindingContext is the list item, so the command is found by walking up to
            // the enclosing ContentPage and binding through its ViewModel.
            tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ViewModel.SelectedItemCommand", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ContentPage))));
            // The "." path passes the whole bound item as the command parameter.
            tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

            grid.GestureRecognizers.Add(tapGestureRecognizer);


            // End alignment sits the text at the bottom of the 40-unit row.
            var label = new Label()
            {
                FontSize = 16
                ,
                VerticalOptions = LayoutOptions.End,
                FormattedText = new FormattedString()
            };
            var categorySpan = new Span();
            categorySpan.SetBinding(Span.TextProperty, new Binding("CategoryName"));
            label.FormattedText.Spans.Add(categorySpan);
            // The counter span follows the name with no separator added between them.
            var counterSpan = new Span();
            counterSpan.SetBinding(Span.TextProperty, new Binding("Counter"));
            label.FormattedText.Spans.Add(counterSpan);
            grid.Children.Add(label);
            return grid;
        }
    }
}
