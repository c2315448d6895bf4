/*
 * Builds a row template for a popup list: each row shows its bound item as text in a 40-unit grid,
 * and tapping the row sends that item to the enclosing page's view model command.
 */
using bravirix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace bravirix.Views
{
    public partial class LessonWidgetsIpadViewPopup : BasePopupPage<LessonWidgetsPopupViewModel>
    {
        private static DataTemplate CreateRowItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var tapGesture = new TapGestureRecognizer();
                // The command is found on the nearest ContentPage ancestor because each row's
                // binding context is its own item, not the view model.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("ViewModel.SelectedRowItemCommand",
                        source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ContentPage))));
                // The "." path passes the tapped row's item itself as the command parameter.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

                var label = new Label
                {
                    FontSize = 16,
                    VerticalOptions = LayoutOptions.Center
                };
                label.SetBinding(Label.TextProperty, new Binding("."));

                var grid = new Grid
                {
                    Margin = new Thickness(20, 0),
                    RowDefinitions = { new RowDefinition { Height = 40 } }
                };
                grid.GestureRecognizers.Add(tapGesture);
                grid.Children.Add(label);

                return new ViewCell { View = grid };
            });
        }
    }
}
