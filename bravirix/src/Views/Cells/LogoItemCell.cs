/*
 * Shows logo.png 24 high at the start of its row and attaches a tap gesture bound to the cell's
 * own NavigateToCommand, so the page hosting the cell supplies what the tap does through that
 * property.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace bravirix.Views.Cells
{
    /// <summary>
    /// The app's logo at the top of a page; a tap runs NavigateToCommand.
    /// </summary>
    public class LogoItemCell : ContentView
    {
        public static readonly BindableProperty NavigateToCommandProperty = BindableProperty.Create(
            nameof(NavigateToCommand), typeof(ICommand), typeof(LogoItemCell), null);

        public LogoItemCell()
        {
            var logo = new Image
            {
                Source = ImageSource.FromFile("logo.png"),
                AutomationId = "logo",
                HeightRequest = 24,
                HorizontalOptions = LayoutOptions.Start
            };
            var tap = new TapGestureRecognizer();
            // The source is the cell itself, not its BindingContext; while NavigateToCommand is
            // null, tapping the logo does nothing.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(NavigateToCommand), source: this));
            logo.GestureRecognizers.Add(tap);
            Content = logo;
        }

        public ICommand NavigateToCommand
        {
            get => (ICommand)GetValue(NavigateToCommandProperty);
            set => SetValue(NavigateToCommandProperty, value);
        }
    }
}
